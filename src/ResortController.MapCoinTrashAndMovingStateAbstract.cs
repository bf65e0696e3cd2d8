/*
 * Implements the resort screen's server requests for upgrading transport facilities, accepting
 * visitors and putting away buses and plane ferries, along with menu-navigator toggling and a set
 * of touch-event states. The controller holds one current state in m_touchEventState, and each
 * switch calls Terminate on the old state and then Init on the new one. Each state's
 * HandleTouchEvent returns another state instance or null. The states handle these modes: the map
 * overlay, swiping across coin icons or trash, and moving a building by tapping, cursor buttons or
 * dragging. The building-moving logic sits in a generic abstract base that defers button actions
 * to subclass hooks and keeps the chosen target slot in m_afterPos.
 */
using System;
using System.Collections.Generic;
using ChipColor = CasinoChipColorTable.ChipColor;
using UnityEngine;

public partial class ResortController : ResortControllerAbstruct, MenuViewListener
{
    /// <summary>
    /// BeforeSpendCoin runs before the request is sent. The popup is refreshed only when ParseUser
    /// reports success, so a failed parse leaves the traffic popup showing its old data.
    /// </summary>
    public void SendUpgradeFerryPort()
    {
        BeforeSpendCoin();
        Singleton<NetworkManager>.I.Post("/ajax/user/upgradeferryport", null, null, (Dictionary<string, object> dic) =>
        {
            if (ParseUser(dic))
            {
                m_trafficPopupView.Refresh();
            }
        }, null, NetworkManager.RequestOptions.NONE, 1.0f);
    }

    /// <summary>
    /// Follows the same pattern as SendUpgradeFerryPort: no request parameters, and the traffic
    /// popup is refreshed only when the returned user data parses.
    /// </summary>
    public void SendUpgradeBusTerminal()
    {
        BeforeSpendCoin();
        Singleton<NetworkManager>.I.Post("/ajax/user/upgradebusterminal", null, null, (Dictionary<string, object> dic) =>
        {
            if (ParseUser(dic))
            {
                m_trafficPopupView.Refresh();
            }
        }, null, NetworkManager.RequestOptions.NONE, 1.0f);
    }

    /// <summary>
    /// Returns null when the key is missing. When the key is present, the value is cast with 'as
    /// string', so a value that is not a string reaches Reward.ParseReward as null.
    /// </summary>
    public Reward ParseReward(Dictionary<string, object> dic, string paramName = "reward")
    {
        if (!dic.ContainsKey(paramName))
        {
            return null;
        }
        Reward reward = Reward.ParseReward(dic[paramName] as string);
        return reward;
    }

    /// <summary>
    /// All client-side feedback runs before the request is posted: the coin effect, the counter
    /// animation and removal of the visitor object. The server reply is only fed to ParseUser.
    /// </summary>
    private void sendVisitorAccept(int uid, int money, Transform trans, bool rotRevise = false)
    {
        // Only one visitor coin effect exists at a time. A previous effect that is still alive is
        // destroyed before the new prefab is loaded into the same field.
        if (m_visitorCoinEffect != null)
        {
            Destroy(m_visitorCoinEffect);
            m_visitorCoinEffect = null;
        }
        Util.GetResourceGameObject(ref m_visitorCoinEffect, "Prefabs/View/Resort/UserBuildingCollectEffect", trans.parent);
        m_visitorCoinEffect.transform.localScale = Vector3.one;
        // The local position is relative to the visitor's parent, so the icon appears 2 units
        // above the parent's origin, not above the visitor itself.
        m_visitorCoinEffect.transform.localPosition = new Vector3(0.0f, 2.0f, 0.0f);
        UserBuildingCollectEffect effect = m_visitorCoinEffect.GetComponent<UserBuildingCollectEffect>();
        effect.SetIcon(UserBuildingCollectEffect.EffectType.Coin, money, resortManager.cam3d, rotRevise);
        effect.ShowIcon();
        userStatusView.CollectCoin(money, trans.position, cam3dRay, 3, true);
        // The visitor object is destroyed here, but its world position has already been passed to
        // CollectCoin above.
        Destroy(trans.gameObject);
        Singleton<NetworkManager>.I.Post("/ajax/visitor/accept", new string[] { "visitorId", uid.ToString() }, null, (Dictionary<string, object> dic) =>
        {
            ParseUser(dic);
        }, null, NetworkManager.RequestOptions.NONE, 1.0f);
    }

    /// <summary>
    /// The sound plays right away, but successAction runs only inside the success callback, after
    /// the bus data has been re-parsed and every bus view and the AI have been refreshed.
    /// </summary>
    public void SendPutBus(int userBusId, Action successAction)
    {
        Singleton<SoundManager>.I.PlaySound(SoundId.PanelClose, false, false, 1.0f);
        // The busRoutes payload is the fragment from ToJsonBusRoute wrapped in braces to form a
        // JSON object. The route list holds a single empty string.
        string busRoutes = "{" + UserBus.ToJsonBusRoute(userBusId, new string[] { string.Empty }) + "}";
        Singleton<NetworkManager>.I.Post("/ajax/bus/busroute", new string[] { "busRoutes", busRoutes }, null, (Dictionary<string, object> dic) =>
        {
            Singleton<ServerDataManager>.I.ParseUserBuses(dic);
            resortManager.AddUserBusAll(fieldCamera);
            resortManager.aiManager.Refresh();
            successAction();
        }, null, NetworkManager.RequestOptions.NONE, 0.0f);
    }

    /// <summary>
    /// Sends only the ferry id as upfId. The reply updates resort stats, removes the placed
    /// ferries, reloads the ferry storage, and then calls successAction.
    /// </summary>
    public void SendPutPlaneFerry(int userPlaneFerryId, Action successAction)
    {
        Singleton<SoundManager>.I.PlaySound(SoundId.PanelClose, false, false, 1.0f);
        Singleton<NetworkManager>.I.Post("/ajax/planeferry/putaway", new string[] { "upfId", userPlaneFerryId.ToString() }, null, (Dictionary<string, object> dic) =>
        {
            Singleton<CasinoApp>.I.ParseResortStats(dic);
            Singleton<ServerDataManager>.I.DeleteUserPlaneFerries(dic);
            Singleton<ServerDataManager>.I.ParseUserPlaneFerryStorage(dic);
            successAction();
        }, null, NetworkManager.RequestOptions.NONE, 0.0f);
    }

    /// <summary>
    /// naviShowFlag keeps the navigator from being shown again while it is already up. It is shown
    /// only when no hide key is registered.
    /// </summary>
    public void OnShowMenu()
    {
        if (menu.m_hideNavigatorKey.Count == 0 && !naviShowFlag)
        {
            ShowResortNavigate();
            naviShowFlag = true;
        }
    }

    /// <summary>
    /// Hides whenever any hide key is registered, without checking naviShowFlag, so repeated calls
    /// call HideResortNavigate again.
    /// </summary>
    public void OnHideMenu()
    {
        if (menu.m_hideNavigatorKey.Count > 0)
        {
            HideResortNavigate();
            naviShowFlag = false;
        }
    }

    public void UpdateUserStatus()
    {
        userStatusView.SetUser(Singleton<ServerDataManager>.I.user);
        userStatusView.SetGold(Singleton<CasinoApp>.I.gold);
        userLevelView.SetUser(Singleton<ServerDataManager>.I.user);
    }

    public UserStatusPopupView GetUserStatusPopupView()
    {
        return UserStatusPopupView;
    }

    /// <summary>
    /// The old state's Terminate runs before the field is replaced, and the new state's Init runs
    /// after, so each state's setup and teardown stay paired. The state that Init returns is
    /// ignored here.
    /// </summary>
    public void SetDisableTouchEventState()
    {
        m_touchEventState.Terminate(this);
        m_touchEventState = DisableTouchEventState.I;
        m_touchEventState.Init(this);
    }

    public void SetDefaultTouchEventState()
    {
        m_touchEventState.Terminate(this);
        m_touchEventState = DefaultTouchEventState.I;
        m_touchEventState.Init(this);
    }

    /// <summary>
    /// Compares by reference against the shared singleton instance.
    /// </summary>
    public bool IsDisableTouchEventState()
    {
        return m_touchEventState == DisableTouchEventState.I;
    }

    /// <summary>
    /// Resets the scene to its idle look: selection and moving-building data cleared, alpha and
    /// decoration effects turned off, character and traffic models played again, partition
    /// highlight removed, build menu shown, and the mask faded out.
    /// </summary>
    public void InitDefaultTouchEventState()
    {
        ClearSelectingAndMovingUserBuilding();
        DeactiveUserBuildingsAlphaWithoutSelectedView();
        DeactiveUserDecorationPosEffects();
        resortManager.HiddenInpactOfCombo();
        resortManager.PlayCharacterAndTrafficModels(null);
        DeactiveSelectedPartition();
        ShowMenuBuild("true");
        Mask.FadeOut();
    }

    protected override void OnApplicationPause(bool pause)
    {
        base.OnApplicationPause(pause);
        // Syncs only on pause, not on resume, and only once the tutorial has ended.
        if (pause && Singleton<TutorialManager>.I.IsEndTutorial())
        {
            Singleton<ServerDataManager>.I.SyncUserBuildings();
        }
    }

    /// <summary>
    /// While the map is open, touches do nothing except the map button, which returns to the
    /// cached state.
    /// </summary>
    private class MapTouchEventState : SimpleSingleton<MapTouchEventState>, TouchEventState
    {
        /// <summary>
        /// The state to return to when the map button is pressed again. It is set through
        /// SetCachedTouchEventState, and it stays whatever was stored last because this instance is
        /// a shared singleton.
        /// </summary>
        private TouchEventState m_cachedTouchEventState;

        public TouchEventState Init(ResortController resort)
        {
            return this;
        }

        public void Terminate(ResortController resort)
        {
        }

        public bool IsMapEnabled()
        {
            return false;
        }

        public void LateUpdate(ResortController resort)
        {
        }

        /// <summary>
        /// Only a press that hits a button through the 2D camera under ColliderMask is checked.
        /// Every other frame returns null.
        /// </summary>
        public TouchEventState HandleTouchEvent(ResortController resort)
        {
            // A second press on the map button returns to the cached state.
            if (Input.GetMouseButtonDown(0) && ButtonManager.I.Raycast(Input.mousePosition, resort.cam2d, GameObjectLayer.ColliderMask) != null)
            {
                Button button = ButtonManager.I.hitButton;
                // Only the part before the first underscore is compared, so any name that starts
                // with "BtnResortMap_" matches.
                if (button != null && button.btnName.Split('_')[0] == "BtnResortMap")
                {
                    return m_cachedTouchEventState;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns itself, so a caller can store the return state and get this state as the next
        /// one in a single expression.
        /// </summary>
        public TouchEventState SetCachedTouchEventState(TouchEventState state)
        {
            m_cachedTouchEventState = state;
            return this;
        }

        public TouchEventState UnsetSelect(ResortController resort)
        {
            return null;
        }
    }

    /// <summary>
    /// Collects income from buildings by sweeping a pointer over their coin icons, and scrolls the
    /// camera horizontally when the pointer nears the screen edges.
    /// </summary>
    private class CoinTouchEventState : SimpleSingleton<CoinTouchEventState>, TouchEventState
    {
        /// <summary>
        /// The touch start in viewport coordinates (0 to 1), captured in Init. Both movement
        /// thresholds below measure from this point.
        /// </summary>
        private Vector3 m_startTouchViewportPos;
        /// <summary>
        /// Latches to true once the pointer has moved far enough, and stays true until the next
        /// Init.
        /// </summary>
        private bool m_drag;

        public TouchEventState Init(ResortController resort)
        {
            m_startTouchViewportPos = resort.fieldCamera.ScreenToViewportPos(Input.mousePosition);
            m_drag = false;
            return this;
        }

        public void Terminate(ResortController resort)
        {
            // Undoes the collider enlargement applied in HandleTouchEvent.
            resort.SetCollectCoinColliderScale(Vector3.one);
        }

        public bool IsMapEnabled()
        {
            return false;
        }

        public void LateUpdate(ResortController resort)
        {
        }

        public TouchEventState HandleTouchEvent(ResortController resort)
        {
            // A second finger, as in a pinch, ends coin collecting at once.
            if (2 <= Input.touchCount)
            {
                return DefaultTouchEventState.I;
            }

            // Button-up is included, so the frame where the finger lifts still collects and
            // scrolls before the state ends below.
            if (Input.GetMouseButton(0) ||
                Input.GetMouseButtonUp(0))
            {
                Vector3 diff = resort.fieldCamera.ScreenToViewportPos(Input.mousePosition) - m_startTouchViewportPos;
                // A squared distance of 0.006 is about 0.077 viewport units. Past that, coin
                // colliders are widened to 3 by 5 so a fast swipe is less likely to skip icons.
                if (0.006f <= diff.sqrMagnitude)
                {
                    resort.SetCollectCoinColliderScale(new Vector3(3.0f, 5f, 1f));
                }

                // The bitmask 1 << 10 (1024) limits the 3D raycast to layer 10. Icon names have
                // the form "IconCoin_<pos>", and the second segment is the building position.
                Button button = ButtonManager.I.Raycast(Input.mousePosition, resort.cam3dRay, 1 << 10);
                if (button != null)
                {
                    Button hitButton = ButtonManager.I.hitButton;
                    if (hitButton != null)
                    {
                        string[] coinIndex = hitButton.btnName.Split('_');
                        if (coinIndex[0] == "IconCoin")
                        {
                            CollectCoin(resort, int.Parse(coinIndex[1]));
                        }
                    }
                }

                Vector3 mouse = resort.fieldCamera.ScreenToViewportPos(Input.mousePosition);
                // The edge-scroll check uses a larger threshold, 0.1 viewport units. Once it is
                // crossed, m_drag keeps scrolling active even if the pointer comes back near the
                // start.
                if (Vector3.Magnitude(m_startTouchViewportPos - mouse) >= 0.1f || m_drag)
                {
                    m_drag = true;
                    if (mouse.x > resort.m_movingGhostViewportMaxX)
                    {
                        // t measures how far into the right margin the pointer is. With max X 0.9
                        // and pointer x 0.95, t = 0.05 / 0.1 = 0.5, so speed = Lerp(8, 18, 0.5) =
                        // 13 units per second, times deltaTime.
                        float t = (mouse.x - resort.m_movingGhostViewportMaxX) / (1.0f - resort.m_movingGhostViewportMaxX);
                        resort.fieldCamera.AddPosX(Time.deltaTime * Mathf.Lerp(8.0f, 18.0f, t));
                    }
                    else if (mouse.x < resort.m_movingGhostViewportMinX)
                    {
                        // Mirrors the right edge. With min X 0.1 and pointer x 0.05, t = 0.05 /
                        // 0.1 = 0.5, so speed is -13 units per second. Mathf.Lerp clamps t to the
                        // range 0 to 1.
                        float t = (resort.m_movingGhostViewportMinX - mouse.x) / resort.m_movingGhostViewportMinX;
                        resort.fieldCamera.AddPosX(Time.deltaTime * Mathf.Lerp(-8.0f, -18.0f, t));
                    }
                }
            }

            if (Input.GetMouseButtonUp(0))
            {
                return DefaultTouchEventState.I;
            }

            return null;
        }

        /// <summary>
        /// Stores the building found at pos in selectUserBuilding even when nothing is collected. A
        /// collect request, stamped with the current Unix time, is sent only for open buildings in
        /// the six listed categories.
        /// </summary>
        private void CollectCoin(ResortController resort, int pos)
        {
            resort.selectUserBuilding = Singleton<ServerDataManager>.I.GetUserBuildingByPos(pos);
            Building building = Singleton<ServerDataManager>.I.GetBuilding(resort.selectUserBuilding.buildingId);
            if (resort.selectUserBuilding.state == UserBuilding.State.Open)
            {
                switch ((Building.Category)building.category)
                {
                    case Building.Category.Casino:
                    case Building.Category.Hotel:
                    case Building.Category.Shop:
                    case Building.Category.Food:
                    case Building.Category.Leisure:
                    case Building.Category.Skill:
                        resort.SendCollectUserBuilding(resort.selectUserBuilding, Util.UnixTimestamp, false);
                        break;
                }
            }
        }

        public TouchEventState UnsetSelect(ResortController resort)
        {
            return null;
        }
    }

    /// <summary>
    /// Collects trash by sweeping the pointer across trash buttons. Each one hit gives a fixed
    /// amount of experience locally and is reported to the server by position.
    /// </summary>
    private class TrashTouchEventState : SimpleSingleton<TrashTouchEventState>, TouchEventState
    {
        public TouchEventState Init(ResortController resort)
        {
            return this;
        }

        public void Terminate(ResortController resort)
        {
        }

        public bool IsMapEnabled()
        {
            return false;
        }

        public void LateUpdate(ResortController resort)
        {
        }

        public TouchEventState HandleTouchEvent(ResortController resort)
        {
            if (2 <= Input.touchCount)
            {
                return DefaultTouchEventState.I;
            }

            if (Input.GetMouseButton(0) ||
                Input.GetMouseButtonUp(0))
            {
                // Uses RaycastAll on layer 12 (bitmask 4096). Trash button names have the form
                // "BtnTrash_<pos>".
                Button button = ButtonManager.I.RaycastAll(Input.mousePosition, resort.cam3dRay, 1 << 12);
                if (button != null)
                {
                    Button hitButton = ButtonManager.I.hitButton;
                    if (hitButton != null)
                    {
                        string[] btnName = hitButton.btnName.Split('_');
                        if (btnName[0] == "BtnTrash")
                        {
                            CollectTrash(resort, hitButton, int.Parse(btnName[1]));
                        }
                    }
                }
            }

            if (Input.GetMouseButtonUp(0))
            {
                return DefaultTouchEventState.I;
            }

            return null;
        }

        /// <summary>
        /// Experience is added and shown locally before the server call. The collect effect is
        /// attached while the trash object still exists, and the object is destroyed next so later
        /// frames of the same swipe cannot hit it again.
        /// </summary>
        private void CollectTrash(ResortController resort, Button button, int pos)
        {
            int exp = 1;
            Singleton<ServerDataManager>.I.AddLittleExp(exp);
            resort.userLevelView.RefreshExp();

            resort.userLevelView.CollectExp(exp, button.transform.position, resort.cam3dRay, 3);

            resort.ShowCollectEffect(UserBuildingCollectEffect.EffectType.Exp, exp, button.gameObject, 1.0f);

            Destroy(button.gameObject);
            resort.SendAddTrash(pos);
        }

        public TouchEventState UnsetSelect(ResortController resort)
        {
            return null;
        }
    }

    /// <summary>
    /// Generic base for building-moving states. T is the concrete subclass, so each subclass gets
    /// its own singleton instance. The base tracks the original slot and the candidate slot,
    /// validates moves, and hands button actions to abstract hooks.
    /// </summary>
    private abstract class MovingBuildingTouchEventStateAbstract<T> : SimpleSingleton<T>, TouchEventState where T : class, new()
    {
        /// <summary>
        /// DraggableBuilding means the current press started on the moving building's image.
        /// NoDraggableBuilding covers taps, cursor buttons and camera panning.
        /// </summary>
        private enum State
        {
            DraggableBuilding,
            NoDraggableBuilding,
        }

        /// <summary>
        /// Parameters staged by SetInitParam. Init copies them into the live fields, so
        /// SetInitParam must be called before the state is entered.
        /// </summary>
        private struct InitParam
        {
            public int beforePos;
            public int afterPos;
            public Vector3 startTouchPos;
            public int selectBuildingId;
            public bool isDisablePut;
            public Dictionary<int, Transform> buildingPositionMap;
        }

        /// <summary>
        /// The press position in screen pixels, used for the 6-pixel tap test.
        /// </summary>
        private Vector3 m_startTouchPos = Vector3.zero;
        /// <summary>
        /// The shadow's viewport position when a drag started, passed to camera edge-scrolling.
        /// </summary>
        private Vector3 m_startViewportTouchPos = Vector3.zero;
        protected int m_selectBuildingId;
        protected int m_beforePos;
        protected int m_afterPos;
        /// <summary>
        /// Maps slot positions to their transforms. The same dictionary is also stored on the
        /// controller as m_movingBuildingPositionMap.
        /// </summary>
        protected Dictionary<int, Transform> m_buildingPositionMap;
        protected BuildingViewAbstract.Direction m_beforeBuildingViewDirection;
        private State m_state;
        private InitParam m_initParam;

        /// <summary>
        /// Order matters here: the parameters are copied first, then the scene is prepared, and
        /// OnMouseButtonDown runs last so the press that opened this state can already start a drag
        /// before the cursor and buttons are shown.
        /// </summary>
        public virtual TouchEventState Init(ResortController resort)
        {
            resort.m_movingBuildingPositionMap = m_initParam.buildingPositionMap;
            m_buildingPositionMap = m_initParam.buildingPositionMap;

            m_selectBuildingId = m_initParam.selectBuildingId;

            m_beforePos = m_initParam.beforePos;
            m_afterPos = m_initParam.afterPos;

            m_state = State.NoDraggableBuilding;
            m_startTouchPos = m_initParam.startTouchPos;
            m_beforeBuildingViewDirection = resort.movingBuildingView.direction;

            resort.HiddenInpactOfBusstop();

            resort.resortBgView.SetBusstopActive(false);

            // The models stopped here are not restarted by Terminate. InitDefaultTouchEventState
            // plays them again.
            resort.resortManager.StopCharacterAndTrafficModels(null);

            OnMouseButtonDown(resort);

            resort.RefreshMovingCursorActive(resort.movingBuildingView.transform);
            resort.ActiveButtonAndCursor(resort.movingBuildingView, GetUserbuildingButtons());

            resort.resortManager.HiddenUserBuildingIcons();
            resort.SetUIButtonActive(false);

            return this;
        }

        /// <summary>
        /// Returns itself so the caller can chain this into the state switch.
        /// </summary>
        public virtual TouchEventState SetInitParam(int beforePos, int afterPos, Vector3 startTouchPos, int selectBuildingId, Dictionary<int, Transform> buildingPositionMap)
        {
            m_initParam.beforePos = beforePos;
            m_initParam.afterPos = afterPos;
            m_initParam.startTouchPos = startTouchPos;
            m_initParam.selectBuildingId = selectBuildingId;
            m_initParam.buildingPositionMap = buildingPositionMap;
            return this;
        }

        /// <summary>
        /// Reverses the scene changes made in Init, except the stopped models, and re-enables the
        /// UI buttons.
        /// </summary>
        public virtual void Terminate(ResortController resort)
        {
            resort.resortManager.RefreshTurfActive();
            resort.resortManager.RefreshBusstopRoute();
            resort.resortManager.ShowUserBuildingIcons();
            resort.resortManager.RefreshBgView();

            resort.SetUIButtonActive(true);
        }
        
        public virtual void LateUpdate(ResortController resort)
        {
        }

        public abstract bool IsMapEnabled();

        /// <summary>
        /// Subclass hooks, each returning the next state. The base has already done the shared
        /// bookkeeping for that button, such as copying positions to the controller or hiding the
        /// build menu.
        /// </summary>
        protected abstract TouchEventState OnTapBtnUserBuildingOK(ResortController resort);
        protected abstract TouchEventState OnTapBtnUserBuildingCancel(ResortController resort);
        protected abstract TouchEventState OnTapBtnUserBuildingChange(ResortController resort);
        protected abstract TouchEventState OnTapBtnUserBuildingSell(ResortController resort);
        protected abstract TouchEventState OnTapBtnUserBuildingRotate(ResortController resort);
        protected abstract TouchEventState OnTapBtnBuildingArrow(ResortController resort);
        protected abstract TouchEventState OnTapBtnBuildingCursor(ResortController resort);
        protected abstract TouchEventState OnTapBuildingPos(ResortController resort);
        protected abstract TouchEventState OnTapBuildingBySwipe(ResortController resort);
        protected abstract UserBuildingButton[] GetUserbuildingButtons();
        protected abstract void RefreshButtonChange(ResortController resort);
        protected abstract bool ExistsPos(int pos);
        
        /// <summary>
        /// Subclasses that return false turn off cursor buttons, ground taps and dragging, leaving
        /// only the action buttons.
        /// </summary>
        protected virtual bool isMove() { return true; }

        public virtual TouchEventState HandleTouchEvent(ResortController resort)
        {
            // Multi-touch is ignored completely so a pinch cannot move the building.
            if (2 <= Input.touchCount)
            {
                return null;
            }

            // Every new press decides again whether this touch drags the building or not.
            if (Input.GetMouseButtonDown(0))
            {
                OnMouseButtonDown(resort);
            }

            // Runs on every release in either mode, before the mode switch below. It removes any
            // shadow, shows the buttons again and snaps the moving view to the current candidate
            // slot.
            if (Input.GetMouseButtonUp(0))
            {
                if (resort.skyView)
                {
                    resort.skyView.PlayFlare();
                }

                if (resort.IsShowingBuildingShadow())
                {
                    Singleton<SoundManager>.I.PlaySound(SoundId.PanelClose, false, false, 1.0f);
                    resort.DestroyBuildingShadow();
                }

                resort.ShowUserBuildingButtonsView();

                resort.SetMovingUserBuildingPos(m_afterPos, false, false, true);
            }

            switch (m_state)
            {
                case State.NoDraggableBuilding:
                    {
                        // The hit button is read before the camera handles the event, so it
                        // reflects the latest raycast rather than the camera's handling.
                        Button button = ButtonManager.I.hitButton;
                        resort.fieldCamera.HandleEvent();
                        if (resort.fieldCamera.isMoving)
                        {
                            resort.skyView.UpdateFlareInfo();
                        }
                        if (Input.GetMouseButtonUp(0))
                        {
                            if (button != null)
                            {
                                string[] buttonCategory = button.btnName.Split('_');
                                switch (buttonCategory[0])
                                {
                                    case "BtnUserBuildingOK":
                                        {
                                            // A tap on OK does nothing while the OK button is
                                            // inactive.
                                            if (!resort.userBuildingButtonsView.activeBtnOK)
                                            {
                                                return null;
                                            }

                                            resort.beforePos = m_beforePos;
                                            resort.UserBuildingInfoDeactive();
                                            resort.ShowMenuBuild("false");
                                            return OnTapBtnUserBuildingOK(resort);
                                        }
                                    case "BtnUserBuildingCancel":
                                        {
                                            resort.UserBuildingInfoDeactive();
                                            resort.selectUserBuilding = null;
                                            resort.ShowMenuBuild("false");
                                            return OnTapBtnUserBuildingCancel(resort);
                                        }
                                    case "BtnUserBuildingChange":
                                        {
                                            resort.beforePos = m_beforePos;
                                            resort.afterPos = m_afterPos;
                                            resort.ShowMenuBuild("false");
                                            return OnTapBtnUserBuildingChange(resort);
                                        }
                                    case "BtnUserBuildingRotate":
                                        {
                                            resort.beforePos = m_beforePos;
                                            return OnTapBtnUserBuildingRotate(resort);
                                        }
                                    case "BtnUserBuildingSell":
                                        {
                                            // Selling is refused while the player owns only one
                                            // building. Both Sell and Put open the move popup and
                                            // hand both positions to the popup state.
                                            if (Singleton<ServerDataManager>.I.userBuildings.Count == 1)
                                            {
                                                Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("BUILDING_NOT_SELL"));
                                                return null;
                                            }
                                            resort.ShowMenuBuild("false");
                                            resort.userBuildingMovePopup.SetSellMessage();
                                            resort.userBuildingMovePopup.Open();
                                            return SimpleSingleton<ResortController.MovingBuildingPopupTouchEventState>.I.SetInitParam(m_beforePos, m_afterPos);
                                        }
                                    case "BtnUserBuildingPut":
                                        {
                                            if (Singleton<ServerDataManager>.I.userBuildings.Count == 1)
                                            {
                                                Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("BUILDING_NOT_HOUSE"));
                                                return null;
                                            }

                                            resort.ShowMenuBuild("false");

                                            resort.userBuildingMovePopup.SetHouseMessage(resort.selectUserBuilding);
                                            resort.userBuildingMovePopup.Open();
                                            return SimpleSingleton<ResortController.MovingBuildingPopupTouchEventState>.I.SetInitParam(m_beforePos, m_afterPos);
                                        }
                                    case "BtnBuildingArrow":
                                        {
                                            // Arrow names have the form "BtnBuildingArrow_<pos>".
                                            // A position of 0, or the current candidate, falls
                                            // through to break, and the method then returns null.
                                            int pos = int.Parse(buttonCategory[1]);
                                            if (pos != 0)
                                            {
                                                if (m_afterPos != pos)
                                                {
                                                    SetAfterPos(resort, pos);
                                                    return OnTapBtnBuildingArrow(resort);
                                                }
                                            }
                                            break;
                                        }
                                    default:
                                        {
                                            if (isMove() == false)
                                            {
                                                break;
                                            }

                                            // Only the four cursor buttons set pos, each to the
                                            // nearest slot in its direction. Any other button name
                                            // leaves pos at -1, which the check further down
                                            // skips.
                                            int pos = -1;
                                            switch (button.btnName)
                                            {
                                                case "BtnBuildingCursorTop":
                                                    pos = resort.resortManager.resortBgView.GetNearPos(resort.movingBuildingView.transform, m_buildingPositionMap, ResortBgView.NearPosKind.Top);
                                                    break;
                                                case "BtnBuildingCursorLeft":
                                                    pos = resort.resortManager.resortBgView.GetNearPos(resort.movingBuildingView.transform, m_buildingPositionMap, ResortBgView.NearPosKind.Left);
                                                    break;
                                                case "BtnBuildingCursorRight":
                                                    pos = resort.resortManager.resortBgView.GetNearPos(resort.movingBuildingView.transform, m_buildingPositionMap, ResortBgView.NearPosKind.Right);
                                                    break;
                                                case "BtnBuildingCursorBottom":
                                                    pos = resort.resortManager.resortBgView.GetNearPos(resort.movingBuildingView.transform, m_buildingPositionMap, ResortBgView.NearPosKind.Bottom);
                                                    break;
                                            }

                                            // If the slot belongs to no partition, it is looked up
                                            // among each partition's decoration positions. The
                                            // first partition that lists it wins.
                                            int afterPartitionId = Singleton<CasinoApp>.I.GetPartitionId(pos);
                                            if (afterPartitionId == -1)
                                            {
                                                bool isExit = false;
                                                foreach (Partition prt in Singleton<CasinoApp>.I.partitions)
                                                {
                                                    foreach (int decorationPos in prt.decorationPoses)
                                                    {
                                                        if (decorationPos == pos)
                                                        {
                                                            afterPartitionId = prt.id;
                                                            isExit = true;
                                                            break;
                                                        }
                                                    }
                                                    if (isExit == true)
                                                    {
                                                        break;
                                                    }
                                                }
                                            }

                                            // Until the end-of-tutorial record exists, only
                                            // partitions 1 and 104 accept the building. After
                                            // that, a partition that is found but not Open rejects
                                            // it, and an unknown partition id is let through.
                                            if (Singleton<ServerDataManager>.I.ExistUserTutorial((int)Singleton<TutorialManager>.I.GetEndTutorialId()) == false)
                                            {
                                                if (afterPartitionId != 1 && afterPartitionId != 104)
                                                {
                                                    return null;
                                                }
                                            }
                                            else
                                            {
                                                Partition partition = Singleton<CasinoApp>.I.GetPartition(afterPartitionId);
                                                if (partition != null && partition.state != Partition.State.Open)
                                                {
                                                    return null;
                                                }
                                            }

                                            if (pos != -1)
                                            {
                                                if (pos != m_afterPos)
                                                {
                                                    Singleton<SoundManager>.I.PlaySound(SoundId.CursorMove, false, false, 1.0f);

                                                    SetAfterPos(resort, pos);

                                                    resort.SetMovingUserBuildingPos(pos, true, false, true);

                                                    OnTapBtnBuildingCursor(resort);

                                                    resort.ActiveUserBuildingsAlphaWithoutSelectedView(m_buildingPositionMap, m_afterPos);
                                                }
                                            }
                                            break;
                                        }
                                }

                                // Any release with a button hit returns here, so a button tap
                                // never also counts as a ground tap.
                                return null;
                            }

                            if (isMove() == false)
                            {
                                return null;
                            }

                            Vector3 pos2 = Input.mousePosition;
                            // A release within 6 pixels of the press counts as a tap on the
                            // ground. For example, a press at (100, 100) and a release at (103,
                            // 104) are 5 pixels apart, so that is a tap. Longer movements are
                            // treated as camera pans and do not move the building.
                            if (Vector3.Magnitude(pos2 - m_startTouchPos) < 6.0f)
                            {
                                resort.MovingCameraByOutsideBuildingGhost(m_startViewportTouchPos);

                                int pos = resort.resortManager.GetPosFromScreenPoint(m_buildingPositionMap, Input.mousePosition, 0.0f, 0.0f, 0.0f);
                                // A position of 0 means no slot lies under the pointer.
                                if (pos == 0)
                                {
                                    return null;
                                }

                                int afterPartitionId = Singleton<CasinoApp>.I.GetPartitionId(pos);
                                if (afterPartitionId == -1)
                                {
                                    bool isExit = false;
                                    foreach (Partition prt in Singleton<CasinoApp>.I.partitions)
                                    {
                                        foreach (int decorationPos in prt.decorationPoses)
                                        {
                                            if (decorationPos == pos)
                                            {
                                                afterPartitionId = prt.id;
                                                isExit = true;
                                                break;
                                            }
                                        }
                                        if (isExit == true)
                                        {
                                            break;
                                        }
                                    }
                                }

                                if (Singleton<ServerDataManager>.I.ExistUserTutorial((int)Singleton<TutorialManager>.I.GetEndTutorialId()) == false)
                                {
                                    if (afterPartitionId != 1 && afterPartitionId != 104)
                                    {
                                        return null;
                                    }
                                }
                                else
                                {
                                    Partition partition = Singleton<CasinoApp>.I.GetPartition(afterPartitionId);
                                    if (partition != null && partition.state != Partition.State.Open)
                                    {
                                        return null;
                                    }
                                }

                                // Tapping the slot the building already targets changes nothing
                                // and plays no sound.
                                if (m_afterPos != pos)
                                {
                                    Singleton<SoundManager>.I.PlaySound(SoundId.CursorMove, false, false, 1.0f);

                                    SetAfterPos(resort, pos);

                                    OnTapBuildingPos(resort);

                                    resort.ActiveUserBuildingsAlphaWithoutSelectedView(m_buildingPositionMap, m_afterPos);
                                }
                            }


                            return null;
                        }
                    }
                    break;
                case State.DraggableBuilding:
                    {
                        if (isMove() == false)
                        {
                            return null;
                        }

                        // While the press is held, the shadow follows the pointer and the camera
                        // scrolls near the edges. The slot is looked up with the shadow root's
                        // local offset subtracted, not at the raw pointer position.
                        if (Input.GetMouseButton(0))
                        {
                            resort.SetBuildingShadowPosition(Input.mousePosition);
                            resort.MovingCameraByOutsideBuildingGhost(m_startViewportTouchPos);

                            int pos = resort.resortManager.GetPosFromScreenPoint(m_buildingPositionMap, Input.mousePosition, -resort.buildingShadowRoot.transform.localPosition.x,
                                                                                                                                            -resort.buildingShadowRoot.transform.localPosition.y,
                                                                                                                                            -resort.buildingShadowRoot.transform.localPosition.z);

                            // Skipped when there is no slot under the point or it is the same
                            // slot, so the sound and the hooks fire once per slot change.
                            if (pos == 0 || m_afterPos == pos)
                            {
                                return null;
                            }

                            int afterPartitionId = Singleton<CasinoApp>.I.GetPartitionId(pos);
                            if (afterPartitionId == -1)
                            {
                                bool isExit = false;
                                foreach (Partition prt in Singleton<CasinoApp>.I.partitions)
                                {
                                    foreach (int decorationPos in prt.decorationPoses)
                                    {
                                        if (decorationPos == pos)
                                        {
                                            afterPartitionId = prt.id;
                                            isExit = true;
                                            break;
                                        }
                                    }
                                    if (isExit == true)
                                    {
                                        break;
                                    }
                                }
                            }

                            if (Singleton<ServerDataManager>.I.ExistUserTutorial((int)Singleton<TutorialManager>.I.GetEndTutorialId()) == false)
                            {
                                if (afterPartitionId != 1 && afterPartitionId != 104)
                                {
                                    return null;
                                }
                            }
                            else
                            {
                                Partition partition = Singleton<CasinoApp>.I.GetPartition(afterPartitionId);
                                if (partition != null && partition.state != Partition.State.Open)
                                {
                                    return null;
                                }
                            }

                            Singleton<SoundManager>.I.PlaySound(SoundId.CursorMove, false, false, 1.0f);

                            SetAfterPos(resort, pos);

                            OnTapBuildingBySwipe(resort);

                            resort.ActiveUserBuildingsAlphaWithoutSelectedView(m_buildingPositionMap, m_afterPos);
                        }

                        if (Input.GetMouseButtonUp(0))
                        {
                            // On release, the camera centers on the chosen slot's transform. The
                            // dictionary lookup requires m_afterPos to be one of its keys.
                            Transform buildingTransform = m_buildingPositionMap[m_afterPos];

                            // Positions from 90000 to 99999 use the Sky focus point. All other
                            // positions use Low.
                            bool isSkyEntrance = m_afterPos >= 90000 && m_afterPos < 100000;
                            if (isSkyEntrance == false)
                            {
                                resort.fieldCamera.FocusResortPosition(buildingTransform.position, 0.5f, 0.5f, null, ResortFieldCamera.FocusPoint.Low, false, 2.0f, -1.0f);
                            }
                            else
                            {
                                resort.fieldCamera.FocusResortPosition(buildingTransform.position, 0.5f, 0.5f, null, ResortFieldCamera.FocusPoint.Sky, false, 2.0f, -1.0f);
                            }

                            resort.RefreshMovingCursorActive(resort.movingBuildingView.transform);
                            // Dropping the building returns to tap mode until the next press
                            // starts on the image again.
                            m_state = State.NoDraggableBuilding;
                        }
                    }
                    break;
            }
            return null;
        }

        /// <summary>
        /// Every change to the candidate slot goes through here, so the subclass's button refresh
        /// always matches m_afterPos.
        /// </summary>
        private void SetAfterPos(ResortController resort, int afterPos)
        {
            m_afterPos = afterPos;
            RefreshButtonChange(resort);
        }

        /// <summary>
        /// Resets to tap mode, then gives up early when the press hits a 2D UI button or a layer-28
        /// object, so neither a drag nor a camera move begins. In those cases m_startTouchPos keeps
        /// its earlier value.
        /// </summary>
        protected void OnMouseButtonDown(ResortController resort)
        {
            m_state = State.NoDraggableBuilding;

            if (ButtonManager.I.Raycast(Input.mousePosition, resort.cam2dUI) != null)
            {
                return;
            }

            if (ButtonManager.I.Raycast(Input.mousePosition, resort.cam3dRay, 1 << 28) != null)
            {
                return;
            }

            m_startTouchPos = Input.mousePosition;

            Ray rayFromCamera = resort.cam3dRay.ScreenPointToRay(Input.mousePosition);
            // All layer-9 hits are scanned, and only the current moving building image starts a
            // drag, so overlapping buildings in front of it do not block the drag.
            RaycastHit[] hitAll = Physics.RaycastAll(rayFromCamera.origin, rayFromCamera.direction, Mathf.Infinity, 1 << 9);
            foreach (RaycastHit hit in hitAll)
            {
                if (hit.collider.gameObject != resort.m_movingUserBuildingImage)
                {
                    continue;
                }

                m_state = State.DraggableBuilding;

                resort.ShowBuildingShadow(hit.collider.gameObject);

                resort.HideUserBuildingButtonsView();

                // The cursor goes on the view at the original slot, m_beforePos.
                resort.ActiveCursor(resort.GetUserBuildingViewByPos(m_beforePos));

                // Stores the shadow's viewport position, not the finger's, as the reference for
                // edge-scrolling.
                m_startViewportTouchPos = resort.cam3dRay.WorldToViewportPoint(resort.buildingShadow.transform.position);
                return;
            }
            // Reached only when the press missed the moving building, so the camera handles the
            // press instead.
            resort.fieldCamera.HandleEvent();
        }

        public TouchEventState UnsetSelect(ResortController resort)
        {
            return null;
        }
    }

    private partial class MovingBuildingTouchEventState : MovingBuildingTouchEventStateAbstract<MovingBuildingTouchEventState>
    {
        protected bool isDisablePut = false;

        /// <summary>
        /// The full button set used while moving, including Put. The tutorial and building lists
        /// below leave Put out.
        /// </summary>
        private UserBuildingButton[] m_userBuildingButtons = new UserBuildingButton[]
        {
            UserBuildingButton.Put,
            UserBuildingButton.Cancel,
            UserBuildingButton.OK,
        };

        private UserBuildingButton[] m_userBuildingButtonsTutorial = new UserBuildingButton[]
        {
            UserBuildingButton.Cancel,
            UserBuildingButton.OK,
        };

        private UserBuildingButton[] m_userBuildingButtonsBuilding = new UserBuildingButton[]
        {
            UserBuildingButton.Cancel,
            UserBuildingButton.OK,
        };

        /// <summary>
        /// base.Init runs first so the positions are loaded before the change buttons and the alpha
        /// of the other buildings are refreshed from them.
        /// </summary>
        public override TouchEventState Init(ResortController resort)
        {
            base.Init(resort);
            resort.RefreshButtonChangeForMoving(m_beforePos, m_afterPos);
            resort.ActiveUserBuildingsAlphaWithoutSelectedView(m_buildingPositionMap, m_afterPos);

            return this;
        }
    }
}

/*
 * Lazily builds, caches and tears down the resort scene's popups and views from resource prefabs,
 * and routes each frame's touch input either to whichever modal popup is open or to the current
 * touch-event state object. It also works out which building or decoration slots a piece may
 * occupy, and updates the Change/OK buttons, selection light and error text while a piece is
 * placed or moved. The popup getters, the touch routing and the refresh methods all share the
 * controller's cached m_ fields, m_touchEventState and m_movingBuildingView. A chest show/open
 * request pair and a short animator-sync coroutine round it out.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ホテルリゾートシーンのメインコントローラ
/// </summary>
public partial class ResortController : ResortControllerAbstruct, MenuViewListener
{
    /// <summary>
    /// The first read loads the prefab under this transform at the origin and hooks the popup's
    /// open and close to fade the shared mask in and out. Every later read returns the cached
    /// instance without reloading.
    /// </summary>
    public AvatarGetPopup avatarGetPopup { get
    {
        if (m_avatarGetPopup != null) return m_avatarGetPopup;

        // The lines after this dereference m_avatarGetPopup, so they rely on this call having
        // assigned the ref field.
        Util.GetResourceObject<AvatarGetPopup>(ref m_avatarGetPopup, "prefabs/View/Resort/AvatarGetPopup",
                                    transform, Vector3.zero);
        // The handlers are assigned with = rather than +=, so these two delegates replace anything
        // already set on the popup's OnOpen and OnClose.
        m_avatarGetPopup.OnOpen = delegate() {
            m_mask.FadeIn();
        };
        m_avatarGetPopup.OnClose = delegate() {
            m_mask.FadeOut();
        };
        return m_avatarGetPopup;
    } }

    /// <summary>
    /// It checks the cached field rather than the property, so asking never instantiates the
    /// prefab, and a popup that was never created reports false.
    /// </summary>
    public bool IsOpenAvatarGetPopup()
    {
        if (m_avatarGetPopup == null) return false; 
        return m_avatarGetPopup.isOpen;
    }

    /// <summary>
    /// Parented under the 2D NGUI root.
    /// </summary>
    public CharaEventPopup charaEventPopup { get
    {
        if (m_charaEventPopup != null) return m_charaEventPopup;

        Util.GetResourceObject<CharaEventPopup>(ref m_charaEventPopup, "prefabs/View/Resort/CharaEventPopup", 
                                trans2dNGUI, Vector3.zero);
        // The scale is set to zero, so the popup is created collapsed and stays invisible until
        // its scale is changed.
        m_charaEventPopup.transform.localScale = Vector3.zero;
        return m_charaEventPopup;
    } }

    public BusInfoPopup busInfoPopup { get
    {
        if (m_busInfoPopup != null) return m_busInfoPopup;

        // Vector3.back * 300f places it at local (0, 0, -300), offset along negative z from the
        // other NGUI children, which sit at the origin.
        Util.GetResourceObject<BusInfoPopup>(ref m_busInfoPopup, "prefabs/View/Resort/BusInfoPopup",
                                trans2dNGUI, Vector3.back * 300f);
        m_busInfoPopup.transform.localScale = Vector3.one;
        // Init receives the NGUI camera only after the scale has been reset to one.
        m_busInfoPopup.Init(cam2dNGUI);
        return m_busInfoPopup;
    } }

    public PlaneFerryInfoPopup planeFerryInfoPopup { get
    {
        if (m_planeFerryInfoPopup != null) return m_planeFerryInfoPopup;

        // Built the same way as the bus popup: the same -300 z offset, unit scale and Init with
        // the NGUI camera.
        Util.GetResourceObject<PlaneFerryInfoPopup>(ref m_planeFerryInfoPopup, "prefabs/View/Resort/PlaneFerryInfoPopup",
                                trans2dNGUI, Vector3.back * 300f);
        m_planeFerryInfoPopup.transform.localScale = Vector3.one;
        m_planeFerryInfoPopup.Init(cam2dNGUI);
        return m_planeFerryInfoPopup;
    } }

    /// <summary>
    /// This view is private and has a matching destroy method. It is parented to the parent of the
    /// resort manager's 2D camera, not to the NGUI root, and it receives the 3D camera through
    /// SetUserBusInfo.
    /// </summary>
    BusStationView busStationView { get
    {
        if (m_busStationView != null) return m_busStationView;

        Util.GetResourceObject<BusStationView>(ref m_busStationView, "prefabs/View/Resort/BusStationView",
                                resortManager.cam2d.transform.parent, Vector3.zero);
        m_busStationView.transform.localScale = Vector3.one;
        m_busStationView.SetUserBusInfo(resortManager.cam3d);
        return m_busStationView;
    } }

    /// <summary>
    /// Unity's Destroy is deferred to the end of the frame, so the field is nulled explicitly. That
    /// way the getter builds a fresh view on its next read, even within the same frame.
    /// </summary>
    void DestroyBusStationView()
    {
        if (m_busStationView != null) {
            GameObject.Destroy(m_busStationView.gameObject);
            m_busStationView = null;
        }
    }

    /// <summary>
    /// Parented under the parent of the 2D UI camera. Unlike the bus station view, no camera is
    /// passed in after loading.
    /// </summary>
    PlaneFerryPortView planeFerryPortView { get
    {
        if (m_planeFerryPortView != null) return m_planeFerryPortView;

        Util.GetResourceObject<PlaneFerryPortView>(ref m_planeFerryPortView, "prefabs/View/Resort/PlaneFerryPortView",
                                resortManager.cam2dUI.transform.parent, Vector3.zero);
        m_planeFerryPortView.transform.localScale = Vector3.one;
        return m_planeFerryPortView;
    } }

    /// <summary>
    /// Same pattern as DestroyBusStationView: it destroys the object, then clears the cache so the
    /// property recreates the view on demand.
    /// </summary>
    void DestroyPlaneFerryPortView()
    {
        if (m_planeFerryPortView != null) {
            GameObject.Destroy(m_planeFerryPortView.gameObject);
            m_planeFerryPortView = null;
        }
    }

    /// <summary>
    /// Loads the shared popup from the Common prefab folder; Init runs before the scale is set.
    /// </summary>
    public BuildingInfoPopup buildingInfoPopup { get
    {
        if (m_buildingInfoPopup != null) return m_buildingInfoPopup;

        Util.GetResourceObject<BuildingInfoPopup>(ref m_buildingInfoPopup, 
            "prefabs/View/Common/BuildingInfoPopup", trans2dNGUI, Vector3.zero);
        m_buildingInfoPopup.Init(cam2dNGUI);
        m_buildingInfoPopup.transform.localScale = Vector3.one;
        return m_buildingInfoPopup;
    } }

    public SkillBuildingInfoPopup skillBuildingInfoPopup { get {
        if (m_skillBuildingInfoPopup != null)
            return m_skillBuildingInfoPopup;

        Util.GetResourceObject<SkillBuildingInfoPopup>(ref m_skillBuildingInfoPopup,
            "prefabs/View/Common/SkillBuildingInfoPopup", trans2dNGUI, Vector3.zero);
        m_skillBuildingInfoPopup.Init(cam2dNGUI);
        m_skillBuildingInfoPopup.transform.localScale = Vector3.one;
        return m_skillBuildingInfoPopup;
    }}

    public DecorationInfoPopup decorationInfoPopup { get
    {
        if (m_decorationInfoPopup != null)
            return m_decorationInfoPopup;

        Util.GetResourceObject<DecorationInfoPopup>(ref m_decorationInfoPopup,
            "prefabs/View/Common/DecorationInfoPopup", trans2dNGUI, Vector3.zero);
        m_decorationInfoPopup.Init(cam2dNGUI);
        m_decorationInfoPopup.transform.localScale = Vector3.one;
        return m_decorationInfoPopup;
    } }

    /// <summary>
    /// Besides unit scale, the local position is forced back to the origin after loading.
    /// </summary>
    public BonusMoneyPopup bonusMoneyPopup { get {
        if (m_bonusMoneyPopup != null)
            return m_bonusMoneyPopup;

        Util.GetResourceObject<BonusMoneyPopup>(ref m_bonusMoneyPopup,
            "Prefabs/View/Resort/BonusMoneyPopup", trans2dNGUI, Vector3.zero);
        m_bonusMoneyPopup.transform.localScale = Vector3.one;
        m_bonusMoneyPopup.transform.localPosition = Vector3.zero;
        return m_bonusMoneyPopup;
    }}

    public bool IsOpenBonusMoneyPopup()
    {
        if (m_bonusMoneyPopup == null) return false; 
        return m_bonusMoneyPopup.isOpen;
    }

    /// <summary>
    /// A read-only view of the touch state stored in m_beforeTouchEventState.
    /// </summary>
    public ResortController.TouchEventState beforeTouchEventState { get { return m_beforeTouchEventState; } }

    /// <summary>
    /// Loaded under this transform with no position argument, then given unit scale.
    /// </summary>
    public ResortCharaStatusView resortCharaStatusView { get
    {
        if (m_resortCharaStatusView != null) return m_resortCharaStatusView;

        Util.GetResourceObject<ResortCharaStatusView>(ref m_resortCharaStatusView, "prefabs/View/Resort/ResortCharaStatusView",
                                transform);
        m_resortCharaStatusView.transform.localScale = Vector3.one;
        return m_resortCharaStatusView;
    } }

    public bool IsOpenResortCharaStatusView()
    {
        if (m_resortCharaStatusView == null) return false; 
        return m_resortCharaStatusView.isOpen;
    }

    /// <summary>
    /// Created through the list view's own factory, which is passed null and this transform,
    /// instead of through Util.GetResourceObject.
    /// </summary>
    public EventScheduleListView eventScheduleListView { get
    {
        if (m_eventScheduleListView == null) {
            m_eventScheduleListView = EventScheduleListView.CreateEventScheduleListViewItem(null, transform);
        }
        return m_eventScheduleListView;
    } }

    public bool IsOpenEventScheduleListView()
    {
        // The && short-circuit returns false without touching isOpen when the view has not been
        // created.
        return m_eventScheduleListView != null && m_eventScheduleListView.isOpen; 
    }

    /// <summary>
    /// Produces a fresh map of slot id to Transform that the given building can occupy. Large
    /// buildings draw from the large-slot table and all others from the middle table. Slot ids are
    /// split into bands: below 10000 is ground, 10000 to 19999 is beach, and 20000 and above is
    /// sea.
    /// </summary>
    void GetAdaptedBuildingPositionMap(out Dictionary<int, Transform> adaptedBuildingPositionMap, int buildingId)
    {
        adaptedBuildingPositionMap = new Dictionary<int, Transform>();
        Dictionary<int, Transform> posDictSource = resortManager.middleBuildingPositions;
        // Only the Learge width kind switches tables; every other kind keeps the middle-size
        // slots.
        if (BuildingImageView.GetBuildingWidthKind(buildingId) == BuildingImageView.BuildingWidthKind.Learge) {
            posDictSource = resortManager.leargeBuildingPositions;
        }

        Building baseBuilding = Singleton<ServerDataManager>.I.GetBuilding(buildingId);
        // Each slot is tested against each of the building's position types. Because the three key
        // bands do not overlap, a slot matches at most one type. Example: slot 10500 for a
        // building with {Ground, Beach} is added once, through Beach. A position type listed twice
        // would make Add throw on the repeated key.
        foreach (KeyValuePair<int, Transform> pair in posDictSource) {
            foreach (Building.PosType posType in baseBuilding.posTypes) {
                switch (posType) {
                case Building.PosType.Ground:
                    if (pair.Key < 10000)
                        adaptedBuildingPositionMap.Add(pair.Key, pair.Value);
                    break;
                case Building.PosType.Beach:
                    if (10000 <= pair.Key && pair.Key < 20000)
                        adaptedBuildingPositionMap.Add(pair.Key, pair.Value);
                    break;
                case Building.PosType.Sea:
                    if (20000 <= pair.Key)
                        adaptedBuildingPositionMap.Add(pair.Key, pair.Value);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// The decoration version does no key-band filtering. Each position type the decoration allows
    /// maps to its own slot table in the resort manager, and the result is the union of those
    /// tables. Example: {Beach, Sea} yields every beach slot plus every sea slot.
    /// </summary>
    void GetAdaptedDecorationBuildingPositionMap(out Dictionary<int, Transform> adaptedBuildingPositionMap, int buildingId)
    {
        adaptedBuildingPositionMap = new Dictionary<int, Transform>();
        // Decorations are looked up through CasinoApp, while buildings use ServerDataManager.
        Decoration baseBuilding = Singleton<CasinoApp>.I.GetDecoration(buildingId);
        // Dictionary.Add throws if two of the chosen tables share a key or a position type
        // repeats, so the tables' ids must be disjoint.
        foreach (Decoration.PosType posType in baseBuilding.posTypes) {
            switch (posType) {
            case Decoration.PosType.Ground:
                foreach (KeyValuePair<int, Transform> pair in resortManager.landDecoBuildingPositions) {
                    adaptedBuildingPositionMap.Add(pair.Key, pair.Value);
                }
                break;
            case Decoration.PosType.Beach:
                foreach (KeyValuePair<int, Transform> pair in resortManager.beachDecoBuildingPositions) {
                    adaptedBuildingPositionMap.Add(pair.Key, pair.Value);
                }
                break;
            case Decoration.PosType.Sea:
                foreach (KeyValuePair<int, Transform> pair in resortManager.seaDecoBuildingPositions) {
                    adaptedBuildingPositionMap.Add(pair.Key, pair.Value);
                }
                break;
            case Decoration.PosType.SeaMove:
                foreach (KeyValuePair<int, Transform> pair in resortManager.seaMoveDecoBuildingPositions) {
                    adaptedBuildingPositionMap.Add(pair.Key, pair.Value);
                }
                break;
            case Decoration.PosType.SeaDeep:
                foreach (KeyValuePair<int, Transform> pair in resortManager.seaDeepDecoBuildingPositions) {
                    adaptedBuildingPositionMap.Add(pair.Key, pair.Value);
                }
                break;
            case Decoration.PosType.Sky:
                foreach (KeyValuePair<int, Transform> pair in resortManager.skyDecoBuildingPositions) {
                    adaptedBuildingPositionMap.Add(pair.Key, pair.Value);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Input is handled in strict priority order. While a building is loading, nothing is handled.
    /// Otherwise the level-up popup, the personal achievement popup, the avatar popup and the web
    /// view each take the whole touch in turn and return, so lower layers never see it. The state
    /// machine runs only when none of these is open.
    /// </summary>
    public override void HandleTouchEvent()
    {
        if (this.loadingBuilding) return;

        if (this.IsOpenLevelupPopup())                     { HandleTouchEventLevelup();                      return; }
        if (this.IsOpenPersonAchievementPopup())           { HandleTouchEventPersonAchievement();            return; }
        if (this.IsOpenAvatarGetPopup())                   { this.avatarGetPopup.HandleTouchEvent();         return; }
        if (WebViewPopup.isOpen)                           { Singleton<WebViewPopup>.I.HandleTouchEvent();   return; }
        // With no current state there is nothing to dispatch to, so this also skips the camera
        // release handling below.
        if (m_touchEventState == null) { return; }

        // On a press, while the map is allowed, a 2D raycast limited to layer 10 (mask 1 << 10)
        // looks for a map button. The button name is cut at '_' and only the first piece is
        // compared. For example, "BtnResortMap_Open" gives "BtnResortMap".
        if (m_touchEventState.IsMapEnabled() &&
            Input.GetMouseButtonDown(0) &&
            ButtonManager.I.Raycast(Input.mousePosition, cam2d, 1 << 10) != null) {
            Button btn = ButtonManager.I.hitButton;
            if (btn != null) {
                string[] s = btn.btnName.Split(new char[]{'_'});
                if (s[0] == "BtnResortMap") {
                    // It switches to the map state, which is handed the current state to cache,
                    // and it returns before the current state handles this frame.
                    m_touchEventState = ResortController.MapTouchEventState.I.SetCachedTouchEventState(m_touchEventState);
                    return;
                }
            }
        }
        // Every release is passed to the field camera before the state's own handler runs.
        if (Input.GetMouseButtonUp(0)) {
            fieldCamera.HandleEvent();
        }

        // A state returns its successor, or null to stay. On a change, the old state is terminated
        // before the field is reassigned and the new state is initialised, so Init already sees
        // itself as current. Returning the same instance would terminate and re-initialise it.
        ResortController.TouchEventState state = m_touchEventState.HandleTouchEvent(this);
        if (state != null) {
            m_touchEventState.Terminate(this);
            m_touchEventState = state;
            m_touchEventState.Init(this);
        }
    }

    /// <summary>
    /// Multi-touch frames are ignored. A press raycasts with the level-up camera against layer 24
    /// only. A release acts on ButtonManager's hitButton without raycasting again.
    /// </summary>
    void HandleTouchEventLevelup()
    {
		if (Input.touchCount > 1) { return; }
        if (Input.GetMouseButtonDown(0)) {
            ButtonManager.I.Raycast(Input.mousePosition, cameraLevelup, 1 << 24);
        }
        if (Input.GetMouseButtonUp(0)) {
            Button btn = ButtonManager.I.hitButton;
            if (btn != null) {
                switch (btn.btnName) {
                case "BtnOK":
                    // The first OK shows the chip exchange when the popup has one to show. The
                    // next OK closes the effect. Only when no queued level-ups remain (Count <= 0)
                    // does it start the level-up tutorial and reapply the head-office level.
                    if (levelupPopup.IsDispExchangeChip()) {
                        levelupPopup.DispExchangeChip();
                    } else {
                        levelupFlag = false;
                        levelupPopup.CloseLevelupEffect();
                        if (m_levelupLevel.Count <= 0) {
                            StartTutorialLevelup();
                            SetHeadOfficeLevel(Singleton<ServerDataManager>.I.user, false);
                        }
                    }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Same press/release split as the level-up handler, but the raycast uses the NGUI camera with
    /// no layer mask.
    /// </summary>
    void HandleTouchEventPersonAchievement()
    {
		if (Input.touchCount > 1) { return; }
        if (Input.GetMouseButtonDown(0)) {
            ButtonManager.I.Raycast(Input.mousePosition, cam2dNGUI);
        }
        if (Input.GetMouseButtonUp(0)) {
            Button btn = ButtonManager.I.hitButton;
            if (btn != null) {
                switch (btn.btnName) {
                case "BtnOK":
                    // When the achievement carries no reward, OK closes it and refreshes the
                    // screen. Otherwise OK swaps the frame for the reward popup and leaves the
                    // achievement popup open, so the later BtnAccept path does the closing.
                    if (personAchievementPopup.reward == null) {
                        personAchievementPopup.Close(); 
                        CheckUserPresent();
                        Refresh();
                        StartTutorialPersonAchievement(personAchievementPopup.m_totalGuest); //チュートリアル用処理
                    } else {
                        personAchievementPopup.CloseFrame();
                        personAchievementPopup.OpenRewardPopup();
                    }
                    break; 
                case "BtnAccept":
                    // Unlike the no-reward OK path, accepting a reward also calls UpdateUserStatus
                    // before the refresh. m_totalGuest is still read from the popup after Close.
                    personAchievementPopup.Close(); 
                    CheckUserPresent();
                    UpdateUserStatus();
                    Refresh();
                    StartTutorialPersonAchievement(personAchievementPopup.m_totalGuest); //チュートリアル用処理
                    break; 
                }
            }
        }
    }

    /// <summary>
    /// Used when a new building is dropped on a slot. An occupied or closed slot turns the light
    /// red, disables OK and shows the not-buildable warning. A free slot turns it yellow and
    /// enables OK. Change is disabled in both cases, since a new building cannot swap.
    /// </summary>
    public void RefreshButtonChangeForBuilding(int pos)
    {
        BuildingViewAbstract.SelectingLightColor selectingLightColor = BuildingViewAbstract.SelectingLightColor.Yellow;
        if (Singleton<ServerDataManager>.I.ExistsUserBuildingPos(pos) || Singleton<CasinoApp>.I.IsClosedBuildingPos(pos)) {
            userBuildingButtonsView.DeactiveBtnChange();
            userBuildingButtonsView.DeactiveBtnOk();
            selectingLightColor = BuildingViewAbstract.SelectingLightColor.Red;
        } else {
            userBuildingButtonsView.DeactiveBtnChange();
            userBuildingButtonsView.ActiveBtnOk();
            selectingLightColor = BuildingViewAbstract.SelectingLightColor.Yellow;
        }

        // The implicit bool test on the Unity object is false both for null and for a destroyed
        // view.
        if (m_movingBuildingView) {
            m_movingBuildingView.SetSelectingLightColor(selectingLightColor);
            if (selectingLightColor == BuildingViewAbstract.SelectingLightColor.Red)
                m_movingBuildingView.SetErrorText(Util.GetString("RESORT_WARNING_NOT_BUILDING"));
            else
                m_movingBuildingView.SetErrorText(string.Empty);
        }
    }

    /// <summary>
    /// Used while moving an existing building. Staying put, or afterPos of -1, disables both
    /// buttons with a yellow light and no error text. A free target enables OK, and a closed target
    /// is red.
    /// </summary>
    public void RefreshButtonChangeForMoving(int beforePos, int afterPos)
    {
        var selectingLightColor = BuildingViewAbstract.SelectingLightColor.Yellow;
        if (beforePos == afterPos || afterPos == -1) {
            userBuildingButtonsView.DeactiveBtnChange();
            userBuildingButtonsView.DeactiveBtnOk();
            if (m_movingBuildingView && m_movingBuildingView.userBuildingView != null) {
                m_movingBuildingView.SetSelectingLightColor(selectingLightColor);
                m_movingBuildingView.SetErrorText(string.Empty);
            }
            return;
        }

        // Dropping onto another building offers a swap only when both have the same width kind and
        // each accepts the other's partition type. Example: a ground building at 5 onto a beach
        // building at 7 needs the first to allow Beach and the second to allow Ground.
        if (Singleton<ServerDataManager>.I.ExistsUserBuildingPos(afterPos)) {
            // beforePos must hold a user building, because its lookup is dereferenced directly.
            Building baseBuilding     = Singleton<ServerDataManager>.I.GetUserBuildingByPos(beforePos).building;
            UserBuilding userBuilding = Singleton<ServerDataManager>.I.GetUserBuildingByPos(afterPos);
            Building overlappedBuildingBase = (userBuilding != null) ? userBuilding.building : null; 
            var baseBuildingPosType = Singleton<CasinoApp>.I.GetPartitionPosType(beforePos);
            var overlappedPosType   = Singleton<CasinoApp>.I.GetPartitionPosType(afterPos);
            if (baseBuilding.widthKind == overlappedBuildingBase.widthKind &&
                    baseBuilding.ContainsPosType(overlappedPosType) &&
                    overlappedBuildingBase.ContainsPosType(baseBuildingPosType)) {

                // On a valid swap only Change is enabled; OK is left in whatever state it already
                // had.
                userBuildingButtonsView.ActiveBtnChange();
                selectingLightColor = BuildingViewAbstract.SelectingLightColor.Yellow;
            } else {
                userBuildingButtonsView.DeactiveBtnChange();
                userBuildingButtonsView.DeactiveBtnOk();
                selectingLightColor = BuildingViewAbstract.SelectingLightColor.Red;
            }
        } else if (Singleton<CasinoApp>.I.IsClosedBuildingPos(afterPos)) {
            userBuildingButtonsView.DeactiveBtnChange();
            userBuildingButtonsView.DeactiveBtnOk();
            selectingLightColor = BuildingViewAbstract.SelectingLightColor.Red;
        } else {
            userBuildingButtonsView.DeactiveBtnChange();
            userBuildingButtonsView.ActiveBtnOk();
            selectingLightColor = BuildingViewAbstract.SelectingLightColor.Yellow;
        }

        if (m_movingBuildingView) {
            m_movingBuildingView.SetSelectingLightColor(selectingLightColor);
            // Every kind gets the light colour, but only a UserBuildingView also gets the warning
            // text.
            switch (m_movingBuildingView.kind) {
            case BuildingViewAbstract.Kind.UserBuildingView:
                if (selectingLightColor == BuildingViewAbstract.SelectingLightColor.Red)
                    m_movingBuildingView.SetErrorText(Util.GetString("RESORT_WARNING_NOT_BUILDING"));
                else
                    m_movingBuildingView.SetErrorText(string.Empty);
                break;
            }
        }
    }

    /// <summary>
    /// This is the decoration counterpart of RefreshButtonChangeForBuilding. Red means the exact
    /// slot, or its partition, already holds a decoration; a closed slot is not checked here.
    /// </summary>
    public void RefreshButtonChangeForDecorationBuilding(int pos)
    {
        var lightType = BuildingViewAbstract.SelectingLightColor.Yellow;
        if (Singleton<CasinoApp>.I.ExistsUserDecorationPos(pos) ||
            Singleton<CasinoApp>.I.ExistsUserDecorationPosInPartition(pos)) {
            userBuildingButtonsView.DeactiveBtnChange();
            userBuildingButtonsView.DeactiveBtnOk();
            lightType = BuildingViewAbstract.SelectingLightColor.Red;
        } else {
            userBuildingButtonsView.DeactiveBtnChange();
            userBuildingButtonsView.ActiveBtnOk();
            lightType = BuildingViewAbstract.SelectingLightColor.Yellow;
        }

        if (m_movingBuildingView) {
            m_movingBuildingView.SetSelectingLightColor(lightType);
            if (lightType == BuildingViewAbstract.SelectingLightColor.Red)
                m_movingBuildingView.SetErrorText(Util.GetString("RESORT_WARNING_NOT_DECORATION"));
            else
                m_movingBuildingView.SetErrorText(string.Empty);
        }
    }

    /// <summary>
    /// Used while moving a decoration. If it stays in place, or pos is -1, OK is enabled only when
    /// the direction changed, so rotating in place still counts as an edit. Example: Left to Right
    /// at the same slot enables OK, while Left to Left disables it.
    /// </summary>
    public void RefreshButtonChangeForDecorationMoving(int beforePos, int pos, BuildingViewAbstract.Direction beforeDirection, BuildingViewAbstract.Direction afterDirection)
    {
        var lightType = BuildingViewAbstract.SelectingLightColor.Yellow;
        if (beforePos == pos || pos == -1) {
            userBuildingButtonsView.DeactiveBtnChange();
            if (beforeDirection == afterDirection) {
                userBuildingButtonsView.DeactiveBtnOk();
            } else {
                userBuildingButtonsView.ActiveBtnOk();
            }

            if (m_movingBuildingView) {
                m_movingBuildingView.SetSelectingLightColor(lightType);
                m_movingBuildingView.SetErrorText(string.Empty);
            }
            return;
        }

        // The exact-slot test comes before the partition test. A decoration sitting exactly on the
        // target therefore offers a swap through Change, with OK left untouched, rather than
        // turning red.
        if (Singleton<CasinoApp>.I.ExistsUserDecorationPos(pos)) {
            userBuildingButtonsView.ActiveBtnChange();
            lightType = BuildingViewAbstract.SelectingLightColor.Yellow;
        } else if (Singleton<CasinoApp>.I.ExistsUserDecorationPosInPartition(pos)) {
            userBuildingButtonsView.DeactiveBtnChange();
            userBuildingButtonsView.DeactiveBtnOk();
            lightType = BuildingViewAbstract.SelectingLightColor.Red;
        } else {
            userBuildingButtonsView.DeactiveBtnChange();
            userBuildingButtonsView.ActiveBtnOk();
            lightType = BuildingViewAbstract.SelectingLightColor.Yellow;
        }

        if (m_movingBuildingView) {
            m_movingBuildingView.SetSelectingLightColor(lightType);
            if (lightType == BuildingViewAbstract.SelectingLightColor.Red)
                m_movingBuildingView.SetErrorText(Util.GetString("RESORT_WARNING_NOT_DECORATION"));
            else
                m_movingBuildingView.SetErrorText(string.Empty);
        }
    }

	/// <summary>
	/// The camera is aimed at the partition's position before the background highlights it.
	/// </summary>
	public void ActiveSelectedPartition(int partitionId)
	{
        fieldCamera.FocusResortPosition(resortManager.resortBgView.GetPartitionPos(partitionId), 0.5f, 0.5f, null,
                                        ResortFieldCamera.FocusPoint.Low, false, 2f);

		resortManager.resortBgView.ActiveSelectedPartition(partitionId);
	}

	public void DeactiveSelectedPartition()
	{
		resortManager.resortBgView.DeactiveSelectedPartition();
	}

    /// <summary>
    /// OnAccept is added with +=, but the handler is attached only when the view is first created.
    /// Each accept then refreshes the present badge, the user data and the gold display.
    /// </summary>
    public UserPresentListView userPresentView { get
    {
        if (m_userPresentView != null) return m_userPresentView;

        Util.GetResourceObject<UserPresentListView>(ref m_userPresentView, "prefabs/View/Resort/UserPresentList", 
                                trans2dNGUI, Vector3.back * 100f);
        m_userPresentView.SetCamera(cam2dNGUI);
        m_userPresentView.OnAccept += delegate() {
            CheckUserPresent(); UpdateUser(Singleton<ServerDataManager>.I.user);
            userStatusView.SetGold(Singleton<CasinoApp>.I.gold);
        };
        return m_userPresentView;
    } }

    public bool IsOpenPresentListPopup()
    {
        if (m_userPresentView == null) return false;
        return m_userPresentView.isOpen;
    }

    /// <summary>
    /// The present button is shown only once the user has a record for the tutorial that
    /// TutorialManager reports as actually ended, and only when presents are waiting. The count
    /// text is still drawn when the count is zero.
    /// </summary>
    public void CheckUserPresent()
    {
        if (Singleton<ServerDataManager>.I.ExistUserTutorial((int)Singleton<TutorialManager>.I.GetActuallyEndTutorialId())) {
            int presentCount = Singleton<ServerDataManager>.I.presentCount;
            DrawNewPresentCountText(presentCount);
            m_objNoticePresentBtn.SetActive(0 < presentCount);
        } else {
            m_objNoticePresentBtn.SetActive(false);
        }
    }

    public void CheckClearAchievement()
    {
        int clearAchievementCount = Singleton<LocalDataManager>.I.ClearAchievementCount();
        // A count of zero triggers creation and a recount, so the text always reflects the count
        // after CreateClearAchievement has run.
        if (clearAchievementCount == 0) {
            Singleton<LocalDataManager>.I.CreateClearAchievement();
            clearAchievementCount = Singleton<LocalDataManager>.I.ClearAchievementCount();
        }
        DrawClearAchievementText(clearAchievementCount);
    }

    public void ShowTreasure()
    {
        int userId = Singleton<ServerDataManager>.I.user.id; // 他人のホテルを見ていながら上書きされてしまうことをさけるためidはローカル変数
        // The callback acts only when the response has a "treasure" key. It then creates the chest
        // for the captured id and allows the player to tap their own chest. When the key is
        // absent, nothing changes.
        Singleton<NetworkManager>.I.Post("/ajax/treasure/show", null, null, delegate(Dictionary<string, object> res) { 
            if (res.ContainsKey("treasure")) {
                resortManager.CreateTakarabako(userId);
                m_canSelfTreasureTap = true;
            }
        }, null , NetworkManager.RequestOptions.NONE, 1f);
    }

    public void TapSelfTakarabako()
    {
        int userId = Singleton<ServerDataManager>.I.user.id;
        // The request is sent only when the resort manager says this user's chest can be opened.
        if (resortManager.CanOpenTakarabako(userId)) {
            Singleton<NetworkManager>.I.Post("/ajax/treasure/open", null, null, delegate(Dictionary<string, object> dic) {
                Singleton<ServerDataManager>.I.ParseUserPresent(dic); // ユーザプレゼントを更新

                //お断りポップアップに表示するメダルの数を取得
                int medal = 0;
                // The medal count defaults to 0. It is read only when reactionCounts has an entry
                // whose key is the Medal kind's integer value written as decimal text; a value of
                // 2, for example, would be looked up as "2".
                if (dic.ContainsKey("reactionCounts")){
                    Dictionary<string, object> medalMap =
                         dic["reactionCounts"] as Dictionary<string, object>;
                    string key = ((int)ReactionCountKindType.Medal).ToString();
                    if (medalMap.ContainsKey(key)) {
                        medal = Util.ParseInt(medalMap, key);
                    }
                }

                // 宝箱獲得ポップアップを表示
                if (dic.ContainsKey("info")) {
                    // Presents are already parsed before this check. The popup, chest animation
                    // and state switch happen only when "info" is present. The medal count is
                    // handed to the chest state before that state becomes current.
                    SimpleSingleton<ResortController.TakarabakoTouchEventState>.I.SetParams(medal);
                    string takarabakoInfo = dic["info"] as string;
                    takarabakoGetPopup.Init(takarabakoInfo);
                    resortManager.OpenTakarabako(); // 宝箱の開閉
                    StartCoroutine(ShowUserPresentIcon());
                    // This assigns the state directly, bypassing the Terminate/Init swap that
                    // HandleTouchEvent performs.
                    m_touchEventState = ResortController.TakarabakoTouchEventState.I;
                }
            });
        }
    }

    /// <summary>
    /// The present badge is re-checked 1.8 seconds after the chest starts opening instead of
    /// immediately.
    /// </summary>
    IEnumerator ShowUserPresentIcon()
    {
        yield return new WaitForSeconds(1.8f);
        CheckUserPresent();
    }

    public Transform buildingParent { get { return m_buildingParent; } }
    public BuildingViewAbstract movingBuildingView { get { return m_movingBuildingView; } }
    /// <summary>
    /// With no piece being moved this falls back to Middle. Only the Learge width kind maps to the
    /// large slot size.
    /// </summary>
    public ResortBgView.BuildingPosSize movingBuildingPosSize { get
    {
        if (movingBuildingView == null) return ResortBgView.BuildingPosSize.Middle;
        return (movingBuildingView.buildingWidthKind == BuildingImageView.BuildingWidthKind.Learge) ?
                            ResortBgView.BuildingPosSize.Learge : ResortBgView.BuildingPosSize.Middle;
    }}
    public GameObject buildingShadowRoot { get { return m_buildingShadowRoot; } }
    public GameObject buildingShadow { get { return m_buildingShadow; } }
    /// <summary>
    /// A missing shadow counts as hidden. activeSelf reflects only the object's own flag, not
    /// whether its parents are active.
    /// </summary>
    public bool IsShowingBuildingShadow()
    {
        if (m_buildingShadow == null) { return false; }
        return m_buildingShadow.activeSelf;
    }

    #region CheckEditCoroutine

    /// <summary>
    /// For 10 fixed-update steps, each animator in newAnimator replays the current layer-0 state
    /// and normalised time of the animator at the same index in orgAnimator, so the new set follows
    /// the old one. Pairs are matched by index up to the shorter array: 3 originals and 5 new
    /// animators sync the first 3 and leave the last 2 alone. Null entries on either side are
    /// skipped.
    /// </summary>
    IEnumerator startAnim(Animator[] orgAnimator, Animator[] newAnimator)
    {
        if (orgAnimator == null || newAnimator == null) yield break;

        // The pair count is fixed once before the loop, so later changes to the arrays' contents
        // do not change how many pairs are synced.
        int minCount = Mathf.Min(orgAnimator.Length, newAnimator.Length);
        for (int fcnt = 0; fcnt < 10; fcnt++) {
            yield return new WaitForFixedUpdate();
            if (orgAnimator == null || newAnimator == null) yield break;
            for (int numAnim = 0; numAnim < minCount; numAnim++) {
                Animator orgAnim = orgAnimator[numAnim];
                if (orgAnim == null) continue;
                AnimatorStateInfo orgStateInfo = orgAnim.GetCurrentAnimatorStateInfo(0);
                Animator newAnim = newAnimator[numAnim];
                if (newAnim == null) continue;
                newAnim.Play(orgStateInfo.nameHash, 0, orgStateInfo.normalizedTime);
            }
        }
    }
    #endregion CheckEditCoroutine
}

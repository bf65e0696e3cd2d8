/*
 * Implements several touch-input states of the resort controller as singleton objects, where each
 * HandleTouchEvent returns the next state, or null to stay in the current one. Selecting a ferry
 * or airplane lifts it onto a 3D UI layer and shows action buttons from LateUpdate. A release then
 * routes to upgrade, info, put-away or the traffic list, and any other release returns the object
 * to the building layer and falls back to the default state. Put-away is a small state machine
 * driven by callbacks: a server request, a confirmation popup, then Close. The traffic popup state
 * splits button names into an action and an id, and the airport state moves the camera toward the
 * selected object every frame.
 */
using System;
using System.Text;
using UnityEngine;

/// <summary>
/// リゾートのコントローラ
/// </summary>
public partial class ResortController : ResortControllerAbstruct, MenuViewListener
{
    //-------------------------------------------------------------------
    // フェリー選択の状態
    //-------------------------------------------------------------------
    private partial class SelectFerryTouchEventState : SimpleSingleton<SelectFerryTouchEventState>, TouchEventState
    {
        /// <summary>
        /// Put-away sequence: Idle while the buttons are live, WaitSendPutFerry until the server
        /// callback, OpenPopupPutFerry for one frame to show the popup, WaitPopupPutFerry until it
        /// is dismissed, then Close. Every step after Idle is triggered by a callback, and the next
        /// HandleTouchEvent call acts on it.
        /// </summary>
        enum State
        {
            Idle,
            WaitSendPutFerry,
            OpenPopupPutFerry,
            WaitPopupPutFerry,
            Close,
        }

        // タッチイベント処理
        public TouchEventState HandleTouchEvent(ResortController resort)
        {
            // A multi-touch frame is ignored and keeps the current state, so a pinch never counts
            // as a selection or a dismissal.
            if (Input.touchCount > 1)
            {
                return null;
            }

            // 非表示フラグがあれば非表示にする
            if (m_deactiveFlag)
            {
                // The flag is cleared first so the teardown runs once. This check comes before the
                // state switch, so it fires in every state, including in the middle of a put-away.
                m_deactiveFlag = false;

                // The teardown matches the dismiss path below: it hides the buttons and the port
                // view, resumes the ferry through PlayFerry, drops depth of field, restores the
                // building layer, fades the mask and sets the 2D UI camera depth back to 4.
                resort.userBuildingButtonsView.Deactive();
                resort.DestroyPlaneFerryPortView();
                resort.PlayFerry(m_obj);
                resort.DeactiveDoF();
                ChangeLayerBuilding(resort);
                resort.Mask.FadeOut();
                resort.cam2dUI.depth = 4;

                return SimpleSingleton<DefaultTouchEventState>.I;
            }

            switch(m_state)
            {
                case State.Idle:
                    // Press frame: a press that lands on a 2D UI button is consumed with no
                    // transition. The decision waits for the release frame, when hitButton is
                    // known.
                    if (Input.GetMouseButtonDown(0) && Singleton<ButtonManager>.I.Raycast(Input.mousePosition, resort.cam2dUI, 1024) != null)
                    {
                        return null;
                    }

                    // ボタンが押された
                    if (Input.GetMouseButtonUp(0))
                    {
                        // Release frame. The branch order matters: an existing user ferry (id
                        // other than -1) gets the building actions, and otherwise only the
                        // traffic-list button is honoured. Every release that matches no case,
                        // including a miss, falls through to the dismiss code.
                        var button = Singleton<ButtonManager>.I.hitButton;

                        // 車作成のボタンがない場合はmissionの押下チェック
                        if (button != null && m_userPlaneFerryId != -1)
                        {
                            // The record is fetched before the button name is checked, but only
                            // the upgrade and info cases use it.
                            var userFerry = Singleton<ServerDataManager>.I.GetUserPlaneFerry(m_userPlaneFerryId);

                            switch (button.btnName)
                            {
                                case "BtnUserBuildingUpgrade":   // アップグレード
                                    // Upgrade hands the record to the upgrade popup and returns
                                    // the default state; this state does not wait for the popup.
                                    resort.userBuildingButtonsView.Deactive();
                                    resort.upgradePopup.Open(userFerry);
                                    ChangeLayerBuilding(resort);
                                    resort.Mask.FadeOut();
                                    resort.cam2dUI.depth = 4;
                                    return SimpleSingleton<DefaultTouchEventState>.I;

                                case "BtnUserBuildingInfo":  // 情報
                                    resort.userBuildingButtonsView.Deactive();
                                    resort.planeFerryInfoPopup.OpenPlaneFerryInfo(userFerry);

                                    // The info popup gets its own touch state. This call passes
                                    // false, while the airplane state passes true for the same
                                    // parameter.
                                    var s = SimpleSingleton<PlaneFerryInfoTouchEventState>.I.SetParams(resort, m_obj, false);

                                    ChangeLayerBuilding(resort);
                                    resort.Mask.FadeOut();
                                    resort.cam2dUI.depth = 4;
                                    return s;

                                case "BtnUserBuildingPut":   // しまう
                                    // The state moves to WaitSendPutFerry before the request is
                                    // sent, so touches in the frames before the callback land in
                                    // the empty WaitSendPutFerry case.
                                    m_state = State.WaitSendPutFerry;
                                    // The callback restores the layers, removes the ferry from the
                                    // ferry manager, refreshes the AI manager and only then
                                    // advances to OpenPopupPutFerry. The popup is shown by the
                                    // next HandleTouchEvent call, not here.
                                    resort.SendPutPlaneFerry(m_userPlaneFerryId, () =>
                                    {
                                        ChangeLayerBuilding(resort);
                                        resort.Mask.FadeOut();
                                        resort.cam2dUI.depth = 4;
                                        resort.resortManager.ferryManager.RemoveFerry(m_userPlaneFerryId);
                                        resort.resortManager.aiManager.Refresh();
                                        m_state = State.OpenPopupPutFerry;
                                    });
                                    return null;        // アニメーションも完了しているためここでは遷移抜ける
                            }
                        }
                        // フェリーでない場合は新規のみの判定
                        else if (button != null)
                        {
                            switch (button.btnName)
                            {
                                // With no user ferry, only the list button leads anywhere: it
                                // plays sound 1, destroys the port view and opens the traffic
                                // popup in ferry mode.
                                case "BtnTrafficListFerry":    // フェリー詳細一覧へ
                                    Singleton<SoundManager>.I.PlaySound(1);
                                    resort.DestroyPlaneFerryPortView();
                                    resort.trafficPopupView.Open(TrafficPopupView.MODE.FERRY);
                                    return SimpleSingleton<TrafficPopupTouchEventState>.I;
                            }
                        }

                        // Dismiss path for every other release: a miss, an unknown button, or a
                        // known button that matched no case.
                        resort.userBuildingButtonsView.Deactive();
                        resort.DestroyPlaneFerryPortView();
                        resort.PlayFerry(m_obj);
                        resort.DeactiveDoF();
                        ChangeLayerBuilding(resort);
                        resort.Mask.FadeOut();
                        resort.cam2dUI.depth = 4;

                        return SimpleSingleton<DefaultTouchEventState>.I;
                    }
                    break;
                case State.WaitSendPutFerry:
                    // Waiting for the server: break reaches the final return null, so input is
                    // ignored until the callback changes the state.
                    break;
                case State.OpenPopupPutFerry:
                    {
                        // The state advances before the popup is requested, so this case runs only
                        // once. The popup callback later moves the state to Close.
                        m_state = State.WaitPopupPutFerry;
                        // The display name is read from the storage record for the same user id
                        // and formatted into the text fetched by Util.GetString.
                        var userFerryStorage = Singleton<ServerDataManager>.I.GetUserPlaneFerryStorage(m_userPlaneFerryId);
                        var ferry = userFerryStorage.planeFerry;
                        Singleton<CommonUIManager>.I.ShowPopup(string.Format(Util.GetString("PUT_AWAY_CAR"), ferry.name), () =>
                        {
                            m_state = State.Close;
                        });
                    }
                    return null;
                case State.WaitPopupPutFerry:
                    return null;     // ポップアップが表示されてからなので、ここでは遷移抜けない
                case State.Close:
                    // Close hides the buttons and the info view and drops depth of field. It
                    // leaves the layers and the mask alone, because the put callback already
                    // restored them.
                    Close(resort);
                    return SimpleSingleton<DefaultTouchEventState>.I;
            }

            return null;
        }

        // 終了時処理
        private void Close(ResortController resort)
        {
            resort.DeactiveDoF();
            resort.userBuildingButtonsView.Deactive();
            resort.userBuildingInfoView.Deactive();
        }

        // 選択解除
        public TouchEventState UnsetSelect(ResortController resort)
        {
            // UnsetSelect returns null in every state shown here, the same value the handlers use
            // to stay where they are.
            return null;
        }
    }

    //-------------------------------------------------------------------
    // 飛行機選択の状態
    //-------------------------------------------------------------------
    private class SelectAirplaneTouchEventState : SimpleSingleton<SelectAirplaneTouchEventState>, TouchEventState
    {
        /// <summary>
        /// Stored in m_userPlaneFerryId when SetParams finds no record. LateUpdate and
        /// HandleTouchEvent compare against the literal -1, so the two values must stay equal.
        /// </summary>
        private const int INVALID_FERRY_ID = -1;

        /// <summary>
        /// User-side id resolved in SetParams. It decides which buttons appear and which record the
        /// server calls use.
        /// </summary>
        private int m_userPlaneFerryId;             // 飛行機
        private GameObject m_obj;                   // 飛行機
        private Vector3 m_cameraPos;                // カメラの固定座標
        /// <summary>
        /// Set by Init and cleared by the first LateUpdate, so the button or port-view setup runs
        /// once per selection.
        /// </summary>
        private bool m_moving;
        /// <summary>
        /// Set by LateUpdate when the plane nears the left edge of the view, and consumed by the
        /// next HandleTouchEvent call.
        /// </summary>
        private bool m_deactiveFlag;                // 非表示フラグ
        /// <summary>
        /// Raw vehicle id passed to SetParams. The lookup that yields m_userPlaneFerryId uses it.
        /// </summary>
        private int m_planeFerryId;
        enum State
        {
            Idle,
            WaitSendPutPlane,
            OpenPopupPutPlane,
            WaitPopupPutPlane,
            Close,
        }

        /// <summary>
        /// When false, LateUpdate shows no action buttons. The traffic popup passes false when it
        /// reselects a plane after an upgrade.
        /// </summary>
        private bool m_showButton = true;
        State m_state = State.Idle;

        // 設定
        public SelectAirplaneTouchEventState SetParams(ResortController resort, GameObject obj, int planeFerryId = -1, bool showButton = true)
        {
            m_obj = obj;
            m_planeFerryId = planeFerryId;
            m_showButton = showButton;
            // The argument is a vehicle record id, and the user-side id is read from the record it
            // resolves to. When no record is found, m_userPlaneFerryId is reset to the invalid
            // id.
            var plane = Singleton<ServerDataManager>.I.GetUserPlaneFerryById(m_planeFerryId);
            if (plane != null)
            {
                m_userPlaneFerryId = plane.id;
            }
            else
            {
                m_userPlaneFerryId = INVALID_FERRY_ID;
            }

            // Only a plane with a user record is lifted onto the 3D UI layer. One without a record
            // keeps its layers and gets the port view in LateUpdate instead.
            if (m_userPlaneFerryId != -1)
            {
                ChangeLayer3DUI(resort);
            }

            return this;
        }

        // 初期化
        public TouchEventState Init(ResortController resort)
        {
            // m_moving arms the one-time setup in LateUpdate. m_state is reset because the
            // singleton keeps whatever state the previous selection left.
            m_moving = true;
            m_cameraPos = resort.fieldCamera.transform.position;
            m_state = State.Idle;

            return this;
        }

        // 終了時処理
        public void Terminate(ResortController resort)
        {
            // Resetting to Idle lets a selection that ended in the middle of a put-away start
            // cleanly the next time.
            m_state = State.Idle;
        }

        // マップがタッチ可能か
        public bool IsMapEnabled()
        {
            return false;
        }

        // レイヤーを指定を変更する
        public void ChangeLayerObject(Transform trans, int layer)
        {
            // The recursion reaches every descendant but not trans itself, so the root keeps its
            // own layer. Example: for root → body → wing, body and wing change and root does not.
            foreach (Transform child in trans)
            {
                child.gameObject.layer = layer;
                ChangeLayerObject(child, layer);
            }
        }

        // 3D UIのレイヤを変更する
        private void ChangeLayer3DUI(ResortController resort)
        {
            // The plane's children go to UI3D and the 3D UI camera depth is raised to 5. Unity
            // draws a camera with higher depth after those with lower depth.
            ChangeLayerObject(m_obj.transform, GameObjectLayer.UI3D);
            resort.resortManager.cam3dUI.depth = 5;

            // The kraken subtree is moved to layer 0. Every KrakenView under it, including
            // inactive ones (the true argument), is paused while the plane is lifted.
            ChangeLayerObject(resort.resortManager.resortBgView.m_krakenRoot, 0);
            var list = resort.resortManager.resortBgView.m_krakenRoot.GetComponentsInChildren<KrakenView>(true);
            foreach (var val in list)
            {
                val.Pause();
            }
        }

        // 建物のレイヤを変更する
        private void ChangeLayerBuilding(ResortController resort)
        {
            // Reverse of ChangeLayer3DUI: the plane's children go back to Building and the 3D UI
            // camera depth drops to -1.
            ChangeLayerObject(m_obj.transform, GameObjectLayer.Building);
            resort.resortManager.cam3dUI.depth = -1;

            // Order matters here. The recursive pass sets every kraken descendant to UI3D, and the
            // Button pass after it overrides only the button objects with Collider3D. Swapping the
            // two would leave the buttons on UI3D.
            ChangeLayerObject(resort.resortManager.resortBgView.m_krakenRoot, GameObjectLayer.UI3D);
            var list = resort.resortManager.resortBgView.m_krakenRoot.GetComponentsInChildren<Button>(true);
            foreach (var val in list)
            {
                val.gameObject.layer = GameObjectLayer.Collider3D;
            }

            // The KrakenViews paused in ChangeLayer3DUI resume here, inactive ones included.
            var list2 = resort.resortManager.resortBgView.m_krakenRoot.GetComponentsInChildren<KrakenView>(true);
            foreach (var val in list2)
            {
                val.Resume();
            }
        }

        // LateUpdate
        public void LateUpdate(ResortController resort)
        {
            if (m_obj == null)
            {
                return;
            }

            // カメラから離れたら非表示にする準備
            var vpos = resort.fieldCamera.camera3d.WorldToViewportPoint(m_obj.transform.position);
            // Viewport x runs from 0 at the left edge to 1 at the right: a plane at x = 0.05 sets
            // the flag, and one at x = 0.5 does not. This check runs every frame before the
            // m_moving test, and nothing here clears the flag if the plane comes back.
            if (vpos.x < 0.1f)
            {
                m_deactiveFlag = true;
            }

            // 移動していない場合は何もしない
            if (!m_moving)
            {
                return;
            }

            // Cleared before the setup, so the rest of the method runs once per Init.
            m_moving = false;

            // 新規施設の場合はNEWポップアップ
            if (m_userPlaneFerryId == -1)
            {
                // No user record: the port view is shown with ferry info and anchored to the
                // plane, instead of action buttons.
                resort.planeFerryPortView.SetUserFerryInfo(resort.resortManager.cam3d);
                resort.planeFerryPortView.SetTarget(m_obj);
            }
            else
            {
                if (m_showButton)
                {
                    // The id came from a successful lookup in SetParams, so the record is read
                    // here without a null check.
                    UserPlaneFerry userPlaneFerry = Singleton<ServerDataManager>.I.GetUserPlaneFerry(m_userPlaneFerryId);

                    UserBuildingButton[] buttons;
                    // The casino-reward check comes first, so a casino reward gets Info and Put
                    // and never Upgrade, even when it is upgradable. Otherwise an upgradable plane
                    // gets Upgrade and Info, and any other plane gets Info alone. Put is offered
                    // only for casino rewards.
                    if (userPlaneFerry.isCasinoReward)
                    {
                        buttons = new UserBuildingButton[]
                        {
                            UserBuildingButton.Info,
                            UserBuildingButton.Put,
                        };
                    }
                    else if (userPlaneFerry.isUpgradable)
                    {
                        buttons = new UserBuildingButton[]
                        {
                            UserBuildingButton.Upgrade,
                            UserBuildingButton.Info,
                        };
                    }
                    else
                    {
                        buttons = new UserBuildingButton[]
                        {
                            UserBuildingButton.Info,
                        };
                    }

                    // 表示
                    resort.userBuildingButtonsView.Active(m_obj, buttons, 0);
                }
            }
        }


        // ハンドルタッチ
        public TouchEventState HandleTouchEvent(ResortController resort)
        {
            if (Input.touchCount > 1)
            {
                return null;
            }

            // 非表示フラグがあれば非表示にする
            if (m_deactiveFlag)
            {
                // Same teardown as in the ferry state, except that PlayAirplane resumes the plane.
                m_deactiveFlag = false;

                resort.userBuildingButtonsView.Deactive();
                resort.DestroyPlaneFerryPortView();
                resort.PlayAirplane(m_obj);
                resort.DeactiveDoF();
                ChangeLayerBuilding(resort);
                resort.Mask.FadeOut();
                resort.cam2dUI.depth = 4;

                return SimpleSingleton<DefaultTouchEventState>.I;
            }

            switch (m_state)
            {
                case State.Idle:
                    if (Input.GetMouseButtonDown(0) && Singleton<ButtonManager>.I.Raycast(Input.mousePosition, resort.cam2dUI, 1024) != null)
                    {
                        return null;
                    }

                    // ボタンが押された
                    if (Input.GetMouseButtonUp(0))
                    {
                        var button = Singleton<ButtonManager>.I.hitButton;

                        // 車作成のボタンがない場合はmissionの押下チェック
                        if (button != null && m_userPlaneFerryId != -1)
                        {
                            var userFerry = Singleton<ServerDataManager>.I.GetUserPlaneFerry(m_userPlaneFerryId);

                            switch (button.btnName)
                            {
                                case "BtnUserBuildingUpgrade":   // アップグレード
                                    resort.userBuildingButtonsView.Deactive();
                                    resort.upgradePopup.Open(userFerry);
                                    ChangeLayerBuilding(resort);
                                    resort.Mask.FadeOut();
                                    resort.cam2dUI.depth = 4;
                                    return SimpleSingleton<DefaultTouchEventState>.I;

                                case "BtnUserBuildingInfo":  // 情報
                                    resort.userBuildingButtonsView.Deactive();
                                    resort.planeFerryInfoPopup.OpenPlaneFerryInfo(userFerry);

                                    // This call passes true where the ferry state passes false;
                                    // otherwise the info branch matches the ferry's.
                                    var s = SimpleSingleton<PlaneFerryInfoTouchEventState>.I.SetParams(resort, m_obj, true);

                                    ChangeLayerBuilding(resort);
                                    resort.Mask.FadeOut();
                                    resort.cam2dUI.depth = 4;
                                    return s;

                                case "BtnUserBuildingPut":   // しまう
                                    // Same put-away machine as in the ferry state. The callback
                                    // deletes the plane through resortBgView.AirplaneDelete and
                                    // does not refresh the AI manager.
                                    m_state = State.WaitSendPutPlane;
                                    resort.SendPutPlaneFerry(m_userPlaneFerryId, () =>
                                    {
                                        ChangeLayerBuilding(resort);
                                        resort.Mask.FadeOut();
                                        resort.cam2dUI.depth = 4;
                                        resort.resortBgView.AirplaneDelete(m_userPlaneFerryId);
                                        m_state = State.OpenPopupPutPlane;
                                    });
                                    return null;        // アニメーションも完了しているためここでは遷移抜ける
                            }
                        }
                        // フェリーでない場合は新規のみの判定
                        else if (button != null)
                        {
                            switch (button.btnName)
                            {
                                case "BtnTrafficListFerry":    // フェリー詳細一覧へ
                                    Singleton<SoundManager>.I.PlaySound(1);
                                    resort.DestroyPlaneFerryPortView();
                                    // Opens the traffic popup in plane mode, although the button
                                    // name matches the one the ferry state uses.
                                    resort.trafficPopupView.Open(TrafficPopupView.MODE.PLANE);
                                    return SimpleSingleton<TrafficPopupTouchEventState>.I;
                            }
                        }

                        resort.userBuildingButtonsView.Deactive();
                        resort.DestroyPlaneFerryPortView();
                        resort.PlayAirplane(m_obj);
                        resort.DeactiveDoF();
                        ChangeLayerBuilding(resort);
                        resort.Mask.FadeOut();
                        resort.cam2dUI.depth = 4;

                        return SimpleSingleton<DefaultTouchEventState>.I;
                    }
                    break;
                case State.WaitSendPutPlane:
                    break;
                case State.OpenPopupPutPlane:
                    {
                        // Runs once: the state moves to WaitPopupPutPlane before the popup is
                        // shown, and the popup callback sets Close.
                        m_state = State.WaitPopupPutPlane;
                        var userFerryStorage = Singleton<ServerDataManager>.I.GetUserPlaneFerryStorage(m_userPlaneFerryId);
                        var plane = userFerryStorage.planeFerry;
                        Singleton<CommonUIManager>.I.ShowPopup(string.Format(Util.GetString("PUT_AWAY_CAR"), plane.name), () =>
                        {
                            m_state = State.Close;
                        });
                    }
                    return null;
                    case State.WaitPopupPutPlane:
                    return null; // ポップアップが表示されてからなので、ここでは遷移抜けない
                case State.Close:
                    Close(resort);
                    return SimpleSingleton<DefaultTouchEventState>.I;
            }

            return null;
        }

        // 終了時処理
        private void Close(ResortController resort)
        {
            resort.DeactiveDoF();
            resort.userBuildingButtonsView.Deactive();
            resort.userBuildingInfoView.Deactive();
        }

        // 選択解除
        public TouchEventState UnsetSelect(ResortController resort)
        {
            return null;
        }
    }

    //-------------------------------------------------------------------
    // バスかフェリー購入ポップアップ表示中
    //-------------------------------------------------------------------
    private class TrafficPopupTouchEventState : SimpleSingleton<TrafficPopupTouchEventState>, TouchEventState
    {
        // 初期化
        public TouchEventState Init(ResortController resort)
        {
            return this;
        }

        // 終了時処理
        public void Terminate(ResortController resort)
        {

        }

        // マップがタッチ可能か
        public bool IsMapEnabled()
        {
            return false;
        }

        // LateUpdate
        public void LateUpdate(ResortController resort)
        {
        }


        // ハンドルタッチ
        public TouchEventState HandleTouchEvent(ResortController resort)
        {
            if (Input.touchCount > 1)
            {
                return null;
            }

            // ポップアップ表示中
            if (resort.IsOpenUpgradePopup())
            {
                // While the upgrade popup is open it receives the touches. A false result with
                // SubmitAction None keeps this state.
                if (!resort.upgradePopup.HandleTouchEvent(resort))
                {
                    if (resort.upgradePopup.submitAction == UpgradePopup.SubmitAction.None)
                    {
                        return null;
                    }

                    // After a submit, the traffic popup closes and the controller's state field is
                    // set to the default state directly. Every null returned below leaves that
                    // assignment in place.
                    resort.trafficPopupView.Close();
                    resort.m_touchEventState = SimpleSingleton<DefaultTouchEventState>.I;

                    if (resort.upgradePopup.submitAction == UpgradePopup.SubmitAction.UpgradeUserBus)
                    {
                        // An upgraded bus is reselected through its car view, with false passed
                        // for both trailing flags.
                        var view = resort.resortManager.carManager.GetCarView(resort.upgradePopup.targetId);
                        if (view != null)
                        {
                            return SimpleSingleton<SelectBusTouchEventState>.I.SetParams(resort, resort.upgradePopup.targetId, view.gameObject, false, false);
                        }
                    }
                    else if (resort.upgradePopup.submitAction == UpgradePopup.SubmitAction.UpgradeUserPlaneFerry)
                    {
                        // A plane-ferry target is tried first as a ferry view and then as an
                        // airplane view, and null is returned if neither is found. The airplane
                        // call passes showButton false, so its LateUpdate shows no buttons.
                        var view = resort.resortManager.ferryManager.GetFerryView(resort.upgradePopup.targetId);
                        if (view != null)
                        {
                            return SimpleSingleton<SelectFerryTouchEventState>.I.SetParams(resort, view.gameObject, resort.upgradePopup.targetId, false);
                        }
                        else
                        {
                            var airplaneView = resort.resortManager.resortBgView.GetAirplaneView(resort.upgradePopup.targetId);
                            if (airplaneView != null)
                            {
                                return SimpleSingleton<SelectAirplaneTouchEventState>.I.SetParams(resort, airplaneView.gameObject, resort.upgradePopup.targetId, false);
                            }
                        }
                    }

                    return null;
                }

                // The popup is open and still handling input, so this state stays.
                return null;
            }

            // This raycast uses cam2dNGUI, while the selection states use cam2dUI.
            if (Input.GetMouseButtonDown(0) && Singleton<ButtonManager>.I.Raycast(Input.mousePosition, resort.cam2dNGUI, 1024) != null)
            {
                return null;
            }

            if (Input.GetMouseButtonUp(0))
            {
                var button = Singleton<ButtonManager>.I.hitButton;
                if (button != null)
                {
                    // Button names carry an action and an id separated by '_'. For example,
                    // UpgradeFerry_12 splits into UpgradeFerry and 12, and int.Parse("12") feeds
                    // the lookup. The close and buy cases read only the first token. The id cases
                    // need a second token that int.Parse can read.
                    var btnTokens = button.btnName.Split('_');
                    switch (btnTokens[0])
                    {
                        case "BtnTrafficPopupClose":
                            resort.trafficPopupView.Close();
                            return SimpleSingleton<DefaultTouchEventState>.I;

                        // アップグレード
                        case "UpgradeFerry":
                            {
                                // Upgrade opens the popup over the traffic list and returns null,
                                // so the upgrade-popup branch above handles the following touches.
                                var userPlaneFerry = Singleton<ServerDataManager>.I.GetUserPlaneFerryById(int.Parse(btnTokens[1]));
                                resort.upgradePopup.Open(userPlaneFerry);
                            }
                            return null;

                        // 新規購入
                        case "BuyFerry":
                            resort.trafficPopupView.Close();
                            // Buying closes the traffic popup and opens the building list on the
                            // ferry tab, without returning a new state.
                            resort.OpenBuildingListView(BuildingListView.TabInfo.Ferry);
                            return null;

                        // しまう
                        case "PutAwayFerry":
                            {
                                // The master record and the user id are captured in locals before
                                // the request, and the callback uses only those. It removes the
                                // ferry, refreshes the AI manager and shows the popup; dismissing
                                // the popup calls SetDefaultTouchEventState.
                                resort.trafficPopupView.Close();
                                var userPlaneFerry = Singleton<ServerDataManager>.I.GetUserPlaneFerryById(int.Parse(btnTokens[1]));
                                var putAwayFerry = Singleton<ServerDataManager>.I.GetPlaneFerry(userPlaneFerry.planeFerryId);
                                var putAwayUserFerryId = userPlaneFerry.id;
                                resort.SendPutPlaneFerry(putAwayUserFerryId, () =>
                                {
                                    resort.resortManager.ferryManager.RemoveFerry(putAwayUserFerryId);
                                    resort.resortManager.aiManager.Refresh();
                                    Singleton<CommonUIManager>.I.ShowPopup(string.Format(Util.GetString("PUT_AWAY_CAR"), putAwayFerry.name), () =>
                                    {
                                        resort.SetDefaultTouchEventState();
                                    });
                                });
                            }
                            return null;

                        // バスの場合

                        // アップグレード
                        case "UpgradeBus":
                            {
                                // The parsed number is looked up by a different method in each
                                // case: GetUserBusByBusId here, GetUserBus for route editing, and
                                // GetUserPlaneFerryById for ferries and planes.
                                var userBus = Singleton<ServerDataManager>.I.GetUserBusByBusId(int.Parse(btnTokens[1]));
                                resort.upgradePopup.Open(userBus);
                            }
                            return null;

                        // 新規購入
                        case "BuyBus":
                            resort.trafficPopupView.Close();
                            resort.OpenBuildingListView(BuildingListView.TabInfo.Bus);
                            return null;

                        // ルート編集
                        case "BtnBusRoute":
                            {
                                var userBus = Singleton<ServerDataManager>.I.GetUserBus(int.Parse(btnTokens[1]));
                                // Route editing opens the edit map for the bus's user id, clears
                                // the selection views and the bus station view, closes the list
                                // and switches to the route-edit state.
                                resort.editMapViewFactory.OpenEditMapView(userBus.id);
                                resort.userBuildingButtonsView.Deactive();
                                resort.userBuildingInfoView.Deactive();
                                resort.DestroyBusStationView();
                                resort.trafficPopupView.Close();

                                return SimpleSingleton<EditBusRouteTouchEventState>.I;
                            }

                        // 飛行機の場合

                        // アップグレード
                        case "UpgradeAirplane":
                            {
                                var userPlaneFerry = Singleton<ServerDataManager>.I.GetUserPlaneFerryById(int.Parse(btnTokens[1]));
                                resort.upgradePopup.Open(userPlaneFerry);
                            }
                            return null;

                        // 新規購入
                        case "BuyAirplane":
                            resort.trafficPopupView.Close();
                            resort.OpenBuildingListView(BuildingListView.TabInfo.Plane);
                            return null;

                        // しまう
                        case "PutAwayAirplane":
                            {
                                resort.trafficPopupView.Close();
                                var userPlaneFerry = Singleton<ServerDataManager>.I.GetUserPlaneFerryById(int.Parse(btnTokens[1]));
                                var putAwayAirplane = Singleton<ServerDataManager>.I.GetPlaneFerry(userPlaneFerry.planeFerryId);
                                var putAwayUserAirplaneId = userPlaneFerry.id;
                                // Airplane put-away matches the ferry case, but it deletes through
                                // resortBgView.AirplaneDelete and skips the AI refresh.
                                resort.SendPutPlaneFerry(putAwayUserAirplaneId, () =>
                                {
                                    resort.resortBgView.AirplaneDelete(putAwayUserAirplaneId);
                                    Singleton<CommonUIManager>.I.ShowPopup(string.Format(Util.GetString("PUT_AWAY_CAR"), putAwayAirplane.name), () =>
                                    {
                                        resort.SetDefaultTouchEventState();
                                    });
                                });
                            }
                            return null;
                    }
                }
            }

            return null;
        }

        // 選択解除
        public TouchEventState UnsetSelect(ResortController resort)
        {
            return null;
        }
    }

    //-------------------------------------------------------------------
    // 空港選択状態
    //-------------------------------------------------------------------
    private class SelectAirportTouchEventState : SimpleSingleton<SelectAirportTouchEventState>, TouchEventState
    {
        private GameObject m_obj;           // オブジェクト
        private bool m_moving;
        /// <summary>
        /// The point the camera follows. Init seeds it with the current camera position, and
        /// LateUpdate moves it toward the object every frame.
        /// </summary>
        private Vector3 m_cameraPos;        // カメラの固定座標
        /// <summary>
        /// When true, LateUpdate shows the construction view instead of plane info.
        /// </summary>
        private bool m_constructionFlag;    // 建設中のみかどうか


        // 設定
        public SelectAirportTouchEventState SetParams(GameObject obj, bool constructionFlag = false)
        {
            // Only stores the values; unlike the airplane state, no layers change here.
            m_obj = obj;
            m_constructionFlag = constructionFlag;
            return this;
        }

        // 初期化
        public TouchEventState Init(ResortController resort)
        {
            m_moving = true;
            m_cameraPos = resort.fieldCamera.transform.position;

            return this;
        }

        // 終了時処理
        public void Terminate(ResortController resort)
        {
        }

        // Mapがタッチ可能か
        public bool IsMapEnabled()
        {
            return false;
        }

        // LateUpdate
        public void LateUpdate(ResortController resort)
        {
            // とりあえずカメラのUpdateでやっているものを流用
            var t = m_obj.transform.position;
            // Camera follow: the step is diff.sqrMagnitude / 100, clamped to the range 1 to 10. At
            // distance 20 (sqr 400) the step is 4. At distance 5 (sqr 25) it is 0.25, raised to 1.
            // At distance 50 (sqr 2500) it is 25, cut to 10. Within distance 1, the position snaps
            // onto the object.
            var diff = t - m_cameraPos;
            if (diff.sqrMagnitude > 1)
            {
                var addRate = diff.sqrMagnitude / 100.0f;
                if (addRate < 1.0f)
                {
                    addRate = 1.0f;
                }
                if (addRate > 10.0f)
                {
                    addRate = 10.0f;
                }
                // For any distance d above 1, the clamped step is at most d: it is 1 below d = 10,
                // d²/100 up to about 31.6, and 10 beyond that. So the point never passes the
                // object.
                m_cameraPos += diff.normalized * addRate;
            }
            else
            {
                m_cameraPos = m_obj.transform.position;
            }

            // Only x and z are applied. The y of m_cameraPos moves with diff but is not used.
            resort.fieldCamera.SetDeirectWorldPosXZ(m_cameraPos.x, m_cameraPos.z);

            // 移動していない場合は何もしない
            if (!m_moving)
            {
                return;
            }

            m_moving = false;

            // Runs once per Init, on the first LateUpdate, and picks construction display or plane
            // info by the flag.
            if (!m_constructionFlag)
            {
                resort.planeFerryPortView.SetUserPlaneInfo(resort.resortManager.cam3d);
                resort.planeFerryPortView.SetTarget(m_obj);
            }
            else
            {
                resort.planeFerryPortView.SetConstruction(resort.resortManager.cam3d);
                resort.planeFerryPortView.SetTarget(m_obj);
            }
        }


        // ハンドルタッチ
        public TouchEventState HandleTouchEvent(ResortController resort)
        {
            if (Input.touchCount > 1)
            {
                return null;
            }

            if (Input.GetMouseButtonDown(0) && Singleton<ButtonManager>.I.Raycast(Input.mousePosition, resort.cam2dUI, 1024) != null)
            {
                return null;
            }

            if (Input.GetMouseButtonUp(0))
            {
                var button = Singleton<ButtonManager>.I.hitButton;
                if (button != null)
                {
                    switch (button.btnName)
                    {
                        // The list button opens the traffic popup in plane mode. Any other
                        // release, hit or miss, hides the buttons and the port view and returns to
                        // the default state.
                        case "BtnTrafficListPlane":    // フェリー詳細一覧へ
                            Singleton<SoundManager>.I.PlaySound(1);
                            resort.userBuildingButtonsView.Deactive();
                            resort.DestroyPlaneFerryPortView();
                            resort.trafficPopupView.Open(TrafficPopupView.MODE.PLANE);
                            return SimpleSingleton<TrafficPopupTouchEventState>.I;
                    }
                }

                resort.userBuildingButtonsView.Deactive();
                resort.DestroyPlaneFerryPortView();
                return SimpleSingleton<DefaultTouchEventState>.I;
            }

            return null;
        }

        // 選択解除
        public TouchEventState UnsetSelect(ResortController resort)
        {
            return null;
        }
    }

    //-------------------------------------------------------------------
    // 詳細情報
    //-------------------------------------------------------------------
    private class DetailInfoTouchEventState : SimpleSingleton<DetailInfoTouchEventState>, TouchEventState
    {
        // 初期化
        public TouchEventState Init(ResortController resort)
        {
            return this;
        }

        // 終了時処理
        public void Terminate(ResortController resort)
        {

        }

        // マップがタッチ可能か
        public bool IsMapEnabled()
        {
            return false;
        }

        // LateUpdate
        public void LateUpdate(ResortController resort)
        {
        }


        // ハンドルタッチ
        public TouchEventState HandleTouchEvent(ResortController resort)
        {
            // The detail view handles its own touches: a true result returns to the default state,
            // and false keeps this one.
            if (resort.detailInfoView.HandleTouchEvent(resort))
            {
                return SimpleSingleton<DefaultTouchEventState>.I;
            }
            return null;
        }

        // 選択解除
        public TouchEventState UnsetSelect(ResortController resort)
        {
            return null;
        }
    }

    // タッチイベント
    private abstract partial class DefaultTouchEventStateAbstract<T> : SimpleSingleton<T>, TouchEventState where T : class, new()
    {
        private float m_touchTime = 0.8f;
        private Vector3 m_startTouchPos = Vector3.zero;

        /// <summary>
        /// Read through isShowPopup and cleared by DisableShowPopup.
        /// </summary>
        private bool m_isShowPopup;
        protected bool m_buttonDisable;
        private bool m_slide;

        // 移動暑期かを判定する
        private bool m_cameraMoveStopFlag;

        // 選択中の施設(クエスト開始の施設)
        protected BuildingViewAbstract m_selectBuildingViewAbstract = null;

        // 失敗の施設
        protected GameObject m_selectHeadOffice;

        // 失敗の施設
        protected CategoryOfficeView m_selectCategoryOffice;

        // 一定時間ボタンのタッチが行われているかをチェック用
        private Button m_touchingButton;

        // 一定時間ボタンのタッチが行われているかをチェック用
        private BuildingViewAbstract m_touchingBuildingView;


        /// <summary>
        /// Protected constructor for an abstract base. The where T : class, new() constraint
        /// requires the concrete T to have a public parameterless constructor.
        /// </summary>
        protected DefaultTouchEventStateAbstract() { }

        // 初期化
        public virtual TouchEventState Init(ResortController resort)
        {
            // Entering the default state calls RefreshTutorialInteractable with false before
            // returning itself.
            resort.RefreshTutorialInteractable(false);
            return this;
        }

        // 終了時処理
        public virtual void Terminate(ResortController resort)
        {
        }

        // マップがタッチ可能か
        public virtual bool IsMapEnabled()
        {
            return true;
        }

        // LateUpdate
        public virtual void LateUpdate(ResortController resort)
        {
            // 選択用の施設がなくなったらクリアする
            if (m_selectBuildingViewAbstract != null)
            {
                // The selection is dropped only for a building in Building, Upgrading or
                // ReBuilding state that reports IsCompleted. Buildings in any other state keep it.
                // Example: an Upgrading building that completes hides the info view and clears the
                // field once.
                if (m_selectBuildingViewAbstract.userBuildingView != null)
                {
                    if (m_selectBuildingViewAbstract.userBuildingView.userBuilding.state == UserBuilding.State.Building ||
                        m_selectBuildingViewAbstract.userBuildingView.userBuilding.state == UserBuilding.State.Upgrading||
                        m_selectBuildingViewAbstract.userBuildingView.userBuilding.state == UserBuilding.State.ReBuilding)
                    {
                        if (m_selectBuildingViewAbstract.userBuildingView.userBuilding.IsCompleted())
                        {
                            resort.UserBuildingInfoDeactive();
                            m_selectBuildingViewAbstract = null;
                        }
                    }
                }
            }
        }

        // 演出をキャンセルする
        protected virtual void resetArrow()
        {
        }

        public bool isShowPopup
        {
            get { return m_isShowPopup; }
        }

        // ポップアップ表示チェックを行わないように設定
        protected void DisableShowPopup()
        {
            m_isShowPopup = false;
        }
    }
}

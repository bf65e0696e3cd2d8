/*
 * Touch-input states for the resort screen, each a nested singleton that implements
 * TouchEventState and takes the ResortController it drives as an argument. Init runs when a state
 * is entered and its return value names the state to actually run. HandleTouchEvent returns null
 * to stay, or the next state to switch to. LateUpdate runs per-frame camera work, and Terminate
 * undoes what Init set up. Because each state is one shared instance, its fields keep their values
 * between activations, so the SetParams or SetInitParam call must come before Init.
 */
using UnityEngine;
using System;

public partial class ResortController : ResortControllerAbstruct, MenuViewListener
{
    private partial class EventScheduleListViewTouchEventState : SimpleSingleton<EventScheduleListViewTouchEventState>, TouchEventState
    {
        /// <summary>
        /// Does no per-frame work, so the camera is left wherever it is while this state runs.
        /// </summary>
        public void LateUpdate(ResortController resort)
        {
        }

        /// <summary>
        /// Every IsMapEnabled in this file returns false, so the map is unavailable while any of
        /// these states is active.
        /// </summary>
        public bool IsMapEnabled()
        {
            return false;
        }

        /// <summary>
        /// Returns no follow-up state, so clearing a selection does not move the controller out of
        /// this state.
        /// </summary>
        public TouchEventState UnsetSelect(ResortController resort)
        {
            return null;
        }
    }

    /// <summary>
    /// Inert state that blocks the field: on entry it drops the depth-of-field blur, and it then
    /// ignores every touch. PartitionTouchEventState switches into it after a successful quick-open
    /// request. It stays active until something outside this class replaces it.
    /// </summary>
    private class DisableTouchEventState : SimpleSingleton<DisableTouchEventState>, TouchEventState
    {
        public DisableTouchEventState()
        {
        }

        /// <summary>
        /// Clears depth of field on entry, so the screen is not left blurred while input is
        /// blocked.
        /// </summary>
        public TouchEventState Init(ResortController resort)
        {
            resort.DeactiveDoF();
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
        /// Always returns null, so this state never leaves by itself.
        /// </summary>
        public TouchEventState HandleTouchEvent(ResortController resort)
        {
            return null;
        }

        public TouchEventState UnsetSelect(ResortController resort)
        {
            return null;
        }
    }

    /// <summary>
    /// パーティション選択後の処理
    /// </summary>
    private class PartitionTouchEventState : SimpleSingleton<PartitionTouchEventState>, TouchEventState
    {
        /// <summary>
        /// Staging copy of the partition id written by SetInitParam; Init copies it into
        /// m_partitionId, so the active id changes only when the state is entered.
        /// </summary>
        private struct InitParam
        {
            public int partitionId;
        }

        private int m_partitionId;
        private Vector3 m_startScreenPos;
        private InitParam m_initParam;
        /// <summary>
        /// 処理が継続されているのか hasFinish = falase (継続) hasFinish = true (終了) 
        /// </summary>
        private bool m_finish;
        /// <summary>
        /// When false, the finishing branch in HandleTouchEvent keeps the depth-of-field blur on
        /// while returning to the default state.
        /// </summary>
        private bool m_finishDeactiveDoF;

        public PartitionTouchEventState()
        {
        }

        /// <summary>
        /// Resets both finish flags for the new activation. Without SetInitParam first,
        /// m_partitionId would keep the id from the previous use of this singleton.
        /// </summary>
        public TouchEventState Init(ResortController resort)
        {
            m_partitionId = m_initParam.partitionId;
            m_finish = false;
            m_finishDeactiveDoF = true;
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

        public PartitionTouchEventState SetInitParam(int partitionId)
        {
            m_initParam.partitionId = partitionId;
            return this;
        }

        /// <summary>
        /// The popup callbacks below run later and only set m_finish. The next call here sees the
        /// flag, drops the blur unless told not to, and returns the default state.
        /// </summary>
        public TouchEventState HandleTouchEvent(ResortController resort)
        {
            if (m_finish)
            {
                if (m_finishDeactiveDoF)
                {
                    resort.DeactiveDoF();
                }
                return SimpleSingleton<DefaultTouchEventState>.I;
            }
            // ２点以上のタッチ(ピンチ等)は無視
            if (1 < Input.touchCount)
            {
                // Returning before any mouse checks means a multi-touch frame neither hits buttons
                // nor moves the camera.
                return null;
            }

            // 対象がnull以外の場合何もしない
            if (Input.GetMouseButtonDown(0))
            {
                // Press position saved for the tap-versus-drag test on release.
                m_startScreenPos = Input.mousePosition;
                // A press that lands on a 2D UI button is consumed here, so
                // fieldCamera.HandleEvent at the end does not start a drag for it.
                if (Singleton<ButtonManager>.I.Raycast(Input.mousePosition, resort.cam2dUI) != null)
                {
                    return null;
                }
            }

            if (Input.GetMouseButtonUp(0))
            {
                // The button the ButtonManager holds at release time decides the action; only the
                // speed-up button is handled, and any other button falls through to the tap test.
                Button btn = Singleton<ButtonManager>.I.hitButton;
                if (btn != null)
                {
                    switch (btn.btnName)
                    {
                        // Speed-up path: plays a sound, hides the building buttons, blurs the
                        // background, and converts the partition's remaining time into a gold cost
                        // through GoldUtil.
                        case "BtnUserBuildingSpeedup":
							Singleton<SoundManager>.I.PlaySound (502, false, false, 1f);
                            resort.userBuildingButtonsView.Deactive();
                            resort.ActiveDoF(ResortManager.DoFConfig.Default);
                            Partition partition = Singleton<CasinoApp>.I.GetPartition(m_partitionId);
                            int gold = GoldUtil.ExchangeFromSecondToGold(partition.remainingTime);
                            // The player has enough gold, so the popup's confirm action sends the
                            // quick-open request directly.
                            if (Singleton<CasinoApp>.I.gold >= gold)
                            {
                                Singleton<CommonUIManager>.I.ShowGoldPopup(
                                    string.Format(Util.GetString("CONFIRM_OPEN_PARTITION_QUICK_TEXT"), gold),
                                    gold,
                                    () =>
                                    {
                                        // Only a successful send finishes this state. On failure
                                        // the popup closes but m_finish stays false, so this state
                                        // keeps running.
                                        if (resort.SendQuickOpenPartition(m_partitionId))
                                        {
                                            m_finish = true;
                                            // Switches the controller straight to
                                            // DisableTouchEventState in Terminate-then-Init order.
                                            // Since this state is no longer polled, m_finish stays
                                            // true until the next Init resets it.
                                            resort.m_touchEventState.Terminate(resort);
                                            resort.m_touchEventState = SimpleSingleton<DisableTouchEventState>.I;
                                            resort.m_touchEventState.Init(resort);
                                        }
                                    },
                                    () =>
                                    {
                                        // Cancel: the next HandleTouchEvent call removes the blur
                                        // and returns to the default state.
                                        m_finish = true;
                                    }
                                );
                            }
                            else
                            {
                                // Not enough gold: the same confirm popup is shown, but confirming
                                // leads to the shop question instead of a request.
                                Singleton<CommonUIManager>.I.ShowGoldPopup(
                                    string.Format(Util.GetString("CONFIRM_OPEN_PARTITION_QUICK_TEXT"), gold),
                                    gold,
                                    () =>
                                    {
                                        resort.OpenShopQuestionPopup(() =>
                                        {
                                            // Accepting the shop question finishes this state but
                                            // leaves the blur active when returning to default.
                                            m_finishDeactiveDoF = false;
                                            m_finish = true;
                                        }, () =>
                                        {
                                            m_finish = true;
                                        });
                                    },
                                    () =>
                                    {
                                        m_finish = true;
                                    }
                                );
                            }

                            // Stays in this state while the gold popup is up; the callbacks above
                            // end it.
                            return null;
                    }
                }

                // Tap test on squared distance: under 100 means under 10 pixels. A move of (6,7)
                // gives 85 and counts as a tap, while (6,8) gives 100 and counts as a drag. A tap
                // deselects the partition and returns to the default state.
                if ((Input.mousePosition - m_startScreenPos).sqrMagnitude < 100f)
                {
                    resort.userBuildingButtonsView.Deactive();
                    resort.DeactiveSelectedPartition();
                    return SimpleSingleton<DefaultTouchEventState>.I;
                }
            }

            // ボタンにあたっていない場合
            if (Singleton<ButtonManager>.I.hitButton == null)
            {
                // Only touches that hit no button are passed on for camera panning.
                resort.fieldCamera.HandleEvent();
            }
            return null;
        }

        public TouchEventState UnsetSelect(ResortController resort)
        {
            return null;
        }
    }

    /// <summary>
    /// バス情報選択状態
    /// </summary>
    private class BusInfoTouchEventState : SimpleSingleton<BusInfoTouchEventState>, TouchEventState
    {
        /// <summary>
        /// Vehicle the camera follows and whose layers are switched; it is set only by a SetParams
        /// call that returns this state.
        /// </summary>
        private GameObject m_obj;

        public BusInfoTouchEventState()
        {
        }

        public TouchEventState Init(ResortController resort)
        {
            return this;
        }

        public void Terminate(ResortController resort)
        {
            resort.DeactiveDoF(m_obj);
        }

        public bool IsMapEnabled()
        {
            return false;
        }

        /// <summary>
        /// 道を歩いているNPCは処理をスキップさせる
        /// </summary>
        /// <param name="resort">Resort.</param>
        /// <param name="obj">Object.</param>
        public BusInfoTouchEventState SetParams(ResortController resort, GameObject obj)
        {
            if (obj != null)
            {
                CarHitView carHitView = obj.GetComponent<CarHitView>();

                if (carHitView != null && carHitView.view != null)
                {
                    if (carHitView.view.state == PathAgentView.State.Wait2)
                    {
                        carHitView.view.Repair();
                        return null;
                    }
                    else if (carHitView.view.state == PathAgentView.State.Disable)
                    {
                        return null;
                    }
                }
            }
            m_obj = obj;

            ChangeLayer3DUI(resort);

            return this;
        }

        public void LateUpdate(ResortController resort)
        {
            // Keeps the field camera on the vehicle every frame, offset 2 units along X.
            resort.fieldCamera.SetDeirectWorldPosXZ(m_obj.transform.position.x + 2f, m_obj.transform.position.z);			
		}

		public TouchEventState HandleTouchEvent(ResortController resort)
		{
			// ２点以上のタッチ(ピンチ等)は無視
			if(1 < Input.touchCount)
			{
				return null;
			}

            if (Input.GetMouseButtonDown(0))
            {
                // Raycast against the NGUI camera on press so that the popup's buttons are what
                // hitButton reports on release.
                Singleton<ButtonManager>.I.Raycast(Input.mousePosition, resort.cam2dNGUI);
            }

			if(Input.GetMouseButtonUp(0))
			{
                Button btn = Singleton<ButtonManager>.I.hitButton;
                if (btn != null)
                {
                    switch (btn.btnName)
                    {
                        // Closing restores the layers set in SetParams before leaving; Terminate
                        // then removes the blur around m_obj.
                        case "BtnClose":
                            resort.busInfoPopup.Close();
                            ChangeLayerBuilding(resort);
                            return SimpleSingleton<DefaultTouchEventState>.I;
                    }
                }
			}
			return null;
		}

        /// <summary>
        /// Recursion visits only children, because enumerating a Transform yields its direct
        /// children. The transform passed in keeps its own layer.
        /// </summary>
        public void ChangeLayerObject(Transform trans, int layer)
        {
            foreach (Transform t in trans)
            {
                t.gameObject.layer = layer;
                ChangeLayerObject(t, layer);
            }
        }

        /// <summary>
        /// Puts the vehicle's children on layer 19 and raises cam3dUI's depth to 5 so that camera
        /// draws after lower-depth cameras. It also moves the kraken subtree to layer 0 and pauses
        /// its KrakenViews while the popup is open.
        /// </summary>
        private void ChangeLayer3DUI(ResortController resort)
        {
            ChangeLayerObject(m_obj.transform, 19);
            resort.resortManager.cam3dUI.depth = 5f;

            ChangeLayerObject(resort.resortManager.resortBgView.m_krakenRoot, 0);
            KrakenView[] krakenViews = resort.resortManager.resortBgView.m_krakenRoot.GetComponentsInChildren<KrakenView>(true);
            foreach (KrakenView view in krakenViews)
            {
                view.Pause();
            }
        }

        /// <summary>
        /// Reverse of ChangeLayer3DUI: vehicle children go to layer 9, cam3dUI depth goes to -1,
        /// and the kraken subtree goes to layer 19 with its animations resumed.
        /// </summary>
        private void ChangeLayerBuilding(ResortController resort)
        {
            ChangeLayerObject(m_obj.transform, 9);
            resort.resortManager.cam3dUI.depth = -1f;

            ChangeLayerObject(resort.resortManager.resortBgView.m_krakenRoot, 19);
            Button[] buttons = resort.resortManager.resortBgView.m_krakenRoot.GetComponentsInChildren<Button>(true);
            foreach (Button btn in buttons)
            {
                // Runs after the blanket layer-19 pass, so kraken buttons end up on layer 10; in
                // the other order the recursive pass would overwrite them.
                btn.gameObject.layer = 10;
            }

            KrakenView[] krakenViews = resort.resortManager.resortBgView.m_krakenRoot.GetComponentsInChildren<KrakenView>(true);
            foreach (KrakenView view in krakenViews)
            {
                view.Resume();
            }
        }

        public TouchEventState UnsetSelect(ResortController resort)
        {
            return null;
        }
    }

    /// <summary>
    /// フェリー情報選択状態
    /// </summary>
    private class PlaneFerryInfoTouchEventState : SimpleSingleton<PlaneFerryInfoTouchEventState>, TouchEventState
    {
        /// <summary>
        /// Ferry or airplane the camera follows, set by SetParams.
        /// </summary>
        private GameObject m_obj;
        /// <summary>
        /// Set by LateUpdate once the ferry slides behind the popup; lets HandleTouchEvent run its
        /// close check without a mouse release.
        /// </summary>
        private bool m_deactiveFlag;
        /// <summary>
        /// Selects airplane behaviour: no camera tilt, no camera following, and PlayAirplane
        /// instead of PlayFerry on close.
        /// </summary>
        private bool m_airplane;

        public PlaneFerryInfoTouchEventState()
        {
        }

        public TouchEventState Init(ResortController resort)
        {
            // Init reads m_airplane, so SetParams must run first. Only the ferry gets the
            // MoveLocalRotateXMax call.
            if (!m_airplane) resort.fieldCamera.MoveLocalRotateXMax(1.0f);

            return this;
        }

        public void Terminate(ResortController resort)
        {
        }

        public bool IsMapEnabled()
        {
            return false;
        }

        /// <summary>
        /// Switches layers immediately, before Init. The airplane flag defaults to false, which
        /// selects ferry behaviour.
        /// </summary>
        public PlaneFerryInfoTouchEventState SetParams(ResortController resort, GameObject obj, bool airplane = false)
        {
            m_obj = obj;
            m_airplane = airplane;

            ChangeLayer3DUI(resort);

            return this;
        }

        public void LateUpdate(ResortController resort)
        {
            if (!m_airplane)
            {
                // Tracks the ferry with the camera offset by +5 on X and -24 on Z.
                resort.fieldCamera.SetDeirectWorldPosXZ(m_obj.transform.position.x + 5f, m_obj.transform.position.z - 24f);
                Vector3 viewObjPos = resort.fieldCamera.camera3d.WorldToViewportPoint(m_obj.transform.position);

                // Viewport x runs from 0 at the left edge to 1 at the right. Once the ferry passes
                // 0.40 the flag is raised and stays up until the close path clears it.
                if (0.40f < viewObjPos.x) // フェリーがポップアップに隠れてきたら出航させる
                {
                    m_deactiveFlag = true;
                }
            }
        }

        public TouchEventState HandleTouchEvent(ResortController resort)
        {
            // ２点以上のタッチ(ピンチ等)は無視
            if (1 < Input.touchCount)
            {
                return null;
            }

            if (Input.GetMouseButtonDown(0))
            {
                Singleton<ButtonManager>.I.Raycast(Input.mousePosition, resort.cam2dNGUI);
            }

            // The flag lets this block run without a release, but the close path below still needs
            // the recorded hit button to be BtnClose.
            if (Input.GetMouseButtonUp(0) || m_deactiveFlag == true)
            {
                Button btn = Singleton<ButtonManager>.I.hitButton;
                if (btn != null)
                {
                    switch (btn.btnName)
                    {
                        case "BtnClose":
                            // Cleared here because the singleton would otherwise carry the flag
                            // into its next use.
                            m_deactiveFlag = false;
                            resort.planeFerryInfoPopup.Close();
                            ChangeLayerBuilding(resort);
                            // Sends the vehicle off after the popup closes; the blur is removed
                            // here because Terminate in this class does nothing.
                            if (!m_airplane) resort.PlayFerry(m_obj);
                            else resort.PlayAirplane(m_obj);
                            resort.DeactiveDoF();
                            return SimpleSingleton<DefaultTouchEventState>.I;
                    }
                }
            }
            return null;
        }

        public void ChangeLayerObject(Transform trans, int layer)
        {
            foreach (Transform t in trans)
            {
                t.gameObject.layer = layer;
                ChangeLayerObject(t, layer);
            }
        }

        private void ChangeLayer3DUI(ResortController resort)
        {
            ChangeLayerObject(m_obj.transform, 19);
            resort.resortManager.cam3dUI.depth = 5f;

            ChangeLayerObject(resort.resortManager.resortBgView.m_krakenRoot, 0);
            KrakenView[] krakenViews = resort.resortManager.resortBgView.m_krakenRoot.GetComponentsInChildren<KrakenView>(true);
            foreach (KrakenView view in krakenViews)
            {
                view.Pause();
            }
        }

        private void ChangeLayerBuilding(ResortController resort)
        {
            ChangeLayerObject(m_obj.transform, 9);
            resort.resortManager.cam3dUI.depth = -1f;

            ChangeLayerObject(resort.resortManager.resortBgView.m_krakenRoot, 19);
            Button[] buttons = resort.resortManager.resortBgView.m_krakenRoot.GetComponentsInChildren<Button>(true);
            foreach (Button btn in buttons)
            {
                btn.gameObject.layer = 10;
            }

            KrakenView[] krakenViews = resort.resortManager.resortBgView.m_krakenRoot.GetComponentsInChildren<KrakenView>(true);
            foreach (KrakenView view in krakenViews)
            {
                view.Resume();
            }
        }

        public TouchEventState UnsetSelect(ResortController resort)
        {
            return null;
        }
    }

    /// <summary>
    /// プレゼントリストタッチイベント
    /// </summary>
    private class UserPresentListTouchEventState : SimpleSingleton<UserPresentListTouchEventState>, TouchEventState
    {
        public UserPresentListTouchEventState()
        {
        }

        /// <summary>
        /// Blurs the field, notifies the controller of a popup, hides the build menu and opens the
        /// present list, all undone in Terminate.
        /// </summary>
        public TouchEventState Init(ResortController resort)
        {
            resort.ActiveDoF();
            resort.OnShowPopup();
            resort.HideMenuBuild();
            resort.userPresentView.Open();
            return this;
        }

        public void Terminate(ResortController resort)
        {
            resort.DeactiveDoF();
            resort.OnHidePopup();
            resort.ShowMenuBuild("false");

            // Counts acquired avatars, for example 3 acquired out of 5 gives 3, and reports that
            // total for the AVATAR_NUMBER achievement through the popup queue.
            int count = 0;
            foreach (UserAvatar ua in Singleton<ServerDataManager>.I.userAvatars)
            {
                if (ua.isAcquired)
                {
                    count++;
                }
            }
            resort.achievementNotification.SendNotifyAchievement(AchievementType.AVATAR_NUMBER, count, resort.popupQueue, resort.SetGameInformationAndCheckPresentCallback, false);

            // The present view is destroyed on every exit.
            if (resort.m_userPresentView != null)
            {
                GameObject.Destroy(resort.m_userPresentView.gameObject);
            }
        }

        public bool IsMapEnabled()
        {
            return false;
        }

        public UserPresentListTouchEventState SetParams()
        {
            return this;
        }

        public void LateUpdate(ResortController resort)
        {
        }

        public TouchEventState HandleTouchEvent(ResortController resort)
        {
            // Leaves for the default state when the present view is gone or has been closed, so
            // closing the view from inside ends this state.
            if (resort.m_userPresentView == null)
            {
                return SimpleSingleton<DefaultTouchEventState>.I;
            }

            if (!resort.userPresentView.isOpen)
            {
                return SimpleSingleton<DefaultTouchEventState>.I;
            }

            // The view handles its own input first; a release that hit no button is then passed to
            // the field camera.
            resort.userPresentView.HandleTouchEvent();

            if (Input.GetMouseButtonUp(0) && Singleton<ButtonManager>.I.hitButton == null)
            {
                resort.fieldCamera.HandleEvent();
            }
            return null;
        }

        public TouchEventState UnsetSelect(ResortController resort)
        {
            return null;
        }
    }

    /// <summary>
    /// 複数のポップアップを表示させるタッチイベントステート
    /// </summary>
    private class MultiPopupTouchEventState : SimpleSingleton<MultiPopupTouchEventState>, TouchEventState
    {
        private ResortController m_resort;

        public MultiPopupTouchEventState()
        {
        }

        public TouchEventState Init(ResortController resort)
        {
            m_resort = resort;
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
            // Short-circuit: CommonUIManager.HandleTouchEvent runs only while the manager is
            // active, and a true result or an inactive manager returns to the default state.
            if (Singleton<CommonUIManager>.I.IsActive() == false || Singleton<CommonUIManager>.I.HandleTouchEvent() == true)
            {
                return SimpleSingleton<DefaultTouchEventState>.I;
            }

            return null;
        }

        public TouchEventState UnsetSelect(ResortController resort)
        {
            return null;
        }
    }

    /// <summary>
    /// アチーブメントビューで１行のポップアップ表示中に複数のポップアップを出すステート
    /// </summary>
    private class AchievementPopupTouchEventState : SimpleSingleton<AchievementPopupTouchEventState>, TouchEventState
    {
        /// <summary>
        /// アチーブメント時に表示するpopupQueue関連メッセージ
        /// </summary>
        public NativeAchievementView m_nativeAchievementView;

        public AchievementPopupTouchEventState()
        {
        }

        /// <summary>
        /// Fades in the mask, hides the build menu and blurs the field before loading the
        /// achievement view.
        /// </summary>
        public TouchEventState Init(ResortController resort)
        {
            resort.m_mask.FadeIn();
            resort.HideMenuBuild();
            resort.ActiveDoF();

            // Loads the prefab only when the field is null. After Terminate destroys the view,
            // Unity's overloaded == reports the destroyed object as null, so the next Init loads
            // it again.
            if (m_nativeAchievementView == null)
            {
                Util.GetResourceObject<NativeAchievementView>(ref m_nativeAchievementView, "prefabs/View/Common/NativeAchievement", resort.transform, Vector3.back * 100);
                m_nativeAchievementView.transform.localScale = Vector3.one;
            }
            // When the view calls back, the controller checks for further cleared achievements.
            m_nativeAchievementView.Show(1, () =>
            {
                resort.CheckClearAchievement();
            });
            return this;
        }

        public void Terminate(ResortController resort)
        {
            resort.DeactiveDoF();
            if (m_nativeAchievementView != null)
            {
                GameObject.Destroy(m_nativeAchievementView.gameObject);
            }
        }

        public bool IsMapEnabled()
        {
            return false;
        }

        public void LateUpdate(ResortController resort)
        {
        }

        /// <summary>
        /// Stays only while the view exists and is open; closing the view returns to the default
        /// state.
        /// </summary>
        public TouchEventState HandleTouchEvent(ResortController resort)
        {
            if (!IsOpenNativeAchievementView())
            {
                return SimpleSingleton<DefaultTouchEventState>.I;
            }
            m_nativeAchievementView.HandleTouchEvent();

            return null;
        }

        public TouchEventState UnsetSelect(ResortController resort)
        {
            return null;
        }

        /// <summary>
        /// False both when the view was never loaded and when it has been destroyed.
        /// </summary>
        public bool IsOpenNativeAchievementView()
        {
            if (m_nativeAchievementView == null)
            {
                return false;
            }
            return m_nativeAchievementView.isOpen;
        }
    }

    /// <summary>
    /// 宝箱開封用のイベント状態
    /// </summary>
    private class TakarabakoTouchEventState : SimpleSingleton<TakarabakoTouchEventState>, TouchEventState
    {
        // 宝箱開封回数
        private int m_openCount;

        public TakarabakoTouchEventState()
        {
        }

        public TouchEventState Init(ResortController resort)
        {
            return this;
        }

        /// <summary>
        /// Reports the open count stored by SetParams for TAKARABAKO_OPEN_COUNT on every exit, so
        /// SetParams must run before entering.
        /// </summary>
        public void Terminate(ResortController resort)
        {
            resort.achievementNotification.SendNotifyAchievement(AchievementType.TAKARABAKO_OPEN_COUNT, m_openCount, resort.popupQueue, resort.SetGameInformationAndCheckPresentCallback, false);
        }

        public bool IsMapEnabled()
        {
            return false;
        }

        public TakarabakoTouchEventState SetParams(int openCount)
        {
            m_openCount = openCount;
            return this;
        }

        public void LateUpdate(ResortController resort)
        {
        }

        public TouchEventState HandleTouchEvent(ResortController resort)
        {
            // Forwards input to the chest popup; once the popup reports closed, the resort manager
            // closes the chest and the state returns to default.
            if (resort.m_takarabakoGetPopup != null)
            {
				resort.takarabakoGetPopup.HandleTouchEvent(resort);
                if (!resort.takarabakoGetPopup.isOpen)
                {
					resort.resortManager.CloseTakarabako(resort);
                    return SimpleSingleton<DefaultTouchEventState>.I;
                }
            }
            return null;
        }

        public TouchEventState UnsetSelect(ResortController resort)
        {
            return null;
        }
    }

    /// <summary>
    /// ログインボーナスイベント用のタッチイベントステート
    /// </summary>
    private class LoginBonusTouchEventState : SimpleSingleton<LoginBonusTouchEventState>, TouchEventState
    {
        public LoginBonusTouchEventState()
        {
        }

        /// <summary>
        /// Hides the build menu; the login bonus popup's own handler decides when the state ends.
        /// </summary>
        public TouchEventState Init(ResortController resort)
        {
            resort.HideMenuBuild();
            return this;
        }

        public void Terminate(ResortController resort)
        {
        }

        public bool IsMapEnabled()
        {
            return false;
        }

        public LoginBonusTouchEventState SetParams()
        {
            return this;
        }

        public void LateUpdate(ResortController resort)
        {
        }

        public TouchEventState HandleTouchEvent(ResortController resort)
        {
            // The helper returns true when the bonus popup is done, which returns the state to
            // default.
            if (resort.m_loginAndNewsHelper.LoginBonusGetPopupHandleTouchEvent(resort))
            {
                return SimpleSingleton<DefaultTouchEventState>.I;
            }
            return null;
        }

        public TouchEventState UnsetSelect(ResortController resort)
        {
            return null;
        }
    }

    private class SelectCharaTouchEventState : SimpleSingleton<SelectCharaTouchEventState>, TouchEventState
    {
        /// <summary>
        /// Close-up view: FIELD_OF_VIEW narrows the camera, and the two camera position constants
        /// set the camera's local X and the height term in Init.
        /// </summary>
        private const float FIELD_OF_VIEW = 9.5f;
        private const float CAMERA_POS_X = 3.0f;
        private const float CAMERA_POS_Y = 6f;
        private const int INVALID_FERRY_ID = -1;
        /// <summary>
        /// Depth margin used by setUserBuildingAlpha when deciding which buildings to hide.
        /// </summary>
        private const float ALPHA_OFFSET_POS_Y = 1f;
        private const float CAMERA_OFFSET_SUB_POS_Y = 4f;
        private const float CAMERA_OFFSET_POS_Y = 6f;
        /// <summary>
        /// Character chosen via SetParams; Init resolves it to a life-cycle entry, and only m_lcdNo
        /// is used after that.
        /// </summary>
        private int m_charId;

        private bool m_showButton = true;
        private Vector3 m_oldCameraPos = Vector3.zero;
        /// <summary>
        /// Smoothed world position the field camera is moved to; it chases the target in
        /// LateUpdate.
        /// </summary>
        private Vector3 m_cameraPos; 
        private bool m_moving;
        private bool m_deactiveFlag;
        /// <summary>
        /// Raised when the tracked life-cycle entry disappears; HandleTouchEvent then returns to
        /// the default state.
        /// </summary>
        private bool m_end;
        private int m_lcdNo;

        private float m_oldFieldOfView;

		public SelectCharaTouchEventState ()
		{
		}

        public SelectCharaTouchEventState SetParams(int charId)
        {
            m_charId = charId;
            return this;
        }

        /// <summary>
        /// Saves the field of view and local camera position so Terminate can restore them. The
        /// local Y is 4 - fieldCamera local Y + 6, so a field camera at local Y 10 gives 0.
        /// </summary>
        public TouchEventState Init(ResortController resort)
        {
            m_moving = true;
            m_end = false;

            m_oldFieldOfView = resort.fieldCamera.camera3d.fieldOfView;
            resort.fieldCamera.camera3d.fieldOfView = FIELD_OF_VIEW;
            m_oldCameraPos = resort.fieldCamera.camera3d.transform.localPosition;
            resort.fieldCamera.camera3d.transform.localPosition = new Vector3(CAMERA_POS_X, CAMERA_OFFSET_SUB_POS_Y - resort.fieldCamera.transform.localPosition.y + CAMERA_POS_Y, m_oldCameraPos.z);

            m_cameraPos = resort.fieldCamera.transform.position;
            resort.fieldCamera.MoveLocalRotateXMax(0.5f);

            // Only the life-cycle number is kept, and LateUpdate looks the entry up again by that
            // number each frame.
            ResortCharaLifeCycleData rculcd = resort.resortManager.aiManager.GetResortCharaView(m_charId).GetLCD();
            m_lcdNo = rculcd.GetLcdNo();

            resort.resortCharaStatusView.Open();
            resort.resortCharaStatusView.SetLcd(rculcd);

            // Hides the 2D NGUI root and the game information bar while the status view is shown;
            // Terminate shows them again.
            resort.trans2dNGUI.gameObject.SetActive(false);
            resort.gameInformationView.gameObject.SetActive(false);
            
            return this;
        }

        /// <summary>
        /// Besides restoring the camera, it resets every building to full alpha and calls
        /// SetCollider, undoing what setUserBuildingAlpha changed.
        /// </summary>
        public void Terminate(ResortController resort)
        {
            resort.fieldCamera.camera3d.fieldOfView = m_oldFieldOfView;
            resort.fieldCamera.camera3d.transform.localPosition = m_oldCameraPos;

            resort.resortCharaStatusView.Close();
            resort.trans2dNGUI.gameObject.SetActive(true);
            resort.gameInformationView.gameObject.SetActive(true);
            foreach (UserBuildingView view in resort.resortManager.userBuildingViewPosMap.Values)
            {
                view.SetCollider();
                view.SetAlphaMax(1f);
                view.SetAlpha(1f);
            }
        }

        public bool IsMapEnabled()
        {
            return false;
        }

        public void ChangeLayerObject(Transform trans, int layer)
        {
            foreach (Transform t in trans)
            {
                t.gameObject.layer = layer;
                ChangeLayerObject(t, layer);
            }
        }

        /// <summary>
        /// Buildings more than 1 unit nearer in Z than the target are hidden. With a target at z
        /// 10, a building at z 8.5 is hidden because 10 &gt; 9.5, and one at z 9.5 stays visible
        /// because 10 is not above 10.5.
        /// </summary>
        private void setUserBuildingAlpha(ResortController resort, Vector3 targetPos)
        {
            foreach (UserBuildingView view in resort.resortManager.userBuildingViewPosMap.Values)
            {
                if (targetPos.z > view.transform.position.z + ALPHA_OFFSET_POS_Y)
                {
                    view.SetAlphaMax(0f);
                    view.SetAlpha(0f);
                }
                else
                {
                    view.SetAlphaMax(1f);
                    view.SetAlpha(1f);
                }
            }
        }

        public void LateUpdate(ResortController resort)
        {
            // LCDから状態を確認 移動中ならバスの場所に、それ以外ならユーザービルの場所にバスビューを移動させる
            Vector3 targetPos = Vector3.zero;

            // Looks the entry up by number each frame; if it no longer exists, the state is marked
            // finished and no camera movement happens.
            ResortCharaLifeCycleData rculcd = resort.resortManager.aiManager.GetLcdList().Find(x => x.GetLcdNo() == m_lcdNo);
            if (rculcd != null)
            {
                // Riding: the target is the car carrying the character.
                if (rculcd.GetState() == ResortCharaLifeCycleData.STATE.RIDE)
                {
                    CarView carView = resort.resortManager.carManager.GetCarView(rculcd.GetCarId());
                    targetPos = carView.transform.position;
                }
                else if (rculcd.GetState() == ResortCharaLifeCycleData.STATE.STAY)
                {
                    // Staying: the target is the current building, if any. Any unmatched state or
                    // null view leaves the target at the world origin.
                    UserBuildingView ubview = rculcd.GetNowBuildingView();
                    if (ubview != null)
                    {
                        targetPos = ubview.transform.position;
                    }
                }
                else if (rculcd.GetState() == ResortCharaLifeCycleData.STATE.NONE)
                {
                    // NONE: the target is the character's own view, found by life-cycle number.
                    ResortCharaView charView = resort.resortManager.aiManager.GetResortCharaViewForLCDNo(m_lcdNo);
                    if (charView != null)
                    {
                        targetPos = charView.transform.position;
                    }
                }
            }
            else
            {
                m_end = true;
                return;
            }

            setUserBuildingAlpha(resort, targetPos);

            Vector3 distance = targetPos - m_cameraPos;
            if (distance.sqrMagnitude > 1f)
            {
                // Step length is the squared distance divided by 100, clamped to between 1 and 10.
                // At 20 units, 400/100 gives a step of 4; at 50 units it is clamped to 10; at 5
                // units 0.25 rises to 1. A step never exceeds the remaining distance, and at 1
                // unit or less the camera snaps to the target.
                float speed = distance.sqrMagnitude / 100;
                if (speed < 1)
                {
                    speed = 1;
                }
				if (10 < speed)
				{
					speed = 10;
				}
                m_cameraPos += distance.normalized * speed;
            }
			else
			{
				m_cameraPos = targetPos;
			}

            resort.fieldCamera.SetDeirectWorldPosXZ(m_cameraPos.x, m_cameraPos.z);
            // Reapplies the local Y formula with CAMERA_OFFSET_POS_Y after the field camera moves,
            // keeping X and Z as they are.
            resort.fieldCamera.camera3d.transform.localPosition = new Vector3(resort.fieldCamera.camera3d.transform.localPosition.x, CAMERA_OFFSET_SUB_POS_Y - resort.fieldCamera.transform.localPosition.y + CAMERA_OFFSET_POS_Y, resort.fieldCamera.camera3d.transform.localPosition.z);
        }

        public TouchEventState HandleTouchEvent(ResortController resort)
        {
            // Finish signal from LateUpdate when the tracked entry is gone.
            if (m_end)
            {
                return SimpleSingleton<DefaultTouchEventState>.I;
            }

            //  周辺ユーザーのポップアップ
            //  ユーザーステータス表示
            if (resort.IsOpenUserStatusPopupView())
            {
                resort.UserStatusPopupView.HandleTouchEvent(null);
                return null;
            }

            // ２点以上のタッチ(ピンチ等)は無視
            if (1 < Input.touchCount)
            {
                return null;
            }

            if (m_deactiveFlag)
            {
                m_deactiveFlag = false;
                return SimpleSingleton<DefaultTouchEventState>.I;
            }

            if (Input.GetMouseButtonDown(0))
            {
                // A press on the status view's buttons or on the 2D UI is consumed here, so the
                // release below reads the recorded button.
                if (Singleton<ButtonManager>.I.Raycast(Input.mousePosition, resort.resortCharaStatusView.cam) != null)
                {
                    return null;
                }
                if (Singleton<ButtonManager>.I.Raycast(Input.mousePosition, resort.cam2d) != null)
                {
                    return null;
                }
            }

            if (Input.GetMouseButtonUp(0))
            {
                Button btn = Singleton<ButtonManager>.I.hitButton;
                if (btn != null)
                {
                    // Button names carry an id after an underscore: "BtnResort_12" gives
                    // "BtnResort" and "12". The part after the underscore must be an integer for
                    // int.Parse.
                    string[] s = btn.btnName.Split('_');
                    if (s[0] == "BtnResort")
                    {
                        int resortId = int.Parse(s[1]);
                        // Visits another resort by switching the whole controller; this state
                        // stays as it is.
                        Singleton<CasinoApp>.I.SwitchController(ControllerName.OtherResort, resortId);
                        return null;
                    }
                    else if (s[0] == "BtnFriendStatus")
                    {
                        int userId = int.Parse(s[1]);
                        resort.UserStatusPopupView.Show(UserStatusPopup.MODE.FRIEND_STATUS, userId);
                        return null;

                    }
                }
                // Any other release, on another button or on empty space, returns to the default
                // state.
                return SimpleSingleton<DefaultTouchEventState>.I;
            }
            return null;
        }

        public TouchEventState UnsetSelect(ResortController resort)
        {
            return null;
        }

    }

    private class CheckNewsTouchEventState : SimpleSingleton<CheckNewsTouchEventState>, TouchEventState
    {
        public CheckNewsTouchEventState()
        {
        }

        public TouchEventState Init(ResortController resort)
        {
            // Players who have not finished the tutorial skip the news check and go straight to
            // the default state.
            if (!Singleton<ServerDataManager>.I.ExistUserTutorial((int)Singleton<TutorialManager>.I.GetEndTutorialId()))
            {
                return SimpleSingleton<DefaultTouchEventState>.I;
            }

            // チュートリアル終了後だが、ニュース見たことあったらスキップ
            if (Singleton<LocalDataManager>.I.newsViewFlag)
            {
                return SimpleSingleton<StartCameraAnimationTouchEventState>.I;
            }

            // ニュースを確認する
            Singleton<NetworkManager>.I.Post("/ajax/news/latestnews", null, null, (res) =>
            {
                // Setting the flag in the response callback tells HandleTouchEvent that the
                // request has finished.
                Singleton<LocalDataManager>.I.newsViewFlag = true;
                if (res.ContainsKey("latestNewsId"))
                {
                    int newsId = Util.ParseInt(res, "latestNewsId", 0);
                    // The news page opens only when the latest id differs from the stored one; the
                    // new id is stored first, so the same news is shown once.
                    if (newsId != Singleton<LocalDataManager>.I.CheckLocalLastNewsId())
                    {
                        Singleton<LocalDataManager>.I.SetLocalLastNewsId(newsId);
                        // ニュースがID違いだったらニュースを見せる
                        Singleton<WebViewPopup>.I.Open("/news/top", Util.GetString("GAME_HELP_VIEW_NEWS"), null, (msg) =>
                        {
                        });

                    }
                }

                // Presents in the same response are parsed and the controller is asked to check
                // them.
                if (res.ContainsKey("presents"))
                {
                    Singleton<ServerDataManager>.I.ParseUserPresent(res);
                    resort.CheckUserPresent();
                }

            }, null, NetworkManager.RequestOptions.NONE);

            // Stays in this state until the network callback sets the flag.
            return SimpleSingleton<CheckNewsTouchEventState>.I;
        }

        public TouchEventState HandleTouchEvent(ResortController resort)
        {
            // Consumes the flag, resetting it to false, and moves on to the start camera
            // animation.
            if (Singleton<LocalDataManager>.I.newsViewFlag)
            {
                Singleton<LocalDataManager>.I.newsViewFlag = false;
                return SimpleSingleton<StartCameraAnimationTouchEventState>.I;
            }

            return null;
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

        public TouchEventState UnsetSelect(ResortController resort)
        {
            return null;
        }
    }

    private partial class StartCameraAnimationTouchEventState : SimpleSingleton<StartCameraAnimationTouchEventState>, TouchEventState
    {
        public StartCameraAnimationTouchEventState()
        {
        }

        /// <summary>
        /// Entering this state starts the field camera's opening animation.
        /// </summary>
        public TouchEventState Init(ResortController resort)
        {
            resort.resortManager.fieldCamera.PlayStartFieldCamera();
            return this;
        }
    }
}

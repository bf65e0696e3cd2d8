/*
 * Handles taps in the resort screen's default touch state: each released button's name, split on
 * underscores, picks a branch that opens a popup, moves the camera, sends a request or hands
 * control to another touch state. The first part of the name picks the case and the second part
 * usually carries an id or index. A null return keeps the current state, and any non-null result
 * is the state to switch to. HandleTouchEvent filters out camera, forced-move and tutorial cases
 * before the base handler runs. SetSelectUserBuildingView builds the button bar for a selected
 * building. A small state for the event schedule list shows the list and returns to the default
 * state once the list is closed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/**
 * リゾートコントローラ.
 */
public partial class ResortController : ResortControllerAbstruct, MenuViewListener
{
    /**
     * デフォルトの状態.
     */
    private partial class DefaultTouchEventState : DefaultTouchEventStateAbstract<DefaultTouchEventState>
    {
        /// <summary>
        /// Runs when a press is released. It defers to the base class first, then looks at the
        /// button that ButtonManager reports as hit. Each case either returns a new TouchEventState
        /// or breaks and falls through to the final null, which leaves the state unchanged.
        /// </summary>
        protected override TouchEventState OnMouseButtonUp(ResortController resort)
        {
            // The base handler gets first claim on the release; only when it returns null does the
            // button-name dispatch below run.
            TouchEventState result = base.OnMouseButtonUp(resort);
            if (result != null)
            {
                return result;
            }
            Button btn = ButtonManager.I.hitButton;
            if (btn != null && btn.btnName != null)
            {
                // Button names carry their parameters after underscores. For example "Chara_12"
                // gives ["Chara", "12"], so btnNameList[0] chooses the case and btnNameList[1] is
                // parsed as the id. Cases that read index 1 without a length check expect the
                // suffix to be present.
                string[] btnNameList = btn.btnName.Split('_');

                // Shared by the move branch, which reads either the selected decoration's or the
                // selected building's grid position into it.
                int selectPos = 0;
                switch (btnNameList[0])
                {
                    case "BtnSpeedUp":
                        GameTime.SpeedKind currentSpeedKind = GameTime.speedKind;
                        // Toggles only between High and Normal; any other speed kind is left
                        // unchanged because no case matches it.
                        switch (currentSpeedKind)
                        {
                            case GameTime.SpeedKind.High:
                                GameTime.speedKind = GameTime.SpeedKind.Normal;
                                break;
                            case GameTime.SpeedKind.Normal:
                                GameTime.speedKind = GameTime.SpeedKind.High;
                                break;
                        }
                        break;
                    // ナビキャラ
                    case "Npc":
                        // Leaves this controller for the other-resort controller with no
                        // parameter, the same switch that BtnMenuFriend performs further down.
                        CasinoApp.I.SwitchController(ControllerName.OtherResort, null);
                        break;
                    case "BtnNoticePresent":
                        {
                            return SimpleSingleton<UserPresentListTouchEventState>.I;
                        }
                    case "UserBuilding":
                        {
                            // All building taps are handed to OnMouseButtonUpUserBuilding along
                            // with the full split name, so that method can read its own suffix.
                            return OnMouseButtonUpUserBuilding(resort, btnNameList);
                        }
                    case "UserDecoration":
                        // The sound plays before the decoration handler runs; the braces after it
                        // are just a block, and the case always returns from inside it.
                        SoundManager.I.PlaySound(502);
                        {
                            return OnMouseButtonUpUserDecoration(resort, btnNameList);
                        }
                    // 拠点速攻(ユーザ)
                    case "BtnUserBuildingSpeedup":
                    {
                            // Speed-up needs a selected building view that has a building model
                            // behind it. If any link in that chain is null, the case simply breaks
                            // and the tap does nothing.
                            if (m_selectBuildingViewAbstract != null
                            && m_selectBuildingViewAbstract.userBuildingView != null
                            && m_selectBuildingViewAbstract.userBuildingView.userBuilding != null)
                            {
                                // The id and the gold cost are copied into locals before the popup
                                // opens, so the confirm callback uses the building that was
                                // selected when the popup was shown, not whatever is selected
                                // later.
                                int selectUserBuildingId = m_selectBuildingViewAbstract.userBuildingView.userBuilding.id;
                                int speedupGold = 0;
                                // Only buildings that are in progress (upgrading, building or
                                // rebuilding) get a price and a confirmation popup. Buildings in
                                // any other state fall out of this switch and nothing is shown.
                                switch (m_selectBuildingViewAbstract.userBuildingView.userBuilding.state)
                                {
                                    case UserBuilding.State.Upgrading:
                                    case UserBuilding.State.Building:
                                    case UserBuilding.State.ReBuilding:
                                        speedupGold = GoldUtil.ExchangeFromSecondToGoldForBuilding(m_selectBuildingViewAbstract.userBuildingView.userBuilding);
                                        CommonUIManager.I.ShowGoldPopup(
                                            string.Format(Util.GetString("CONFIRM_BUILDING_SPEEDUP_TEXT"), speedupGold),
                                            speedupGold,
                                            () =>
                                            {
                                                // The balance is checked when the player confirms,
                                                // not when the popup opens. With a cost of 30 and a
                                                // balance of 25, the request is not sent and the
                                                // shortage popup offers a jump to the shop instead.
                                                if (CasinoApp.I.gold >= speedupGold)
                                                {
                                                    // After the speed-up request is sent, the button bar
                                                    // and the info panel are closed so that they do not
                                                    // keep showing the old remaining time.
                                                    resort.SendSpeedupUserBuilding(selectUserBuildingId);
                                                    resort.userBuildingButtonsView.Deactive();
                                                    resort.UserBuildingInfoDeactive();
                                                }
                                                else
                                                {
                                                    CommonUIManager.I.ShowTextButtonPopup(
                                                        Util.GetString("GOLD_SHORTAGE_MOVE_SHOP"),
                                                        Util.GetString("GO_TO_SHOP_BUTTON_TEXT"),
                                                        () =>
                                                        {
                                                            resort.menu.OpenDiaShop();
                                                        },
                                                        null);
                                                }
                                            },
                                            null);
                                        break;
                                }
                            }
                            break;
                        }
                    // 拠点速攻(サイクル削減)
                    case "BtnCaneUp":
                        {
                            // Clears the current selection before the cycle-reduction popup opens;
                            // the mask fades in behind it and the build menu is hidden. The
                            // CollectSpeedup case below runs the same steps.
                            UnsetSelect(resort);
                            resort.Mask.FadeIn();
                            resort.collectSpeedupCustomPopup.Open(resort);
                            resort.HideMenuBuild();
                        }
                        break;
                    // 拠点移動
                    case "BtnMove":
                        {
                            SoundManager.I.PlaySound(1);
                            TouchEventState moveResult = null;
                            // A selected view that holds a decoration view is moved as a
                            // decoration. Every other selection is treated as a building, which
                            // means that branch expects selectUserBuilding and
                            // m_selectBuildingViewAbstract to be set.
                            if (m_selectBuildingViewAbstract != null && m_selectBuildingViewAbstract.userDecorationView != null)
                            {
                                // ユーザー装飾の場合
                                selectPos = resort.selectUserDecoration.pos;
                                var resortUserBuildingView = resort.GetUserDecorationViewByPos(selectPos);
                                resort.m_movingUserBuildingImage = resortUserBuildingView.userDecorationView.model;
                                // The selected position is passed for both position arguments, so
                                // the move state starts with the piece at its current spot. The
                                // moving image is stored on the resort before the move state takes
                                // over.
                                moveResult = SimpleSingleton<MovingDecorationTouchEventState>.I.SetInitParam(resort, selectPos, selectPos, resort.selectUserDecoration.decorationId);
                                resort.ActiveMovingBuildingView(resortUserBuildingView);
                                resort.UserBuildingInfoDeactive();
                                resort.ActiveCursor(resortUserBuildingView);
                            }
                            else
                            {
                                selectPos = resort.selectUserBuilding.pos;
                                var resortUserBuildingView = resort.GetUserBuildingViewByPos(selectPos);
                                resort.m_movingUserBuildingImage = resortUserBuildingView.userBuildingView.objImage;
                                // The move state is told whether the building is open, rebuilding
                                // or upgrading. A building in the plain Building state gives false
                                // here, even though the speed-up case treats Building as in
                                // progress.
                                bool upgrade = m_selectBuildingViewAbstract.userBuildingView.userBuilding.state == UserBuilding.State.Open
                                    || m_selectBuildingViewAbstract.userBuildingView.userBuilding.state == UserBuilding.State.ReBuilding
                                    || m_selectBuildingViewAbstract.userBuildingView.userBuilding.state == UserBuilding.State.Upgrading;
                                moveResult = SimpleSingleton<MovingBuildingTouchEventState>.I.SetInitParam(resort, selectPos, selectPos, resort.selectUserBuilding.buildingId, upgrade);
                                resort.ActiveMovingBuildingView(resortUserBuildingView);
                                resort.UserBuildingInfoDeactive();
                                resort.ActiveCursor(resortUserBuildingView);
                            }
                            return moveResult;
                        }
                    case "BtnUserBuildingPut":
                        // Putting away a decoration sends the sell request for the selected
                        // decoration's id. The build menu is shown again with the "false" argument
                        // and the info panel is closed.
                        resort.ShowMenuBuild("false");
                        resort.SendSellUserDecoration(resort.selectUserDecoration.id);
                        resort.UserBuildingInfoDeactive();
                        break;
                    case "BtnUserBuildingInfo":
                        // The info button serves both kinds of selection: decorations go to the
                        // decoration info handler and everything else goes to the building info
                        // handler.
                        if (m_selectBuildingViewAbstract != null && m_selectBuildingViewAbstract.userDecorationView != null)
                        {
                            // ユーザー建物の場合
                            return this.OnMouseButtonUpUserDecorationInfo(resort, btnNameList);
                        }
                        return OnMouseButtonUpUserBuildingInfo(resort, btnNameList);
                    // 拠点強化
                    case "BtnUserBuildingUpgrade":
                        SoundManager.I.PlaySound(1);
                        {
                            UserBuilding upgradeBulding = null;
                            // Without an id suffix ("BtnUserBuildingUpgrade" alone) the selected
                            // building is upgraded, and only if it has next-level parameters;
                            // otherwise break leaves the state as it is. With a suffix such as
                            // "BtnUserBuildingUpgrade_7", building 7 is looked up on the server
                            // data instead.
                            if (btnNameList.Length <= 1 || string.IsNullOrEmpty(btnNameList[1]))
                            {
                                if (m_selectBuildingViewAbstract == null
                                    || m_selectBuildingViewAbstract.userBuildingView.userBuilding.nextParameters == null)
                                {
                                    break;
                                }
                                upgradeBulding = m_selectBuildingViewAbstract.userBuildingView.userBuilding;
                            }
                            else
                            {
                                upgradeBulding = ServerDataManager.I.GetUserBuilding(int.Parse(btnNameList[1]));
                                var upgradeBuildingView = resort.GetUserBuildingViewById(upgradeBulding.id);
                                // When the looked-up building's view is showing the coin icon, the
                                // tap collects its earnings at the current Unix time and does not
                                // open the upgrade popup.
                                if (upgradeBuildingView != null && upgradeBuildingView.iconKind == UserBuildingView.IconKind.Coin)
                                {
                                    resort.SendCollectUserBuilding(upgradeBulding, Util.UnixTimestamp);
                                    return DefaultTouchEventState.I;
                                }
                            }
                            // The upgrade popup opens for the chosen building, the menu closes and
                            // the selection is cleared, after which control returns to the default
                            // state.
                            resort.upgradePopup.Open(upgradeBulding);
                            resort.menu.MenuClose();
                            UnsetSelect(resort);
                            return DefaultTouchEventState.I;
                        }
                    case "BtnUserBuildingCancel":
                        UnsetSelect(resort);
                        break;
                    // 本部ボタン
                    case "BtnHeadOffice":
                        {
                            SoundManager.I.PlaySound(502);
                            bool interactable = false;
                            // The head office's coin button is enabled when at least one user
                            // building has a current collectable amount above zero. The loop keeps
                            // going after the first hit, but the result is the same.
                            foreach (var userBuilding in ServerDataManager.I.userBuildings)
                            {
                                if (userBuilding.GetCollectInfo(CasinoApp.I.resortStats).current > 0)
                                {
                                    interactable = true;
                                }
                            }
                            resort.m_headOfficeButtonsView.SetInteractable(interactable);
                            UnsetSelect(resort);
                            // The camera is focused on the head office root with the two 0.5
                            // values and no completion callback, and the head office is selected
                            // from that same root object.
                            resort.fieldCamera.FocusResortPosition(resort.resortBgView.headOfficeRoot.transform.position, 0.5f, 0.5f, completeDelegate: null);
                            return SetSelectHeadOfficeView(resort, resort.resortBgView.headOfficeRoot);
                        }
                    // カテゴリー別支社
                    case "BtnCategoryOffice":
                        SoundManager.I.PlaySound(502);
                        UnsetSelect(resort);
                        // The suffix is the numeric value of Building.Category. For example
                        // "BtnCategoryOffice_3" casts 3 to the category, and the matching office
                        // view is found from it.
                        var category = (Building.Category)int.Parse(btnNameList[1]);
                        var officeView = resort.GetCategoryOfficeView(category);
                        // The focus callback opens the info popup using m_selectCategoryOffice
                        // rather than officeView, so it shows whatever category office is selected
                        // at the moment it runs. Selecting the view on the return line is what
                        // makes it the selected office.
                        resort.FocusCategoryOffice(officeView.transform.position, () =>
                        {
                            resort.categoryOfficeInfoPopup.SetCategoryOffice(m_selectCategoryOffice.categoryOffice);
                            resort.categoryOfficeInfoPopup.Open();
                            resort.menu.MenuClose();
                            UnsetSelect(resort);
                        });
                        return SetSelectCategoryOfficeView(resort, officeView);
                    // 情報
                    case "BtnHeadOfficeInfo":
                        // The two checks are independent. With the head office selected, the
                        // user's own status popup opens and the code goes on to the final
                        // unselect; a selected category office instead opens its info popup and
                        // switches to the popup's touch state.
                        if (m_selectHeadOffice != null)
                        {
                            resort.UserStatusPopupView.Show(UserStatusPopup.MODE.MY_STATUS, ServerDataManager.I.user.id, true);
                        }
                        if (m_selectCategoryOffice != null)
                        {
                            resort.categoryOfficeInfoPopup.SetCategoryOffice(m_selectCategoryOffice.categoryOffice);
                            resort.categoryOfficeInfoPopup.Open();
                            resort.menu.MenuClose();
                            UnsetSelect(resort);
                            return SimpleSingleton<CategoryOfficeInfoPopupTouchEventState>.I;
                        }
                        UnsetSelect(resort);
                        break;
                    // カジノへ行く
                    case "BtnHeadOfficeCasino":
                        CasinoApp.I.SwitchController(ControllerName.OnlineCasino, null);
                        break;
                    // お金回収
                    case "BtnHeadOfficeCoin":
                        {
                            // When the coin button is not interactable the tap is ignored without
                            // closing the head office buttons.
                            if (!resort.headOfficeButtonsView.coinInteractable)
                            {
                                return null;
                            }

                            resort.HeadOfficeButtonsDeactive();

                            // Each open building with something to collect gets its own collect
                            // request, but the camera only pans to the first one found; this flag
                            // stops later buildings from moving it again.
                            bool isScrolled = false;

                            foreach (var userBuilding in ServerDataManager.I.userBuildings)
                            {
                                if (userBuilding.state == UserBuilding.State.Open && userBuilding.GetCollectInfo(CasinoApp.I.resortStats).current > 0)
                                {
                                    resort.SendCollectUserBuilding(userBuilding, Util.UnixTimestamp, useSoundHelperForCoin: true);
                                    if (isScrolled == false)
                                    {
                                        isScrolled = true;
                                        var userBuildingView = resort.GetUserBuildingViewByPos(userBuilding.pos);
                                        resort.fieldCamera.FocusResortPosition(userBuildingView.transform.position);
                                    }
                                }
                            }
                        }
                        break;

                    // 高速船のチケットのIcon
                    case "BtnHeadOfficeTrafficFerry":
                        // The ferry and airplane ticket icons open the same traffic popup in
                        // different modes and both switch to the traffic popup's touch state.
                        UnsetSelect(resort);
                        resort.trafficPopupView.Open(TrafficPopupView.MODE.FERRY);
                        return SimpleSingleton<TrafficPopupTouchEventState>.I;

                    // 飛行機のチケットのIcon
                    case "BtnHeadOfficeTrafficAirplane":
                        UnsetSelect(resort);
                        resort.trafficPopupView.Open(TrafficPopupView.MODE.PLANE);
                        return SimpleSingleton<TrafficPopupTouchEventState>.I;

                    // おみやげ・ボムボムパズルの完了
                    case "IconCompletedBuilding":
                        {
                            return OnMouseButtonIconCompletedBuilding(resort, btnNameList);
                        }
                    // キャラ
                    case "Chara":
                        {
                            SoundManager.I.PlaySound(1);
                            // The suffix is the character id. A view that cannot be found for it
                            // makes the case break with no effect.
                            int charaId = int.Parse(btnNameList[1]);
                            var charaView = resort.resortManager.aiManager.GetResortCharaView(charaId);
                            if (charaView != null)
                            {
                                if (charaView.charaTalkType == CharaTalk.Type.Rival)
                                {
                                    // A rival tapped before the rival flow's completion flag moves
                                    // past BEFORE starts the talk event and is stored as the
                                    // selected character. After that point, the player is asked
                                    // whether to move to the other resort, and 1 is passed as the
                                    // switch parameter.
                                    if (LocalDataManager.I.CheckRivalCompleteFlag() == (int)RivalState.BEFORE)
                                    {
                                        resort.resortManager.aiManager.TapEvent(resort, resort.talkPlayer, charaId);
                                        resort.m_selectResortCharaView = resort.resortManager.aiManager.GetResortCharaView(charaId);
                                    }
                                    else
                                    {
                                        CommonUIManager.I.ShowPopupYesNo(
                                            Util.GetString("RIVAL_RESORT_MOVE_DIALOG"),
                                            false,
                                            () =>
                                            {
                                                CasinoApp.I.SwitchController(ControllerName.OtherResort, 1);
                                            },
                                            null);
                                    }
                                }
                                else if (charaView.fukidashiIcon == FukidashiIcon.OtherVisitor)
                                {
                                    // 他ユーザー
                                    resort.UserStatusPopupView.Show(UserStatusPopup.MODE.FRIEND_STATUS, charaView.m_visitorId, true);
                                }
                                else
                                {
                                    // キャラクターとの会話チェック
                                    var checkChareTalkType = resort.resortManager.aiManager.TapEventAnimation(charaId);
                                    if (checkChareTalkType)
                                    {
                                        // 会話表示中
                                        break;
                                    }
                                    UnsetSelect(resort);
                                    return SimpleSingleton<SelectCharaTouchEventState>.I.SetParams(charaId);
                                }
                            }
                        }
                        break;
                    // ダイバー
                    case "Diver":
                        {
                            int diverId = int.Parse(btnNameList[1]);
                            resort.resortManager.TapDiver(diverId);
                        }
                        break;
                    // たからばこ
                    case "Takarabako":
                        // The flag is cleared before the treasure tap is handled, so further taps
                        // do nothing until something sets m_canSelfTreasureTap again.
                        if (resort.m_canSelfTreasureTap)
                        {
                            resort.m_canSelfTreasureTap = false;
                            resort.TapSelfTakarabako();
                        }
                        break;
                    // キャラのふきだし
                    case "CharaFukidashi":
                        SoundManager.I.PlaySound(1);
                        int charaFukidashiId = int.Parse(btnNameList[1]);
                        // A speech-bubble tap starts the character's talk event straight away,
                        // with no rival or visitor checks, and records that character as the
                        // selected one.
                        resort.resortManager.aiManager.TapEvent(resort, resort.talkPlayer, charaFukidashiId);
                        resort.m_selectResortCharaView = resort.resortManager.aiManager.GetResortCharaView(charaFukidashiId);
                        break;
                    // 区画
                    case "BtnPartition":
                        return OnMouseButtonUpPartition(resort, btnNameList);
                    // 区画の時計
                    case "ClockPartition":
                        // The 3D tutorial arrow is hidden before the partition clock handler runs.
                        TutorialManager.I.SetArrow3d(false, null, 0f, 0f, 0f, 0f);
                        return OnMouseButtonUpClockPartition(resort, btnNameList);
                    // 建物のお金回収
                    case "BtnUserBuildingCoin":
                        {
                            // The coin button only sends a collect request when the selected
                            // building has a collect info with an amount above zero. In every case
                            // the selection is cleared afterwards.
                            var collectInfo = resort.selectUserBuilding.GetCollectInfo(CasinoApp.I.resortStats);
                            if (collectInfo != null && collectInfo.current > 0)
                            {
                                resort.SendCollectUserBuilding(resort.selectUserBuilding, Util.UnixTimestamp);
                            }
                            UnsetSelect(resort);
                        }
                        break;
                    // 建物リスト
                    case "BtnUserBuildingBuild":
                        // Each building-list button clears the selection and then opens the list
                        // on the tab that its name maps to; they differ only in the TabInfo value
                        // passed.
                        UnsetSelect(resort);
                        resort.OpenBuildingListView(BuildingListView.TabInfo.None);
                        break;
                    case "BtnUserBuildingStorage":
                        UnsetSelect(resort);
                        resort.OpenBuildingListView(BuildingListView.TabInfo.UserBuildingStorage);
                        break;
                    case "BtnUserBuildingAirplane":
                        UnsetSelect(resort);
                        resort.OpenBuildingListView(BuildingListView.TabInfo.Plane);
                        break;
                    case "BtnUserBuildingBusstop":
                        UnsetSelect(resort);
                        resort.OpenBuildingListView(BuildingListView.TabInfo.Bus);
                        break;
                    case "BtnUserBuildingFerry":
                        UnsetSelect(resort);
                        resort.OpenBuildingListView(BuildingListView.TabInfo.Ferry);
                        break;
                    case "BtnUserBuildingDeco":
                        UnsetSelect(resort);
                        resort.OpenBuildingListView(BuildingListView.TabInfo.Decoration);
                        break;
                    case "BtnBusPickup":
                        UnsetSelect(resort);
                        resort.OpenBuildingListView(BuildingListView.TabInfo.Picup);
                        break;
                    case "BtnBusSkill":
                        UnsetSelect(resort);
                        resort.OpenBuildingListView(BuildingListView.TabInfo.Skill);
                        break;
                    case "BtnBusHotel":
                        UnsetSelect(resort);
                        resort.OpenBuildingListView(BuildingListView.TabInfo.Hotel);
                        break;
                    case "BtnBusCasino":
                        UnsetSelect(resort);
                        resort.OpenBuildingListView(BuildingListView.TabInfo.Casino);
                        break;
                    case "BtnBusShop":
                        UnsetSelect(resort);
                        resort.OpenBuildingListView(BuildingListView.TabInfo.Shop);
                        break;
                    case "BtnBusFood":
                        UnsetSelect(resort);
                        resort.OpenBuildingListView(BuildingListView.TabInfo.Food);
                        break;
                    case "BtnBusLeisure":
                        UnsetSelect(resort);
                        resort.OpenBuildingListView(BuildingListView.TabInfo.Leisure);
                        break;
                    // バス停
                    case "BtnBusstop":
                        UnsetSelect(resort);
                        break;
                    // フェリー乗り場
                    case "BtnFerryPort":
                        SoundManager.I.PlaySound(502);
                        UnsetSelect(resort);
                        // The ferry port opens the ferry selection state with -1 as the ferry id,
                        // while the Ferry case below passes the id parsed from the name.
                        return SimpleSingleton<SelectFerryTouchEventState>.I.SetParams(resort, btn.gameObject, -1, true);
                    // バス
                    case "Bus":
                        {
                            int busId = int.Parse(btnNameList[1]);
                            UnsetSelect(resort);
                            return SimpleSingleton<SelectBusTouchEventState>.I.SetParams(resort, busId, btn.gameObject, true, true);
                        }
                    // 飛行機
                    case "AirPlane":
                        {
                            UnsetSelect(resort);
                            // The airplane state is set up first. Depth of field, stopping the
                            // plane, the mask and raising the 2D UI camera's depth to 6 only
                            // happen when SetParams returns a state, and a null result leaves the
                            // scene as it was.
                            var airplaneState = SimpleSingleton<SelectAirplaneTouchEventState>.I.SetParams(resort, btn.gameObject, int.Parse(btnNameList[1]), true);
                            if (airplaneState != null)
                            {
                                resort.ActiveDoF();
                                resort.StopAirplane(btn.gameObject);
                                resort.Mask.FadeIn();
                                resort.cam2dUI.depth = 6f;
                            }
                            return airplaneState;
                        }
                    // ヨット
                    case "Yacht":
                        // Yacht taps are matched so they do nothing, rather than reaching the
                        // default case.
                        break;
                    // サメ
                    case "BtnShark":
                        SoundManager.I.PlaySound(512);
                        // A shark only reports the beat to the server once GoOutShark returns
                        // Death for the index in the suffix.
                        if (resort.resortBgView.GoOutShark(int.Parse(btnNameList[1])) == SharkView.BeatenState.Death)
                        {
                            // The server position is one above the button's index. For example
                            // "BtnShark_0" sends pos "1" along with the user's own id as toUserId.
                            string[] sharkParams = new string[]
                            {
                                "toUserId", ServerDataManager.I.user.id.ToString(),
                                "pos", (int.Parse(btnNameList[1]) + 1).ToString(),
                            };
                            NetworkManager.I.Post("/ajax/communication/beatshark", sharkParams, null, (Dictionary<string, object> dic) =>
                            {
                                // The response is read defensively: both the reactionCounts
                                // dictionary and its "2" entry must be present before the
                                // achievement notification is sent with fixed condition 13 and the
                                // parsed count (0 when it cannot be parsed).
                                if (dic.ContainsKey("reactionCounts"))
                                {
                                    var reactionCounts = dic["reactionCounts"] as Dictionary<string, object>;
                                    if (reactionCounts != null)
                                    {
                                        string countKey = "2";
                                        if (reactionCounts.ContainsKey(countKey))
                                        {
                                            int count = Util.ParseInt(reactionCounts, countKey, 0);
                                            resort.achievementNotification.SendNotifyAchievement(
                                                13,
                                                count,
                                                resort.popupQueue,
                                                resort.SetGameInformationAndCheckPresentCallback);
                                        }
                                    }
                                }
                            }, null, NetworkManager.RequestOptions.NONE, 1f);
                        }
                        break;
                    // クラーケン
                    case "BtnKraken":
                        // The kraken report is sent only when the tap leaves it in the Down state,
                        // with the index from the suffix.
                        if (resort.resortBgView.krakenView.BeatKraken() == KrakenView.BeatenState.Down)
                        {
                            resort.resortBgView.krakenView.SendBeatKraken(int.Parse(btnNameList[1]), KrakenView.SendType.Down);
                        }
                        break;
                    // フェリー
                    case "Ferry":
                        {
                            SoundManager.I.PlaySound(15);
                            UnsetSelect(resort);
                            var ferryState = SimpleSingleton<SelectFerryTouchEventState>.I.SetParams(resort, btn.gameObject, int.Parse(btnNameList[1]), true);
                            if (ferryState != null)
                            {
                                resort.ActiveDoF();
                                resort.StopFerry(btn.gameObject);
                                resort.Mask.FadeIn();
                                resort.cam2dUI.depth = 6f;
                            }
                            return ferryState;
                        }
                    // 時計
                    case "Clock":
                        // The clock's suffix is a user building id. That building becomes the
                        // selection, and its bar gets just Cancel and Speedup, with the speed-up
                        // price computed from the same gold conversion used by the building
                        // speed-up button.
                        resort.selectUserBuilding = ServerDataManager.I.GetUserBuilding(int.Parse(btnNameList[1]));
                        UserBuildingView clockResortUserBuildingView = resort.GetUserBuildingViewByPos(resort.selectUserBuilding.pos);
                        int clockSpeedupGold = GoldUtil.ExchangeFromSecondToGoldForBuilding(resort.selectUserBuilding);
                        resort.ActiveButtonAndCursor(clockResortUserBuildingView, new UserBuildingButton[] { UserBuildingButton.Cancel, UserBuildingButton.Speedup }, clockSpeedupGold);
                        resort.ActiveBuildingInfoView(clockResortUserBuildingView);
                        break;
                    // イベント建物
                    case "ClockEvent":
                        // Event building clocks show Info and Speedup with a price of 0 and,
                        // unlike the plain clock, do not open the building info view.
                        resort.selectUserBuilding = ServerDataManager.I.GetUserBuilding(int.Parse(btnNameList[1]));
                        UserBuildingView eventResortUserBuildingView = resort.GetUserBuildingViewByPos(resort.selectUserBuilding.pos);
                        resort.ActiveButtonAndCursor(eventResortUserBuildingView, new UserBuildingButton[] { UserBuildingButton.Info, UserBuildingButton.Speedup }, 0);
                        break;
                    // 仕様可能な更地
                    case "BtnBuilding":
                        return OnMouseButtonUpBuilding(resort, btnNameList);
                    // 秘書
                    case "BtnSecretary":
                        UnsetSelect(resort);
                        return SimpleSingleton<AchievementPopupTouchEventState>.I;
                    // バスのルート編集
                    case "BtnBusRoute":
                        resort.HideMenuBuild();
                        // The bus route editor state is entered only when OpenBusRoute reports
                        // success; otherwise only the build menu has been hidden and the state
                        // stays.
                        if (resort.OpenBusRoute())
                        {
                            return SimpleSingleton<EditBusRouteTouchEventState>.I;
                        }
                        break;
                    // カジノ
                    case "BtnCasino":
                        return OnMouseButtonUpCasino(resort, btnNameList);

                    // ネイティブメニュー
                    // フレンドリゾートへ移動
                    case "BtnMenuFriend":
                        CasinoApp.I.SwitchController(ControllerName.OtherResort, null);
                        break;

                    case "CollectSpeedup":
                        UnsetSelect(resort);
                        resort.Mask.FadeIn();
                        resort.collectSpeedupCustomPopup.Open(resort);
                        resort.HideMenuBuild();
                        break;

                    // ダイヤ屋へ移動
                    case "DiaShop":
                        UnsetSelect(resort);
                        resort.menu.OpenDiaShop();
                        break;

                    // 工事士雇用所へ移動
                    case "BuilderExtensionShop":
                        UnsetSelect(resort);
                        resort.menu.OpenBuilderExtensionShop(null);
                        break;

                    // 空港
                    case "BtnAirport":
                        SoundManager.I.PlaySound(502);
                        UnsetSelect(resort);
                        // Airport and signboard taps share the airport selection state; the final
                        // flag is false for the airport and true for both signboard names.
                        return SimpleSingleton<SelectAirportTouchEventState>.I.SetParams(
                            ((MonoBehaviour)btn).gameObject, false);
                    // 立て看板
                    case "BtnAreaKanbanTunnel":
                    case "BtnAreaKanbanBridge":
                        UnsetSelect(resort);
                        return SimpleSingleton<SelectAirportTouchEventState>.I.SetParams(
                            ((MonoBehaviour)btn).gameObject, true);

                    // 火山
                    case "BtnVolcano":
                        SoundManager.I.PlaySound(513);
                        UnsetSelect(resort);
                        resort.resortBgView.TapVolcano(resort);
                        break;

                    case "BtnUminekoEgg":
                        {
                            UnsetSelect(resort);
                            // Egg taps are counted only while the seagull level is below 5. When a
                            // tap raises the level, the seagull is shown at the new level and the
                            // collect request is sent; taps at level 5 or above are ignored.
                            int level = LocalDataManager.I.GetUminekoLevel();
                            if (level < 5)
                            {
                                SoundManager.I.PlaySound(502);
                                LocalDataManager.I.AddUminekoTouchCount();
                                int afterLevel = LocalDataManager.I.GetUminekoLevel();
                                if (afterLevel > level)
                                {
                                    resort.resortBgView.ShowUmineko(afterLevel);
                                    resort.SendCollectUmineko();
                                }
                            }
                        }
                        break;

                    case "BtnUmineko":
                        {
                            UnsetSelect(resort);
                            // Taps on the seagull count only while it is walking. A tap that
                            // raises the level makes it fly and sends the collect request; any
                            // other counted tap just plays its action.
                            if (resort.resortBgView.IsUminekoWalk())
                            {
                                int beforeFlyLevel = LocalDataManager.I.GetUminekoLevel();
                                LocalDataManager.I.AddUminekoTouchCount();
                                int afteFlyLevel = LocalDataManager.I.GetUminekoLevel();
                                if (afteFlyLevel > beforeFlyLevel)
                                {
                                    resort.resortBgView.FlyUmineko(afteFlyLevel);
                                    resort.SendCollectUmineko();
                                }
                                else
                                {
                                    resort.resortBgView.ActionUmineko();
                                }
                            }
                        }
                        break;
                    // EventScheduleListView
                    case "Schedule":
                        return SimpleSingleton<EventScheduleListViewTouchEventState>.I;

                    // CasinoGrandPrixResultView 敗者復活で選ばれたユーザー以外ボタン
                    case "WinRanking":
                    case "WinRankingResult":
                        return SimpleSingleton<CasinoGrandPrixViewTouchEventState>.I;

                    case "BtnGoToCasino":
                        {
                            // Names without a suffix, such as plain "BtnGoToCasino", are ignored
                            // because there is no jump flag id to look up.
                            if (btnNameList.Length == 1)
                            {
                                break;
                            }
                            _SetupGotoCasino(btnNameList[1]);
                        }
                        break;

                    case "BtnStartOnlineGame":
                        {
                            if (btnNameList.Length == 1)
                            {
                                break;
                            }

                            // The suffix is a jump flag id. Its resort parameter "p3" is read as a
                            // game id, and an unknown flag, a missing p3 or a game id of 0 makes
                            // the tap do nothing.
                            var jumpFlag = JumpFlagManager.I.GetJumpFlagModel(btnNameList[1]);
                            if (jumpFlag == null)
                            {
                                break;
                            }

                           
                            if ( ! jumpFlag.GetParamMap(JumpFlagManager.eSceneType.Resort).ContainsKey("p3") )
                            {
                                break;
                            }

                            int gameId = Util.ParseInt(jumpFlag.GetParamMap(JumpFlagManager.eSceneType.Resort), "p3", 0);
                            if (gameId == 0)
                            {
                                break;
                            }

                            var onlineGame = ServerDataManager.I.onlineGameList.Find(x => x.id == gameId);
                            // The game is launched directly only when it exists and the user's
                            // level meets its unlock level. Otherwise the same jump flag is passed
                            // to the plain casino switch.
                            if (onlineGame != null && ServerDataManager.I.user.level >= onlineGame.unlockLevel)
                            {
                                OnlineCasinoControllerAbstract.SwitchOnlineGameController(onlineGame, 0 );
                            }
                            else
                            {
                                _SetupGotoCasino(btnNameList[1]);
                            }
                        }
                        break;

                    default:
                        break;
                }
            }
            return null;
        }

        /// <summary>
        /// Turns a jump flag's resort parameters into the casino controller's parameter dictionary:
        /// p2 becomes "action", p3 "value" and p4 "isEvent", and keys that are absent are left out.
        /// The casino controller is switched to even when none of the three keys is present.
        /// </summary>
        private void _SetupGotoCasino(string idStr)
        {
            JumpFlag jumpFlag = JumpFlagManager.I.GetJumpFlagModel(idStr);
            if (jumpFlag == null)
            {
                return;// 無効なやつが来たら何もしない
            }

            Dictionary<string, object> jumpPram = new Dictionary<string, object>();
            if (jumpFlag.GetParamMap(JumpFlagManager.eSceneType.Resort).ContainsKey("p2"))
            {
                jumpPram.Add("action", jumpFlag.GetParamMap(JumpFlagManager.eSceneType.Resort)["p2"]);
            }
            if (jumpFlag.GetParamMap(JumpFlagManager.eSceneType.Resort).ContainsKey("p3"))
            {
                jumpPram.Add("value", jumpFlag.GetParamMap(JumpFlagManager.eSceneType.Resort)["p3"]);
            }
            if (jumpFlag.GetParamMap(JumpFlagManager.eSceneType.Resort).ContainsKey("p4"))
            {
                jumpPram.Add("isEvent", jumpFlag.GetParamMap(JumpFlagManager.eSceneType.Resort)["p4"]);
            }

            CasinoApp.I.SwitchController(ControllerName.OnlineCasino, jumpPram);
        }

        /// <summary>
        /// The checks run in a fixed order. A running start camera animation hands over to its own
        /// state, a forced camera move swallows the touch, and an active tutorial takes over. Only
        /// then does the base handler run, and queued achievement notices are flushed only on
        /// frames where it picks no new state.
        /// </summary>
        public override TouchEventState HandleTouchEvent(ResortController resort)
        {
            if (resort.fieldCamera.IsPlayingStartFieldCameraAnimation())
            {
                return SimpleSingleton<StartCameraAnimationTouchEventState>.I;
            }
            if (resort.resortManager.fieldCamera.IsForceMove())
            {
                return null;
            }
            if (IsTutorialStateActive())
            {
                return SimpleSingleton<TutorialTouchEventState>.I;
            }
            TouchEventState result = base.HandleTouchEvent(resort);
            if (result != null)
            {
                return result;
            }
            LateAchievementNotification(resort);
            return null;
        }

        /// <summary>
        /// Sends every achievement held back in the native achievement view's later-notify list,
        /// using each entry's condition and value, and then empties the list. The clear comes after
        /// the loop because changing a collection during foreach would throw.
        /// </summary>
        public void LateAchievementNotification(ResortController resort)
        {
            // パワーアップしない系の実績通知はここで送ります（パワーアップする系はカジノ終了時に送ります）
            if (SimpleSingleton<AchievementPopupTouchEventState>.I.m_nativeAchievementView != null
                && SimpleSingleton<AchievementPopupTouchEventState>.I.m_nativeAchievementView.laterNotifyNativeAchievementList.Count > 0)
            {
                foreach (KeyValuePair<int, Achievement> pair in SimpleSingleton<AchievementPopupTouchEventState>.I.m_nativeAchievementView.laterNotifyNativeAchievementList)
                {
                    resort.achievementNotification.SendNotifyAchievement(
                                        pair.Value.condition,
                                        pair.Value.value,
                                        resort.popupQueue,
                                        resort.SetGameInformationAndCheckPresentCallback);
                }
                SimpleSingleton<AchievementPopupTouchEventState>.I.m_nativeAchievementView.laterNotifyNativeAchievementList.Clear();
            }
        }

        private bool CheckCharaEvent(ResortController resort, int charaId)
        {
            return false;
        }

        /// <summary>
        /// Records the tapped building as the selection and builds its button bar from the
        /// building's state. The head office view is stored only as the selected view, not as
        /// selectUserBuilding. In-progress buildings get Move and Speedup with a gold price; open
        /// buildings get Upgrade, Move and Info, plus one extra button that depends on the warning
        /// icon.
        /// </summary>
        public override TouchEventState SetSelectUserBuildingView(ResortController resort, UserBuildingView view)
        {
            m_selectBuildingViewAbstract = view;
            var userBuilding = view.userBuilding;
            if (view != resort.HeadOfficeBuilding)
            {
                resort.selectUserBuilding = view.userBuilding;
            }
            // 建物毎の選択時の状態処理
            int speedupGold = 0;
            List<UserBuildingButton> userBuildingButtons = new List<UserBuildingButton>();
            switch (userBuilding.state)
            {
                // 建設中
                case UserBuilding.State.Upgrading:
                case UserBuilding.State.Building:
                case UserBuilding.State.ReBuilding:
                    speedupGold = GoldUtil.ExchangeFromSecondToGoldForBuilding(userBuilding);
                    userBuildingButtons.Add(UserBuildingButton.Move);
                    userBuildingButtons.Add(UserBuildingButton.Speedup);
                    break;
                case UserBuilding.State.Open:
                    {
                        // 警告アイコン表示時は警告アイコンに合わせて表示ボタン調整
                        if (view.showWarningIconKind != BuildingViewAbstract.WarningIconKind.None)
                        {
                            // A ferry or ferry-or-air warning adds the Airplane button ahead of
                            // the others and a guest-max warning adds the Building button. Any
                            // warning, whichever kind, plays the building's text animation.
                            switch (view.showWarningIconKind)
                            {
                                case BuildingViewAbstract.WarningIconKind.Ferry:
                                case BuildingViewAbstract.WarningIconKind.FerryOrAir:
                                    userBuildingButtons.Add(UserBuildingButton.Airplane);
                                    break;
                                case BuildingViewAbstract.WarningIconKind.GuestMax:
                                    userBuildingButtons.Add(UserBuildingButton.Building);
                                    break;
                                default:
                                    break;
                            }
                            view.PlayBuildingTextAnimation();
                        }
                        userBuildingButtons.Add(UserBuildingButton.Upgrade);

                        // 拠点強化アニメ
                        resort.m_userBuildingButtonsView.EnabledUpgradeButtonAnimation(false);
                        // 拠点レベルが最大を調べる
                        if (userBuilding.nextParameters != null &&
                            ServerDataManager.I.ExistUserTutorial((int)(TutorialManager.I.GetEndTutorialId()))) // アニメはチュートリアル完了が条件
                        {
                            var anim = true;
                            // 素材更に足りるか調べる
                            foreach (var item in userBuilding.upgradeItems)
                            {
                                var haveItem = CasinoApp.I.GetUserItem(item.itemId);
                                if (haveItem.count < item.count)
                                {
                                    anim = false;
                                }
                            }

                            // The money check is separate from the item check: with enough items,
                            // money of 900 and an upgrade cost of 1000, the animation stays off.
                            resort.m_userBuildingButtonsView.EnabledUpgradeButtonAnimation(anim && !(ServerDataManager.I.user.money < userBuilding.upgradeCost));
                        }

                        userBuildingButtons.Add(UserBuildingButton.Move);
                        userBuildingButtons.Add(UserBuildingButton.Info);
                        break;
                    }

                // 拠点キャンセル
                case UserBuilding.State.Cancel:
                    // Cancelled buildings and any other state get an empty button list, and the
                    // cursor and info view are still shown.
                    break;

                default:
                    break;
            }
            resort.ActiveButtonAndCursor(view, userBuildingButtons.ToArray(), speedupGold);
            resort.ActiveBuildingInfoView(view);
            // Returns itself, so selecting a building keeps the default state active.
            return this;
        }
    }

    /**
     * イベントスケジュールリスト.
     */
    private partial class EventScheduleListViewTouchEventState : SimpleSingleton<EventScheduleListViewTouchEventState>, TouchEventState
    {
        /// <summary>
        /// Opens the schedule list, hides the build buttons and turns on depth of field. Terminate
        /// undoes the last two, so the pair is expected to be called around this state's use.
        /// </summary>
        public TouchEventState Init(ResortController resort)
        {
            // 処理
            resort.eventScheduleListView.Show();

            //建物ボタンは非表示
            resort.HideMenuBuild();
            //DoF変更
            resort.ActiveDoF();

            return this;
        }
        public void Terminate(ResortController resort)
        {
            resort.ShowMenuBuild("false");
            resort.DeactiveDoF();
        }

        /// <summary>
        /// Touches go to the list view while it is open. Once the list reports closed, control
        /// returns to the default state.
        /// </summary>
        public TouchEventState HandleTouchEvent(ResortController resort)
        {
            if (resort.IsOpenEventScheduleListView() == false)
            {
                return DefaultTouchEventState.I;
            }
            else
            {
                resort.m_eventScheduleListView.HandleTouchEvent();
                return null;
            }
        }
    }

}

/*
 * Holds the touch-event states the resort controller uses for decoration placement, decoration
 * purchase confirmation, several info popups, a character event popup, and bus or ferry selection.
 * Each state exposes Init, HandleTouchEvent, LateUpdate and Terminate, and HandleTouchEvent
 * returns either null or the next state to use. Most states are SimpleSingleton instances, so
 * their fields outlive a single use. Those fields are reset in Init or set by a SetParam,
 * SetParams, SetInitParam or OnInit call that returns the same instance. A purchase passes through
 * DecorationConfirmBuyTouchEventState and then into one of the two placement states. Popups and
 * selections end by returning DefaultTouchEventState.I.
 */
using UnityEngine;
using System;
using System.Collections.ObjectModel;

/**
 * 豪華客船リゾート 02_atmosphere リゾートコントローラ
 */
public partial class ResortController : ResortControllerAbstruct,
								MenuViewListener
{
	#region BuildingDecorationTouchEventState

	/**
	 * 移動建造物タッチイベント
	 */
	private partial class BuildingDecorationTouchEventState : MovingBuildingTouchEventStateAbstract<BuildingDecorationTouchEventState>
	{
		//-------------------------------------------------
		protected override UserBuildingButton[] GetUserbuildingButtons()
		{
			// The first posType that is SeaMove, SeaDeep or Sky selects m_userBuildingButtonsMove.
			// A decoration that is not found, or that has none of those types, falls through to
			// the tutorial check below.
			var decoration = Singleton<CasinoApp>.I.GetDecoration(m_selectBuildingId);
			if (decoration != null) {
				foreach (var posType in decoration.posTypes) {
					if (posType == Decoration.PosType.SeaMove ||
						posType == Decoration.PosType.SeaDeep ||
						posType == Decoration.PosType.Sky) {
						return m_userBuildingButtonsMove;
					}
				}
			}

			// If the user has a tutorial record for the end-tutorial id, the full button set is
			// used; otherwise the tutorial set is used.
			return Singleton<ServerDataManager>.I.ExistUserTutorial((int)Singleton<TutorialManager>.I.GetEndTutorialId()) ? m_userBuildingButtons : m_userBuildingButtonsTutorial;
		}

		//-------------------------------------------------
		protected override void RefreshButtonChange(ResortController resort)
		{
			// Redraws the decoration buttons for the position the drag currently points at
			// (m_afterPos).
			resort.RefreshButtonChangeForDecorationBuilding(m_afterPos);
		}
	}

	#endregion

	#region BuildingLightRoadDecorationTouchEventState
	/**
	 * 移動建造物タッチイベント
	 */
	private class BuildingLightRoadDecorationTouchEventState : MovingBuildingTouchEventStateAbstract<BuildingLightRoadDecorationTouchEventState>
	{
		/// <summary>
		/// Both flags are set by SetInitParam. m_isBuy is passed on to SendCreateUserDecoration,
		/// and m_isRoad chooses between the road root and the light root throughout this state.
		/// </summary>
		bool m_isBuy = false;
		bool m_isRoad = false;

		//------------------------------------------------
		UserBuildingButton[] m_userBuildingButtons = new UserBuildingButton[] {
			UserBuildingButton.Rotate, UserBuildingButton.Cancel, UserBuildingButton.OK
		};

		/// <summary>
		/// The tutorial set leaves out Cancel, so a light or road picked during the tutorial cannot
		/// be backed out of.
		/// </summary>
		UserBuildingButton[] m_userBuildingButtonsTutorial = new UserBuildingButton[] {
			UserBuildingButton.Rotate, UserBuildingButton.OK
		};

		/// <summary>
		/// The move set leaves out Rotate. GetUserbuildingButtons below returns it for any Light or
		/// Road decoration.
		/// </summary>
		UserBuildingButton[] m_userBuildingButtonsMove = new UserBuildingButton[] {
			UserBuildingButton.Cancel, UserBuildingButton.OK
		};

		//------------------------------------------------
		public BuildingLightRoadDecorationTouchEventState()
		{
		}

		/**
		 * 初期化.
		 */
		public override TouchEventState Init(ResortController resort)
		{
			// Hides the bus-stop impact and bus stops and freezes characters and traffic before
			// the buttons appear. Terminate refreshes the bus-stop route and shows the icons
			// again.
			resort.HiddenInpactOfBusstop();
			resort.resortBgView.SetBusstopActive(false);
			resort.resortManager.StopCharacterAndTrafficModels();
			OnMouseButtonDown(resort);
			resort.RefreshMovingCursorActive(resort.transform);
			// The buttons are anchored to the same root that SetInitParam focused the camera on,
			// so m_isRoad must already be set when Init runs.
			resort.userBuildingButtonsView.Active(m_isRoad == false ?
												  resort.resortBgView.m_decoLightRoot.gameObject :
												  resort.resortBgView.m_decoRoadRoot.gameObject,
												  GetUserbuildingButtons(),
												  0);
			resort.resortManager.HiddenUserBuildingIcons();
			return this;
		}

		/// <summary>
		/// Must be called before Init, because Init reads m_isRoad and GetUserbuildingButtons reads
		/// m_selectBuildingId. For example, the confirm-buy state passes isBuy true and isRoad true
		/// for a Road decoration.
		/// </summary>
		public TouchEventState SetInitParam(ResortController resort, int decorationId, bool isBuy = false, bool isRoad = false)
		{
			m_isBuy = isBuy;
			m_isRoad = isRoad;

			resort.DeactiveDoF();
			resort.buildingListView.Close(false);
			m_selectBuildingId = decorationId;
			// The camera centers on whichever fixed root will show the preview: the light root or
			// the road root.
			resort.fieldCamera.FocusResortPosition(m_isRoad == false ? resort.resortBgView.m_decoLightRoot.position : resort.resortBgView.m_decoRoadRoot.position);

			// Applies the chosen decoration id to the background as a light group or a road, so
			// the player sees it before confirming.
			if (m_isRoad == false) {
				resort.resortBgView.SetLightGroup(decorationId);
			} else {
				resort.resortBgView.SetRoad(decorationId);
			}
			Singleton<SoundManager>.I.PlaySound((int)SoundId.HOME_UPDATE, false);
			return this;
		}

		/**
		 * 終了.
		 */
		public override void Terminate(ResortController resort)
		{
			// Restores the turf, the bus-stop route and the building icons that Init hid or
			// changed.
			resort.resortManager.RefreshTurfActive();
			resort.resortManager.RefreshBusstopRoute();
			resort.resortManager.ShowUserBuildingIcons();
		}

		//-------------------------------------------------
		public override bool IsMapEnabled()
		{
			return true;
		}

		//-------------------------------------------------
		public override void LateUpdate(ResortController resort)
		{
			base.LateUpdate(resort);
		}

		/**
		 * 建造物が配置可能かチェック
		 */
		protected override bool ExistsPos(int pos)
		{
			// Treats a position as taken when a user decoration sits there or inside that
			// position's partition. The base class decides what a true result means for placement.
			return Singleton<CasinoApp>.I.ExistsUserDecorationPos(pos) ||
					Singleton<CasinoApp>.I.ExistsUserDecorationPosInPartition(pos);
		}

		//------------------------------------------------
		/**
		 * 「OK」ボタン処理
		 */
		protected override TouchEventState OnTapBtnUserBuildingOK(ResortController resort)
		{
			// Sends the creation request for a fixed slot, DECO_LIGHT01 or DECO_ROAD01, with
			// direction 0. The buy flag tells the server whether this is a purchase.
			resort.SendCreateUserDecoration(
				m_selectBuildingId,
				m_isRoad == false ? (int)PosMap.POSMAPID.DECO_LIGHT01 : (int)PosMap.POSMAPID.DECO_ROAD01,
				0,
				m_isBuy);

			// Clears the dragged image and the selection so that the default state starts with no
			// building held.
			resort.m_movingUserBuildingImage = null;
			resort.selectUserBuilding		= null;

			return DefaultTouchEventState.I;
		}

		/**
		 * 「キャンセル」ボタン処理
		 */
		protected override TouchEventState OnTapBtnUserBuildingCancel(ResortController resort)
		{
			// Cancel sends nothing. It refreshes the resort and then clears the same references
			// that OK clears.
			resort.Refresh();
			resort.m_movingUserBuildingImage = null;
			resort.selectUserBuilding		= null;
			return DefaultTouchEventState.I;
		}

		/**
		 * 「交換」ボタン処理
		 */
		protected override TouchEventState OnTapBtnUserBuildingChange(ResortController resort)
		{
			// Returns null, so this state stays active and the button has no effect here.
			return null;
		}

		/**
		 * 「売る」ボタン処理
		 */
		protected override TouchEventState OnTapBtnUserBuildingSell(ResortController resort)
		{
			// Returns null, so selling is a no-op while a light or road is being placed.
			return null;
		}

		//-------------------------------------------------
		/**
		 * 「向き」ボタン処理
		 */
		protected override TouchEventState OnTapBtnUserBuildingRotate(ResortController resort)
		{
			// Rotates the moving preview and stays in this state.
			resort.movingBuildingView.AddDirection();
			return null;
		}
		/// <summary>
		/// Arrow, tap and swipe handlers all move the preview to m_afterPos and stay in this state.
		/// The swipe handler passes false as the second argument.
		/// </summary>
		protected override TouchEventState OnTapBtnBuildingArrow(ResortController  resort)
		{
			resort.SetMovingUserBuildingPos(m_afterPos);
			return null;
		}
		protected override TouchEventState OnTapBtnBuildingCursor(ResortController  resort)
		{
			// A cursor tap only refreshes the buttons for m_afterPos; it does not move the
			// preview.
			resort.RefreshButtonChangeForDecorationBuilding(m_afterPos);
			return null;
		}
		protected override TouchEventState OnTapBuildingPos(ResortController resort)
		{
			// only tap.
			resort.SetMovingUserBuildingPos(m_afterPos);
			return null;
		}
		protected override TouchEventState OnTapBuildingBySwipe(ResortController  resort)
		{
			resort.SetMovingUserBuildingPos(m_afterPos, false);
			return null;
		}

		//-------------------------------------------------
		/**
		 * タッチされたときの処理.
		 */
		public override TouchEventState HandleTouchEvent(ResortController resort)
		{
			return base.HandleTouchEvent(resort);
		}

		//-------------------------------------------------
		protected override UserBuildingButton[] GetUserbuildingButtons()
		{
			// Same rule as the plain decoration state, but Light and Road posTypes also pick the
			// move set. So every decoration that SetInitParam routes here gets Cancel and OK only.
			var decoration = Singleton<CasinoApp>.I.GetDecoration(m_selectBuildingId);
			if (decoration != null) {
				foreach (var posType in decoration.posTypes) {
					if (posType == Decoration.PosType.SeaMove ||
						posType == Decoration.PosType.SeaDeep ||
						posType == Decoration.PosType.Sky) {
						return m_userBuildingButtonsMove;
					} else if (posType == Decoration.PosType.Light ||
							   posType == Decoration.PosType.Road) {
						return m_userBuildingButtonsMove;
					}
				}
			}

			return Singleton<ServerDataManager>.I.ExistUserTutorial((int)Singleton<TutorialManager>.I.GetEndTutorialId()) ? m_userBuildingButtons : m_userBuildingButtonsTutorial;
		}

		//-------------------------------------------------
		protected override void RefreshButtonChange(ResortController resort)
		{
			resort.RefreshButtonChangeForDecorationBuilding(m_afterPos);
		}
		/// <summary>
		/// Returns false to tell the base class that this placement has no free movement.
		/// </summary>
		protected override bool isMove()
		{return false;}	// 移動なし
	}

	#endregion

	/**
	 * 配置前の確認ダイアログ
	 */
	private class DecorationConfirmBuyTouchEventState : SimpleSingleton<DecorationConfirmBuyTouchEventState>, TouchEventState
	{
		/**
		 * 状態.
		 */
		enum State
		{
			/// <summary>
			/// Wait holds until one of the popup delegates sets Yes or No.
			/// </summary>
			Wait,
			Yes,
			No
		}

		/// <summary>
		/// Written later by the Yes/No popup callbacks; HandleTouchEvent reads it on each call.
		/// </summary>
		State	m_state;
		int		m_decorationId;

		public DecorationConfirmBuyTouchEventState()
		{
		}

		//-------------------------------------------------
		public TouchEventState SetParam(int decorationId)
		{
			// Must run before Init, because Init looks up the price for this id.
			m_decorationId = decorationId;
			return this;
		}

		//-------------------------------------------------
		public TouchEventState HandleTouchEvent(ResortController resort)
		{
			// Polls the answer. While the state is Wait this returns null and the dialog stays
			// open.
			switch (m_state) {
			case State.Yes:
				Decoration deco = Singleton<CasinoApp>.I.GetDecoration(m_decorationId);
				// The first Light or Road posType sends the flow to the light/road placement state
				// with isBuy true. isRoad is true only for Road, so posTypes {Light} gives isRoad
				// false.
				foreach (Decoration.PosType tp in deco.posTypes) {
					if (tp == Decoration.PosType.Light ||
						tp == Decoration.PosType.Road) {
						return SimpleSingleton<BuildingLightRoadDecorationTouchEventState>.I.SetInitParam(resort, m_decorationId, true, tp == Decoration.PosType.Road);
					}
				}

				// Any other decoration goes to the standard decoration placement state, also
				// flagged as a purchase.
				return SimpleSingleton<BuildingDecorationTouchEventState>.I.SetInitParam(resort, m_decorationId, true);
			case State.No:
				// Declining returns to the building list state.
				return SimpleSingleton<BuildingListTouchEventState>.I;
			default:
				return null;
			}
		}

		//-------------------------------------------------
		/**
		 * 初期化.
		 */
		public TouchEventState Init(ResortController resort)
		{
			// Fills the confirmation text with the shop price of the decoration.
			ShopDecoration data = Singleton<ServerDataManager>.I.GetShopDecoration(m_decorationId);
			string message = string.Format(Util.GetString("DECORATION_CONFIRM_BUY"), data.price);
			Singleton<CommonUIManager>.I.ShowPopupYesNo(message,
														false,
														delegate() { m_state = State.Yes; },
														delegate() { m_state = State.No; },
														null);
			// Reset to Wait after the popup is shown, which also clears any Yes or No left over
			// from an earlier use of this singleton.
			m_state = State.Wait;

			return this;
		}

		//-------------------------------------------------
		/**
		 * 終了.
		 */
		public void Terminate(ResortController resort)
		{}

		//-------------------------------------------------
		public bool IsMapEnabled()
		{
			// The map stays disabled while the confirmation dialog is up.
			return false;
		}
		//-------------------------------------------------
		public void LateUpdate(ResortController resort)
		{
		}
		//-------------------------------------------------
		public TouchEventState UnsetSelect(ResortController resort)
		{
			return null;
		}
	}

	/**
	 * キャラのランダムイベントポップアップ
	 */
	private class CharaEventPopupTouchEventState : SimpleSingleton<CharaEventPopupTouchEventState>, TouchEventState
	{
		/// <summary>
		/// Set by OnInit. m_getMoney is credited to the status view when the player accepts.
		/// </summary>
		User m_user;
		int m_getMoney;

		public CharaEventPopupTouchEventState()
		{
		}

		/**
		 * 初期化.
		 */
		public TouchEventState Init(ResortController resort)
		{
			return this;
		}

		/// <summary>
		/// Stores the user and the reward amount and returns this state. The routes argument is not
		/// stored.
		/// </summary>
		public TouchEventState OnInit(
			User user,
			int getMoney,
			ReadOnlyCollection<int> routes)
		{
			m_user = user;
			m_getMoney = getMoney;
			return this;
		}

		/**
		 * 終了.
		 */
		public void Terminate(ResortController resort)
		{
		}

		//-------------------------------------------------
		public bool IsMapEnabled()
		{
			return false;
		}
		//-------------------------------------------------
		public void LateUpdate(ResortController resort)
		{
		}

		//-------------------------------------------------
		public TouchEventState HandleTouchEvent(ResortController resort)
		{
			// 2本指以上
			if (Input.touchCount > 1) {
				// Touches with two or more fingers are ignored.
				return null;
			}

			// マウスボタンが押された
			if (Input.GetMouseButtonDown(0)) {
				// Raycast.
				Singleton<ButtonManager>.I.Raycast(Input.mousePosition, resort.cam2dNGUI);
				// A press that lands on a button returns early. ButtonManager.hitButton then holds
				// that button for the release check below.
				if (Singleton<ButtonManager>.I.hitButton != null) {
					return null;
				}
			}

			// マウスボタンが離された
			if (Input.GetMouseButtonUp(0)) {
				Button btn = Singleton<ButtonManager>.I.hitButton;
				// 押されたボタンを処理する.
				if (btn != null) {
					// Only the part of the name before the first underscore selects the action.
					// For example, "BtnOK_2" yields "BtnOK".
					string[] texts = btn.btnName.Split(new char[] { '_' });
					switch (texts[0]) {
					// OK swaps the event frame for the reward popup and keeps this state, so that
					// Accept can be handled next.
					case "BtnOK":
						resort.charaEventPopup.CloseFrame();
						resort.charaEventPopup.OpenRewardPopup();
						return null;
					// Accept closes the popup, adds the stored money and returns to the default
					// state.
					case "BtnAccept":
						resort.charaEventPopup.Close();
						resort.userStatusView.AddMoney(m_getMoney);
						return DefaultTouchEventState.I;
					}
				}
			}

			return null;
		}

		//-------------------------------------------------
		public TouchEventState UnsetSelect(ResortController resort)
		{
			return null;
		}
	}

	/**
	 * ユーザー建造物情報ポップアップ
	 */
	private class UserBuildingInfoPopupTouchEventState : SimpleSingleton<UserBuildingInfoPopupTouchEventState>, TouchEventState
	{
		/// <summary>
		/// A latch that becomes true once either info popup is open. Init and Terminate reset it,
		/// so touches before the popup opens are ignored.
		/// </summary>
		bool	m_ready;

		public UserBuildingInfoPopupTouchEventState()
		{
		}

		/**
		 * 初期化.
		 */
		public TouchEventState Init(ResortController resort)
		{
			m_ready = false;
			return this;
		}

		/**
		 * 終了.
		 */
		public void Terminate(ResortController resort)
		{
			m_ready = false;
		}

		//-------------------------------------------------
		public bool IsMapEnabled()
		{
			return false;
		}
		//-------------------------------------------------
		public void LateUpdate(ResortController resort)
		{
		}

		//-------------------------------------------------
		public TouchEventState HandleTouchEvent(ResortController resort)
		{
			// Becomes ready on the first call in which either popup reports isOpen.
			if (resort.userBuildingInfoPopup.isOpen ||
				resort.userSkillBuildingInfoPopup.isOpen) {
				m_ready = true;
			}
			if (m_ready == false) {
				return null;
			}

			// Each popup handles its own buttons first. The skill popup is asked only if the
			// building popup returned false. If either returns true, depth of field is turned off
			// and control goes back to the default state.
			if (resort.userBuildingInfoPopup.HandleTouchEvent() ||
				resort.userSkillBuildingInfoPopup.HandleTouchEvent()) {
				resort.DeactiveDoF();
				return DefaultTouchEventState.I;
			}

			// 2本指以上
			if (Input.touchCount > 1) {
				return null;
			}

			// マウスボタンが押された
			if (Input.GetMouseButtonDown(0)) {
				// Raycast.
				if (Singleton<ButtonManager>.I.Raycast(Input.mousePosition, resort.cam2dNGUI) != null) {
					// A press on a 2D UI button keeps this state and does not close anything.
					return null;
				}
			}

			// マウスボタンが離された
			if (Input.GetMouseButtonUp(0)) {
				// 「ユーザー建造物情報ポップアップ」を閉じる
				if (resort.userBuildingInfoPopup.isOpen) {
					// A release that no popup claimed closes whichever of the two popups is open.
					resort.userBuildingInfoPopup.Close();
				}
				if (resort.userSkillBuildingInfoPopup.isOpen) {
					resort.userSkillBuildingInfoPopup.Close();
				}
				resort.DeactiveDoF();
				return DefaultTouchEventState.I;
			}

			return null;
		}

		//-------------------------------------------------
		public TouchEventState UnsetSelect(ResortController resort)
		{
			return null;
		}
	}

	/**
	 * 補助施設情報ポップアップ
	 */
	private class CategoryOfficeInfoPopupTouchEventState : SimpleSingleton<CategoryOfficeInfoPopupTouchEventState>, TouchEventState
	{
		/// <summary>
		/// Same readiness latch as the building info state, here driven by the category-office
		/// popup's isOpen.
		/// </summary>
		bool	m_ready;

		public CategoryOfficeInfoPopupTouchEventState()
		{
		}

		public TouchEventState Init(ResortController resort)
		{
			m_ready = false;
			return this;
		}

		public void Terminate(ResortController resort)
		{
			m_ready = false;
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
			// Touches are ignored until the popup is open, which keeps input that arrives during
			// its opening from closing it.
			if (resort.categoryOfficeInfoPopup.isOpen) {
				m_ready = true;
			}
			if (m_ready == false) {
				return null;
			}

			// If the popup consumes the touch through its own buttons, depth of field is turned
			// off and the default state takes over.
			if (resort.categoryOfficeInfoPopup.HandleTouchEvent()) {
				resort.DeactiveDoF();
				return DefaultTouchEventState.I;
			}

			// 2本指以上
			if (Input.touchCount > 1) {
				return null;
			}

			// マウスボタンが押された
			if (Input.GetMouseButtonDown(0)) {
				// Raycast.
				if (Singleton<ButtonManager>.I.Raycast(Input.mousePosition, resort.cam2dNGUI) != null) {
					return null;
				}
			}

			// マウスボタンが離された
			if (Input.GetMouseButtonUp(0)) {
				// 「補助施設情報ポップアップ」を閉じる
				resort.categoryOfficeInfoPopup.Close();
				resort.DeactiveDoF();
				return DefaultTouchEventState.I;
			}

			return null;
		}

		public TouchEventState UnsetSelect(ResortController resort)
		{
			return null;
		}
	}

	/**
	 * ユーザー装飾情報ポップアップ
	 */
	private class UserDecorationInfoPopupTouchEventState : SimpleSingleton<UserDecorationInfoPopupTouchEventState>, TouchEventState
	{
		/// <summary>
		/// Set true once the decoration info popup is open; reset by Init and Terminate.
		/// </summary>
		bool	m_ready;

		public UserDecorationInfoPopupTouchEventState()
		{
		}

		/**
		 * 初期化.
		 */
		public TouchEventState Init(ResortController resort)
		{
			m_ready = false;
			return this;
		}

		/**
		 * 終了.
		 */
		public void Terminate(ResortController resort)
		{
			m_ready = false;
		}

		//-------------------------------------------------
		public bool IsMapEnabled()
		{
			return false;
		}
		//-------------------------------------------------
		public void LateUpdate(ResortController resort)
		{
		}

		//-------------------------------------------------
		public TouchEventState HandleTouchEvent(ResortController resort)
		{
			if (resort.userDecorationInfoPopup.isOpen) {
				m_ready = true;
			}
			if (m_ready == false) {
				return null;
			}

			// If the popup handles the touch itself, depth of field is turned off and the state
			// ends.
			if (resort.userDecorationInfoPopup.HandleTouchEvent()) {
				resort.DeactiveDoF();
				return DefaultTouchEventState.I;
			}

			// 2本指以上
			if (Input.touchCount > 1) {
				return null;
			}

			// マウスボタンが押された
			if (Input.GetMouseButtonDown(0)) {
				// Raycast.
				if (Singleton<ButtonManager>.I.Raycast(Input.mousePosition, resort.cam2dNGUI) != null) {
					return null;
				}
			}

			// マウスボタンが離された
			if (Input.GetMouseButtonUp(0)) {
				// 「ユーザー装飾情報ポップアップ」を閉じる
				resort.DeactiveDoF();
				// A release outside the popup's buttons turns off depth of field before closing
				// the popup.
				resort.userDecorationInfoPopup.Close();
				return DefaultTouchEventState.I;
			}

			return null;
		}

		//-------------------------------------------------
		public TouchEventState UnsetSelect(ResortController resort)
		{
			return null;
		}
	}

	/**
	 * 停留所選択状態
	 */
	private class SelectBusTouchEventState : SimpleSingleton<SelectBusTouchEventState>, TouchEventState
	{
		/// <summary>
		/// The bus-storing flow moves forward one step per touch event: Idle, then WaitSendPutBus
		/// after the request is sent, OpenPopupPutBus when it completes, WaitPopupPutBus while the
		/// popup is shown, and Close after the popup is dismissed.
		/// </summary>
		enum State
		{
			Idle,
			WaitSendPutBus,
			OpenPopupPutBus,
			WaitPopupPutBus,
			Close,
		};

		/// <summary>
		/// Set by SetParams. m_activeDoF chooses between a single focus animation (true) and a
		/// per-frame camera follow (false).
		/// </summary>
		int m_userBusId = 0;
		bool m_showButton = true;
		GameObject m_obj;
		Vector3 m_cameraPos;
		bool m_moving;
		bool m_activeDoF;
		State	m_state;

		public SelectBusTouchEventState()
		{
		}

		//-------------------------------------------------
		public SelectBusTouchEventState SetParams(ResortController resort, int userBusId, GameObject obj, bool showButton = true, bool activeDoF = false)
		{
			// リペア中バスの場合は処理しない
			if (obj != null) {
				// A bus in state Wait2 is repaired instead of being selected. A Disable bus is
				// refused. In both cases the caller gets null.
				CarHitView carHitView = obj.GetComponent<CarHitView>();
				if (carHitView != null && carHitView.view != null) {
					if (carHitView.view.state == PathAgentView.State.Wait2) {
						carHitView.view.Repair();
						return null;
					} else if (carHitView.view.state == PathAgentView.State.Disable) {
						return null;
					}
				}
			}

			m_userBusId = userBusId;
			m_obj = obj;
			m_showButton = showButton;
			m_activeDoF = activeDoF;

			// Moves the bus model into the 3D UI layer only when there is an object to show.
			if (m_obj != null) {
				ChangeLayer3DUI(resort);
			}

			return this;
		}

		//-------------------------------------------------
		public TouchEventState Init(ResortController resort)
		{
			// m_moving blocks touch handling until the camera has settled.
			m_moving = true;
			m_cameraPos = resort.fieldCamera.transform.position;
			resort.fieldCamera.MoveLocalRotateXMax(1.0f);
			resort.userBuildingInfoView.Deactive();

			// With depth of field, a focus animation plays. Its callback clears m_moving, turns on
			// depth of field, raises cam2dUI depth to 6, fades the mask in and reactivates the
			// bus's car view.
			if (m_activeDoF) {
				UpdateCameraPos(resort);

				resort.fieldCamera.FocusResortPosition(m_obj.transform.position, 0.5f, 0.5f,
					delegate() {
						m_moving = false;
						resort.ActiveDoF(new ResortManager.DoFConfig(false, false, null), null);
						resort.cam2dUI.depth = 6.0f;
						resort.Mask.FadeIn();

						CarView carView = resort.resortManager.carManager.GetCarView(m_userBusId);
						carView.gameObject.SetActive(true);
					}, 
					ResortFieldCamera.FocusPoint.Low,
					false,
					0f,
					0.1f
				);
			} else {
				m_moving = false;
			}

			m_state = State.Idle;
			return this;
		}

		//-------------------------------------------------
		public void Terminate(ResortController resort)
		{
			// Restores the layers that SetParams changed, and undoes the mask and the UI camera
			// depth (back to 4) only if depth of field was used.
			if (m_obj != null) {
				ChangeLayerBuilding(resort);
			}
			if (m_activeDoF) {
				resort.Mask.FadeOut();
				resort.cam2dUI.depth = 4.0f;
			}
		}

		//-------------------------------------------------
		public bool IsMapEnabled()
		{
			return false;
		}

		/// <summary>
		/// Recursively sets the layer on every descendant of trans. The layer of trans itself is
		/// not changed.
		/// </summary>
		public void ChangeLayerObject(Transform trans, int layer){
			foreach(Transform obj in trans){
				obj.gameObject.layer = layer;
				ChangeLayerObject(obj,layer);
			}
		}

		private void ChangeLayer3DUI(ResortController resort)
		{
			// Puts the bus's descendants on layer 19, raises cam3dUI depth to 5, moves the kraken
			// root's descendants to layer 0 and pauses every kraken, including inactive ones.
			// ChangeLayerBuilding reverses each step.
			ChangeLayerObject(m_obj.transform, 19);
			// バス用の3D空間をTOPへ移動
			resort.resortManager.cam3dUI.depth = 5.0f;
			ChangeLayerObject(resort.resortManager.resortBgView.m_krakenRoot,0);
			KrakenView[] krakenViews = resort.resortManager.resortBgView.m_krakenRoot.GetComponentsInChildren<KrakenView>(true);
			foreach(KrakenView kraken in krakenViews){
				kraken.Pause();
			}
		}
		private void ChangeLayerBuilding(ResortController resort)
		{
			// Returns the bus's descendants to layer 9 and cam3dUI depth to -1, puts the krakens
			// back on layer 19 and their buttons on layer 10, then resumes the krakens.
			ChangeLayerObject(m_obj.transform, 9);
			resort.resortManager.cam3dUI.depth = -1.0f;
			ChangeLayerObject(resort.resortManager.resortBgView.m_krakenRoot, 19);
			Button[] buttons = resort.resortManager.resortBgView.m_krakenRoot.GetComponentsInChildren<Button>(true);
			foreach(Button btn in buttons){
				btn.gameObject.layer = 10;
			}
			KrakenView[] krakenViews = resort.resortManager.resortBgView.m_krakenRoot.GetComponentsInChildren<KrakenView>(true);
			foreach(KrakenView kraken in krakenViews){
				kraken.Resume();
			}
		}

		//-------------------------------------------------
		private void UpdateCameraPos(ResortController resort)
		{
			// The target is the bus position moved 10 units back in z. The step is squared
			// distance / 100, clamped to 1..10. For example, a distance of 20 gives 400 / 100 = 4
			// units, a distance of 5 gives 0.25, which is raised to 1, and anything within 1 unit
			// snaps to the target.
			Vector3 objPos = m_obj.transform.position;
			objPos.z -= 10;
			Vector3 diff = objPos - m_cameraPos;
			if (diff.sqrMagnitude > 1.0f) {
				float speed = diff.sqrMagnitude / 100.0f;
				if (speed < 1.0f) {
					speed = 1.0f;
				}
				if (speed > 10.0f) {
					speed = 10.0f;
				}
				m_cameraPos += diff.normalized * speed;
			} else {
				m_cameraPos = objPos;
			}
		}

		//-------------------------------------------------
		public void LateUpdate(ResortController resort)
		{
			// Without depth of field, the camera follows the bus every frame on the XZ plane.
			if (m_activeDoF == false) {
				UpdateCameraPos(resort);
				resort.fieldCamera.SetDeirectWorldPosXZ(m_cameraPos.x, m_cameraPos.z, 0.0f);
			}

			// Until movement ends the buttons are not shown. After that, Info and Put are
			// activated on every LateUpdate.
			if (m_moving) {
				return;
			}
			m_moving  = false;

			UserBus userBus = Singleton<ServerDataManager>.I.GetUserBus(m_userBusId);

			if (m_obj != null) {
				resort.userBuildingButtonsView.Active(
					 m_obj,
					 new UserBuildingButton[] { UserBuildingButton.Info, UserBuildingButton.Put, },
					 0);
			}
		}

		//-------------------------------------------------
		public TouchEventState HandleTouchEvent(ResortController resort)
		{
			// 移動中の場合はタッチイベントを処理しない
			if (m_moving) {
				// Touches are dropped while the focus animation runs.
				return null;
			}

			// 2本指以上
			if (Input.touchCount > 1) {
				return null;
			}

			switch (m_state) {
			case State.Idle:
				if (Input.GetMouseButtonDown(0)) {
					// Raycast.
					if (Singleton<ButtonManager>.I.Raycast(Input.mousePosition, resort.cam2d, 1024) == null) {
						if (Singleton<ButtonManager>.I.Raycast(Input.mousePosition, resort.cam2dUI, 1024) == null) {
							// 何もしない.
						}
					}
				}
				// マウスボタンが離された
				if (Input.GetMouseButtonUp(0)) {
					Button btn = Singleton<ButtonManager>.I.hitButton;
					// 押されたボタンを処理する.
					if (btn != null) {
						UserBus userBus = Singleton<ServerDataManager>.I.GetUserBus(m_userBusId);
						Bus bus = Singleton<CasinoApp>.I.GetBus(userBus.busId);
						// Exact button names are matched here, with no underscore split.
						switch (btn.btnName) {
						case "BtnUserBuildingBusstop":
						{
							resort.editMapViewFactory.OpenEditMapView(ResortEditMapConfig.USE_BUS_ID_CACHE);
							resort.userBuildingButtonsView.Deactive();
							resort.userBuildingInfoView.Deactive();
							return SimpleSingleton<EditBusRouteTouchEventState>.I;
						}
						case "BusRoute":
						{
							// Opens the route editor like the bus-stop button, and also destroys
							// the bus station view first.
							resort.editMapViewFactory.OpenEditMapView(ResortEditMapConfig.USE_BUS_ID_CACHE);
							resort.userBuildingButtonsView.Deactive();
							resort.userBuildingInfoView.Deactive();
							resort.DestroyBusStationView();
							return SimpleSingleton<EditBusRouteTouchEventState>.I;
						}
						case "BtnUserBuildingInfo":
							resort.userBuildingButtonsView.Deactive();
							resort.userBuildingInfoView.Deactive();
							// Opens the bus info popup and passes the bus object on to
							// BusInfoTouchEventState.
							resort.busInfoPopup.OpenBusInfo(userBus);
							return SimpleSingleton<BusInfoTouchEventState>.I.SetParams(resort, m_obj);
						case "BtnUserBuildingPut":
							// Sets the state before sending, so further touches do nothing until
							// the callback moves it to OpenPopupPutBus.
							m_state = State.WaitSendPutBus;
							resort.SendPutBus(
								userBus.id,
								() => {
									// バスを格納しますか？
									m_state = State.OpenPopupPutBus;
								});
							return null;
						}
					}
					// Releasing on any other button or on empty space ends the selection.
					Close(resort);
					return DefaultTouchEventState.I;
				}
				break;
			case State.WaitSendPutBus:
				break;
			case State.OpenPopupPutBus:
				// Moving to WaitPopupPutBus before showing the popup means it is shown only once.
				m_state = State.WaitPopupPutBus;
				{
					UserBus userBus = Singleton<ServerDataManager>.I.GetUserBus(m_userBusId);
					Bus bus = Singleton<CasinoApp>.I.GetBus(userBus.busId);
					Singleton<CommonUIManager>.I.ShowPopup(
						string.Format(Util.GetString("PUT_AWAY_CAR"), bus.name),
						() => {
							// Dismissing the popup sets Close, and the next touch event then ends
							// the selection.
							m_state = State.Close;
						});
				}
				break;
			case State.WaitPopupPutBus:
				break;
			case State.Close:
				Close(resort);
				return DefaultTouchEventState.I;
			}

			return null;
		}

		private void Close(ResortController resort)
		{
			// Undoes everything the selection showed: depth of field, buttons, info view and bus
			// station view.
			resort.DeactiveDoF();
			resort.userBuildingButtonsView.Deactive();
			resort.userBuildingInfoView.Deactive();
			resort.DestroyBusStationView();
		}

		//-------------------------------------------------
		public TouchEventState UnsetSelect(ResortController resort)
		{
			return null;
		}
	}

	/**
	 * フェリー選択状態
	 */
	private partial class SelectFerryTouchEventState : SimpleSingleton<SelectFerryTouchEventState>, TouchEventState
	{
		/// <summary>
		/// -1 means "no specific user ferry". It is the default for SetParams, and in that case
		/// LateUpdate opens the port popup instead of showing buttons.
		/// </summary>
		const int INVALID_FERRY_ID = -1;

		int m_userPlaneFerryId = 0;
		int m_planeFerryId = 0;
		bool m_showButton = true;
		GameObject m_obj;
		Vector3 m_cameraPos;
		bool m_moving;
		bool m_deactiveFlag;
		State	m_state;

		public SelectFerryTouchEventState()
		{
		}

		//-------------------------------------------------
		public SelectFerryTouchEventState SetParams(
			ResortController resort,
			GameObject		obj,
			int userPlaneFerryId = INVALID_FERRY_ID,
			bool showButton = true
		){
			m_obj = obj;
			m_userPlaneFerryId = userPlaneFerryId;
			m_showButton = showButton;

			// The ferry's master id is resolved only when the user ferry exists; otherwise it is
			// set to -1.
			if (Singleton<ServerDataManager>.I.ExistUserPlaneFerry(userPlaneFerryId)){
				UserPlaneFerry userPlaneFerry = Singleton<ServerDataManager>.I.GetUserPlaneFerry(userPlaneFerryId);
				m_planeFerryId = userPlaneFerry.planeFerryId;
			}
			else {
				m_planeFerryId = INVALID_FERRY_ID;
			}

			// The object is moved to the 3D UI layer only for a specific ferry that will show
			// buttons.
			if (userPlaneFerryId != INVALID_FERRY_ID && m_showButton) {
				ChangeLayer3DUI(resort);
			}

			return this;
		}

		//-------------------------------------------------
		public TouchEventState Init(ResortController resort)
		{
			// Here m_moving marks that the one-time button or popup setup in LateUpdate is still
			// pending.
			m_moving = true;
			m_cameraPos = resort.fieldCamera.transform.position;
			resort.fieldCamera.MoveLocalRotateXMax(0.5f);
			updateCamera(resort);

			m_state = State.Idle;
			return this;
		}

		//-------------------------------------------------
		public void Terminate(ResortController resort)
		{
			// Only the flow state is reset here; layers and the camera are left as they are.
			m_state = State.Idle;
		}

		//-------------------------------------------------
		public bool IsMapEnabled()
		{
			return false;
		}


		public void ChangeLayerObject(Transform trans, int layer){
			foreach(Transform obj in trans){
				obj.gameObject.layer = layer;
				ChangeLayerObject(obj,layer);
			}
		}

		private void ChangeLayer3DUI(ResortController resort)
		{
			ChangeLayerObject(m_obj.transform, 19);
			// バス用の3D空間をTOPへ移動
			resort.resortManager.cam3dUI.depth = 5.0f;
			ChangeLayerObject(resort.resortManager.resortBgView.m_krakenRoot,0);
			KrakenView[] krakenViews = resort.resortManager.resortBgView.m_krakenRoot.GetComponentsInChildren<KrakenView>(true);
			foreach(KrakenView kraken in krakenViews){
				kraken.Pause();
			}
		}
		private void ChangeLayerBuilding(ResortController resort)
		{
			ChangeLayerObject(m_obj.transform, 9);
			resort.resortManager.cam3dUI.depth = -1.0f;
			ChangeLayerObject(resort.resortManager.resortBgView.m_krakenRoot, 19);
			Button[] buttons = resort.resortManager.resortBgView.m_krakenRoot.GetComponentsInChildren<Button>(true);
			foreach(Button btn in buttons){
				btn.gameObject.layer = 10;
			}
			KrakenView[] krakenViews = resort.resortManager.resortBgView.m_krakenRoot.GetComponentsInChildren<KrakenView>(true);
			foreach(KrakenView kraken in krakenViews){
				kraken.Resume();
			}
		}


		private void updateCamera(ResortController resort)
		{
			// Uses the same clamped step as the bus (squared distance / 100, limited to 1..10,
			// snapping within 1 unit), but with no z offset on the target. The camera is instead
			// placed 36 units behind in z. For example, if m_cameraPos.z is 50, the camera gets z
			// 14.
			Vector3 objPos = m_obj.transform.position;
			Vector3 diff = objPos - m_cameraPos;
			if (diff.sqrMagnitude > 1.0f) {
				float speed = diff.sqrMagnitude / 100.0f;
				if (speed < 1.0f) {
					speed = 1.0f;
				}
				if (speed > 10.0f) {
					speed = 10.0f;
				}
				m_cameraPos += diff.normalized * speed;
			} else {
				m_cameraPos = objPos;
			}
			resort.fieldCamera.SetDeirectWorldPosXZ(m_cameraPos.x, m_cameraPos.z - 36, 0.0f);
		}
		//-------------------------------------------------
		public void LateUpdate(ResortController resort)
		{
			// Nothing happens without a target object, including the camera follow.
			if (m_obj == null) {
				return;
			}
			updateCamera(resort);
			// Sets m_deactiveFlag once the ferry's viewport x goes past 0.8, near the right edge
			// of the screen.
			Vector3 viewPoint = resort.fieldCamera.camera3d.WorldToViewportPoint(m_obj.transform.position);
			if (viewPoint.x > 0.8f) {
				m_deactiveFlag = true;
			}

			if (m_moving == false) {
				return;
			}

			// Everything below runs only on the first LateUpdate after Init.
			m_moving = false;

			if (m_userPlaneFerryId == INVALID_FERRY_ID) {
				// ポップアップを開く
				resort.planeFerryPortView.SetUserFerryInfo(resort.resortManager.cam3d);
				resort.planeFerryPortView.SetTarget(m_obj);
			}
			else {
				if (m_showButton == true) {
					UserBuildingButton[] buttons;
					UserPlaneFerry userPlaneFerry = Singleton<ServerDataManager>.I.GetUserPlaneFerry(m_userPlaneFerryId);
					// Checked in order: a casino reward ferry gets Info and Put, an upgradable one
					// gets Upgrade and Info, and any other ferry gets Info only.
					if (userPlaneFerry.isCasinoReward) {
						buttons = new UserBuildingButton[] { UserBuildingButton.Info, UserBuildingButton.Put };
					} else if (userPlaneFerry.isUpgradable) {
						buttons = new UserBuildingButton[] { UserBuildingButton.Upgrade, UserBuildingButton.Info };
					} else {
						buttons = new UserBuildingButton[] { UserBuildingButton.Info };
					}
					resort.userBuildingButtonsView.Active(
						m_obj,
						buttons,
						0);
				}
			}
		}
	}
}

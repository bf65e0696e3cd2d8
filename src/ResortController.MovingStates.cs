/*
 * Touch-input states for the resort controller's building move, decoration move, bus-route edit
 * and building-list modes. Each nested class is a singleton TouchEventState whose HandleTouchEvent
 * or tap handlers return null to stay in the state, or another state (usually
 * DefaultTouchEventState) to switch to it. The moving states keep the original and target
 * positions set by SetInitParam, so SetInitParam has to run before the state is used. Building
 * change and sell go through MovingBuildingPopupTouchEventState, which gets those positions and
 * sends the request only on confirmation. Decoration actions are sent at once and also carry the
 * original and current facing direction.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class ResortController : ResortControllerAbstruct, MenuViewListener {

	//モード中のタッチ操作
	private partial class MovingBuildingTouchEventState :MovingBuildingTouchEventStateAbstract<MovingBuildingTouchEventState> {

		/// <summary>
		/// Fetches the position map adapted to the selected building from the controller and passes
		/// it to the base with a zero offset. It also stores isDisablePut, which
		/// GetUserbuildingButtons uses to pick the button set. Returning this lets the caller hand
		/// the configured singleton straight back as the next state.
		/// </summary>
		public TouchEventState SetInitParam(  ResortController resort, int beforePos, int afterPos, int selectBuildingId, bool isDisablePut  ) {
			Dictionary<int, Transform> positionMap;
			resort.GetAdaptedBuildingPositionMap( out positionMap, selectBuildingId );
			base.SetInitParam( beforePos, afterPos, Vector3.zero, selectBuildingId, positionMap );
			this.isDisablePut = isDisablePut;
			return this;
		}
		public override void Terminate(ResortController resort) {
			base.Terminate( resort );
		}
		/// <summary>
		/// Map input stays enabled while a building is being moved, unlike the popup state, which
		/// returns false.
		/// </summary>
		public override bool IsMapEnabled() {
			return true;
		}

		//位置が空いているかどうかチェックする
		protected override bool ExistsPos( int pos ) {
			// A position counts as taken if the server data has a user building there or the app
			// marks it as a closed building position; either check alone is enough.
			return Singleton<ServerDataManager>.I.ExistsUserBuildingPos( pos ) || Singleton<CasinoApp>.I.IsClosedBuildingPos( pos );
		}
		public override TouchEventState HandleTouchEvent(ResortController resort) {
			return base.HandleTouchEvent( resort );
		}
		protected override TouchEventState OnTapBtnUserBuildingOK(ResortController resort) {
			// Sends the move for the selected building to the current target position and returns
			// to the default state.
			resort.SendMoveUserBuilding( resort.selectUserBuilding.id, m_afterPos );
			return SimpleSingleton<DefaultTouchEventState>.I;
		}
		protected override TouchEventState OnTapBtnUserBuildingCancel(ResortController resort) {
			// Cancel sends nothing: it snaps the preview back to the original position and
			// refocuses the camera on that position's container.
			var container = resort.GetBuildingTransform( m_beforePos );
			resort.SetMovingUserBuildingPos( m_beforePos, false, true );
			resort.fieldCamera.FocusResortPosition( container.position, 0.5f, 0.5f,null, ResortFieldCamera.FocusPoint.Low );
			return SimpleSingleton<DefaultTouchEventState>.I;
		}
		protected override TouchEventState OnTapBtnUserBuildingChange(ResortController resort) {
			// Change only opens the shared popup with the change message; the swap is sent later
			// by the popup's BtnChangeYes, using the positions passed along here.
			resort.userBuildingMovePopup.SetChangeMessage();
			resort.userBuildingMovePopup.Open();
			return SimpleSingleton<MovingBuildingPopupTouchEventState>.I.SetInitParam( m_beforePos, m_afterPos );
		}
		protected override TouchEventState OnTapBtnUserBuildingSell(ResortController resort) {
			// Like change, sell opens the popup and defers the request to BtnSellYes.
			resort.userBuildingMovePopup.SetSellMessage();
			resort.userBuildingMovePopup.Open();
			return SimpleSingleton<MovingBuildingPopupTouchEventState>.I.SetInitParam( m_beforePos, m_afterPos );
		}
		protected override TouchEventState OnTapBtnUserBuildingRotate(ResortController resort) {
			// Buildings have no rotate action, so this stays in the current state.
			return null;
		}
		protected override TouchEventState OnTapBtnBuildingArrow(ResortController resort) {
			// Places the preview at the current target, then recomputes which buttons apply for
			// the original and target pair.
			resort.SetMovingUserBuildingPos( m_afterPos, true, false, true );
			resort.RefreshButtonChangeForMoving( m_beforePos, m_afterPos );
			return null;
		}
		protected override TouchEventState OnTapBtnBuildingCursor(ResortController resort) {
			resort.RefreshButtonChangeForMoving( m_beforePos, m_afterPos );
			return null;
		}
		protected override TouchEventState OnTapBuildingPos(ResortController resort) {
			resort.SetMovingUserBuildingPos( m_afterPos, true, false, true );
			resort.RefreshButtonChangeForMoving( m_beforePos, m_afterPos );
			return null;
		}
		protected override TouchEventState OnTapBuildingBySwipe(ResortController resort) {
			// Unlike the arrow and tap handlers, this refreshes the buttons first and then places
			// the preview, with the second flag false.
			resort.RefreshButtonChangeForMoving( m_beforePos, m_afterPos );
			resort.SetMovingUserBuildingPos( m_afterPos, false, false, true );
			return null;
		}
		protected override UserBuildingButton[] GetUserbuildingButtons() {
			// Before the end tutorial is recorded, only the tutorial button set is offered. After
			// it, isDisablePut chooses between the building set and the normal set.
			if (Singleton<ServerDataManager>.I.ExistUserTutorial((int)Singleton<TutorialManager>.I.GetEndTutorialId())) {
				if(isDisablePut) {
					return m_userBuildingButtonsBuilding;
				}

				return m_userBuildingButtons;
			}
			return m_userBuildingButtonsTutorial;
		}
		protected override void RefreshButtonChange(ResortController resort) {
			resort.RefreshButtonChangeForMoving( m_beforePos, m_afterPos );
		}
	}

	//建物移動 ポップアップを表示したときの処理
	private class MovingBuildingPopupTouchEventState : SimpleSingleton<MovingBuildingPopupTouchEventState>,  TouchEventState {
		/// <summary>
		/// Original and target positions copied in from the moving state, so the popup can restore
		/// the building or send the request.
		/// </summary>
		private int m_beforePos;
		private int m_afterPos;
		/// <summary>
		/// Init does no setup; all state arrives through SetInitParam.
		/// </summary>
		public TouchEventState Init(ResortController resort) {
			return this;
		}
		public TouchEventState SetInitParam( int beforePos, int afterPos ) {
			m_beforePos = beforePos;
			m_afterPos = afterPos;
			return this;
		}
		public void Terminate(ResortController resort) {
		}
		public bool IsMapEnabled() {
			return false;
		}
		public void LateUpdate(ResortController resort) {

		}

		/// <summary>
		/// Shared cancel path. It hides the building info and clears the selection. Only when the
		/// building was actually moved is it snapped back and the camera refocused: with before 12
		/// and after 12 nothing is moved back.
		/// </summary>
		TouchEventState Close( ResortController resort ) {
			resort.UserBuildingInfoDeactive();
			resort.selectUserBuilding = null;

			if ( m_beforePos != m_afterPos ) {
				var container = resort.GetBuildingTransform( m_beforePos );
				resort.SetMovingUserBuildingPos( m_beforePos, false, true );
				resort.fieldCamera.FocusResortPosition( container.position, 0.5f, 0.5f,null, ResortFieldCamera.FocusPoint.Low );
			}
			return SimpleSingleton<DefaultTouchEventState>.I;
		}


		public TouchEventState HandleTouchEvent(ResortController resort) {

			// If the popup reports it handled the touch itself, that is treated as a dismissal.
			if (resort.userBuildingMovePopup.HandleTouchEvent()) {
				return Close( resort );
			}

			// Multi-touch input is ignored while the popup is open.
			if (Input.touchCount > 1) {
				return null;
			}

			if (Input.GetMouseButtonDown(0)) {
				// On press, the UI camera is tried first and the NGUI camera only if nothing was
				// hit; the hit is read back through hitButton on release.
				if (Singleton<ButtonManager>.I.Raycast(Input.mousePosition, resort.cam2dUI) == null) {
					Singleton<ButtonManager>.I.Raycast(Input.mousePosition, resort.cam2dNGUI);
				}
			}

			if (Input.GetMouseButtonUp(0)) {

				var button = Singleton<ButtonManager>.I.hitButton;
				if (button != null) {
					// Button names are matched on release; any other button, or no hit, leaves the
					// popup open.
					switch (button.btnName) {
					case "BtnClose":
						resort.userBuildingMovePopup.Close();
						return Close( resort );
					case "BtnMoveYes":
						// Confirms a move to the target position for the selected building, then
						// closes the popup and hides the info.
						resort.SendMoveUserBuilding( resort.selectUserBuilding.id, m_afterPos );
						resort.userBuildingMovePopup.Close();
						resort.UserBuildingInfoDeactive();
						return SimpleSingleton<DefaultTouchEventState>.I;
					case "BtnChangeYes":
						// Sends a swap of the two positions rather than a move by building id.
						resort.SendChangeUserBuilding( m_beforePos, m_afterPos );
						resort.userBuildingMovePopup.Close();
						resort.UserBuildingInfoDeactive();
						return SimpleSingleton<DefaultTouchEventState>.I;
					case "BtnSellYes":
						// The building is restored to its original position and the camera focused
						// there before the sell request goes out.
						var container = resort.GetBuildingTransform( m_beforePos );
						resort.SetMovingUserBuildingPos( m_beforePos, false, true );
						resort.fieldCamera.FocusResortPosition( container.position, 0.5f, 0.5f, null, ResortFieldCamera.FocusPoint.Low );
						resort.SendSellUserBuilding( resort.selectUserBuilding.id );
						resort.userBuildingMovePopup.Close();
						resort.UserBuildingInfoDeactive();
						return SimpleSingleton<DefaultTouchEventState>.I;
					case "BtnHouseYes":
						// Same order as selling: restore the position and focus the camera, then
						// send the house request for the selected building.
						var itemContainer = resort.GetBuildingTransform( m_beforePos );
						resort.SetMovingUserBuildingPos( m_beforePos, false, true );
						resort.fieldCamera.FocusResortPosition( itemContainer.position, 0.5f, 0.5f, null, ResortFieldCamera.FocusPoint.Low );
						resort.SendHouseUserBuilding( resort.selectUserBuilding.id );
						resort.userBuildingMovePopup.Close();
						resort.UserBuildingInfoDeactive();
						return SimpleSingleton<DefaultTouchEventState>.I;
					}
				}
			}

			return null;
		}

		public TouchEventState UnsetSelect( ResortController resort )
		{
			return null;
		}
	}


	//モード中のタッチ操作
	private class MovingDecorationTouchEventState : MovingBuildingTouchEventStateAbstract<MovingDecorationTouchEventState> {

		//アクティブなボタンリスト
		private UserBuildingButton[] m_userBuildingButtons = { UserBuildingButton.Rotate, UserBuildingButton.Cancel, UserBuildingButton.OK };
		/// <summary>
		/// Button set without Rotate, used for decorations that cannot turn.
		/// </summary>
		private UserBuildingButton[] m_userBuildingButtonsMove = { UserBuildingButton.Cancel, UserBuildingButton.OK };

		public override TouchEventState Init(ResortController resort) {
			base.Init( resort );
			// No rotation has happened yet, so the current direction is passed as both the before
			// and the current direction. Position effects are then shown for every entry in the
			// adapted map.
			resort.RefreshButtonChangeForDecorationMoving( m_beforePos, m_afterPos, resort.movingBuildingView.direction, resort.movingBuildingView.direction );
			resort.ActiveUserDecorationPosEffects( m_buildingPositionMap );
			return this;
		}
		public TouchEventState SetInitParam( ResortController resort, int beforePos, int afterPos, int selectBuildingId ) {
			Dictionary<int, Transform> posMap;
			// Uses the decoration-specific position map instead of the building one.
			resort.GetAdaptedDecorationBuildingPositionMap( out posMap, selectBuildingId );
			base.SetInitParam( beforePos, afterPos, Vector3.zero, selectBuildingId, posMap );
			return this;
		}
		public override void Terminate(ResortController resort) {
			base.Terminate( resort );
		}
		public override bool IsMapEnabled() {
			return true;
		}
		public override void LateUpdate(ResortController resort) {
			base.LateUpdate( resort );
		}

		//位置が空いているかどうかチェックする
		protected override bool ExistsPos( int pos ) {
			// A decoration position is taken if either the plain decoration check or the partition
			// check finds something there.
			return Singleton<CasinoApp>.I.ExistsUserDecorationPos( pos ) || Singleton<CasinoApp>.I.ExistsUserDecorationPosInPartition( pos );
		}

		public override TouchEventState HandleTouchEvent(ResortController resort) {
			return base.HandleTouchEvent( resort );
		}
		protected override TouchEventState OnTapBtnUserBuildingOK(ResortController resort) {
			// Sends the target position together with the original and current directions cast to
			// int, so the server gets both the move and any rotation.
			resort.SendMoveUserDecoration( resort.selectUserDecoration.id, m_afterPos, (int)m_beforeBuildingViewDirection, (int)resort.movingBuildingView.direction );
			resort.UserBuildingInfoDeactive();
			return SimpleSingleton<DefaultTouchEventState>.I;
		}
		protected override TouchEventState OnTapBtnUserBuildingCancel(ResortController resort) {
			var partition = resort.GetDecorationBuildingTransform( m_beforePos );
			// Direction is restored before position, so the preview returns exactly as it was.
			resort.movingBuildingView.SetDirection( m_beforeBuildingViewDirection, true );
			resort.SetMovingUserBuildingPos( m_beforePos, false, true );
			var decoration = Singleton<CasinoApp>.I.GetDecoration( m_selectBuildingId );
			// If any of the decoration's position types is Sky, the camera focuses at the sky
			// point; otherwise, or for an unknown decoration, it focuses low.
			var existsSky = false;
			if ( decoration != null ) {
				foreach ( var pos in decoration.posTypes ) {
					if ( pos == Decoration.PosType.Sky ) {
						existsSky = true;
						break;
					}
				}
			}
			if ( !existsSky ) {
				resort.fieldCamera.FocusResortPosition( partition.position, 0.5f, 0.5f, null, ResortFieldCamera.FocusPoint.Low );
			} else {
				resort.fieldCamera.FocusResortPosition( partition.position, 0.5f, 0.5f, null, ResortFieldCamera.FocusPoint.Sky );
			}
			return SimpleSingleton<DefaultTouchEventState>.I;
		}
		protected override TouchEventState OnTapBtnUserBuildingChange(ResortController resort) {
			// Decorations swap at once with directions included; no confirmation popup is shown.
			resort.SendChangeUserDecoration( m_beforePos, m_afterPos, (int)m_beforeBuildingViewDirection, (int)resort.movingBuildingView.direction );
			resort.UserBuildingInfoDeactive();
			return SimpleSingleton<DefaultTouchEventState>.I;
		}
		protected override TouchEventState OnTapBtnUserBuildingSell(ResortController resort) {
			// Sell is also sent at once, without a popup.
			resort.SendSellUserDecoration( resort.selectUserDecoration.id );
			resort.UserBuildingInfoDeactive();
			return SimpleSingleton<DefaultTouchEventState>.I;
		}
		protected override TouchEventState OnTapBtnUserBuildingRotate(ResortController resort) {
			// Advances the preview one direction step, then refreshes the buttons comparing the
			// original direction with the new one.
			resort.movingBuildingView.AddDirection();
			resort.RefreshButtonChangeForDecorationMoving( m_beforePos, m_afterPos, m_beforeBuildingViewDirection, resort.movingBuildingView.direction );
			return null;
		}

		protected override TouchEventState OnTapBtnBuildingArrow(ResortController resort) {
			resort.SetMovingUserBuildingPos( m_afterPos, true, false, true );
			resort.RefreshButtonChangeForDecorationMoving( m_beforePos, m_afterPos, m_beforeBuildingViewDirection, resort.movingBuildingView.direction );
			return null;
		}
		protected override TouchEventState OnTapBtnBuildingCursor(ResortController resort) {
			resort.RefreshButtonChangeForDecorationMoving( m_beforePos, m_afterPos, m_beforeBuildingViewDirection, resort.movingBuildingView.direction );
			return null;
		}
		protected override TouchEventState OnTapBuildingPos(ResortController resort) {
			resort.SetMovingUserBuildingPos( m_afterPos, true, false, true );
			resort.RefreshButtonChangeForDecorationMoving( m_beforePos, m_afterPos, m_beforeBuildingViewDirection, resort.movingBuildingView.direction );
			return null;
		}
		protected override TouchEventState OnTapBuildingBySwipe(ResortController resort) {
			resort.SetMovingUserBuildingPos( m_afterPos, false, false, true );
			resort.RefreshButtonChangeForDecorationMoving( m_beforePos, m_afterPos, m_beforeBuildingViewDirection, resort.movingBuildingView.direction );
			return null;
		}
		protected override UserBuildingButton[] GetUserbuildingButtons() {
			//海や空は回転できない
			var decoration = Singleton<CasinoApp>.I.GetDecoration( m_selectBuildingId );
			if ( decoration != null ) {
				foreach ( var decoPos in decoration.posTypes ) {
					if ( decoPos == Decoration.PosType.SeaMove || decoPos == Decoration.PosType.SeaDeep || decoPos == Decoration.PosType.Sky ) {
						return m_userBuildingButtonsMove;
					}
				}
			}
			return m_userBuildingButtons;
		}
		protected override void RefreshButtonChange(ResortController resort) {
			// Refreshes with the building variant, which takes no directions.
			resort.RefreshButtonChangeForMoving( m_beforePos, m_afterPos );
		}
	}



	//モード中のタッチ操作
	private class EditBusRouteTouchEventState : SimpleSingleton<EditBusRouteTouchEventState>, TouchEventState {

		/// <summary>
		/// Being a singleton, this value would carry over between sessions, so Init sets it on
		/// every entry.
		/// </summary>
		State m_state = State.Main;
		enum State {
			WaitTutorial,
			Main,
		}

		public TouchEventState Init(ResortController resort) {
			// Depth of field is turned on here and off in Terminate.
			resort.ActiveDoF();

			//チュートリアル中
			if (Singleton<ServerDataManager>.I.ExistUserTutorial( 12 ) == false) {

				m_state = State.WaitTutorial;

			} else if (Singleton<ServerDataManager>.I.ExistUserTutorial(34) && !Singleton<ServerDataManager>.I.ExistUserTutorial(35) ){
				// Tutorial 34 done but 35 not also waits, and first loads a fixed route into the
				// map view.
				m_state = State.WaitTutorial;
				var viewMap = resort.editMapViewFactory.editMapView.mapView;
				var busRoot = new List<int>();
				busRoot.Add( 1506 );
				busRoot.Add( 2506 );
				busRoot.Add( 1505 );
				busRoot.Add( 2505 );
				busRoot.Add( 2305 );
				busRoot.Add( 1305 );
				viewMap.SetBusRoute( busRoot.AsReadOnly() );
			} else {
				m_state = State.Main;
			}

			return this;
		}
		public void Terminate(ResortController resort) {
			resort.DeactiveDoF();
		}
		public bool IsMapEnabled() {
			return false;
		}
		public void LateUpdate(ResortController resort) {
		}

		public TouchEventState HandleTouchEvent(ResortController resort) {

			switch (m_state) {
			// Re-checked on every touch event. If tutorial 12 exists, e.g. in the 34-without-35
			// branch, the very next event turns on the map arrows and moves to Main.
			case State.WaitTutorial:
				if(Singleton<ServerDataManager>.I.ExistUserTutorial( 12 )) {
					resort.editMapViewFactory.editMapView.mapView.SetMapArrowActive( true );
					m_state = State.Main;
				}
				break;

			case State.Main:
				// A true result ends editing. Any tutorial due after the route editing is opened
				// after the reported delay, and control returns to the default state.
				if (resort.editMapViewFactory.editMapView.EditBusHandleTouchEvent(resort)) {

					float remainingsec;
					var tutorialId = Singleton<TutorialManager>.I.IsTriggerOpenRouteEndTutorialAfter(out remainingsec );

					if(tutorialId != TutorialId.None) {
						Util.SetTimeOut( remainingsec, () => {
							Singleton<TutorialManager>.I.Open( tutorialId );
						} );
					}

					return SimpleSingleton<DefaultTouchEventState>.I;
				}
				break;
			}

			// Null keeps the edit mode active while waiting or while editing continues.
			return null;
		}

		public TouchEventState UnsetSelect(ResortController resort) {
			return null;
		}

	}

	//モード中のタッチ操作
	private partial class BuildingListTouchEventState : SimpleSingleton<BuildingListTouchEventState>, TouchEventState {
		string m_executeBuilding;
		public TouchEventState Init( ResortController resort ) {
			// Clears any selected or moving building and hides the build menu before the list is
			// used.
			resort.ClearSelectingAndMovingUserBuilding();
			resort.HideMenuBuild();
			return this;
		}
		public void Terminate(ResortController resort) {
		}
		public bool IsMapEnabled() {
			return false;
		}
		public void LateUpdate(ResortController resort) {
		}
	}
}

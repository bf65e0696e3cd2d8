/*
 * Implements the resort's touch-input state machine, in which each state handles input for a frame
 * and returns either null to stay or the state to switch to. Every state is a shared singleton, so
 * its fields outlive one use and are reset in Init. The states here cover waiting for the opening
 * camera move, checking for a free builder (with a purchase flow when none is free), showing the
 * casino grand prix view, and the tutorial's narrowed input. EditMapViewFactory opens and closes
 * the edit-map view through the controller's own fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public partial class ResortController : ResortControllerAbstruct, MenuViewListener
{
	/// <summary>
	/// Contract shared by all states: HandleTouchEvent and UnsetSelect return null to keep the
	/// current state, and Init returns the state to run, which may be the same instance.
	/// </summary>
	public interface TouchEventState
	{
		TouchEventState HandleTouchEvent(ResortController resort);
		TouchEventState Init(ResortController resort);
		void Terminate(ResortController resort);
		bool IsMapEnabled();
		void LateUpdate(ResortController resort);
		TouchEventState UnsetSelect(ResortController resort);
	}

	private partial class StartCameraAnimationTouchEventState : SimpleSingleton<ResortController.StartCameraAnimationTouchEventState>, ResortController.TouchEventState
	{
		public ResortController.TouchEventState HandleTouchEvent(ResortController resort)
		{
			// While the start camera animation plays, touches are ignored. Once it ends, the game
			// start effect plays only if the tutorial is finished, and control passes to the
			// default state.
			if (!resort.resortManager.fieldCamera.IsPlayingStartFieldCameraAnimation())
			{
				resort.ShowSuggestAccountPopup();
				resort.gameInformationView.gameObject.SetActive(true);
				if (Singleton<TutorialManager>.I.IsEndTutorial())
				{
					resort.CallGameStartEffect();
				}
				return SimpleSingleton<ResortController.DefaultTouchEventState>.I;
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
			// Keeps the camera animation advancing each frame until it reports it has finished.
			if (resort.resortManager.fieldCamera.IsPlayingStartFieldCameraAnimation())
			{
				resort.resortManager.fieldCamera.PlayStartFieldCamera();
			}
		}
		public ResortController.TouchEventState UnsetSelect(ResortController resort)
		{
			return null;
		}
	}

	private class BuilderCheckTouchEventState : SimpleSingleton<ResortController.BuilderCheckTouchEventState>, ResortController.TouchEventState
	{
		/// <summary>
		/// Held as a factory so the success state is built only when success is reached, not when
		/// the parameters are set.
		/// </summary>
		private Func<ResortController.TouchEventState> m_successTouchEventState;
		private ResortController.TouchEventState m_cancelTouchEventState;
		private Dictionary<string, object> m_dicBuilderExtensionList;
		private bool m_waiting = true;
		private bool m_isSuccess;
		private bool m_isCancel;
		private bool m_showedTextButtonPopup;
		private bool m_openedBuilderExtensionShop;
		/// <summary>
		/// The instance is a singleton, so SetParams must run before Init on each use or the
		/// previous caller's targets remain. It returns this so it can be chained into Init.
		/// </summary>
		public ResortController.TouchEventState SetParams(Func<ResortController.TouchEventState> successTouchEventState, ResortController.TouchEventState cancelTouchEventState)
		{
			this.m_successTouchEventState = successTouchEventState;
			this.m_cancelTouchEventState = cancelTouchEventState;
			return this;
		}
		public ResortController.TouchEventState Init(ResortController resort)
		{
			this.m_isSuccess = false;
			this.m_isCancel = false;
			this.m_showedTextButtonPopup = false;
			this.m_openedBuilderExtensionShop = false;
			// With a free builder the check succeeds at once and no request is sent. For example,
			// 3 builders with 2 in use succeeds, while 2 with 2 in use fetches the extension list.
			if (Singleton<ServerDataManager>.I.user.builder > Singleton<ServerDataManager>.I.GetUsingBuilderCount())
			{
				this.m_isSuccess = true;
				return this;
			}
			this.m_dicBuilderExtensionList = null;
			// Both callbacks clear m_waiting. On error the list stays null, so HandleTouchEvent
			// reports the builder shortage and cancels.
			Singleton<NetworkManager>.I.Get("/ajax/builderextension/list", null, null, delegate(Dictionary<string, object> dic)
			{
				this.m_waiting = false;
				this.m_dicBuilderExtensionList = (dic["builderExtension"] as Dictionary<string, object>);
			}, delegate(string errorMessage, Dictionary<string, object> obj)
			{
				this.m_waiting = false;
			}, NetworkManager.RequestOptions.RESPONSE_CALLBACK_FORCE, 1f);
			this.m_waiting = true;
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
		public ResortController.TouchEventState HandleTouchEvent(ResortController resort)
		{
			// Success is tested before cancel, so if both flags are set, success wins.
			if (this.m_isSuccess)
			{
				return this.m_successTouchEventState();
			}
			if (this.m_isCancel)
			{
				return this.m_cancelTouchEventState;
			}
			if (this.m_waiting)
			{
				return null;
			}
			// A missing list means the request failed or the response had no builderExtension
			// entry, so only a plain shortage popup is shown.
			if (this.m_dicBuilderExtensionList == null)
			{
				Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("ERROR_CODE_BUILDING_SHORT_BUILDER"), null);
				return this.m_cancelTouchEventState;
			}
			if (!this.m_showedTextButtonPopup)
			{
				// The first popup action does nothing and the second sets cancel. If the popup
				// closes without cancelling, the next call goes on to open the shop.
				Singleton<CommonUIManager>.I.ShowTextButtonPopup(string.Format(Util.GetString("ERROR_CODE_BUILDING_SHORT_BUILDER_BUY"), new object[0]).Replace("\\n", Environment.NewLine), Util.GetString("EXTENSION_BUILDER"), delegate
				{
				}, delegate
				{
					this.m_isCancel = true;
				});
				this.m_showedTextButtonPopup = true;
				return null;
			}
			if (!this.m_openedBuilderExtensionShop)
			{
				// Cancel is set as soon as the shop opens. The next call therefore returns the
				// cancel state unless the shop's callback has already set m_isSuccess, which is
				// checked first.
				resort.menu.OpenBuilderExtensionShop(delegate
				{
					this.m_isSuccess = true;
				});
				this.m_openedBuilderExtensionShop = true;
				this.m_isCancel = true;
				return null;
			}
			return null;
		}
		public ResortController.TouchEventState UnsetSelect(ResortController resort)
		{
			return null;
		}
	}

	private class CasinoGrandPrixViewTouchEventState : SimpleSingleton<ResortController.CasinoGrandPrixViewTouchEventState>, ResortController.TouchEventState
	{
		/// <summary>
		/// Created once and reused. Terminate destroys its GameObject, which Unity's null
		/// comparison then treats as null, so the next Init creates a new one.
		/// </summary>
		private CasinoGrandPrixView m_casinoGrandPrixView;
		public ResortController.TouchEventState Init(ResortController ctrl)
		{
			ctrl.ActiveDoF(null, null);
			ctrl.HideMenuBuild();
			if (this.m_casinoGrandPrixView == null)
			{
				this.m_casinoGrandPrixView = CasinoGrandPrixView.CreateCasinoGrandPrixView(ctrl.transform);
			}
			this.m_casinoGrandPrixView.Show();
			return SimpleSingleton<ResortController.CasinoGrandPrixViewTouchEventState>.I;
		}
		public void Terminate(ResortController ctrl)
		{
			ctrl.DeactiveDoF(null);
			ctrl.HideMenuBuild();
			if (this.m_casinoGrandPrixView != null)
			{
				UnityEngine.Object.Destroy(this.m_casinoGrandPrixView.gameObject);
			}
		}
		public ResortController.TouchEventState HandleTouchEvent(ResortController ctrl)
		{
			// Leaves for the default state as soon as the view is gone or has been closed by the
			// user.
			if (this.m_casinoGrandPrixView == null)
			{
				return SimpleSingleton<ResortController.DefaultTouchEventState>.I;
			}
			if (!this.m_casinoGrandPrixView.isOpen)
			{
				return SimpleSingleton<ResortController.DefaultTouchEventState>.I;
			}
			this.m_casinoGrandPrixView.HandleTouchEvent();
			return null;
		}
		public void LateUpdate(ResortController ctrl)
		{
		}
		public bool IsMapEnabled()
		{
			return false;
		}
		public ResortController.TouchEventState UnsetSelect(ResortController resort)
		{
			return null;
		}
	}

	private class TutorialTouchEventState : ResortController.DefaultTouchEventStateAbstract<ResortController.TutorialTouchEventState>
	{
		private bool m_bArrow3dFirst;
		/// <summary>
		/// Timer handed by reference to TutorialManager.ResortArrow, which updates it together with
		/// the first-frame flag. It is reset to 0.2 whenever the arrow restarts.
		/// </summary>
		private float m_time;
		public override ResortController.TouchEventState Init(ResortController resort)
		{
			base.Init(resort);
			resort.InitDefaultTouchEventState();
			this.m_bArrow3dFirst = false;
			this.m_time = 0.2f;
			return this;
		}
		public override void Terminate(ResortController resort)
		{
			base.Terminate(resort);
		}
		public override bool IsMapEnabled()
		{
			return false;
		}
		public override void LateUpdate(ResortController resort)
		{
			base.LateUpdate(resort);
			this.m_bArrow3dFirst = Singleton<TutorialManager>.I.ResortArrow(this.m_bArrow3dFirst, ref this.m_time, resort);
		}
		protected override ResortController.TouchEventState OnMouseButtonUp(ResortController resort)
		{
			// The base handler takes priority. Tutorial buttons are handled only when it returned
			// null.
			ResortController.TouchEventState touchEventState = base.OnMouseButtonUp(resort);
			if (touchEventState != null)
			{
				return touchEventState;
			}
			Button hitButton = Singleton<ButtonManager>.I.hitButton;
			if (hitButton != null)
			{
				// The part before the first underscore picks the action, and the whole split array
				// goes to the handler; for example "UserBuilding_12" selects the UserBuilding
				// case. Each handled case hides both the 2D and 3D arrows before acting.
				string[] array = hitButton.btnName.Split(new char[]
				{
					'_'
				});
				string text = array[0];
				switch (text)
				{
				case "UserBuilding":
					Singleton<TutorialManager>.I.SetArrow(false, null, null, 0f, 0f, 0f);
					Singleton<TutorialManager>.I.SetArrow3d(false, null, 0f, 0f, 0f, 0f);
					return this.OnMouseButtonUpUserBuilding(resort, array);
				case "ClockPartition":
					// ClockPartition taps are ignored unless user tutorial 3 is recorded, and in
					// that case the arrows stay visible.
					if (!Singleton<ServerDataManager>.I.ExistUserTutorial(3))
					{
						return null;
					}
					Singleton<TutorialManager>.I.SetArrow(false, null, null, 0f, 0f, 0f);
					Singleton<TutorialManager>.I.SetArrow3d(false, null, 0f, 0f, 0f, 0f);
					return this.OnMouseButtonUpClockPartition(resort, array);
				case "BtnBuilding":
					Singleton<TutorialManager>.I.SetArrow(false, null, null, 0f, 0f, 0f);
					Singleton<TutorialManager>.I.SetArrow3d(false, null, 0f, 0f, 0f, 0f);
					return this.OnMouseButtonUpBuilding(resort, array);
				case "BtnCasino":
					Singleton<TutorialManager>.I.SetArrow(false, null, null, 0f, 0f, 0f);
					Singleton<TutorialManager>.I.SetArrow3d(false, null, 0f, 0f, 0f, 0f);
					return this.OnMouseButtonUpCasino(resort, array);
				case "IconCompletedBuilding":
					Singleton<TutorialManager>.I.SetArrow(false, null, null, 0f, 0f, 0f);
					Singleton<TutorialManager>.I.SetArrow3d(false, null, 0f, 0f, 0f, 0f);
					return this.OnMouseButtonIconCompletedBuilding(resort, array);
				// Opens the speed-up popup behind a faded mask and stays in this state by
				// returning null, after clearing the selection and hiding the build menu.
				case "CollectSpeedup":
					Singleton<TutorialManager>.I.SetArrow(false, null, null, 0f, 0f, 0f);
					Singleton<TutorialManager>.I.SetArrow3d(false, null, 0f, 0f, 0f, 0f);
					this.m_time = 0.2f;
					this.UnsetSelect(resort);
					resort.Mask.FadeIn();
					resort.collectSpeedupCustomPopup.Open(resort);
					resort.HideMenuBuild();
					return null;
				}
			}
			return null;
		}
		public override ResortController.TouchEventState HandleTouchEvent(ResortController resort)
		{
			// A user with exactly one bus and no routes is pushed straight into the route editor,
			// and every other touch is skipped until a route exists.
			if (Singleton<ServerDataManager>.I.userBuses.Count == 1)
			{
				UserBus userBus = Singleton<ServerDataManager>.I.userBuses[0];
				if (userBus.routesInt.Count == 0)
				{
					resort.editMapViewFactory.OpenEditMapView(userBus.id, true);
					resort.userBuildingButtonsView.Deactive();
					resort.userBuildingInfoView.Deactive();
					return SimpleSingleton<ResortController.EditBusRouteTouchEventState>.I;
				}
			}
			// The result is passed on unchanged whether or not it is null.
			ResortController.TouchEventState touchEventState = base.HandleTouchEvent(resort);
			if (touchEventState != null)
			{
				return touchEventState;
			}
			return null;
		}
		/// <summary>
		/// A narrowed version of building selection: in-progress buildings offer only Cancel, with
		/// the gold cost derived from the remaining time, and open buildings offer only Info. Any
		/// other state gets no buttons and a cost of 0.
		/// </summary>
		public override ResortController.TouchEventState SetSelectUserBuildingView(ResortController resort, UserBuildingView view)
		{
			this.m_selectBuildingViewAbstract = view;
			UserBuilding userBuilding = view.userBuilding;
			int exchangeGold = 0;
			List<UserBuildingButton> list = new List<UserBuildingButton>();
			switch (userBuilding.state)
			{
			case UserBuilding.State.Building:
			case UserBuilding.State.Upgrading:
			case UserBuilding.State.ReBuilding:
				exchangeGold = GoldUtil.ExchangeFromSecondToGoldForBuilding(userBuilding);
				list.Add(UserBuildingButton.Cancel);
				break;
			case UserBuilding.State.Open:
				if (view.showWarningIconKind != BuildingViewAbstract.WarningIconKind.None)
				{
					view.PlayBuildingTextAnimation();
				}
				list.Add(UserBuildingButton.Info);
				break;
			}
			resort.ActiveButtonAndCursor(view, list.ToArray(), exchangeGold);
			resort.ActiveBuildingInfoView(view);
			return null;
		}
	}

	/// <summary>
	/// Works on the controller's edit-map fields, keeping m_editMapViewRootOpen in step with the
	/// root's active flag. Init must run first because every other member reads m_resort.
	/// </summary>
	public class EditMapViewFactory
	{
		private ResortController m_resort;
		public void Init(ResortController resort)
		{
			this.m_resort = resort;
			this.m_resort.m_editMapViewRoot.SetActive(false);
			this.m_resort.m_editMapViewRootOpen = false;
		}
		public ResortEditMapView editMapView
		{
			get
			{
				return this.m_resort.m_editMapView;
			}
		}
		public void OpenEditMapView()
		{
			this.m_resort.m_editMapViewRoot.SetActive(true);
			Util.PlayAnimation(this.m_resort.m_editMapViewRoot.animation, null);
			this.m_resort.m_editMapViewRootOpen = true;
		}
		/// <summary>
		/// The bought flag picks CreateBusRouteConfig when true and CreateBusEditRouteConfig when
		/// false, and opening also starts the bus-route tutorial.
		/// </summary>
		public void OpenEditMapView(int userBusId, bool bought = false)
		{
			// Earlier edit data is cleared before Refresh, so the new config starts from an empty
			// edit.
			this.editMapView.ClearEditInfo();
			this.editMapView.Refresh((!bought) ? ResortEditMapConfig.CreateBusEditRouteConfig(userBusId) : ResortEditMapConfig.CreateBusRouteConfig(userBusId));
			this.m_resort.m_editMapViewRoot.SetActive(true);
			Util.PlayAnimation(this.m_resort.m_editMapViewRoot.animation, null);
			this.m_resort.StartTutorialBusRoute();
			this.m_resort.m_editMapViewRootOpen = true;
		}
		public void CloseEditMapView()
		{
			this.m_resort.m_editMapViewRoot.SetActive(false);
			// The root is deactivated before the reverse animation is requested.
			Util.PlayBackAnimation(this.m_resort.m_editMapViewRoot.animation, null);
			this.m_resort.m_editMapViewRootOpen = false;
		}
		public bool IsActive()
		{
			// Reads the GameObject's own active flag rather than m_editMapViewRootOpen.
			return this.m_resort.m_editMapViewRoot.activeSelf;
		}
	}
}

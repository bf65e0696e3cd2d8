/*
 * Handles touches while the resort's building list is open, and while a newly picked building,
 * stored building or decoration is being placed on the map. BuildingListTouchEventState first lets
 * an open shop or info popup take the touch. It then reads a selection string from the list view,
 * checks count limits, money and builders, and returns the touch state that takes over:
 * BuildingTouchEventState for a new building, RebuildingTouchEventState (through
 * BuilderCheckTouchEventState) for a stored one, or a decoration state. The placement states share
 * the resort's moving building view. Their OK and Cancel handlers destroy that view, clear the
 * resort's moving-image and selection fields, and return DefaultTouchEventState.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public partial class ResortController : ResortControllerAbstruct, MenuViewListener {
	
	private partial class BuildingListTouchEventState : SimpleSingleton<BuildingListTouchEventState>, TouchEventState {
		// タッチイベント処理
		public TouchEventState HandleTouchEvent(ResortController resort) {
			// A touch with more than one finger is ignored entirely, so a pinch zoom cannot select
			// a list item.
			if (Input.touchCount > 1) {
				// ピンチ中は操作を殺す
				return null;
			}
			// Overlays are checked in a fixed order and the first open one gets the touch. The
			// building list underneath sees nothing while any of them is open.
			if (resort.menu.IsOpenDiaShopView ()) {
				// ダイヤメニューが開いていたら操作させない
				resort.menu.TouchHandleEvent (resort);
				return null;
			}
			if (resort.menu.IsOpenBuilderExtensionShopView())
			{
				resort.menu.builderExtensionShopView.TouchHandleEvent(resort.menu);
				return null;
			}
			// The m_ field is checked for null first, and only then is the popup's isOpen read.
			if (null != resort.m_buildingInfoPopup && resort.buildingInfoPopup.isOpen) {
				resort.buildingInfoPopup.HandleTouchEvent();
				return null;
			}
			if (null != resort.m_skillBuildingInfoPopup && resort.skillBuildingInfoPopup.isOpen) {
				resort.skillBuildingInfoPopup.HandleTouchEvent();
				return null;
			}
			if (null != resort.m_decorationInfoPopup && resort.decorationInfoPopup.isOpen) {
				resort.decorationInfoPopup.HandleTouchEvent();
				return null;
			}
			if (null != resort.m_busInfoPopup && resort.m_busInfoPopup.isOpen) {
				resort.m_busInfoPopup.HandleTouchEvent();
				return null;
			}
			if (null != resort.m_planeFerryInfoPopup && resort.m_planeFerryInfoPopup.isOpen) {
				resort.m_planeFerryInfoPopup.HandleTouchEvent();
				return null;
			}
			// Once the list is no longer open, depth of field is turned off and control goes back
			// to the default map state.
			if (!resort.IsOpenBuildingListView()) {
				resort.DeactiveDoF();
				return SimpleSingleton<DefaultTouchEventState>.I;
			}
			// The list gives a selection of the form kind_id. A non-empty m_executeBuilding
			// replaces it, so a choice confirmed in the expired-skill popup is replayed here on a
			// later touch.
			string selectBuilding = resort.buildingListView.HandleTouchEvent();
			if (!String.IsNullOrEmpty (m_executeBuilding)) {
				selectBuilding = m_executeBuilding;
			}
			if(!string.IsNullOrEmpty(selectBuilding))
			{
				// For "Building_12" the split gives ["Building", "12"] and buildingId 12. A bare
				// kind such as "Close" has one part and keeps buildingId 0.
				string[] ids = selectBuilding.Split('_');
				int buildingId = 0;
				if(ids.Length > 1)
				{
					buildingId = int.Parse(ids[1]);
				}
				// pos and startTouchPos are captured by the lambdas below, which assign them when
				// placement actually happens.
				int pos = 0;
				Vector3 startTouchPos = Vector3.zero;
				switch(ids[0])
				{
				// A new building goes through these checks in order: owned-count limit,
				// expired-skill warning, money, a valid spot near an adapted position, then a free
				// builder.
				case "Building":
					{
						Dictionary<int, Transform> adaptedBuildingPositionMap;
						resort.GetAdaptedBuildingPositionMap(out adaptedBuildingPositionMap, buildingId);
						Building building = Singleton<ServerDataManager>.I.GetBuilding(buildingId);

						int buildingCount = 0;
						// Event buildings (eventFlag 1) only need building.count above zero. Other
						// buildings treat count as a cap on copies owned, counting both placed and
						// stored ones. Example: count 2 with one placed and one stored gives
						// buildingCount 2, so the selection is refused with no popup.
						if (building.eventFlag == 1) {
							if (building.count <= 0) {
								Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("OVER_BUILDING_COUNT"), null);
								return null;
							}
						} else {
							foreach (var userBuilding in Singleton<ServerDataManager>.I.userBuildings) {
								if (userBuilding.buildingId == building.id) {
									buildingCount++;
								}
							}
							foreach (var userBuildingStorage in Singleton<ServerDataManager>.I.userBuildingStorages) {
								if (userBuildingStorage.buildingId == building.id) {
									buildingCount++;
								}
							}
							if (buildingCount >= building.count) {
								return null;
							}
						}
						// This check is skipped when m_executeBuilding is being replayed.
						// Answering Yes only stores the selection and returns null, so the build
						// continues on a later HandleTouchEvent call.
						if (String.IsNullOrEmpty (m_executeBuilding)) {
							Avatar avator = Singleton<ServerDataManager>.I.GetAvatar (building.maxLevelAvatarId);
							if (avator.hasCasinoSkill) {
								CasinoSkill casinoSkill = Singleton<ServerDataManager>.I.GetCasinoSkill (avator.casinoSkillId);
								if (casinoSkill.IsExpired) {
									Singleton<CommonUIManager>.I.ShowPopupYesNo (
										Util.GetString ("EVENT_SKILL_EXPIRED_BUILDING"),
										false,
										() => {
											m_executeBuilding = selectBuilding;
										},
										null
									);
									return null;
								}
							}
						}
						// Cleared before any later check can return, so a replayed selection is
						// used only once.
						m_executeBuilding = null;

						if(Singleton<ServerDataManager>.I.user.money < building.buildCost)
						{
							Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("SHORT_MONEY"), null);
							return null;
						}
						
						// The list closes before the position check, so if no spot is found the
						// player is left on the map with the error popup.
						resort.DeactiveDoF();
						resort.buildingListView.Close();

						// With no valid spot, the popup offers the partition returned by
						// GetNextPartiton when there is one. Its button focuses that partition and
						// calls ShowMenuBuild.
						if(!resort.CheckUserBuildingToNearPosition(adaptedBuildingPositionMap, buildingId, true))
						{
							var target = resort.GetNextPartiton (building);
							if (target != null) {
								Singleton<CommonUIManager>.I.ShowTextButtonPopup (Util.GetString ("ERROR_CODE_BUILDING_INVALID_POS"), Util.GetString ("OPEN_PARTITION"), () => {
									resort.FocusPartiton (target);
									resort.ShowMenuBuild ("false");
								});
							} else {
								Singleton<CommonUIManager>.I.ShowPopup (Util.GetString ("ERROR_CODE_BUILDING_INVALID_POS_NO_PARTITION"), null);
							}
							return null;
						}

						else if(Singleton<ServerDataManager>.I.user.builder > Singleton<ServerDataManager>.I.GetUsingBuilderCount())
						{
							// A builder is free when user.builder exceeds the in-use count, e.g. 3
							// against 2. The building is added at the nearest position, the moving
							// view snaps there, and pos is passed twice to the new state's
							// SetInitParam.
							pos = resort.AddUserBuildingToNearPosition(adaptedBuildingPositionMap, buildingId, true);
							// This is read after AddUserBuildingToNearPosition, as the screen
							// point of the moving view, and serves as the starting touch position.
							startTouchPos = resort.cam3dRay.WorldToScreenPoint(resort.movingBuildingView.transform.position);
							
							resort.SetMovingUserBuildingPos(pos, true, false, true);
							
							resort.ActiveUserBuildingsAlphaWithoutSelectedView(adaptedBuildingPositionMap, pos);

							return SimpleSingleton<BuildingTouchEventState>.I
								.SetInitParam(pos, pos, startTouchPos, buildingId, adaptedBuildingPositionMap);
						}
						else
						{
							// With no free builder, the builder-extension list is requested from
							// the server. This call ends with null through the break below, so the
							// reply decides what happens next.
							Singleton<NetworkManager>.I.Post("/ajax/builderextension/list", null, null, (Dictionary<string, object> dic)=>
							{
								// A "builderExtension" dictionary in the reply leads to an offer
								// to extend; otherwise only the builder-shortage popup is shown.
								var items = dic["builderExtension"] as Dictionary<string, object>;
								if (items != null)
								{
									// 追加工事をすすめる
									Singleton<CommonUIManager>.I.ShowTextButtonPopup(
										string.Format(Util.GetString("ERROR_CODE_BUILDING_SHORT_BUILDER_BUY"))
										.Replace("\\n", System.Environment.NewLine)
										,Util.GetString("EXTENSION_BUILDER"), () =>{
											// After the extension shop callback, the same
											// placement steps run. No return value reaches a
											// caller there, so the new state is assigned to
											// resort.m_touchEventState and its Init is called
											// directly.
											resort.menu.OpenBuilderExtensionShop(()=>
											{
												pos = resort.AddUserBuildingToNearPosition(adaptedBuildingPositionMap, buildingId, true);
												startTouchPos = resort.cam3dRay.WorldToScreenPoint(resort.movingBuildingView.transform.position);
												
												resort.SetMovingUserBuildingPos(pos, true, false, true);
												
												resort.ActiveUserBuildingsAlphaWithoutSelectedView(adaptedBuildingPositionMap, pos);
												
												resort.m_touchEventState = SimpleSingleton<BuildingTouchEventState>.I
													.SetInitParam(pos, pos, startTouchPos, buildingId, adaptedBuildingPositionMap);
												resort.m_touchEventState.Init(resort);
											});
										}
									);
								}
								else
								{

									// 工事不足
									Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("ERROR_CODE_BUILDING_SHORT_BUILDER"), null);									
								}
							});
						}
					}
					break;
				// A stored building gets the same expired-skill and position checks as a new one,
				// but no count or money check. The builder check is handed to
				// BuilderCheckTouchEventState, which gets the placement as a lambda together with
				// this state.
				case "UserBuildingStorage":
					{
						UserBuildingStorage userBuildingStorage = Singleton<ServerDataManager>.I.GetUserBuildingStorage(buildingId);

						Dictionary<int, Transform> adaptedBuildingPositionMap;
						resort.GetAdaptedBuildingPositionMap(out adaptedBuildingPositionMap, userBuildingStorage.buildingId);
						Building building = Singleton<ServerDataManager>.I.GetBuilding(userBuildingStorage.buildingId);

						if (String.IsNullOrEmpty (m_executeBuilding)) {
							Avatar avator = Singleton<ServerDataManager>.I.GetAvatar (building.maxLevelAvatarId);
							if (avator.hasCasinoSkill) {
								CasinoSkill casinoSkill = Singleton<ServerDataManager>.I.GetCasinoSkill (avator.casinoSkillId);
								if (casinoSkill.IsExpired) {
									Singleton<CommonUIManager>.I.ShowPopupYesNo (
										Util.GetString ("EVENT_SKILL_EXPIRED_BUILDING"),
										false,
										() => {
											m_executeBuilding = selectBuilding;
										},
										null
									);
									return null;
								}
							}
						}
						m_executeBuilding = null;
						
						resort.DeactiveDoF();
						resort.buildingListView.Close();
						
						if(!resort.CheckUserBuildingToNearPosition(adaptedBuildingPositionMap, userBuildingStorage.buildingId, true))
						{
							var target = resort.GetNextPartiton (building);
							if (target != null) {
								Singleton<CommonUIManager>.I.ShowTextButtonPopup (Util.GetString ("ERROR_CODE_BUILDING_INVALID_POS"), Util.GetString ("OPEN_PARTITION"), () => {
									resort.FocusPartiton (target);
									resort.ShowMenuBuild ("false");
								});
							} else {
								Singleton<CommonUIManager>.I.ShowPopup (Util.GetString ("ERROR_CODE_BUILDING_INVALID_POS_NO_PARTITION"), null);
							}
							return null;
						}
						else
						{
							// Placement uses the stored building's type id and imageId.
							// RebuildingTouchEventState, however, gets buildingId, the storage
							// record id, and its OK handler sends that id to
							// SendRebuildUserBuilding.
							return SimpleSingleton<BuilderCheckTouchEventState>.I.SetParams(()=>
							{
								pos = resort.AddUserBuildingToNearPosition(adaptedBuildingPositionMap, userBuildingStorage.buildingId, true, userBuildingStorage.imageId);
								startTouchPos = resort.cam3dRay.WorldToScreenPoint(resort.movingBuildingView.transform.position);
								
								resort.SetMovingUserBuildingPos(pos, true, false, true);
								
								resort.ActiveUserBuildingsAlphaWithoutSelectedView(adaptedBuildingPositionMap, pos);
								
								return SimpleSingleton<RebuildingTouchEventState>.I
									.SetInitParam(pos, pos, startTouchPos, buildingId, adaptedBuildingPositionMap);
							}, this);
						}
					}
				// Decoration: the number already placed is compared with decoration.count. For
				// example, count 5 with five placed is refused with a popup.
				case "Decoration":
					{
						Decoration decoration = Singleton<CasinoApp>.I.GetDecoration(buildingId);
						
						int decorationCount = 0;
						foreach(var userDecoration in Singleton<CasinoApp>.I.userDecorations)
						{
							if(decoration.id == userDecoration.decorationId)
							{
								decorationCount++;
							}
						}
						
						if(decorationCount >= decoration.count)
						{
							// 配置限界
							Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("ERROR_CODE_DECORATION_SHORT_COUNT"), null);
							return null;
						}
						
						Decoration userDecoration2 = Singleton<CasinoApp>.I.GetDecoration(buildingId);
						// The first Light or Road position type selects the light-and-road
						// placement state, with the last argument true only for Road. Other types
						// use the ordinary decoration state. Here the buy flag is false.
						foreach(var posType in userDecoration2.posTypes)
						{
							if(posType == Decoration.PosType.Light || posType == Decoration.PosType.Road)
							{
								return SimpleSingleton<BuildingLightRoadDecorationTouchEventState>.I
									.SetInitParam(resort, buildingId, false, (posType == Decoration.PosType.Road));
							}
						}
						return SimpleSingleton<BuildingDecorationTouchEventState>.I
							.SetInitParam(resort, buildingId, false);
					}
				// DecorationBuy checks money against the shop price but not the placed count, and
				// passes true as the buy flag.
				case "DecorationBuy":
				{
						ShopDecoration shopDecoration = Singleton<ServerDataManager>.I.GetShopDecoration(buildingId);
						if (Singleton<ServerDataManager>.I.user.money < shopDecoration.price)
						{
							Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("SHORT_MONEY"), null);
							return null;
						}
						
						Decoration userDecoration2 = Singleton<CasinoApp>.I.GetDecoration(buildingId);

						foreach (var posType in userDecoration2.posTypes)
						{
							if (posType == Decoration.PosType.Light || posType == Decoration.PosType.Road)
							{
								return SimpleSingleton<BuildingLightRoadDecorationTouchEventState>.I
									.SetInitParam(resort, buildingId, true, (posType == Decoration.PosType.Road));
							}
						}
						return SimpleSingleton<BuildingDecorationTouchEventState>.I
							.SetInitParam(resort, buildingId, true);
				}
				// Gold, not money, is checked here. When gold is short, the popup button calls
				// OpenDiaShop; otherwise DecorationConfirmBuyTouchEventState takes the id.
				case "DecorationConfirmdAndBuy":
				{
						ShopDecoration shopDecoration = Singleton<ServerDataManager>.I.GetShopDecoration(buildingId);
						
						if(Singleton<CasinoApp>.I.gold < shopDecoration.price)
						{
							Singleton<CommonUIManager>.I.ShowTextButtonPopup(
								Util.GetString("GOLD_SHORTAGE_MOVE_SHOP"), Util.GetString("GO_TO_SHOP_BUTTON_TEXT"),
								()=>{
									resort.menu.OpenDiaShop();
								});
							return null;
						}
						return SimpleSingleton<DecorationConfirmBuyTouchEventState>.I
							.SetParam(buildingId);
				}
				// Info entries use the skill popup when the building's max-level avatar has a
				// casino skill, and the plain info popup otherwise. Returning null leaves the open
				// popup to receive later touches through the checks at the top.
				case "BuildingInfo":
					Building building3 = Singleton<ServerDataManager>.I.GetBuilding (buildingId);
					Avatar avator2 = Singleton<ServerDataManager>.I.GetAvatar (building3.maxLevelAvatarId);
					if (avator2.hasCasinoSkill) {
						resort.skillBuildingInfoPopup.Show (buildingId);
					} else {
						resort.buildingInfoPopup.Show (buildingId);
					}
					return null;
				// The same popup choice, based on the stored building's type, while the popup gets
				// the storage record id.
				case "BuildingStorageInfo":
					{
						UserBuildingStorage userBuildingStorage = Singleton<ServerDataManager>.I.GetUserBuildingStorage(buildingId);
						Building building2 = Singleton<ServerDataManager>.I.GetBuilding (userBuildingStorage.buildingId);
						Avatar avator = Singleton<ServerDataManager>.I.GetAvatar (building2.maxLevelAvatarId);
						if (avator.hasCasinoSkill) {
							resort.skillBuildingInfoPopup.ShowBuildingStorage(buildingId);
						} else {
							resort.buildingInfoPopup.ShowBuildingStorage(buildingId);
						}
						return null;
					}
				case "DecorationInfo":
					resort.decorationInfoPopup.Show(buildingId);
					return null;
				case "PlaneFerryInfo":
					resort.planeFerryInfoPopup.ShowForUI(buildingId);
					return null;
				case "BusListInfo":
					resort.busInfoPopup.ShowForUI(buildingId);
					return null;
				case "Close":
					resort.ShowMenuBuild("false");
					return null;
					
				// The bus-route state is returned as it is, with no parameters set.
				case "EditBusRoute":
					return SimpleSingleton<EditBusRouteTouchEventState>.I;
				case "DiaShop":
					resort.menu.OpenDiaShop ();
					return null;
				}
			}
			// Reached for an empty selection, an unknown kind, or the Building case's break, whose
			// no-builder path goes on in the network callback.
			return null;
		}

		/// <summary>
		/// Returns null and changes nothing.
		/// </summary>
		public TouchEventState UnsetSelect(ResortController resort) {
			return null;
		}
	}

	// 建物移動中のタッチイベント処理
	private class BuildingTouchEventState : MovingBuildingTouchEventStateAbstract<BuildingTouchEventState> {
		public BuildingTouchEventState(){
		}

		/// <summary>
		/// Placement state for a new building. Init makes other buildings transparent except at
		/// m_afterPos, which the list state also does once before SetInitParam.
		/// </summary>
		public override TouchEventState Init(ResortController resort) {
			base.Init(resort);
			
			resort.ActiveUserBuildingsAlphaWithoutSelectedView(m_buildingPositionMap, m_afterPos);
			
			return this;
		}
		public override void Terminate(ResortController resort)
		{
			base.Terminate(resort);
		}
		public override bool IsMapEnabled()
		{
			return true;
		}
		public override void LateUpdate(ResortController resort)
		{
			base.LateUpdate(resort);
		}
		/// <summary>
		/// A position counts as taken when a user building already stands there or the position is
		/// a closed building position.
		/// </summary>
		protected override bool ExistsPos(int pos)
		{
			return (Singleton<ServerDataManager>.I.ExistsUserBuildingPos(pos)
				|| Singleton<CasinoApp>.I.IsClosedBuildingPos(pos));
		}
		/// <summary>
		/// Money is checked again here because it was last checked when the building was picked
		/// from the list. On a shortage the method returns null and the moving view stays.
		/// </summary>
		protected override TouchEventState OnTapBtnUserBuildingOK(ResortController resort)
		{						
			Building building = Singleton<ServerDataManager>.I.GetBuilding(m_selectBuildingId);
			if(Singleton<ServerDataManager>.I.user.money < building.buildCost)
			{
				Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("SHORT_MONEY"), null);
				return null;
			}			
			
			// The preview is destroyed before the create request is sent. The resort's
			// moving-image and selection fields are cleared so the default state starts with
			// nothing selected.
			GameObject.Destroy(resort.movingBuildingView.gameObject);
			resort.SendCreateUserBuilding(m_selectBuildingId, m_afterPos);
			resort.m_movingUserBuildingImage = null;
			resort.selectUserBuilding = null;
			return SimpleSingleton<DefaultTouchEventState>.I;
		}
		
		protected override TouchEventState OnTapBtnUserBuildingCancel(ResortController resort)
		{
			GameObject.Destroy(resort.movingBuildingView.gameObject);
			resort.m_movingUserBuildingImage = null;
			resort.selectUserBuilding = null;
			return SimpleSingleton<DefaultTouchEventState>.I;
		}
		
		/// <summary>
		/// Change, sell, rotate and cursor taps do nothing while a new building is being placed.
		/// </summary>
		protected override TouchEventState OnTapBtnUserBuildingChange(ResortController resort)
		{
			return null;
		}
		
		protected override TouchEventState OnTapBtnUserBuildingSell(ResortController resort)
		{
			return null;
		}
		
		protected override TouchEventState OnTapBtnUserBuildingRotate(ResortController resort)
		{
			return null;
		}
		
		/// <summary>
		/// Arrow and position taps snap the view to m_afterPos with true as the second argument;
		/// the swipe handler passes false there.
		/// </summary>
		protected override TouchEventState OnTapBtnBuildingArrow(ResortController resort)
		{
			resort.SetMovingUserBuildingPos(m_afterPos, true, false, true);
			return null;
		}

		protected override TouchEventState OnTapBtnBuildingCursor(ResortController resort)
		{
			return null;
		}

		protected override TouchEventState OnTapBuildingPos(ResortController resort)
		{
			resort.SetMovingUserBuildingPos(m_afterPos, true, false, true);
			return null;
		}
		
		protected override TouchEventState OnTapBuildingBySwipe(ResortController resort)
		{
			resort.SetMovingUserBuildingPos(m_afterPos, false, false, true);
			return null;
		}
		
		public override TouchEventState HandleTouchEvent(ResortController resort)
		{
			return base.HandleTouchEvent(resort);
		}

		/// <summary>
		/// Button sets returned by GetUserbuildingButtons; neither includes Rotate.
		/// </summary>
		UserBuildingButton[] m_userBuildingButtons = new UserBuildingButton[]{UserBuildingButton.Cancel, UserBuildingButton.OK};
		UserBuildingButton[] m_userBuildingButtonsTutorial = new UserBuildingButton[]{ UserBuildingButton.OK};

		/// <summary>
		/// Only OK is shown unless ExistUserTutorial reports the id from GetEndTutorialId, so
		/// Cancel appears only when that check passes.
		/// </summary>
		protected override UserBuildingButton[] GetUserbuildingButtons(){
			return (Singleton<ServerDataManager>.I.ExistUserTutorial(((int)Singleton<TutorialManager>.I.GetEndTutorialId()))
				? m_userBuildingButtons : m_userBuildingButtonsTutorial);
		}
		
		protected override void RefreshButtonChange(ResortController resort)
		{
			// The button refresh depends only on the current position m_afterPos.
			resort.RefreshButtonChangeForBuilding(m_afterPos);
		}
	}

	// 建物移動中のタッチイベント処理
	private class RebuildingTouchEventState : MovingBuildingTouchEventStateAbstract<RebuildingTouchEventState> {
		public RebuildingTouchEventState(){
		}
		
		/// <summary>
		/// Placement state for a building taken out of storage. It mirrors BuildingTouchEventState,
		/// but OK sends a rebuild with no money check, and m_selectBuildingId holds the storage
		/// record id.
		/// </summary>
		public override TouchEventState Init(ResortController resort)
		{
			base.Init(resort);			
			resort.ActiveUserBuildingsAlphaWithoutSelectedView(m_buildingPositionMap, m_afterPos);			
			return this;
		}		
		public override void Terminate(ResortController resort)
		{
			base.Terminate(resort);
		}
		public override bool IsMapEnabled()
		{
			return true;
		}
		public override void LateUpdate(ResortController resort)
		{
			base.LateUpdate(resort);
		}
		/// <summary>
		/// Uses the same occupancy rule as new buildings: an existing user building or a closed
		/// position.
		/// </summary>
		protected override bool ExistsPos(int pos)
		{
			return (Singleton<ServerDataManager>.I.ExistsUserBuildingPos(pos)
				|| Singleton<CasinoApp>.I.IsClosedBuildingPos(pos));
		}
		/// <summary>
		/// No cost is checked. The preview is destroyed, then the record id and chosen position go
		/// to SendRebuildUserBuilding.
		/// </summary>
		protected override TouchEventState OnTapBtnUserBuildingOK(ResortController resort)
		{						
			GameObject.Destroy(resort.movingBuildingView.gameObject);
			resort.SendRebuildUserBuilding(m_selectBuildingId, m_afterPos);
			resort.m_movingUserBuildingImage = null;
			resort.selectUserBuilding = null;
			return SimpleSingleton<DefaultTouchEventState>.I;
		}		
		protected override TouchEventState OnTapBtnUserBuildingCancel(ResortController resort)
		{
			GameObject.Destroy(resort.movingBuildingView.gameObject);
			resort.m_movingUserBuildingImage = null;
			resort.selectUserBuilding = null;
			return SimpleSingleton<DefaultTouchEventState>.I;
		}		
		protected override TouchEventState OnTapBtnUserBuildingChange(ResortController resort)
		{
			return null;
		}		
		protected override TouchEventState OnTapBtnUserBuildingSell(ResortController resort)
		{
			return null;
		}		
		protected override TouchEventState OnTapBtnUserBuildingRotate(ResortController resort)
		{
			return null;
		}		
		/// <summary>
		/// Arrow and position taps pass true as the second argument to SetMovingUserBuildingPos;
		/// swipes pass false.
		/// </summary>
		protected override TouchEventState OnTapBtnBuildingArrow(ResortController resort)
		{
			resort.SetMovingUserBuildingPos(m_afterPos, true, false, true);
			return null;
		}		
		protected override TouchEventState OnTapBtnBuildingCursor(ResortController resort)
		{
			return null;
		}		
		protected override TouchEventState OnTapBuildingPos(ResortController resort)
		{
			resort.SetMovingUserBuildingPos(m_afterPos, true, false, true);
			return null;
		}		
		protected override TouchEventState OnTapBuildingBySwipe(ResortController resort)
		{
			resort.SetMovingUserBuildingPos(m_afterPos, false, false, true);
			return null;
		}		
		public override TouchEventState HandleTouchEvent(ResortController resort)
		{
			return base.HandleTouchEvent(resort);
		}
		
		UserBuildingButton[] m_userBuildingButtons = new UserBuildingButton[]{UserBuildingButton.Cancel, UserBuildingButton.OK};
		UserBuildingButton[] m_userBuildingButtonsTutorial = new UserBuildingButton[]{ UserBuildingButton.OK };

		/// <summary>
		/// Same rule as for new buildings: Cancel appears only when ExistUserTutorial reports the
		/// end tutorial id.
		/// </summary>
		protected override UserBuildingButton[] GetUserbuildingButtons(){
			return (Singleton<ServerDataManager>.I.ExistUserTutorial(((int)Singleton<TutorialManager>.I.GetEndTutorialId()))
				? m_userBuildingButtons : m_userBuildingButtonsTutorial);
		}
		
		protected override void RefreshButtonChange(ResortController resort)
		{
			resort.RefreshButtonChangeForBuilding(m_afterPos);
		}
	}

	// 建物移動中のタッチイベント処理
	private partial class BuildingDecorationTouchEventState : MovingBuildingTouchEventStateAbstract<BuildingDecorationTouchEventState> {
		/// <summary>
		/// Shows decoration position effects for m_buildingPositionMap and refreshes the decoration
		/// buttons for the current position.
		/// </summary>
		public override TouchEventState Init(ResortController resort) {
			base.Init(resort);
			
			resort.ActiveUserDecorationPosEffects(m_buildingPositionMap);

			resort.RefreshButtonChangeForDecorationBuilding(m_afterPos);

			return this;
		}

		/// <summary>
		/// Set in SetInitParam from the list's buy flag and forwarded to SendCreateUserDecoration
		/// on OK.
		/// </summary>
		bool m_isBuy = false;
		
		/// <summary>
		/// Unlike the building states, this one does its own setup: it finds the nearest free spot,
		/// closes the list and snaps the preview there, then calls the base SetInitParam.
		/// </summary>
		public TouchEventState SetInitParam(ResortController resort, int decorationId, bool isBuy = false)
		{
			m_isBuy = isBuy;
			Dictionary<int, Transform> buildingPositionMap;
			resort.GetAdaptedDecorationBuildingPositionMap(out buildingPositionMap, decorationId);
			
			int pos = resort.AddUserDecorationToNearPosition(buildingPositionMap, decorationId, true);
			// A result of 0 is treated as no free spot. An error popup is shown and the list state
			// is returned; the list stays open because it is closed only after this check.
			if (pos == 0) {
				Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("ERROR_CODE_BUILDING_INVALID_POS"), null);
				resort.ShowMenuBuild("false");
				return SimpleSingleton<BuildingListTouchEventState>.I;
			}
			
			resort.DeactiveDoF();
			resort.buildingListView.Close();
			
			// Read after AddUserDecorationToNearPosition, as the starting screen position of the
			// preview.
			Vector3 startTouchPos = resort.cam3dRay.WorldToScreenPoint(resort.movingBuildingView.transform.position);
			
			resort.SetMovingUserBuildingPos(pos, true, false, true);
			
			base.SetInitParam(pos, pos, startTouchPos, decorationId, buildingPositionMap);
			
			return this;
		}	
		public override void Terminate(ResortController resort)
		{
			base.Terminate(resort);
		}
		public override bool IsMapEnabled()
		{
			return true;
		}
		public override void LateUpdate(ResortController resort)
		{
			base.LateUpdate(resort);
		}
		/// <summary>
		/// A position is taken when it holds a user decoration, or when
		/// ExistsUserDecorationPosInPartition reports it.
		/// </summary>
		protected override bool ExistsPos(int pos)
		{
			return (Singleton<CasinoApp>.I.ExistsUserDecorationPos(pos)
				|| Singleton<CasinoApp>.I.ExistsUserDecorationPosInPartition(pos));
		}
		/// <summary>
		/// The facing lives on the view, so it is read before the view is destroyed. It is sent as
		/// an int along with the id, position and buy flag.
		/// </summary>
		protected override TouchEventState OnTapBtnUserBuildingOK(ResortController resort)
		{						
			int direction = (int)resort.movingBuildingView.direction;
			
			GameObject.Destroy(resort.movingBuildingView.gameObject);
			resort.SendCreateUserDecoration(m_selectBuildingId, m_afterPos, direction, m_isBuy);
			resort.m_movingUserBuildingImage = null;
			resort.selectUserBuilding = null;
			return SimpleSingleton<DefaultTouchEventState>.I;
		}		
		protected override TouchEventState OnTapBtnUserBuildingCancel(ResortController resort)
		{
			GameObject.Destroy(resort.movingBuildingView.gameObject);
			resort.m_movingUserBuildingImage = null;
			resort.selectUserBuilding = null;
			return SimpleSingleton<DefaultTouchEventState>.I;
		}		
		protected override TouchEventState OnTapBtnUserBuildingChange(ResortController resort)
		{
			return null;
		}		
		protected override TouchEventState OnTapBtnUserBuildingSell(ResortController resort)
		{
			return null;
		}		
		/// <summary>
		/// Each Rotate tap advances the preview's direction, which OK reads back.
		/// </summary>
		protected override TouchEventState OnTapBtnUserBuildingRotate(ResortController resort)
		{
			resort.movingBuildingView.AddDirection();
			return null;
		}		
		protected override TouchEventState OnTapBtnBuildingArrow(ResortController resort)
		{
			resort.SetMovingUserBuildingPos(m_afterPos, true, false, true);
			return null;
		}		
		/// <summary>
		/// The cursor refreshes the decoration buttons at the current spot; in the building states
		/// it does nothing.
		/// </summary>
		protected override TouchEventState OnTapBtnBuildingCursor(ResortController resort)
		{
			resort.RefreshButtonChangeForDecorationBuilding(m_afterPos);
			return null;
		}		
		protected override TouchEventState OnTapBuildingPos(ResortController resort)
		{
			resort.SetMovingUserBuildingPos(m_afterPos, true, false, true);
			return null;
		}		
		protected override TouchEventState OnTapBuildingBySwipe(ResortController resort)
		{
			resort.SetMovingUserBuildingPos(m_afterPos, false, false, true);
			return null;
		}		
		public override TouchEventState HandleTouchEvent(ResortController resort)
		{
			return base.HandleTouchEvent(resort);
		}
		
		/// <summary>
		/// Rotate is in both the normal and tutorial sets, and the tutorial set drops only Cancel.
		/// The move set has Cancel and OK only.
		/// </summary>
		UserBuildingButton[] m_userBuildingButtons = new UserBuildingButton[]{UserBuildingButton.Rotate, UserBuildingButton.Cancel, UserBuildingButton.OK};
		UserBuildingButton[] m_userBuildingButtonsTutorial = new UserBuildingButton[]{UserBuildingButton.Rotate,  UserBuildingButton.OK};
		UserBuildingButton[] m_userBuildingButtonsMove = new UserBuildingButton[]{UserBuildingButton.Cancel, UserBuildingButton.OK};

	}
}

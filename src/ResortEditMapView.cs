/*
 * Runs the resort route-editing map screen, where a bus route or a character-event route is drawn
 * on a 3D map with a bus selector, a fuel gauge and buttons. Init loads the map view, and Refresh
 * then picks the title, fuel limit and starting TouchEventState for the config kind. Each frame
 * the caller runs EditBusHandleTouchEvent or CharaEventHandleTouchEvent, which raycast UI buttons
 * first and 3D buttons second, pass the hits to the current state, update the gauge and, on
 * release, copy the drawn route into a per-bus EditBusInfo. Edits pile up in m_editBusInfoMap as
 * the user switches buses, until SendBusRoute posts every route with at least two bus stops and
 * applies the server reply.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;

public class ResortEditMapView : MonoBehaviour 
{
	#region RouteSearchクラス
	/// <summary>
	/// Sentinel held by m_editUserBusId until _Refresh stores a real user bus id from the config.
	/// </summary>
	public const int INVALID_USER_BUS_ID = -1;
	
	/// <summary>
	/// Stored in m_fuelMax for character-event routes, which have no bus; when RefreshFuelCount
	/// receives it, the label shows "---/---".
	/// </summary>
	private const int FUEL_INVALID = -1;
	
	/// <summary>
	/// Added as a component in Awake and rebuilt from the relay point graph by RefreshRouteSearch
	/// on every _Refresh.
	/// </summary>
	[SerializeField] RouteSearch m_routeSearch;
	public RouteSearch routeSearch{get{return m_routeSearch;}}
	#endregion	// RouteSearchクラス
	
	// ラベル
	[SerializeField] UILabel m_titleLabel;
	[SerializeField] UILabel m_titleLabel1;
	[SerializeField] UILabel m_titleLabel2;
	[SerializeField] GameObject m_titleCoinRoot;		// コイン数
	// バススクロール
	[SerializeField] UICenterOnChild m_selectBusCenterOnChild;
	[SerializeField] UIGrid m_selectBusGrid;
	[SerializeField] UIDragScrollView m_selectBusDragScrollView;
	/// <summary>
	/// True while the bus selector is being dragged or has just centered on a bus.
	/// EditBusHandleTouchEvent then skips 3D hits and camera dragging, so a swipe on the selector
	/// does not also edit the route. OnFinishedSelectBus clears it, and so does hiding the
	/// scroller.
	/// </summary>
	[SerializeField] bool m_selectBusScrolling;
	[SerializeField] GameObject m_selectBusContent;
	// バス情報
	[SerializeField] UILabel m_busPassengersLabel;
	[SerializeField] UILabel m_fuelLabel;
	
	// サマリー
	[SerializeField] GameObject m_summaryContent;
	[SerializeField] UILabel m_summaryLabel;
	
	// 燃料エリア
	[SerializeField] GameObject m_fuelContent;
	[SerializeField] UnityEngine.Color m_activeNavTextColor;
	[SerializeField] UnityEngine.Color m_deactiveNavTextColor;
	[SerializeField] GameObject m_objFuelPin;	// 針
	
	// 3Dマップ
	[SerializeField] GameObject m_mapRoot;
	[SerializeField] ResortMap3DView m_mapView;
	[SerializeField] Transform m_mapRootTrans;
	[SerializeField] Transform m_bgTrans;
	[SerializeField] Transform m_beachTrans;
	[SerializeField] Transform m_seaTrans;
	
	// バス切り換えボタン
	[SerializeField] Button m_nextBusButton;
	[SerializeField] Button m_beforeBusButton;
	
	// 閉じる
	[SerializeField] Button m_closedButton;
	
	// 決定
	[SerializeField] Button m_decideButton;
	
	// リセット
	[SerializeField] Button m_resetButton;
	[SerializeField] GameObject m_objFuelEmpty;
	[SerializeField] UILabel m_fuelEmptyLabel;
	[SerializeField] Animator m_fuelEmptyAnimator;
	[SerializeField] Animator m_fuelEmptyTextAnimator;
	
	// マウスを追従する車のモデルビューのGameObject
	[SerializeField] MapCarView m_carViewOnMouse;
	
	// 2D平面
	[SerializeField] Camera m_camera2d;
	[SerializeField] Camera m_postCamera2d;
	
	// 人数
	[SerializeField] UILabel m_beforePassengersLabel;
	[SerializeField] UILabel m_afterPassengersLabel;
	[SerializeField] GameObject m_beforePassengersMask;
	[SerializeField] GameObject m_afterPassengersMask;
	[SerializeField] Animator m_afterPassengersAnimator;
	[SerializeField] GameObject m_fuelEmptyLabelContent;
	
	// 設定
	[SerializeField] ResortEditMapConfig m_config;
	public ResortEditMapConfig config{get{return m_config;}}
	
	[SerializeField] UILabel m_busModelPassengersLabel;
	[SerializeField] GameObject m_busModelPassengersContent;
	
	/// <summary>
	/// Copied from the map view's partition impact info at the end of each _Refresh, so later edits
	/// to the map's own dictionary do not change this snapshot.
	/// </summary>
	private Dictionary<int, PassengersUtil.PassengersInfo> m_initPartitionPassengersMap;
	
	// ローカル参照
	ResortController m_resort;
	
	/// <summary>
	/// Also used by _Refresh to keep the bus being edited out of the other-bus list.
	/// </summary>
	[SerializeField] int m_editUserBusId = INVALID_USER_BUS_ID;
	public int editUserBusId {get{return m_editUserBusId;}}
	
	private GameObject m_centerSelectBusObject;
	
	/// <summary>
	/// Working copy of one bus's route; editRoute holds relay point ids in drawing order and is
	/// refilled on each mouse release in EditBusHandleTouchEvent.
	/// </summary>
	public class EditBusInfo
	{
		public UserBus userBus;
		public List<int> editRoute = new List<int>();
	}
	
	private EditBusInfo m_currentEditBusInfo;
	public EditBusInfo currentEditBusInfo {get{return m_currentEditBusInfo;}}
	
	/// <summary>
	/// Keyed by user bus id, so switching buses keeps each bus's unsent edit and SendBusRoute can
	/// post them all at once. Entries go away when the server reply confirms that bus, or all at
	/// once through ClearEditInfo.
	/// </summary>
	private Dictionary<int, EditBusInfo> m_editBusInfoMap = new Dictionary<int, EditBusInfo>();
	
	/// <summary>
	/// Fuel capacity of the edited bus, or FUEL_INVALID for a character event;
	/// CharaEventHandleTouchEvent feeds it to RefreshFuelCount.
	/// </summary>
	private int m_fuelMax;	// 今の描写値を保存しておく
	/// <summary>
	/// The gauge needle swings between these Z angles. RefreshFuelCount lerps from -45 with no fuel
	/// used toward 45 as route segments use fuel.
	/// </summary>
	private float m_fuelMinEulerAnglesZ = 45f;
	private float m_fuelMaxEulerAnglesZ = -45f;
	
	/// <summary>
	/// Needle animation progress from 0 to 1. RefreshFuelPin advances it each frame, and
	/// RefreshFuelCount resets it to 0 whenever the target angle changes.
	/// </summary>
	private float m_fuelPinAnimTime;
	private float m_fuelPinStartEulerAnglesZ;
	private float m_fuelPinEndEulerAnglesZ;
	
	/// <summary>
	/// Fuel count and fuel max that the gauge last showed. GetFuelCount never returns less than 0,
	/// so the -1 set here and in Init forces the next RefreshFuelCount to redraw.
	/// </summary>
	private float m_cachedFuelCount = -1f;
	private float m_cachedFuelMax = -1f;
	
	/// <summary>
	/// m_selectBusIndex is the selector child now centered. The cached copy is the last index acted
	/// on, so OnCenterSelectBus reloads only on a change, and -1 forces a reload after Refresh.
	/// </summary>
	private int m_selectBusIndex = 0;
	private int m_cachedSelectBusIndex = -1;
	
	/// <summary>
	/// The UI hit is latched on mouse down and kept until LateUpdate clears both hits on mouse up,
	/// so the release handling sees the button where the press began.
	/// </summary>
	private Button m_hitUIButton;
	private Button m_hit3dButton;
	
	/// <summary>
	/// Touch handling is a state machine. HandleTouchEvent returns the next state, or null to stay,
	/// and SetNextState calls Terminate on the old state before Init on the new one.
	/// </summary>
	public interface TouchEventState
	{
		void Init(ResortEditMapView editMapView);
		TouchEventState HandleTouchEvent(ResortEditMapView editMapView, Button hit3dButton, Button hitUIButton);
		bool IsScrollEnabled();
		void Terminate(ResortEditMapView editMapView);
	}
	
	#region カメラプロパティ
	// マップ3Dカメラ
	public ResortMap3DView mapView
	{
		get{ return m_mapView;}
	}
	
	// マウスを追従する車両		
	public MapCarView carViewOnMouse
	{
		get{return m_carViewOnMouse;}
	}
	
	// NGUI画面描写用
	public Camera camera2d
	{
		get{return m_camera2d;}
	}
	
	public Camera postCamera2d
	{
		get{return m_postCamera2d;}
	}
	#endregion	// カメラプロパティ
	
	#region TouchEventState
	/// <summary>
	/// Set on every CharaEventHandleTouchEvent call and read back through charaEventFinishAction.
	/// </summary>
	public delegate void CharaEventFinishAction(int targetBuildingId, int lastBusstopId, ReadOnlyCollection<int> routes);
	[SerializeField] protected TouchEventState m_touchEventState = null;
	private CharaEventFinishAction m_charaEventFinishAction = null;
	
	public CharaEventFinishAction charaEventFinishAction{get{return m_charaEventFinishAction;}}
	#endregion	// TouchEventState
	
	private void Awake()
	{
		// 初期設定
		m_selectBusScrolling = false;
		
		// 中央に停止したバスが切り換わった際コールバック
		m_selectBusCenterOnChild.onCenter = OnCenterSelectBus;
		// onCenter and drag start set m_selectBusScrolling, and onFinished clears it, so the flag
		// covers the whole swipe-and-settle movement of the selector.
		m_selectBusCenterOnChild.onFinished = OnFinishedSelectBus;
		m_selectBusDragScrollView.scrollView.onDragStarted = OnDragStartesSelectBus;
		
		// サマリー
		m_summaryContent.SetActive(false);
		
		// 決定ボタンの非アクティブ
		m_decideButton.SetInteractable(false,false);
		
		// リセットボタンの非アクティブ
		m_resetButton.SetInteractable(false,false);
		
		// バス切換えボタンは非アクティブ
		m_nextBusButton.SetInteractable(false,false);
		m_beforeBusButton.SetInteractable(false,false);
		
		// 燃料なしの表示物を拒否
		m_objFuelEmpty.gameObject.SetActive(false);
		m_fuelEmptyLabel.gameObject.SetActive(false);
		
		// バススクロールを止める
		this.SetBusScrollActive(false);
		
		// 上部コイン取得エフェクト
		GameObject coinObj = null;
		// The coin view gets a zero local rotation, unit scale and layer 0 applied recursively, so
		// it matches the title coin root it is parented under.
		Util.GetResourceGameObject(ref coinObj, "Prefabs/Resort/ResortCoinView2D", m_titleCoinRoot.transform, Vector3.zero);
		coinObj.transform.localEulerAngles = Vector3.zero;
		coinObj.transform.localScale = Vector3.one;
		coinObj.SetLayer(0, true);
		
		// 車両
		Util.GetResourceObject<MapCarView>(ref m_carViewOnMouse, "Prefabs/View/Resort/Map/MapCarView", transform, Vector3.zero);
		// The mouse-following car sits at z -200 under this transform and starts hidden.
		m_carViewOnMouse.transform.localPosition = new Vector3(0, 0, -200f);
		m_carViewOnMouse.gameObject.SetLayer(19,true);
		m_carViewOnMouse.gameObject.SetActive(false);
		
		// RouteSearch
		m_routeSearch = this.gameObject.AddComponent<RouteSearch>();
		
		// 燃料がないときのエフェクトの文章
		m_fuelEmptyLabelContent.SetLayer(19,true);
		// Reading Renderer.material gives each renderer its own material instance in Unity, so
		// this render queue change touches only the fuel-empty text, and inactive children are
		// included too.
		foreach(Renderer lRenderer in m_fuelEmptyLabelContent.GetComponentsInChildren<Renderer>(true))
		{
			lRenderer.material.renderQueue = 3012;
		}
	}
	
	/// <summary>
	/// Runs whenever the selector settles on a child. The sound plays only when the centered object
	/// differs from the last one.
	/// </summary>
	private void OnCenterSelectBus(GameObject centeredObject)
	{
		m_selectBusScrolling = true;
		
		if(m_centerSelectBusObject != centeredObject)
		{
			Singleton<SoundManager>.I.PlaySound(18, false, false, 1f);
			m_centerSelectBusObject = centeredObject;
		}
		
		// RefreshSelectIndex returns false when the centered index equals the cached one, so
		// repeated onCenter calls for the same bus do not reload the map. _Refresh is used instead
		// of Refresh because Refresh would destroy and rebuild this same scroller.
		if(this.RefreshSelectIndex())
		{
			List<UserBus> availableUserBuses = this.GetAvailableUserBuses();
			// Scroller children were created from GetAvailableUserBuses in the same order, so the
			// child index also indexes this list.
			UserBus userBus = availableUserBuses[m_selectBusIndex];
			this._Refresh(ResortEditMapConfig.CreateBusEditRouteConfig(userBus.id));
		}
	}
	
	private void OnFinishedSelectBus()
	{
		m_selectBusScrolling = false;
	}
	
	private void OnDragStartesSelectBus()
	{
		m_selectBusScrolling = true;
	}
	
	#region RouteSearch
	/// <summary>
	/// Turns every relay point into a search node with a cost-1 edge to each non-null neighbour,
	/// added in top, right, left, bottom order. Bus stop nodes are enabled only if some open
	/// partition lists them, while every other node is enabled. For example, a bus stop with a top
	/// and a left neighbour, listed only by a closed partition, becomes a disabled node with two
	/// edges.
	/// </summary>
	private void RefreshRouteSearch()
	{
		List<RouteSearch.Node> nodeList = new List<RouteSearch.Node>();
		foreach(RelayPointNode relayNode in Singleton<ResortRelayPointManager>.I.relayPointNodeMap.Values)
		{
			RouteSearch.Node node = new RouteSearch.Node();
			node.id = relayNode.nodeId;
			
			if(relayNode.top != null)
			{
				node.edgesTo.Add(relayNode.top);
				node.edgesCost.Add(1);
			}
			if(relayNode.right != null)
			{
				node.edgesTo.Add(relayNode.right);
				node.edgesCost.Add(1);
			}
			if(relayNode.left != null)
			{
				node.edgesTo.Add(relayNode.left);
				node.edgesCost.Add(1);
			}
			if(relayNode.bottom != null)
			{
				node.edgesTo.Add(relayNode.bottom);
				node.edgesCost.Add(1);
			}
			
			// A node with no neighbours is left out of the list entirely, not just disabled.
			if(node.edgesTo.Count == 0)
			{
				// 経路が一つもなかったらスキップ
				continue;
			}
			
			// Off by default; only the checks below turn it on.
			node.enabled = false;
			if(RelayPointNode.GetCategory(node.id) == RelayPointNode.Category.Busstop)
			{
				// パーテーションが開放されていたら有効
				foreach(Partition partition in Singleton<CasinoApp>.I.partitions)
				{
					if(partition.state != Partition.State.Open)
					{
						continue;
					}
					foreach(int busStopId in partition.busStopIds)
					{
						if(busStopId == node.id)
						{
							node.enabled = true;
							// This break leaves only the bus stop loop, so the remaining
							// partitions are still scanned, but the result stays true.
							break;
						}
					}
				}
			}
			else
			{
				node.enabled = true;
			}
			
			nodeList.Add(node);
		}
		m_routeSearch.Init(nodeList);
	}
	#endregion	// RouteSearchクラス
	
	/// <summary>
	/// The needle animation restarts from the minimum angle, and the -1 caches make the first gauge
	/// refresh redraw.
	/// </summary>
	public void Init(ResortController resort)
	{
		m_resort = resort;
		m_fuelPinAnimTime = 0;
		m_fuelPinStartEulerAnglesZ = m_fuelMinEulerAnglesZ;
		m_cachedFuelCount = -1f;
		m_cachedFuelMax = -1f;
		
		Util.GetResourceObject<ResortMap3DView>(ref m_mapView, "Prefabs/View/Resort/ResortMap3DView", m_mapRoot.transform, Vector3.zero);
		m_mapView.transform.localScale = Vector3.one;
		m_mapView.mapWidth = 800f;
		m_mapView.mapHeight = 120f;
		m_mapView.mapIconScale = 1f;
		m_mapView.SetBgRenderQueue(
			1001,
			1002,
			1003,
			1004,
			3010
		);	// マップで使用するリゾートのバックグランドレンダーキューを指定
		m_mapView.Init(
			this.camera2d,
			resort.resortManager.resortBgView,
			resort.resortManager.userBuildingViewPosMap
		);
		m_mapView.ActiveFlug(true);
		
		// Builds the map arrow along a fixed three-point relay path and hides it; _Refresh hides
		// it again on every refresh.
		m_mapView.CreateMapArrow(new List<int>(){1506, 2506, 1505}.AsReadOnly());
		m_mapView.SetMapArrowActive(false);
		
		// No touch state exists until a Refresh picks one, and EditBusHandleTouchEvent returns
		// early while it is null.
		m_touchEventState = null;
	}
	
	#region Edit
	// 表示系の初期化
	public void SetText(string decedeButtonText, string summaryText, string resetButtonText)
	{
		m_summaryLabel.text = summaryText;
	}
	
	public void SetButtonInteractable(bool resetInteractable, bool decideInteractable)
	{
		m_resetButton.SetInteractable(resetInteractable,false);
		m_decideButton.SetInteractable(decideInteractable,false);
	}
	
	/// <summary>
	/// Keeps the server order of user buses and drops those that are not available. Both the
	/// scroller and OnCenterSelectBus rely on this order matching.
	/// </summary>
	private List<UserBus> GetAvailableUserBuses()
	{
		List<UserBus> availableUserBuses = new List<UserBus>();
		foreach(UserBus userBus in Singleton<ServerDataManager>.I.userBuses)
		{
			if(userBus.available)
			{
				availableUserBuses.Add(userBus);
			}
		}
		return availableUserBuses;
	}
	#endregion	// Edit
	
	/// <summary>
	/// Entry point for opening or switching the editor. It updates the airport mask, clears the
	/// selector caches, reloads the config through _Refresh, then shows and rebuilds the bus
	/// selector only for the EditBusRoute kind.
	/// </summary>
	public void Refresh(ResortEditMapConfig config)
	{
		// ヘリコプター表示フラグ
		int cntAirPlane = 0;
		foreach(UserPlaneFerry userplaneFerry in Singleton<ServerDataManager>.I.userPlaneFerries)
		{
			PlaneFerry planeFerry = Singleton<ServerDataManager>.I.GetPlaneFerry(userplaneFerry.planeFerryId);
			if(planeFerry != null && planeFerry.category == PlaneFerry.Category.AirPlane)
			{
				cntAirPlane++;
			}
		}
		// Only user plane ferries whose plane ferry is of category AirPlane are counted; the mask
		// shows when that count is zero.
		m_mapView.SetAirportMask(cntAirPlane == 0);	// ヘリ無かったらマスク
		
		// キャッシュ
		m_centerSelectBusObject = null;
		// No real index equals -1, so the next RefreshSelectIndex reports a change and reloads the
		// bus.
		this.m_cachedSelectBusIndex = -1;
		
		this._Refresh(config);
		
		if(this.m_config.kind == ResortEditMapConfig.Kind.EditBusRoute)
		{
			this.SetBusScrollActive(true);
			// By now _Refresh has replaced a USE_BUS_ID_CACHE placeholder with a real id, so the
			// scroller can find that bus.
			this.RefreshSelectBusScroller(this.m_config.userBusId, this.GetAvailableUserBuses());
		}
		else
		{
			this.SetBusScrollActive(false);
		}
	}
	
	/// <summary>
	/// Applies a config without touching the bus selector: it resolves the bus, rebuilds the route
	/// graph, sets title, fuel limit and touch state per kind, links the EditBusInfo for the bus,
	/// then refreshes the gauge and partitions.
	/// </summary>
	private void _Refresh(ResortEditMapConfig config)
	{
		List<UserBus> availableUserBuses = this.GetAvailableUserBuses();
		// The placeholder id resolves to the bus at the last selected index. With 3 buses and
		// m_selectBusIndex 2, bus 2 is picked; with m_selectBusIndex 5, the if is skipped and bus
		// 0 is picked.
		if(config.userBusId == ResortEditMapConfig.USE_BUS_ID_CACHE)
		{
			int selectIndex = 0;
			if(m_selectBusIndex < availableUserBuses.Count)
			{
				selectIndex = Mathf.Min(m_selectBusIndex, availableUserBuses.Count-1);
			}
			selectIndex = Mathf.Max(0, selectIndex);
			// This writes into the config object passed in, so the caller's instance now holds the
			// real id as well.
			config.userBusId = availableUserBuses[selectIndex].id;
		}
		
		m_config = config;
		
		// Clearing the hits keeps a press made under the previous config from reaching the new
		// state.
		m_hitUIButton = null;
		m_hit3dButton = null;
		
		m_busModelPassengersContent.SetActive(false);
		
		// ルートサーチ
		this.RefreshRouteSearch();
		
		m_editUserBusId = config.userBusId;
		m_mapView.Refresh();
		m_mapView.SetMapArrowActive(false);
		TouchEventState nextState = null;
		UserBus userBus = null;
		switch(m_config.kind)
		{
		case ResortEditMapConfig.Kind.NewBusRoute:
			m_titleLabel.gameObject.SetActive(false);
			m_titleLabel1.gameObject.SetActive(true);
			m_titleLabel2.gameObject.SetActive(true);
			m_titleLabel1.text = Util.GetString("EDIT_BUS_ROUTE_TITLE1");
			m_titleLabel2.text = Util.GetString("EDIT_BUS_ROUTE_TITLE2");
			userBus = Singleton<ServerDataManager>.I.GetUserBus(config.userBusId);
			m_mapView.RefreshValidStartingPoint(Singleton<CasinoApp>.I.GetBus(userBus.busId));
			m_mapView.RefreshGhostRoute(null);
			m_closedButton.gameObject.SetActive(Singleton<TutorialManager>.I.IsEndTutorial());
			m_fuelMax = Singleton<CasinoApp>.I.GetBus(userBus.busId).fuel;
			nextState = SimpleSingleton<EditBusRoute.CreatingRouteStartingPointTouchEventState>.I;
			break;
		case ResortEditMapConfig.Kind.EditBusRoute:
			m_titleLabel.gameObject.SetActive(false);
			m_titleLabel1.gameObject.SetActive(true);
			m_titleLabel2.gameObject.SetActive(true);
			m_titleLabel1.text = Util.GetString("EDIT_BUS_ROUTE_TITLE1");
			m_titleLabel2.text = Util.GetString("EDIT_BUS_ROUTE_TITLE2");
			userBus = Singleton<ServerDataManager>.I.GetUserBus(config.userBusId);
			m_mapView.RefreshValidStartingPoint(Singleton<CasinoApp>.I.GetBus(userBus.busId));
			m_closedButton.gameObject.SetActive(true);
			m_fuelMax = Singleton<CasinoApp>.I.GetBus(userBus.busId).fuel;
			// ゴーストラインは引き継ぎのルートがなければ表示する、あれば表示しない
			bool isNextRoute = false;
			EditBusInfo info;
			// An edit with more than one point continues in the route-drawing state, stopped, with
			// that route preloaded. Otherwise the user starts again by picking a starting point.
			if(m_editBusInfoMap.TryGetValue(userBus.id, out info))
			{
				if(info.editRoute.Count > 1)
				{
					isNextRoute = true;
				}
			}
			if(isNextRoute)
			{	// 2以上ならルートあり
				m_mapView.ClearGhostRoute();
				
				// 現在のルートを編集する
				SimpleSingleton<EditBusRoute.CreatingRoutePointTouchEventState>.I.SetInitParam(
					CreatingRoutePointTouchEventStateAbstract<EditBusRoute.CreatingRoutePointTouchEventState>.EditState.Stop,
					3004,
					m_mapView.routeLineMaterial,
					info.editRoute.AsReadOnly()
				);
				
				nextState = SimpleSingleton<EditBusRoute.CreatingRoutePointTouchEventState>.I;
			}
			else
			{	// 0ならボタンが押されたときにルートして始めて引っ張れるようにする
				// No usable edit exists, so a ghost route is drawn for the bus.
				m_mapView.RefreshGhostRoute(userBus);
				nextState = SimpleSingleton<EditBusRoute.CreatingRouteStartingPointTouchEventState>.I;
			}
			break;
		case ResortEditMapConfig.Kind.CharaEvent:
			m_titleLabel.gameObject.SetActive(true);
			m_titleLabel1.gameObject.SetActive(false);
			m_titleLabel2.gameObject.SetActive(false);
			m_titleLabel.text = Util.GetString("EDIT_CHARA_EVENT_ROUTE_TITLE");
			// Character events have no bus; userBus stays null, so the car models below use model
			// 2 and the gauge is not refreshed here.
			m_fuelMax = FUEL_INVALID;		// バスの最大燃料はない
			m_mapView.RefreshValidStartingPointForCharaEvent(m_config.charaEventStartUserBuildingId);
			nextState = SimpleSingleton<CharaEventRoute.CreatingRouteStartingPointTouchEventState>.I;
			break;
		default: break;
		}
		
		// The first visit to a bus creates its EditBusInfo. m_currentEditBusInfo points at the
		// same object as the map entry, so the route copied on release lands in the map.
		if(userBus != null)
		{
			int modelId = Singleton<CasinoApp>.I.GetBus(userBus.busId).modelId;
			
			m_mapView.mapCarView.SetModel(Singleton<CasinoApp>.I.GetBus(userBus.busId).miniModelId);
			m_carViewOnMouse.SetModel(Singleton<CasinoApp>.I.GetBus(userBus.busId).miniModelId);
			
			EditBusInfo info;
			if(!m_editBusInfoMap.TryGetValue(userBus.id, out info))
			{
				info = new EditBusInfo();
				info.userBus = userBus;
				m_editBusInfoMap.Add(userBus.id, info);
			}
			m_currentEditBusInfo = info;
		}
		else
		{
			m_mapView.mapCarView.SetModel(2);
			m_carViewOnMouse.SetModel(2);
			
			m_currentEditBusInfo = null;
		}
		
		List<UserBus> ghostBusList = new List<UserBus>();
		foreach(UserBus gUserBus in Singleton<ServerDataManager>.I.userBuses)
		{
			// 自分自身と陸送中バスは除外
			if(gUserBus.id == m_editUserBusId || !gUserBus.available)
			{
				continue;
			}
			ghostBusList.Add(gUserBus);
		}
		
		// The gauge is set from the bus's fuel capacity straight away, before any touch frame
		// runs.
		if(userBus != null)
		{
			int cachedFuelMax = Singleton<CasinoApp>.I.GetBus(userBus.busId).fuel;
			RefreshFuelCount(cachedFuelMax);
			RefreshFuelPin();
		}
		
		// SetNextState ignores null, so a kind that hits the default case keeps the previous
		// state.
		if(nextState != null)
		{
			this.SetNextState(nextState);
		}
		
		// Partition highlighting is computed before the impact info is snapshotted, so the
		// snapshot matches what is shown.
		this.RefreshPartitionActive();
		m_initPartitionPassengersMap = new Dictionary<int, PassengersUtil.PassengersInfo>(m_mapView.partitionInpactInfoMap);
	}
	
	#region バススクロール系
	/// <summary>
	/// Hiding the selector also clears the scrolling flag, so a stale flag cannot keep blocking map
	/// touches.
	/// </summary>
	public void SetBusScrollActive(bool active)
	{
		m_selectBusContent.SetActive(active);
		
		if(!active)
		{
			m_selectBusScrolling = false;
		}
	}
	
	/// <summary>
	/// Collects the bus stop ids on every bus's route. For the bus being edited, the live map route
	/// replaces the saved one once it holds at least two bus stops; for other buses, their stored
	/// edit does the same. A partition is then active only if it is open and any of its bus stops
	/// is in the set. For example, an open partition with stops {A, B} is active when only the
	/// edited route passes B, while a closed partition stays inactive.
	/// </summary>
	public void RefreshPartitionActive()
	{
		HashSet<int> busStopIdSet = new HashSet<int>();
		foreach(UserBus uBus in Singleton<ServerDataManager>.I.userBuses)
		{
			ReadOnlyCollection<int> routes = uBus.routesInt;
			
			if(m_currentEditBusInfo != null && m_currentEditBusInfo.userBus.id == uBus.id)
			{
				if(mapView.GetBusstopCount(mapView.currentRoute) >= 2)
				{
					routes = mapView.currentRoute.AsReadOnly();
				}
			}
			else
			{
				EditBusInfo info;
				if(m_editBusInfoMap.TryGetValue(uBus.id, out info))
				{
					if(mapView.GetBusstopCount(info.editRoute) >= 2)
					{
						routes = info.editRoute.AsReadOnly();
					}
				}
			}
			
			foreach(int route in routes)
			{
				if(RelayPointNode.GetCategory(route) != RelayPointNode.Category.Busstop)
				{
					continue;
				}
				
				busStopIdSet.Add(route);
			}
		}
		
		foreach(Partition partition in Singleton<CasinoApp>.I.partitions)
		{
			// パスが通っているパーテーションなら
			bool isPassed = partition.state == Partition.State.Open;
			if(isPassed)
			{
				isPassed = false;
				foreach(int busStopId in partition.busStopIds)
				{
					if(busStopIdSet.Contains(busStopId))
					{
						isPassed = true;
						break;
					}
				}
			}
			mapView.RefreshPartitionActive(partition.id, isPassed);
		}
	}
	
	/// <summary>
	/// Rebuilds the selector icons from the bus list and centers the one whose id matches, or index
	/// 0 when no id matches.
	/// </summary>
	public void RefreshSelectBusScroller(int selectUserBusId, List<UserBus> availableUserBuses)
	{
		List<GameObject> deleteGridChildList = new List<GameObject>();
		
		// すべてのバスを消してから描写しなおす
		for(int i = 0; i < m_selectBusCenterOnChild.transform.childCount; i++)
		{
			deleteGridChildList.Add(m_selectBusGrid.transform.GetChild(i).gameObject);
		}
		// Children are gathered before deleting so the index loop is not disturbed.
		// DestroyImmediate drops childCount at once, which SelectBus depends on when it counts the
		// new icons.
		foreach(GameObject obj in deleteGridChildList)
		{
			UnityEngine.Object.DestroyImmediate(obj);
		}
		
		float gridWidth = 150f;
		int i2 = 0;
		int selectUserBusIndex = 0;
		
		foreach(var userBus in availableUserBuses)
		{
			GameObject obj = null;
			Util.GetResourceGameObject(ref obj, "Prefabs/View/Resort/Map/MapBusIcon", m_selectBusGrid.transform, Vector3.zero);
			obj.transform.localScale = new UnityEngine.Vector3(0.65f, 0.65f, 1f);
			obj.layer = 10;
			
			// 選択準備
			if(selectUserBusId == userBus.id)
			{
				selectUserBusIndex = i2;
			}
			
			MapBusIconView mapBusIconView = obj.GetComponent<MapBusIconView>();
			mapBusIconView.SetSprite(userBus.modelId.ToString());
			
			i2++;
		}
		
		// repositionNow makes the grid lay out the new icons before SelectBus centers one.
		m_selectBusGrid.enabled = true;
		m_selectBusGrid.repositionNow = true;
		
		SelectBus(selectUserBusIndex);
	}
	#endregion	// バススクロール系
	
	#region 燃料系
	/// <summary>
	/// Eases the needle from its start angle to its target angle. Time advances at 3 units per
	/// second and is capped at 1, so a full move takes about a third of a second; at 60 fps each
	/// call adds about 0.05, which is roughly 20 frames. The touch handlers call it once per frame.
	/// </summary>
	private void RefreshFuelPin()
	{
		m_fuelPinAnimTime += Time.deltaTime * 3f;
		m_fuelPinAnimTime = Mathf.Min(1f, m_fuelPinAnimTime);
		
		Quaternion quaternionStart = m_objFuelPin.transform.localRotation;
		Quaternion quaternionEnd = Quaternion.Euler(0f, 0f, m_fuelPinStartEulerAnglesZ);
		Quaternion endQuaternion = Quaternion.Euler(0f, 0f, m_fuelPinEndEulerAnglesZ);
		quaternionStart = Quaternion.Lerp(quaternionEnd, endQuaternion, m_fuelPinAnimTime);
		
		m_objFuelPin.transform.localRotation = quaternionStart;
	}
	
	/// <summary>
	/// Clears the fuel-empty warning and red-free label colour, then recomputes partitions for the
	/// changed route.
	/// </summary>
	public void RefreshEdittingRoute()
	{
		m_fuelLabel.color = Color.white;
		m_objFuelEmpty.SetActive(false);
		m_fuelEmptyLabel.gameObject.SetActive(false);
		
		// パーテーションのアクティブ描写
		this.RefreshPartitionActive();
	}
	
	public void PlayOverFuelAction(int intersectionId)
	{
	}
	
	private void ShowErrorText(string text)
	{
		m_fuelEmptyLabel.text = text;
		m_fuelEmptyTextAnimator.Play("FuelEmptyText",-1,0.0f);
		m_fuelEmptyLabel.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Updates the fuel label and needle target from the route's segment count. Before the tutorial
	/// ends, the limit is forced to 2, and this happens before the FUEL_INVALID check. The map view
	/// gets the limit on every call, but the label and needle are redrawn only when the count or
	/// limit changes.
	/// </summary>
	private void RefreshFuelCount(int fuelMax)
	{
		if(!Singleton<TutorialManager>.I.IsEndTutorial())
		{
			fuelMax = 2;
		}
		
		m_mapView.fuelMax = fuelMax;

		// The float caches hold the last drawn int values, so comparing them is exact.
		if(m_cachedFuelCount == GetFuelCount() 
			&& m_cachedFuelMax == m_mapView.fuelMax)
		{
			return;
		}
		
		// ガソリンの残量に応じて、ガソリンメーター
		if(fuelMax == FUEL_INVALID)
		{
			m_fuelLabel.text = "---/---";
			m_fuelPinEndEulerAnglesZ = m_fuelMaxEulerAnglesZ;
		}
		else
		{
			// The label shows remaining over max, and the needle divides by max minus 1. For max 5
			// and 2 segments used, the label is "3/5" and t = 2/4 = 0.5, which gives angle 0; with
			// 4 used, t = 1 and the needle reaches 45.
			m_fuelLabel.text = (m_mapView.fuelMax - this.GetFuelCount()).ToString() + "/" + m_mapView.fuelMax.ToString();
			// 寿命で割ると終端がキレイに表示されないので１引く
			m_fuelPinEndEulerAnglesZ = Mathf.Lerp(m_fuelMaxEulerAnglesZ, m_fuelMinEulerAnglesZ, (float)GetFuelCount()/((float)m_mapView.fuelMax-1f));
		}
		// The new animation starts from the needle's current angle, so a change partway through a
		// move continues smoothly.
		m_fuelPinStartEulerAnglesZ = m_objFuelPin.transform.localEulerAngles.z;
		m_fuelPinAnimTime = 0f;
		
		m_cachedFuelCount = GetFuelCount();
		m_cachedFuelMax = m_mapView.fuelMax;
	}
	#endregion	// 燃料系
	
	private void SetRenderCameraToButton(GameObject btnObject, Camera camera)
	{
		var fonts = btnObject.GetComponentsInChildren<exSpriteFont>(true);
		
		foreach (var font in fonts)
		{
			font.renderCamera = camera;
		}
		
		var borders = btnObject.GetComponentsInChildren<exSpriteBorder>(true);

		foreach (var border in borders)
		{
			border.renderCamera = camera;
		}
	}
	
	/// <summary>
	/// Back is enabled unless the first bus is selected, and next unless the last one is; with 3
	/// buses at index 2, only back is enabled.
	/// </summary>
	private void RefreshSelectBusButtonMask()
	{
		m_beforeBusButton.SetInteractable(m_selectBusIndex > 0,false);
		m_nextBusButton.SetInteractable(m_selectBusIndex < m_selectBusCenterOnChild.transform.childCount - 1,false);
	}
	
	/// <summary>
	/// Throws away every unsent edit, for all buses.
	/// </summary>
	public void ClearEditInfo()
	{
		m_editBusInfoMap.Clear();
	}
	
	/// <summary>
	/// Per-frame handler for bus route editing. It returns true when there is no state, when the
	/// editor factory is inactive, or after the close button; otherwise it returns false, including
	/// after Escape closes. A release copies the drawn route into the current bus's edit before any
	/// button is handled.
	/// </summary>
	public bool EditBusHandleTouchEvent(ResortController resort)
	{
		if(m_touchEventState == null)
		{
			return true;
		}
		
		if(!resort.editMapViewFactory.IsActive())
		{
			return true;
		}
		
		bool touchScrollEnabled = m_touchEventState.IsScrollEnabled() && !m_selectBusScrolling;
		
		// バス切り替え中以外の時だけUIの確認をとる
		if(Input.GetMouseButtonDown(0))
		{
			// The UI raycast happens only on the press frame; the result stays latched until
			// LateUpdate clears it on release.
			m_hitUIButton = Singleton<ButtonManager>.I.Raycast(Input.mousePosition, this.m_camera2d);
		}
			

		// While the selector is moving, 3D hits are dropped and map dragging is turned off. A UI
		// hit also blocks the 3D raycast.
		if(!m_selectBusScrolling)
		{
			if(m_hitUIButton == null)
			{
				m_hit3dButton = Singleton<ButtonManager>.I.Raycast(Input.mousePosition, this.m_mapView.camera3d);
			}
			else
			{
				m_hit3dButton = null;
			}
		}
		else
		{
			m_hit3dButton = null;
			touchScrollEnabled = false;
		}
		
		this.HandleTouchEvent(m_hit3dButton,m_hitUIButton);
		
		// Fuel capacity is looked up each frame from the bus in m_config.userBusId.
		RefreshFuelCount(Singleton<CasinoApp>.I.GetBus(Singleton<ServerDataManager>.I.GetUserBus(m_config.userBusId).busId).fuel);
		RefreshFuelPin();
		
		m_mapView.busRouteCamera.mouseDownEnabled = touchScrollEnabled;
		// With two or more touches, the handler returns before release handling, so a pinch never
		// commits a route or presses a button.
		if(Input.touchCount > 1)
		{
			return false;
		}
		
		// This copy runs on every release, even one that ends on a button, and it rebuilds
		// editRoute from scratch.
		if(Input.GetMouseButtonUp(0))
		{
			//=============== 経路反映処理 ==============
			// ルートをコピー
			m_currentEditBusInfo.editRoute.Clear();
	
			// 最終駅よりも先のルートの削除（フラグチェック）
			foreach(int id in mapView.currentRoute)
			{	
				RelayPointObjectInfo info = mapView.GetRelayPointObjectInfo(id);
				// Inactive relay points are dropped; for example, a route S1, R1, S2, R2 with R2
				// inactive is stored as S1, R1, S2.
				if(info.state == RelayPointObjectInfo.State.Inactive)
				{
					continue;
				}
				m_currentEditBusInfo.editRoute.Add(id);
			}
			
			Button btn = m_hitUIButton;
			
			if(btn == null)
			{
				return false;
			}
			
			// Only the part of the button name before the first '_' is matched, so suffixed names
			// still count as the base button.
			string[] enableButtonNames = btn.btnName.Split('_');
			
			switch(enableButtonNames[0])
			{
				case "BtnClose":		// 閉じる
					Singleton<SoundManager>.I.PlaySound(1, false, false, 1f);
					this.Close();
					return true;
				case "BtnSelectBusNext":
					// SelectBus clamps the index, so next on the last bus stays put. Centering
					// fires OnCenterSelectBus, which loads the newly chosen bus.
					SelectBus(m_selectBusIndex + 1);
					break;
				case "BtnSelectBusBack":
					SelectBus(m_selectBusIndex - 1);
					break;
			}
		}
		else if (Input.GetKeyDown(KeyCode.Escape))
		{
			Singleton<SoundManager>.I.PlaySound(1, false, false, 1f);
			this.Close();
		}
		
		return false;
	}
	
	/// <summary>
	/// Centers the selector on a child, with the index clamped to the range 0 to childCount-1, so
	/// -1 becomes 0. An empty selector is ignored.
	/// </summary>
	private void SelectBus(int selectIndex)
	{
		if(m_selectBusCenterOnChild.transform.childCount == 0)
		{
			return;
		}
		
		selectIndex = Mathf.Max(Mathf.Min(selectIndex, m_selectBusCenterOnChild.transform.childCount - 1), 0);
		
		GameObject obj = m_selectBusCenterOnChild.transform.GetChild(selectIndex).gameObject;
		m_selectBusCenterOnChild.CenterOn(obj.transform);
	}
	
	/// <summary>
	/// Finds the centered child's index, falling back to 0 when nothing is centered. It returns
	/// true only when that index differs from the cache, and only then updates the cache and the
	/// prev and next buttons.
	/// </summary>
	private bool RefreshSelectIndex()
	{
		this.m_selectBusIndex = 0;
		
		if(m_selectBusCenterOnChild.centeredObject)
		{
			for(int i = 0; i < m_selectBusCenterOnChild.transform.childCount; i++)
			{
				GameObject obj = m_selectBusCenterOnChild.transform.GetChild(i).gameObject;
				if(obj == m_selectBusCenterOnChild.centeredObject)
				{
					this.m_selectBusIndex = i;
					break;
				}
			}
		}
		
		if(this.m_selectBusIndex == this.m_cachedSelectBusIndex)
		{
			return false;
		}
		else
		{
			this.m_cachedSelectBusIndex = this.m_selectBusIndex;
			this.RefreshSelectBusButtonMask();
			return true;
		}
	}
	
	#region SendBusRoute
	/// <summary>
	/// Fixed snapshot of one bus's route to send.
	/// </summary>
	private class SendBusInfo
	{
		private int m_userBusId;
		private List<int> m_busRoutes;
		
		public SendBusInfo(int userBusId, List<int> busRoutes)
		{
			m_userBusId = userBusId;
			// The list is copied because SendBusRoute reuses and clears one buffer for every bus;
			// without the copy, every entry would share the last route.
			m_busRoutes = new List<int>(busRoutes);
		}
		
		public int userBusId{get{return m_userBusId;}}
		public List<int> busRoutes{get{return m_busRoutes;}}
	}
	
	/// <summary>
	/// Gathers every edited bus whose route has at least two bus stops, as counted by the map view,
	/// and sends them together. The purchase flag is set when the screen was opened for a new bus
	/// route.
	/// </summary>
	public void SendBusRoute()
	{
		List<SendBusInfo> sendBusInfos = new List<SendBusInfo>();
		
		List<int> busRouteList = new List<int>();
		
		// key userBusId
		foreach(KeyValuePair<int, EditBusInfo> keyValue in m_editBusInfoMap)
		{
			busRouteList.Clear();
			
			int count = 0;
			
			foreach(var id in keyValue.Value.editRoute)
			{
				busRouteList.Add(id);
				if(RelayPointObjectInfo.IsBusstop(id))
				{
					count++;
				}
			}
			
			if(m_mapView.GetBusstopCount(busRouteList) < 2)
			{
				continue;
			}
			sendBusInfos.Add(new SendBusInfo(keyValue.Key, busRouteList));
		}

		SendBusRoute(sendBusInfos, m_resort, m_config.kind == ResortEditMapConfig.Kind.NewBusRoute);
	}
	
	/// <summary>
	/// Does nothing for an empty list. For each bus, the local resort view is updated with the new
	/// route before the post. Per-bus JSON fragments are joined with commas inside braces, so two
	/// buses give "{" + fragment1 + "," + fragment2 + "}".
	/// </summary>
	private void SendBusRoute(List<SendBusInfo> sendBusInfos, ResortController resort, bool bought)
	{
		if(sendBusInfos.Count == 0)
		{
			return;
		}
		
		string busJson = "{";
		for(int i = 0; i < sendBusInfos.Count; i++)
		{
			int userBusId = sendBusInfos[i].userBusId;
			UserBus targetUserBus = Singleton<ServerDataManager>.I.GetUserBus(userBusId);
			Bus targetBus = Singleton<CasinoApp>.I.GetBus(targetUserBus.busId);
			
			m_resort.resortManager.RefreshUserBusWithRoute(targetUserBus, sendBusInfos[i].busRoutes.AsReadOnly());
			string[] routes = sendBusInfos[i].busRoutes.ConvertAll<string>((int x) => { return x.ToString(); }).ToArray();
			busJson += UserBus.ToJsonBusRoute(userBusId, routes);
			if(i < sendBusInfos.Count - 1)
			{
				busJson += ",";
			}
		}
		busJson += "}";
		
		// The reply handler re-parses the buses, achievements, stats and user data, then shows a
		// popup whose close finishes and closes the editor.
		Singleton<NetworkManager>.I.Post("/ajax/bus/busroute", new string[2]{"busRoutes", busJson}, null,
		(Dictionary<string, object> dic) => {
			List<UserBus> userBuses = Singleton<ServerDataManager>.I.ParseUserBuses(dic);
			bool existHelicopter = false;
			foreach(UserBus userBus in userBuses)
			{
				if(userBus.busId == 16)
				{
					existHelicopter = true;
				}
				// Buses confirmed by the reply are removed from the edit map so they are not sent
				// again; buses missing from the reply keep their edits.
				m_editBusInfoMap.Remove(userBus.id);
				Singleton<LocalDataManager>.I.RemoveNewBus(userBus.busId);
				resort.DrawNewBuildingCountText(false);
			}
			
			Singleton<CasinoApp>.I.ParseResortStats(dic);
			
			// 陸送中のバスが５台以上になる
			resort.achievementNotification.SendNotifyAchievement(
				19,
				Singleton<ServerDataManager>.I.GetMovingUserBusCount(),
				resort.popupQueue,
				resort.SetGameInformationAndCheckPresentCallback,
				false);
			
			// ヘリコプターが売ることが出来る
			if(existHelicopter)
			{
				resort.achievementNotification.SendNotifyAchievement(20, 1L,
					resort.popupQueue,
					resort.SetGameInformationAndCheckPresentCallback,
					false);	
			}
			
			resort.resortNavigateView.Refresh(Singleton<CasinoApp>.I.resortStats, Singleton<ServerDataManager>.I.userBuildings, false);
			
			// The exchange chip count is read before ParseUser overwrites the user data, so
			// ParseLevelup receives the previous value.
			long preExchangeChip = Singleton<ServerDataManager>.I.user.exchangeChip;
			resort.ParseUser(dic);
			resort.ParseLevelup(dic, preExchangeChip);
			
			if(!Singleton<ServerDataManager>.I.ExistUserTutorial((int)Singleton<TutorialManager>.I.GetEndTutorialId()))
			{
				resort.SkipAnimationStatus();
			}
			
			resort.RefreshPartitionPassingThroughRoutes();
			
			Singleton<ResortSimulator>.I.EnterResort();
			
			// For a newly bought bus, the popup's close also focuses the camera on it with the
			// experience gained, or 0 when the reply has no "getExp".
			if(bought)
			{
				int getExperience = 0;
				if(dic.ContainsKey("getExp"))
				{
					getExperience = Util.ParseInt(dic, "getExp", 0);
				}
				
				Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("BUS_ROUTE_ENTER"), delegate()
				{
					this.SendBusRouteFinish(true);
					m_resort.FocusBus(m_config.userBusId, getExperience);
				});
			}
			else
			{
				Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("BUS_ROUTE_ENTER"), delegate()
				{
					this.SendBusRouteFinish(true);
				});
			}
			
		}, null, NetworkManager.RequestOptions.NONE, 0f);
	}
	
	/// <summary>
	/// With true, depth of field is turned off and the editor closed; with false, the current
	/// config is reloaded so editing continues.
	/// </summary>
	private void SendBusRouteFinish(bool close)
	{
		if(close)
		{
			m_resort.resortManager.DeactiveDoF();
			m_resort.editMapViewFactory.CloseEditMapView();
			this.Close();
		}
		else
		{
			this._Refresh(m_config);
		}
	}
	#endregion	// SendBusRoute
	
	/// <summary>
	/// Closing is handed to the factory that owns this view.
	/// </summary>
	public void Close()
	{
		m_resort.editMapViewFactory.CloseEditMapView();
	}
	
	#region キャラクターイベント系
	/// <summary>
	/// Per-frame handler for character-event routes. It works like the bus handler but has no
	/// selector gating and no route copy, takes its fuel limit from m_fuelMax, and runs the
	/// supplied closeAction on the close button instead of Close.
	/// </summary>
	public void CharaEventHandleTouchEvent(CharaEventFinishAction finishAction, Action closeAction)
	{
		m_charaEventFinishAction = finishAction;
		
		// Unlike the bus handler, this reads the state without a null check, so a state must
		// already be set.
		bool touchScrollEnabled = m_touchEventState.IsScrollEnabled();
		if(Input.GetMouseButtonDown(0))
		{
			m_hitUIButton = Singleton<ButtonManager>.I.Raycast(Input.mousePosition, this.m_camera2d);
		}
		if(m_hitUIButton == null)
		{
			m_hit3dButton = Singleton<ButtonManager>.I.Raycast(Input.mousePosition, this.m_mapView.camera3d);
		}
		else
		{
			m_hit3dButton = null;
		}
			
		this.HandleTouchEvent(m_hit3dButton,m_hitUIButton);
		
		m_mapView.busRouteCamera.mouseDownEnabled = touchScrollEnabled;
		
		RefreshFuelCount(m_fuelMax);
		RefreshFuelPin();
		
		// A multi-touch returns before the release check, just as in the bus handler.
		if(Input.touchCount > 1)
		{
			return;
		}
		
		if(Input.GetMouseButtonUp(0))
		{
			Button btn = m_hitUIButton;
			
			if(btn == null)
			{
				return;
			}
			
			string[] enableButtonNames = btn.btnName.Split('_');
			
			switch(enableButtonNames[0])
			{
				case "BtnClose":		// 閉じる
					Singleton<SoundManager>.I.PlaySound(1, false, false, 1f);
					closeAction();
					break;
			}
		}
	}
	#endregion	// キャラクターイベント系
	
	/// <summary>
	/// LateUpdate runs after every Update in the frame, so handlers called during Update still see
	/// the hits on the release frame, and the hits are cleared only afterwards.
	/// </summary>
	private void LateUpdate()
	{
		if(Input.GetMouseButtonUp(0))
		{
			m_hitUIButton = null;
			m_hit3dButton = null;
		}
	}
	
	/// <summary>
	/// True if any edited bus has at least two bus stops, which is the same test SendBusRoute uses
	/// to decide whether anything would be sent.
	/// </summary>
	public bool IsAvailableRoutes()
	{
		List<int> busRouteList = new List<int>();
		int count = 0;
		
		foreach(KeyValuePair<int, EditBusInfo> keyValue in m_editBusInfoMap)
		{
			busRouteList.Clear();
			
			count = 0;
			
			foreach(int id in keyValue.Value.editRoute)
			{
				busRouteList.Add(id);
				
				if(RelayPointObjectInfo.IsBusstop(id))
				{
					count++;
				}
			}
			if(m_mapView.GetBusstopCount(busRouteList) >= 2)
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Null means stay in the current state. A state that returns itself is terminated and then
	/// initialised again.
	/// </summary>
	private void SetNextState(TouchEventState nextState)
	{
		if(nextState == null)
		{
			return;
		}
		
		if(m_touchEventState != null)
		{
			m_touchEventState.Terminate(this);
		}
			
		m_touchEventState = nextState;
		
		if(m_touchEventState != null)
		{
			m_touchEventState.Init(this);
		}
	}
	
	/// <summary>
	/// Gives the hits to the current state and switches to whatever state it returns.
	/// </summary>
	public void HandleTouchEvent(Button hit3dButton, Button hitUIButton)
	{
		if(m_touchEventState == null)
		{
			return;
		}
		
		TouchEventState nextStateAbstract = m_touchEventState.HandleTouchEvent(this, hit3dButton, hitUIButton);
		this.SetNextState(nextStateAbstract);
	}
	
	/// <summary>
	/// Clears the drawn route, then resets the fuel warning and the partition highlighting to
	/// match.
	/// </summary>
	public void ClearRoute()
	{
		m_mapView.ClearRoute();
		RefreshEdittingRoute();
	}
	
	/// <summary>
	/// Counts the route line segments that use fuel. A segment whose start and end relay point are
	/// the same is a loop and costs nothing, so 4 lines with one loop give 3. It returns 0 when the
	/// map view or its line manager is missing.
	/// </summary>
	public int GetFuelCount()
	{
		int fuelCount = 0;
		
		if(m_mapView == null || m_mapView.routeLineManager == null)
		{
			return fuelCount;
		}
		
		foreach(ResortMap3DView.RouteLineManager.LineInfo lineInfo in m_mapView.routeLineManager.lineObjects)
		{
			if(lineInfo.startRelayPoint.id == lineInfo.endRelayPoint.id)
			{
				// ループ：ガソリン消費しない
				continue;
			}
			fuelCount++;
		}
		
		return Mathf.Max(0, fuelCount);
	}
}

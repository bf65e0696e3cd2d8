/*
 * Keeps a list of cars that drive bus routes through relay points and runs each one through a
 * per-frame state machine. AddCar and SetBusRoute take a list of relay point ids, mirror it back
 * to form a U-turn where asked, and split it into legs that end at bus stops in CreateRoute.
 * Refresh then puts every car back at the start of its first leg and rebuilds the carId-to-Route
 * map that Update reads. In Update, Standing cars are placed and set to Start, and Start cars
 * begin their current leg and run StoppingBusstop, which lets characters get off and on. End cars
 * move to the next leg or are set to Remove and destroyed. Init must be called first, because
 * Update does nothing until it has set the ready flag and supplied the background view, AI manager
 * and resort manager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

public class ResortCarManager : MonoBehaviour {
	
	private const int GUEST_PER_CHARA = 100;
	
	private const int CHARA_MIN = 1;

	private const int CHARA_MAX = 5;
	
	/// <summary>
	/// Length of the ray cast ahead of a car in the Start state when it has moved since the frame
	/// began; also passed to SetAccidentNoneDistance when a stop ends.
	/// </summary>
	public const float HIT_CHECK_DISTANCE = 5f;

	/// <summary>
	/// Shorter ray length, used when the car has not moved and its direction has to be taken from
	/// its yaw instead.
	/// </summary>
	public const float HIT_CHECK_DISTANCE2 = 2f;

	[SerializeField]
	private List<CarInfo> m_carInfoList = new List<CarInfo>();
	/// <summary>
	/// Returns the live list, not a copy, so changes made through it are seen by Update and by
	/// Refresh.
	/// </summary>
	public List<CarInfo> carInfoList
	{
		get { return m_carInfoList; }
	}
	/// <summary>
	/// Built again in Refresh from m_carInfoList; Dictionary.Add throws if two cars share a carId.
	/// </summary>
	private Dictionary<int, Route> m_carRouteMap = new Dictionary<int, Route>();

	// 車用のオブジェクト各種
	[SerializeField]
	private Transform m_transCarRoot = null;				// 車のプレハブが生成されてぶら下がるルートオブジェクト
	[SerializeField]
	private CarView m_prefabCarView = null;					// 車のプレハブ

	/// <summary>
	/// Set by Active and Deactive; while it is false Update does nothing and the cars stay paused.
	/// </summary>
	private bool	m_active = true;

	[System.Serializable]
	public class Route
	{

		/// <summary>
		/// Index into busstopRoutes of the leg the car is driving now.
		/// </summary>
		public int currentTargetBusstop = 0;
		public CarView carView = null;

		public BusstopModelPosParser busstopModelPosParser = null;

		[System.Serializable]
		public class BusstopRoute
		{
			/// <summary>
			/// Kept at the same length as relayPointIds, because Add appends to both lists
			/// together.
			/// </summary>
			public List<Vector3> relayPointPoses = new List<Vector3>();
			public List<int> relayPointIds = new List<int>();

			public BusstopRoute()
			{
			}

			public void Add(int relayPointId, Vector3 relayPointPos)
			{
				relayPointIds.Add(relayPointId);
				relayPointPoses.Add(relayPointPos);
			}

			public int GetRouteCount()
			{
				return relayPointIds.Count;
			}

			/// <summary>
			/// End point of the leg; an empty leg would make the index -1 and throw.
			/// </summary>
			public Vector3 lastPos
			{
				get
				{
					return relayPointPoses[relayPointPoses.Count-1];
				}
			}
		}

		public ReadOnlyCollection<int> routeRowData = null;
		public List<BusstopRoute> busstopRoutes = new List<BusstopRoute>();

		public Route()
		{
			this.carView = null;
			this.currentTargetBusstop = 0;
		}

		public void AttachCarView(CarView carView)
		{
			this.carView = carView;
		}

		/// <summary>
		/// Moves to the next leg and wraps to 0 after the last one. With 3 legs and index 2, the
		/// index becomes 3, which is not less than 3, so it is reset to 0 and false is returned.
		/// </summary>
		public bool NextTargetBusstop()
		{
			if (++this.currentTargetBusstop < this.busstopRoutes.Count) return true;
			this.currentTargetBusstop = 0;
			return false;
		}

		public BusstopRoute currentBusstopRoute
		{
			get
			{
				return this.busstopRoutes[this.currentTargetBusstop];
			}
		}

		/// <summary>
		/// End of the previous leg, which is where the car waits before the current one. On leg 0,
		/// including just after a wrap, this is null and callers use the first point of the current
		/// leg.
		/// </summary>
		public Vector3? lastBusstopPos
		{
			get
			{
				int prevCatTargetBusstop = this.currentTargetBusstop-1;
				if (prevCatTargetBusstop < 0) return null;
				return this.busstopRoutes[prevCatTargetBusstop].lastPos;
			}
		}
	}

	[System.Serializable]
	public class CarInfo
	{
		public Route route = null;
		public CarView carView = null;
		/// <summary>
		/// When false, the car is removed once NextTargetBusstop reports the route has wrapped.
		/// </summary>
		public bool repeat;

		public CarInfo(Route route, CarView carView, bool repeat)
		{
			this.route = route;
			this.carView = carView;
			this.repeat = repeat;
		}
	}

	class ColumnNode
	{
		const float m_hitRange = 1f;

		public float z;
		public List<GameObject> objects = new List<GameObject>();

		public ColumnNode()
		{
		}

		/// <summary>
		/// The check is inclusive on both sides: with z = 10, any value from 9 to 11 is a hit.
		/// </summary>
		public bool IsHit(float z)
		{
			float min = this.z - m_hitRange;
			float max = this.z + m_hitRange;
			return min <= z && z <= max;
		}
	}

	[SerializeField]
	private List<Vector3> m_targetPoses = new List<Vector3>();
	/// <summary>バスのルート情報</summary>
	private List<int> m_busRoute = new List<int>();
	/// <summary>ユーザーの建物のPos</summary>
	private Dictionary<int, UserBuildingView> m_userBuildingPosMap = new Dictionary<int, UserBuildingView>();
	
	/// <summary>
	/// The origin and direction of the last ray cast in the Start state are stored here.
	/// </summary>
	private Vector3 m_gizmoPos = Vector3.zero;
	private Vector3 m_gizmoVec = Vector3.zero;
	
	public delegate void StoppingBusstopAction(CarView carView);
	
	private GameInformationView.GameInformationViewCallback m_gameInformationViewCallback;
	public void SetGameInformationViewCallback(GameInformationView.GameInformationViewCallback callback){
		m_gameInformationViewCallback = callback;
	}

	/// <summary>初めて乗車音を鳴らすか</summary>
	private bool	m_firstRidePlaySe;
	/// <summary>初めて降車音を鳴らすか</summary>
	private bool	m_firstGetoffPlaySe;

	/// <summary>最後に乗車した時間</summary>
	private float	m_lastEnterTime;	

	#region Camera
	private ResortManager m_resortManager = null;

	private bool m_ready = false;
	#endregion

	#region Camera
	/// <summary>
	/// While set, the next StoppingBusstop waits 2 seconds before unloading and then clears it;
	/// Init sets it to the same value as the first-ride sound flag.
	/// </summary>
	private bool			m_carAutoCameraFlag;
	/// <summary>
	/// Set in the End state when a tutorial is triggered; StoppingBusstop then waits 2 seconds
	/// before running its finish action.
	/// </summary>
	private bool			m_carAutoCameraEndFlag;
	#endregion
	#region AI
	/// <summary>AI管理</summary>
	private ResortAIManager		m_aiManager = null;
	#endregion
	#region Bus
	/// <summary>バスのテクスチャ各種</summary>
	private ResortBgView		m_bgView = null;

	private int m_relayPointCount;

	/// <summary>
	/// Linear search that returns the first view with a matching carId, or null.
	/// </summary>
	public CarView GetCarView(int userBusId)
	{
		foreach (CarInfo carInfo in m_carInfoList)
		{
			if (carInfo.carView.carId == userBusId)
			{
				return carInfo.carView;
			}
		}
		return null;
	}

	public void Init(ResortBgView resortBgView, ResortAIManager resortAIManager, ResortManager resortManager)
	{
		m_bgView = resortBgView;
		m_aiManager = resortAIManager;
		m_resortManager = resortManager;
		
		m_ready = true;

		// Both first-time sound flags, and through them the auto camera flag, are on only when the
		// local data check returns 0.
		m_firstRidePlaySe = m_firstGetoffPlaySe = Singleton<LocalDataManager>.I.CheckCarAutoCameraFlag()==0;
		m_carAutoCameraFlag = m_firstRidePlaySe;
	}

	public void Awake()
	{
		
	}

	/// <summary>
	/// Destroys only the view's GameObject; the caller has to drop the CarInfo from m_carInfoList.
	/// </summary>
	private void ClearCar(CarInfo carInfo)
	{
		Destroy(carInfo.carView.gameObject);
	}
	
	public void ClearCars()
	{
		foreach (CarInfo carInfo in m_carInfoList)
		{
			ClearCar(carInfo);
		}
		m_carInfoList.Clear();
	}

	/// <summary>
	/// Rebuilds the shared m_busRoute buffer. [1,2,3] becomes [1,2,3,2,1]: the reverse loop starts
	/// at Count-2 so the turn point is not added twice. [1,2,1] is left as it is because it already
	/// closes. Callers return on an empty list first, since busRoute[0] needs at least one element.
	/// </summary>
	private void setUturnRoute(ReadOnlyCollection<int> busRoute)
	{
		m_busRoute.Clear();
		
		// 一周を配列に格納
		List<int> tmpBusRoute = new List<int>();
		for (int index = 0; index < busRoute.Count; ++index)
		{
			tmpBusRoute.Add(busRoute[index]);
			m_busRoute.Add(busRoute[index]);
		}
		
		// 最初のバス停と最後のバス停が一致しない場合
		if (busRoute[0] != busRoute[busRoute.Count - 1])
		{
			// 後ろから配列に格納して折り返しを作る
			for (int index = tmpBusRoute.Count - 2; 0 <= index; --index)
			{
				m_busRoute.Add(tmpBusRoute[index]);
			}
		}
	}

	public void AddCar(int carId, int modelId, float speed, ReadOnlyCollection<int> busRoute, ResortFieldCamera fieldCamera, bool uturnEnabled=true, bool repeat=true)
	{
		// An empty route adds no car.
		if (busRoute.Count == 0) return;
		
		if (uturnEnabled)
		{
			setUturnRoute(busRoute);
		}
		else
		{
			m_busRoute.Clear();
			for (int index = 0; index < busRoute.Count; ++index)
			{
				m_busRoute.Add(busRoute[index]);
			}
		}

		// The route is built from m_busRoute, which the next AddCar or SetBusRoute clears and
		// fills again.
		Route route = CreateRoute(m_busRoute.AsReadOnly());
		if (route == null) return;

		// 車オブジェクト生成
		CarView carView = Instantiate(m_prefabCarView) as CarView;
		carView.transform.parent = m_transCarRoot;
		carView.transform.localPosition = Vector3.zero;
		carView.SetGameInformationViewCallback(m_gameInformationViewCallback);
		// When the model has loaded, the button is named "Bus_" plus the id for bus, taxi and
		// limousine models, and "TrafficOther_" plus the id for anything else, and the car is
		// stopped.
		carView.InitAsync(carId,
						  modelId,
						  speed,
						  m_resortManager.cam2d,
						  m_resortManager.cam3d,
						  fieldCamera,
						  (instantiatedObj)=>{
			ResortTrafficModelParser parser = new ResortTrafficModelParser(modelId);
			if (parser.category == ResortTrafficModelParser.Category.Bus ||
			    parser.category == ResortTrafficModelParser.Category.Taxi ||
			    parser.category == ResortTrafficModelParser.Category.Limousine)
			{
				instantiatedObj.button.SetBtnName("Bus_" + carId);
			}
			else
			{
				instantiatedObj.button.SetBtnName("TrafficOther_" + carId);
			}
				instantiatedObj.Stop();
		}, false, true);

		CarInfo carInfo = new CarInfo(route, carView, repeat);
		this.m_carInfoList.Add(carInfo);
		
		// The parser needs the route's id list, so it runs only after the CarInfo holds the route.
		RefreshBusstopModelPosParser(carInfo);

		// Refresh resets every car to its starting point, not only the new one.
		Refresh();
	}

	/// <summary>
	/// Replaces the route of the car with this id, always with a U-turn. If no car has the id,
	/// AddCar is called with its defaults, which builds the route again from busRoute.
	/// </summary>
	public void SetBusRoute(int carId, int carModelId, float speed, ReadOnlyCollection<int> busRoute, ResortFieldCamera fieldCamera)
	{
		if (busRoute.Count == 0) return;

		// UターンのRoute格納
		setUturnRoute(busRoute);
		
		Route route = CreateRoute(m_busRoute.AsReadOnly());
		if (route == null) return;
		
		// 既存のRouteを検索
		foreach (CarInfo carInfo in m_carInfoList)
		{
			if (carInfo.carView.carId == carId)
			{
				carInfo.route = route;
				RefreshBusstopModelPosParser(carInfo);
				Refresh();
				return;
			}
		}
		// 無い場合は新規追加
		AddCar(carId, carModelId, speed, busRoute, fieldCamera);
	}

	#region Route
	/// <summary>
	/// Maps the route's ids to bus stop model positions using the background view, so Init must
	/// have supplied m_bgView.
	/// </summary>
	private void RefreshBusstopModelPosParser(CarInfo carInfo)
	{
		BusstopModelPosParser busstopModelPosParser = new BusstopModelPosParser();
		
		busstopModelPosParser.Parse(carInfo.route.routeRowData, m_bgView.busstopPositions);
		
		carInfo.route.busstopModelPosParser = busstopModelPosParser;
	}
		
	public void RefreshBusstopRoute()
	{
	}
	#endregion

	/// <summary>
	/// Puts each car at the first point of its first leg and faces it along the first segment when
	/// that leg has two points or more. Cars that are not ready lose their accident effect, go back
	/// to Standing and have their stop coroutines stopped. Every route is then attached to its view
	/// and registered again by carId.
	/// </summary>
	private void Refresh()
	{
		// Busstopの中継地点が更新されていたら反映しなおす
		RefreshBusstopRoute();

		m_carRouteMap.Clear();

		foreach (CarInfo carInfo in m_carInfoList)
		{
			// 場所リセット
			carInfo.carView.SetPos(carInfo.route.busstopRoutes[0].relayPointPoses[0]);

			if (carInfo.route.busstopRoutes[0].GetRouteCount() >= 2)
			{
				Vector3 dir = Vector3.Normalize(carInfo.route.busstopRoutes[0].relayPointPoses[1] - carInfo.route.busstopRoutes[0].relayPointPoses[0]);
				carInfo.carView.SetDir(dir);
			}

			// ルートを登録
			if (!carInfo.carView.ready)
			{
				carInfo.carView.DeleteAccidentEffect();
				carInfo.carView.state = PathAgentView.State.Standing;
				if (carInfo.carView.m_startBusstopCoroutine != null) StopCoroutine(carInfo.carView.m_startBusstopCoroutine);
				if (carInfo.carView.m_endBusstopCoroutine != null) StopCoroutine(carInfo.carView.m_endBusstopCoroutine);
			}			
			carInfo.route.AttachCarView(carInfo.carView);
			m_carRouteMap.Add(carInfo.carView.carId, carInfo.route);
		}
	}

	#region Route

	/// <summary>
	/// Splits the id list into legs that each end at a bus stop, and the next leg begins at that
	/// same stop. For ids A, B, C, D, E, where B and D are bus stops, the legs are [A,B], [B,C,D]
	/// and [D,E]. Returns null for a null or empty list.
	/// </summary>
	private Route CreateRoute(ReadOnlyCollection<int> busRoute)
	{
		if (busRoute == null) return null;
		if (busRoute.Count == 0) return null;

		Route route = new Route();

		// 行路の文字列保持
		route.routeRowData = busRoute;
		// ルーティング作成
		Route.BusstopRoute busstopRoute = new Route.BusstopRoute();
		route.busstopRoutes.Add(busstopRoute);
		int prevRelayPointId = -1;
		Vector3 prevRelayPointPos = Vector3.zero;
		foreach (int relayPointId in busRoute)
		{
			// A new leg starts only once the current one has two points and the previous id was a
			// bus stop. Without the count check, a route that begins at a bus stop would split off
			// a one-point leg.
			if (busstopRoute.GetRouteCount() >= 2 && RelayPointNode.GetCategory(prevRelayPointId) == RelayPointNode.Category.Busstop)
			{
				busstopRoute = new Route.BusstopRoute();
				busstopRoute.Add(prevRelayPointId, prevRelayPointPos);
				route.busstopRoutes.Add(busstopRoute);
			}

			Vector3 relayPointPos = Singleton<ResortRelayPointManager>.I.GetRelayPointNode(relayPointId).transform.position;
			// Heights are flattened so that cars move on the ground plane.
			relayPointPos.y = 0f;
			busstopRoute.Add(relayPointId, relayPointPos);

			prevRelayPointId = relayPointId;
			prevRelayPointPos = relayPointPos;
		}

		return route;
	}
	#endregion
	#endregion

	#region Charactor
	/// <summary>
	/// Coroutine for a stop. Unless getting off and on is disabled, it first lets passengers off at
	/// the stop's model position and then takes waiting characters aboard. After that it plays the
	/// door sound and runs finishAction, which sets the car's next state.
	/// </summary>
	private IEnumerator StoppingBusstop(CarView carView, int busstopId, int busstopModelPosId, StoppingBusstopAction finishAction, bool getoffAndRideDisable=false, bool startBusstop=false)
	{
		if (m_carAutoCameraFlag)
		{
			yield return new WaitForSeconds(2f);
			m_carAutoCameraFlag = false;
		}

		if (getoffAndRideDisable==false)
		{
			OtherResortController otherObj = Singleton<CasinoApp>.I.currentController.GetComponent<OtherResortController>();
			// Another player's resort reads its own bus list, and otherwise server data is used;
			// if no bus is found, one passenger is assumed.
			UserBus userBus = otherObj!=null ? otherObj.userBuses.Find((x)=>x.id==carView.carId) : Singleton<ServerDataManager>.I.GetUserBus(carView.carId);
			int  getOffCount = userBus!=null ? userBus.passengers : 1;

			// キャラ生成降ろし
			ResortBgView.BusstopInfo busstopInfo;
			if (m_bgView.busstopInfoMap.TryGetValue(busstopModelPosId, out busstopInfo))
			{
				yield return new WaitForSeconds(0.1f * GameTime.timeScale);	// キャラの生成を少し遅らせる

				// バス停に立たせる
				Transform busstopTransform = busstopInfo.posObject.transform;
				// Each character that is placed lowers NowPassengers, clamped at 0, and waits 1.25
				// to 1.5 seconds scaled by GameTime before the next one.
				for (int index = 0; index < getOffCount; ++index)
				{
					if (m_aiManager.AddCharacterGotoBuilding(busstopTransform.position, busstopId, busstopModelPosId, carView.carId, startBusstop))
					{
						if (m_firstGetoffPlaySe)
						{
							Singleton<SoundManager>.I.PlaySound(SoundId.SE_1070_BUS_GETOFF, false, false);
							m_firstGetoffPlaySe = false;
						}
						carView.NowPassengers--;
						carView.NowPassengers = Mathf.Max(carView.NowPassengers, 0);
						yield return new WaitForSeconds(Random.Range(1.25f * GameTime.timeScale, 1.5f * GameTime.timeScale));	// 別の乗客を降ろすのを待つ
					}
				}
			}

			// 乗せられる人数を計算
			int rideNum = userBus != null ? userBus.passengers : 1;
			// With passengers 4 and NowPassengers 1, this gives Min(4, 3) = 3 characters who may
			// board.
			rideNum = Mathf.Min(rideNum, rideNum - carView.NowPassengers);

			// キャラ追加乗せる
			List<ResortCharaView> charas = m_aiManager.GetGetOnRemoveChara(busstopModelPosId);
			for (int index = 0; index < rideNum; ++index)
			{
				// The loop ends early when fewer characters are waiting than there are places.
				if (index >= charas.Count) break;

				ResortCharaView chara = charas[index];
				// キャラがバス停に止まっているか（カメラ振り向き中などはIsStarBucstopは何もせずfalseを返す）
				if (chara.IsStayBusstop())
				{
					// 乗る処理
					if (m_firstRidePlaySe)
					{
						m_firstRidePlaySe = false;
					}
					chara.Remove();

					chara.SetRide(carView.carId);
 
					carView.NowPassengers++;
					yield return new WaitForSeconds(0.5f * GameTime.timeScale);	// 別の乗客を載せるのを待つ
				}
			}
		}
		else
		{
			yield return new WaitForSeconds(0.1f * GameTime.timeScale);	// キャラの生成を少し遅らせる
		}

		// 音
		if (carView != null)
		{
			Singleton<SoundManager>.I.PlaySoundWithHelper(carView.soundHelper, SoundId.SE_1068_BUS_DOOR_OPEN, false, false);
		}

		if (m_carAutoCameraEndFlag)
		{
			yield return new WaitForSeconds(2f);
			m_carAutoCameraEndFlag = false;
		}

		if (carView != null)
		{
			finishAction(carView);
		}
	}
	#endregion

	public void RefreshUserBuildingPosMap(Dictionary<int, UserBuildingView> userBuildingViewMap)
	{
		m_userBuildingPosMap = userBuildingViewMap;
	}

	#region Active
	/// <summary>
	/// Shows and unpauses every car. A car whose hit view's GameObject is obj, or whose hit view is
	/// null, is unpaused but not activated.
	/// </summary>
	public void Active(GameObject obj=null)
	{
		m_active = true;

		foreach (CarInfo carInfo in m_carInfoList)
		{
			if (carInfo.carView.m_hitView != null && carInfo.carView.m_hitView.gameObject != obj) carInfo.carView.gameObject.SetActive(true);
			carInfo.carView.Pause(false);
		}
	}
	
	/// <summary>
	/// Works like Active in reverse: it hides and pauses the cars with the same exception for obj.
	/// </summary>
	public void Deactive(GameObject obj=null)
	{ 
		m_active = false;

		foreach (CarInfo carInfo in m_carInfoList)
		{
			if (carInfo.carView.m_hitView != null && carInfo.carView.m_hitView.gameObject != obj) carInfo.carView.gameObject.SetActive(false);
			carInfo.carView.Pause(true);
		}
	}
	#endregion

	/// <summary>
	/// Places the car at the end of the previous leg, or at the start of the current leg when on
	/// leg 0. A car with no route is left where it is. The method returns true on both paths.
	/// </summary>
	private bool OnStanding(CarView carView)
	{
		if (!m_carRouteMap.ContainsKey(carView.carId)) return true;

		Route route = m_carRouteMap[carView.carId];

		Vector3? lastBusstopPos = route.lastBusstopPos;
		Vector3 pos = !lastBusstopPos.HasValue ? route.currentBusstopRoute.relayPointPoses[0] : lastBusstopPos.Value;
		
		RelayEntryData entryData = new RelayEntryData();
		entryData.m_pos = pos;
		entryData.m_viewList.Add(carView);

		carView.SetPos(pos);

		return true;
	}

	class RelayEntryData
	{
		public Vector3 m_pos;
		public List<CarView> m_viewList = new List<CarView>();
	}
	/// <summary>
	/// Runs each car's state machine once per frame. Standing becomes Start, Start begins a leg and
	/// a stop, and Enable starts a stop again after an overlap. End moves to the next leg or to
	/// Remove, and Remove destroys the car after the loop.
	/// </summary>
	void Update()
	{
		if (!m_ready) return;
		if (!m_active) return;

		// Cars are removed after the loop, because changing m_carInfoList inside foreach would
		// throw.
		List<CarInfo> removeCarInfoList = new List<CarInfo>();
		foreach (CarInfo carInfo in m_carInfoList)
		{
			CarView carView = carInfo.carView;
			if (carView == null) continue;
			
			switch (carView.state)
			{
			case PathAgentView.State.Ready:
				break;
			case PathAgentView.State.Standing:
				// バスとTutorialCameraに同時に移る事はない
				if (carView.m_fieldCamera != null)
				{
					ResortController ctrl = Singleton<CasinoApp>.I.currentController.GetComponent<ResortController>();
					if (ctrl != null)
					{
						ctrl.SetDisableTouchEventState();
					}
				}

				OnStanding(carView);

				// バス同士がもし重なるなら手前のバスを非表示にする
				bool visible = true;
				foreach (CarInfo item in m_carInfoList)
				{
					CarView item2 = item.carView;
					if (item2 != null && item2 != carView && item2.state != PathAgentView.State.Disable && item2.m_hitView != null && carView.m_hitView != null &&
					    item2.IsVisible() &&
					    item2.m_hitView.transform.position == carView.m_hitView.transform.position)
					{
						visible = false;
						break;
					}
				}
				carView.SetVisible(visible);

				carView.state = PathAgentView.State.Start;
				break;
			case PathAgentView.State.Disable:
				// ユーザバスとの接触でここに来る。復唱はしない
				break;
			// The return leaves all of Update, so the remaining cars and the removal pass are
			// skipped for this frame.
			case PathAgentView.State.Enable:
				// 他のバスが前にいなければ復活
				foreach (CarInfo item in m_carInfoList)
				{
					CarView item2 = item.carView;
					if (item2 != null && item2 != carView && item2.state != PathAgentView.State.Disable && item2.m_hitView != null && carView.m_hitView != null &&
					    item2.IsVisible() &&
					    item2.m_hitView.transform.position == carView.m_hitView.transform.position)
					{
						carView.state = PathAgentView.State.Disable;
						return;
					}
				}
				carView.SetVisible(true);
				carView.m_startBusstopCoroutine = StoppingBusstop(carView, carView.m_disableBusstopId, carView.m_disableBusstopModelPosId, 
				                                                  (sutoppingCarView)=>{
					                                                 	Singleton<SoundManager>.I.PlaySoundWithHelper(sutoppingCarView.soundHelper, SoundId.SE_1067_BUS_STOP, false, false, 1.0f); 
																	  	sutoppingCarView.Play();
																		sutoppingCarView.state = PathAgentView.State.Walking;
																		carView.m_startBusstopCoroutine = null;
				}, carView.m_disableGetoffAndRideDisable, true);
				StartCoroutine(carView.m_startBusstopCoroutine);					
				carView.state = PathAgentView.State.Stop;
				break;
			case PathAgentView.State.Start:
				Route route = m_carRouteMap[carView.carId];
				if (route != null && route.currentBusstopRoute != null) carView.m_disableBusstopId = route.currentBusstopRoute.relayPointIds[0];
				Vector3 carHitPos = carView.m_hitView != null ? carView.m_hitView.transform.position : Vector3.zero;

				// The car's facing before StartPath is compared with its facing after it, to see
				// whether the leg turns it around.
				bool currentRight = carView.Direction.x >= 0f;
				if (route != null && route.currentBusstopRoute != null) 
				{
					carView.StartPath(route.currentBusstopRoute.relayPointPoses.AsReadOnly());
				}
				carView.state = PathAgentView.State.Start;

				bool lastRight = carView.Direction.x >= 0f;
				List<int> busstopModelPosIds = Singleton<ResortRelayPointManager>.I.GetBusstopModelPosIds(carView.m_disableBusstopId);
				if (busstopModelPosIds != null) 
				{
					// Getting off and on is turned off when the stop has a single model position
					// and the car faces left, or when this is not the car's first stop and its
					// facing did not change.
					carView.m_disableGetoffAndRideDisable = (busstopModelPosIds.Count < 2 && !lastRight) || (carView.m_notFirstBusstop && currentRight == lastRight);
				}
				carView.m_notFirstBusstop = true;
				if (busstopModelPosIds != null) 
				{
					// When the stop has two model positions, index 0 is used while facing right
					// and index 1 while facing left; otherwise index 0 is always used.
					carView.m_disableBusstopModelPosId = (busstopModelPosIds.Count < 2 || lastRight) ? busstopModelPosIds[0] : busstopModelPosIds[1];
				}

				if (carView.IsVisible())
				{
					Vector3 tmpCarHitPos = carView.m_hitView != null ? carView.m_hitView.transform.position : Vector3.zero;
					Vector3 vec = tmpCarHitPos - carHitPos;

					// The ray origin is moved to the car's front edge on x so that the ray starts
					// ahead of its own collider.
					carHitPos.x += carView.GetFrontPosX() - tmpCarHitPos.x;
					carHitPos.y += 0.5f;	// 手前のバスの真下をちょっと上に持ってって鏡面に触れないようにする

					float hitDistance = HIT_CHECK_DISTANCE;
					// If the hit view did not move, the direction comes from the yaw: 90 degrees
					// gives (1, 0, 0).
					if (vec.magnitude <= 0f)
					{
						float rad = carView.transform.localEulerAngles.y * Mathf.Deg2Rad;
						vec = new Vector3(Mathf.Sin(rad), 0f, Mathf.Cos(rad));
						hitDistance = HIT_CHECK_DISTANCE2;
					}

					// Any hit on another car's CarHitView, where that car is not disabled, hides
					// this car and sets it to Disable until Enable is reached.
					RaycastHit[] hits = Physics.RaycastAll(carHitPos, vec, hitDistance);

					m_gizmoPos = carHitPos;
					m_gizmoVec = vec;

					foreach (RaycastHit hit in hits)
					{						
						CarHitView carHitView = hit.transform.gameObject.GetComponent<CarHitView>();
						if (carHitView != null && carHitView.view != carView && carHitView.view.state != PathAgentView.State.Disable)
						{
							carView.SetVisible(false);
							carView.state = PathAgentView.State.Disable;
							break;
						}
					}		
				}
				else
				{
					carView.state = PathAgentView.State.Disable;
				}

				// The finish action plays the stop sound, starts the car moving, sets it to
				// Walking and clears the coroutine reference.
				if (carView.state != PathAgentView.State.Disable)
				{
					carView.m_startBusstopCoroutine = StoppingBusstop(carView, carView.m_disableBusstopId, carView.m_disableBusstopModelPosId, 
					                                                  (sutoppingCarView)=>{
						                                                 	Singleton<SoundManager>.I.PlaySoundWithHelper(sutoppingCarView.soundHelper, SoundId.SE_1067_BUS_STOP, false, false, 1.0f); 
																		  	sutoppingCarView.Play();
																			sutoppingCarView.state = PathAgentView.State.Walking;
																			carView.m_startBusstopCoroutine = null;
																			carView.SetAccidentNoneDistance(HIT_CHECK_DISTANCE);
					}, carView.m_disableGetoffAndRideDisable, true);
					StartCoroutine(carView.m_startBusstopCoroutine);					
					carView.state = PathAgentView.State.Stop;
				}
				break;
			case PathAgentView.State.Stop:
				break;
			case PathAgentView.State.End:
				Route endRoute = m_carRouteMap[carView.carId];
				int busstopId = 0;
				// The bus stop reached is the last relay point of the leg just finished.
				if (endRoute != null && endRoute.currentBusstopRoute != null) busstopId = endRoute.currentBusstopRoute.relayPointIds[endRoute.currentBusstopRoute.relayPointIds.Count-1];
				
				if (carView.m_fieldCamera != null)
				{
					float tmpWaitTime=0f;
					// A tutorial triggered at this stop gives control back from the car camera and
					// restores touch input. It also makes the next StoppingBusstop wait 2 seconds
					// before finishing.
					TutorialId tutorialId = Singleton<TutorialManager>.I.IsTriggerBusMoveEnd(busstopId,out tmpWaitTime);
					if (tutorialId != TutorialId.None){
						carView.m_fieldCamera.SetDisable(false);
						carView.m_fieldCamera = null;
						Singleton<TutorialManager>.I.Open(tutorialId, null);
						Singleton<TutorialManager>.I.SetLevelupPopupStop(true);

						ResortController ctrl = Singleton<CasinoApp>.I.currentController.GetComponent<ResortController>();
						if (ctrl != null)
						{
							ctrl.SetDefaultTouchEventState();
						}

						m_carAutoCameraEndFlag = true;
					}
				}

				carView.state = PathAgentView.State.Stop;
				carView.Stop();
				// NextTargetBusstop runs first in every case, so the leg index advances or wraps
				// even for a car that is about to be removed.
				if (!endRoute.NextTargetBusstop() && !carInfo.repeat)
				{
					carView.state = PathAgentView.State.Remove;
				}
				else
				{
					List<int> stopModelPosIds = Singleton<ResortRelayPointManager>.I.GetBusstopModelPosIds(busstopId);
					bool getoffAndRideDisable = false;
					int busstopModelPosId = 0;
					if (stopModelPosIds != null) 
					{
						// Getting off and on is turned off at a stop with a single model position
						// when the car faces left.
						getoffAndRideDisable = stopModelPosIds.Count < 2 && carView.Direction.x < 0f;
						busstopModelPosId = (stopModelPosIds.Count >= 2) ? (carView.Direction.x >= 0f ? stopModelPosIds[0] : stopModelPosIds[1]) : stopModelPosIds[0];
					}
					carView.m_endBusstopCoroutine = StoppingBusstop(carView, busstopId, busstopModelPosId, 
					                                                (sutoppingCarView)=>{
																	// Going back to Standing makes the next Update run
																	// OnStanding, which places the car at the end of the
																	// leg it just finished.
																	sutoppingCarView.state = PathAgentView.State.Standing;
																	sutoppingCarView.m_endBusstopCoroutine = null;
					}, getoffAndRideDisable);
					StartCoroutine(carView.m_endBusstopCoroutine);
				}
				break;
			case PathAgentView.State.Remove:
				removeCarInfoList.Add(carInfo);
				break;
			}
		}

		// Each car set to Remove has its view destroyed and its entry dropped from the list.
		foreach (CarInfo carInfo in removeCarInfoList)
		{
			ClearCar(carInfo);

			m_carInfoList.Remove(carInfo);
		}
	}

	/// <summary>
	/// Waits waitTime seconds and then opens the tutorial with the given id.
	/// </summary>
	private IEnumerator waitTutorial(TutorialId id, float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		Singleton<TutorialManager>.I.Open (id, null);
	}

	#region TutorialCamera
	/// <summary>
	/// True while any car still holds a field camera.
	/// </summary>
	public bool IsCarAutoCameraEnable()
	{
		foreach (CarInfo carInfo in m_carInfoList)
		{
			if (carInfo.carView.m_fieldCamera != null) return true;
		}
		return false;
	}
	#endregion

	#region CharaEvent
	/// <summary>
	/// Passes the flag to every car view that is not null.
	/// </summary>
	public void SetCharaEvent(bool enable)
	{
		foreach (CarInfo carInfo in m_carInfoList)
		{
			if (carInfo.carView != null) carInfo.carView.SetCharaEvent(enable);
		}
	}
	#endregion
}

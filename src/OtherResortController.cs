/*
 * Shows another user's resort in view-only form and handles touches on it. OnInit requests the
 * other user's data; ParseAllInfo fills lists and id-keyed maps for buildings, buses, ferries,
 * decorations, partitions and bus stops, and then the callback sets the flag HasUserData reports.
 * OnInitResortManager and OnLoaded push that parsed data into resortManager and the background
 * views, place the camera, and post the friend-status and visit requests. Touch input goes through
 * a small state machine: HandleTouchEvent hands each frame to the current TouchEventState, which
 * returns the next state, or null to stay. Follow, unfollow, shark and trash actions post to the
 * server and update the views from the replies.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// MenuViewListener is implemented explicitly near the end, and each of its calls is forwarded to
/// this controller's own member of the same name.
/// </summary>
public class OtherResortController : ResortControllerAbstruct, MenuViewListener	{
	[SerializeField] private Animator m_animatorLeftMenu;
	/// <summary>
	/// Holds the building records parsed from othersBuildings; userBuildings exposes the manager's
	/// own element list, not a copy kept here.
	/// </summary>
	[SerializeField] private UserBuildingManager m_userBuildingManager = new UserBuildingManager();
	[SerializeField] private List<UserBus> m_userBuses = new List<UserBus>();
	/// <summary>
	/// Indexes m_userBuses by bus id. ParseUserBuses uses it to skip ids already seen, and
	/// GetOtherUserBus uses it for lookup, so both collections hold the same instances.
	/// </summary>
	private Dictionary<int, UserBus> m_userBusesMap = new Dictionary<int, UserBus>();
	[SerializeField] private List<UserPlaneFerry> m_userPlaneFerries = new List<UserPlaneFerry>();
	/// <summary>
	/// Indexes m_userPlaneFerries by id so that a repeated id is copied into the existing instance
	/// instead of adding a second entry.
	/// </summary>
	private Dictionary<int, UserPlaneFerry> m_userPlaneFerriesMap = new Dictionary<int, UserPlaneFerry>();
	[SerializeField] private List<UserDecoration> m_userDecorations = new List<UserDecoration>();
	private Dictionary<int, UserDecoration> m_userDecorationMap = new Dictionary<int, UserDecoration>();
	/// <summary>
	/// Indexes decorations by pos. ParseUserDecoration moves an entry here whenever a re-parsed
	/// decoration changes position.
	/// </summary>
	private Dictionary<int, UserDecoration> m_userDecorationPosMap = new Dictionary<int, UserDecoration>();
	[SerializeField] private User m_otherUser;
	/// <summary>
	/// Partitions by id. It is filled together with m_partitions, and a repeated id is merged into
	/// the stored instance.
	/// </summary>
	private Dictionary<int, Partition> m_partitionMap = new Dictionary<int, Partition>();
	[SerializeField] private List<BusStop> m_busStops = new List<BusStop>();
	/// <summary>
	/// Bus stops by id, built from every partition's busStopIds in ParsePartitions.
	/// </summary>
	private Dictionary<int, BusStop> m_busStopMap = new Dictionary<int, BusStop>();

	[SerializeField] private FriendStatus m_friendStatus;
	[SerializeField] private ResortStats m_resortStats;
	[SerializeField] private GameObject m_backResort;
	[SerializeField] private GameObject m_backCasino;
	[SerializeField] private Transform m_initSlideCameraPos;
	[SerializeField] private Transform m_initCameraRot;
	/// <summary>
	/// Becomes true only inside the OnInit callback, after the other-user request has answered,
	/// even when that answer carried no othersData.
	/// </summary>
	private bool m_hasOtherUserData = false;
	//タッチイベントのステート
	[SerializeField] protected OtherResortController.TouchEventState m_touchEventState;
	/// <summary>
	/// Set on a tap-up over a building in DefaultTouchEventState.
	/// </summary>
	private UserBuilding m_selectUserBuilding;
	public TalkPlayer m_talkPlayer;		// ライバル登場会話プレイヤー

	[SerializeField] private MaskView m_mask;
	[SerializeField] private List<Partition> m_partitions = new List<Partition>();
	/// <summary>
	/// Maps a position to the id of the partition that lists it. When two partitions list the same
	/// pos, the first one parsed keeps it.
	/// </summary>
	private Dictionary<int, int> m_partitionIdMap = new Dictionary<int, int>();
	[SerializeField] private List<UserCategoryOffice> m_userCategoryOffices = new List<UserCategoryOffice>();
	private bool m_noTrashFlag = false;		 // カジノランク制限でゴミ取得出来ない場合

//-------------------------------------------------------------------------------------
//UserInfo
//-------------------------------------------------------------------------------------

	public User otherUser {
		get {
			return m_otherUser;
		}
	}
	/** 挨拶UIVIew */
	public FriendStatus friendStatus {
		get {
			// Loads the FriendStatus prefab under this object on first access and returns the
			// cached instance afterwards. A null check on this property therefore triggers the
			// load.
			if(m_friendStatus != null) {
				return m_friendStatus;
			}
			Util.GetResourceObject(ref m_friendStatus, "prefabs/View/Resort/FriendStatus", gameObject.transform);
			return m_friendStatus;
		}
	}
	
	public UserBuildingManager userBuildingManager { get { return m_userBuildingManager; } }
	/// <summary>
	/// Returns the manager's live list, so additions made by ParseUserBuildings show up here.
	/// </summary>
	public List<UserBuilding> userBuildings { get { return m_userBuildingManager.userElements; } }
	public List<UserBus> userBuses { get { return m_userBuses; } }
	public List<UserPlaneFerry> userPlaneFerries { get { return m_userPlaneFerries; } }
	public List<UserDecoration> userDecorations { get { return m_userDecorations; } }
	public ResortStats resortStats { get { return m_resortStats; } }

//-------------------------------------------------------------------------------------
//ユーザー情報
//-------------------------------------------------------------------------------------

	override public void Awake() 
	{
		base.Awake();
	}

	public Partition GetPartition(int partitionId)	{
		// An unknown id gives null instead of a KeyNotFoundException, and GetBusStop does the
		// same.
		if (!m_partitionMap.ContainsKey(partitionId)) { return null; }
		return m_partitionMap[partitionId];
	}
	public List<BusStop> busStops { get { return m_busStops; } }
	/** 指定IDのバス停を取得 */
	public BusStop GetBusStop(int id)	{

		if (!m_busStopMap.ContainsKey(id)) { return null; }
		return m_busStopMap[id];
	}

	//全建物を追加
	private void OpenAllBuildings()
	{
		foreach(UserBuilding building in userBuildings){
			// Hands each record to resortManager in list order, always passing 0 as the second
			// argument.
			resortManager.AddUserBuildingView(building, 0);
		}
	}

	//全デコレーションを追加
	private void OpenAllDecoration()
	{
		foreach(UserDecoration decoration in m_userDecorations){
			resortManager.AddUserDecorationView(decoration, 0);
		}
	}

	/// <summary>
	/// Builds the building views, then turns off the icon on every view in the manager's id map,
	/// and only after that sets up decorations.
	/// </summary>
	public void Init(List<UserBuilding> userBuildings, List<UserDecoration> userDecorations) {
		resortManager.InitUserBuildings(userBuildings);
		foreach (var pair in resortManager.userBuildingViewIdMap) {
			pair.Value.iconEnabled = false;
		}
		resortManager.InitUserDecorations(userDecorations);
	}

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="param">パラメータ.</param>
	public override void OnInit(object param) {
		// The data request is asynchronous, so the three SetActive calls below run before any
		// reply. They hide this player's own status, level and menu views while another user's
		// resort is shown.
		base.OnInit(param);
		// param is passed on as toUserId and sent through its ToString. Once parsing has produced
		// a user, the callback also asks for that user's casino status.
		this.GetOtherUserData(delegate() {
			m_hasOtherUserData = true;
			if (m_otherUser != null) {
				this.GetUserStatusCasino(m_otherUser.id);
			}
		}, param);
		userStatusView.gameObject.SetActive(false);
		userLevelView.gameObject.SetActive(false);
		menu.gameObject.SetActive(false);
	}

	/// <summary>
	/// Reports false until the othersdata reply has been handled in OnInit's callback.
	/// </summary>
	protected override bool HasUserData() {
		return m_hasOtherUserData;
	}

	/// <summary>
	/// ResortManagerの初期化
	/// </summary>
	/// <param name="param">パラメータ.</param>
	protected override void OnInitResortManager(object param) {
		base.OnInitResortManager(param);

		ResortBgView.Config config = new ResortBgView.Config();
		// Turns off the signboard for the visited resort.
		config.useSignbord = false;
		// The callback clears the current selection through the touch state. It checks for null
		// because m_touchEventState is only assigned in OnLoaded.
		resortManager.OnLoaded(param, config, m_userPlaneFerries, m_partitions, delegate() {
			if(m_touchEventState != null){
				m_touchEventState.UnsetSelect(this);
			}
		});

		// Uses the buildings and decorations that ParseAllInfo filled.
		this.Init(userBuildings, m_userDecorations);
	}
	
  	protected override bool IsLoaded() {
  		return base.IsLoaded();
  	}
	
	protected override BgmId GetMainBgmId()
	{
		BgmId bgmId = GetBgmId();
		// Falls back to M02 when GetBgmId gives None.
		if (bgmId == BgmId.None) { bgmId = BgmId.M02; }
		return bgmId;
	}
	
	/// <summary>
	/// バックグラウンドミュージックの再生.
	/// </summary>
	public void PlayBgm() {
		Singleton<SoundManager>.I.PlayBgm(GetMainBgmId(), false, 1.8f);
	}
	
	/// <summary>
	/// Reads m_otherUser throughout, so it needs the othersData reply to have produced a user.
	/// </summary>
	protected override void OnLoaded(object param) {
		
		base.OnLoaded(param);
		
		//吹き出しを無効.
		resortManager.aiManager.fukidashiEnabled = false;

		// Starts the touch state machine in its default state; until this runs, HandleTouchEvent
		// returns early.
		m_touchEventState = OtherResortController.DefaultTouchEventState.I.Init();
		// Places the camera from scene marker transforms, using x and z of the slide marker's
		// world position and the x Euler angle of the rotation marker.
		resortManager.fieldCamera.SetDeirectLocalPosXZ(m_initSlideCameraPos.position.x, m_initSlideCameraPos.position.z, 0);
		resortManager.fieldCamera.SetDeirectLocalRotateX(m_initCameraRot.localEulerAngles.x);
		// Gives the AI manager the visited user's avatar model and ferries.
		resortManager.aiManager.LateInit(false, Singleton<ServerDataManager>.I.GetAvatarModelId(m_otherUser.avatarId), userPlaneFerries);
		SetHeadOfficeLevel(m_otherUser, true);
		
		// Applies each category office parsed from othersUserCategoryOffices, with null as the
		// second argument.
		foreach (UserCategoryOffice o in m_userCategoryOffices) {
			SetCategoryOffice(o, null);
		}
		
		//コールバックによるデータの紐付けを行う
		resortBgView.SetDelegate(
			delegate() { return m_otherUser; },
			delegate() { return null; }
		);
		resortManager.RefreshBeachChara();

		// パーティションの初期化
		foreach (Partition partition in m_partitions) {
			// Redraws every partition. Those still upgrading also get their info view, with
			// cameras set before InitOthers reads the view's current position.
			resortManager.resortBgView.RefreshPartition(partition);
			
			if (partition.state == Partition.State.Upgrading) {
				// アップグレードのお知らせ情報表示
				UserPartitionView upartitionView = resortBgView.GetUserPartitionView(partition.id);
				if (upartitionView != null) {
					// 座標が正しくないのを補正
					upartitionView.SetCamera(cam3dRay, cam2dNGUI);
					upartitionView.InitOthers(partition, upartitionView.transform.position);
				}
			}
		}
		
		//サメの表示を初期化
		resortManager.RefreshInTheSeaLevel(m_otherUser);
		// Fish and trophy displays are driven by the visited user's data, not this player's.
		resortManager.RefreshFishes(m_otherUser);
		resortManager.RefreshCasinoLeagueTrophy(m_otherUser);

		//ダイバー表示を更新
		resortManager.RefreshDivers();
		resortManager.RefreshTurfActive();

		// m_resortStats stays null when the reply had no usable resortStats.
		resortNavigateView.Refresh(m_resortStats, userBuildings, true);
		
		//リゾートの船を追加する
		foreach (UserPlaneFerry userPlaneFerry in userPlaneFerries) {
			// Adds each parsed ferry, passing null as the second argument.
			resortManager.AddFerry(userPlaneFerry, null);
		}

		// 船のオートフォーカス無効化
		Singleton<LocalDataManager>.I.ferryAutoCameraEnable = false;

		// 車のオートフォーカス無効化
		Singleton<LocalDataManager>.I.carAutoCameraEnable = false;

		// Runs again after ferries and the automatic ferry and car camera settings have changed.
		resortManager.RefreshBeachChara();
		resortManager.RefreshDivers();

		//賑やかしを友達用に設定
		resortBgView.SetNigiyakashi(ResortBgView.NigiyakashiKind.Friend);
		
		//バスをクリアする
		resortManager.ClearUserBus();
		
		// Any exception thrown while adding the buses is caught and dropped, so friend status, the
		// visit request and the back buttons below still get set up.
		try {
			//リゾートのバスを追加する
			resortManager.AddOthersBusAll(fieldCamera, m_userBuses);
		} catch {
	
		}

		// The status view is initialised for this user before the request that fills in its
		// status.
		friendStatus.Init(m_otherUser);
		sendFriendStatus();
		
		sendVisitorVisit();
		
		// Coming from OnlineCasino or OnlineVipRoom shows only the back-to-casino button; any
		// other previous controller shows only the back-to-resort button.
		bool isOpenBackCasino = Singleton<CasinoApp>.I.oldControllerName == ControllerName.OnlineCasino
			|| Singleton<CasinoApp>.I.oldControllerName == ControllerName.OnlineVipRoom;
		m_backResort.SetActive(!isOpenBackCasino);
		m_backCasino.SetActive(isOpenBackCasino);
	}	
	
	protected override void OnLoadedFadeInFinish() {
		base.OnLoadedFadeInFinish();
	}

	protected override bool IsWaitLoadingBuilding() {
		// Only a visited user whose id is 1 makes this return true.
		return (m_otherUser.id == 1);
	}

	/// <summary>
	/// 対象のユーザーとの友達関係を調べる
	/// </summary>
	private void sendFriendStatus() {
		// Posts toUserId. The view is updated only when the reply has a status key, and that value
		// is parsed as an int.
		Singleton<NetworkManager>.I.Post("/ajax/friend/followstatus", new string[]{
			"toUserId", m_otherUser.id.ToString(),
		}, null, new HttpAuthSuccessCallback(delegate(Dictionary<string, System.Object> res) {
			if(res.ContainsKey("status")) {
				int status = Util.ParseInt(res, "status");
				friendStatus.SetStatus(m_otherUser.id, status);
			}
		}));
	}

	private void sendVisitorVisit() {
		// Posts toUserId; the reply may carry friendSharks, friendTrash, both or neither.
		Singleton<NetworkManager>.I.Post("/ajax/visitor/visit", new string[]{
			"toUserId", m_otherUser.id.ToString(),
		}, null, new HttpAuthSuccessCallback(delegate(Dictionary<string, System.Object> res) {
			if (res.ContainsKey("friendSharks")) {
				List<System.Object> sharks = res["friendSharks"] as List<System.Object>;
				foreach (System.Object shark in sharks){
					var sharkDictionary = shark as Dictionary<string, System.Object>;
					// sharkId and pos are shifted down by one here. GoOutSharkEffect adds one back
					// to the tapped index before posting pos and reading the reward.
					resortBgView.CreateShark(Util.ParseInt(sharkDictionary, "sharkId") -1, Util.ParseInt(sharkDictionary, "pos") -1, Util.ParseInt(sharkDictionary, "reward"));
				}
				// The shark alert is sent only when the list has at least one entry.
				if (sharks.Count > 0) {
					resortBgView.SendGameInformationMessage(Util.GetString("RESORT_INFORMATION_TEXT_SHARK_ALERT"), GameInformationView.IconType.Shark);
				}
			}
			if (res.ContainsKey("friendTrash")){
				Dictionary<string, System.Object> trash = res["friendTrash"] as Dictionary<string, System.Object>;
				// Creates trash from the reply's num and reward, passing true as the second
				// argument.
				resortBgView.CreateTrash(Util.ParseInt(trash, "num"), true, Util.ParseInt(trash, "reward"));
			}
		}));
	}

	/// <summary>
	/// リゾートのバスの追加
	/// </summary>
	/// <param name="buses">UserBus.</param>
	public void InitUserBuses(List<UserBus> buses) {
		// A null list adds nothing.
		if (buses == null) {
			return;
		}
		//バスの追加
		foreach (UserBus userBus in buses) {
			Bus bus = Singleton<CasinoApp>.I.GetBus(userBus.busId);
			// Each bus becomes a car keyed by its own id, with its model, speed and route ints,
			// and true for both flags.
			resortManager.carManager.AddCar( userBus.id, userBus.modelId, userBus.speed, userBus.routesInt, null, true, true);
		}
	}
	
	/** 他ユーザーのバスを検索 */
	public UserBus GetOtherUserBus(int id)	{
		if (!m_userBusesMap.ContainsKey(id)) { return null; }
		return m_userBusesMap[id];
	}
	
	/// <summary>
	/// 他ユーザーのマップ表示
	/// </summary>
	public void OnShowMap(){
		resortManager.ShowMap();
	}
	/// <summary>
	/// 他ユーザーのマップ非表示
	/// </summary>
	public void OnHideMap(){
		resortManager.CloseMap();
	}

	/// <summary>
	/// Ignores touches while a building is loading or before OnLoaded has set a state. A non-null
	/// return from the current state replaces it; null keeps it.
	/// </summary>
	public override void HandleTouchEvent() {
		if (loadingBuilding) {
			return;
		}
		if (m_touchEventState == null) {
			return;
		}
		OtherResortController.TouchEventState x = m_touchEventState.HandleTouchEvent(this);
		if (x != null) {
			m_touchEventState = x;
		}
	}
	
	/// <summary>
	/// 選択中のユーザー建物データ
	/// <summary>
	public UserBuilding selectUserBuilding { 
		get {
			return m_selectUserBuilding;
		}
		set {
			m_selectUserBuilding = value;
		}
	}
	
	public bool IsPlayingTalkPlayer() {
		if (m_talkPlayer == null) {
			return false;
		}
		// Returns false while no talk player has been loaded yet.
		return m_talkPlayer.isPlaying;
	}

	public void SetSelectUserBuildingView(OtherResortController resort, UserBuildingView view) {
		UserBuilding building = view.userBuilding;
		// Callers pass this controller as resort, so the building info opens on the same
		// controller.
		resort.ActiveBuildingInfoView(view);
	}
	
	private void CollectOtherResortTrash(Button button) {
	}

	public void GetOtherUserData(Action callback = null, object toUserId=null) {
		// Posts the id; on success ParseAllInfo runs only when othersData is present and not null.
		Singleton<NetworkManager>.I.Post("/ajax/friend/othersdata", new string[]{
			"id", toUserId.ToString(),
		}, null, new HttpAuthSuccessCallback(delegate(Dictionary<string, System.Object> res) {
			// Missing or null othersData still runs the callback, so OnInit marks the data as
			// loaded; with no m_otherUser parsed, it skips GetUserStatusCasino.
			if ((res == null) || !res.ContainsKey("othersData") || (res["othersData"] == null)) {
				if (callback != null) {
					callback();
				}
				return;
			}
			
			ParseAllInfo(res);
			// Only the presence of noTrashFlag matters here; its value is not read.
			if (res.ContainsKey("noTrashFlag")) {
				m_noTrashFlag = true;
			}
			
			if (callback != null) {
				callback();
			}
		}));
	}

	/// <summary>
	/// Each call creates a new User, while the lists and maps below keep growing or merging. It
	/// expects othersData to exist, which GetOtherUserData checks first.
	/// </summary>
	public void ParseAllInfo(Dictionary<string, System.Object> res)
	{
		m_otherUser = new User();
		m_otherUser.Parse(res["othersData"] as Dictionary<string, System.Object>);

		//ユーザー建物
		ParseUserBuildings(res);
		//リゾートのバス情報
		ParseUserBuses(res);
		//リゾートの船情報
		ParseUserPlaneFerries(res);
		//リゾートの装飾物情報
		ParseUserDecoration(res);
		//リゾートのパーティション情報
		ParsePartitions(res);
		//リゾート統計情報
		ParseResortStats(res);

		// Offices are appended as they arrive, with no id check.
		List<Dictionary<string, System.Object>> userCategoryOffices = Util.ParseListDictionary(res, "othersUserCategoryOffices");
		if (userCategoryOffices != null) {
			foreach (Dictionary<string, System.Object> keyValue in userCategoryOffices) {
				m_userCategoryOffices.Add(UserCategoryOffice.Create(keyValue));
			}
		}
	}

	public void ParseUserBuildings(Dictionary<string, System.Object> res)
	{
		// A missing or non-list othersBuildings leaves the manager unchanged.
		List<Dictionary<string, System.Object>> dics = Util.ParseListDictionary(res, "othersBuildings");
		if(dics == null) {
			return;
		}
		foreach (Dictionary<string, System.Object> dic in dics) {
			// リゾートに作成された建物の情報を取得
			m_userBuildingManager.AddUserElement(dic);
		}
	}
	public void ParseResortStats(Dictionary<string, System.Object> res)
	{
		// A missing or non-dictionary resortStats leaves m_resortStats as it was.
		if (!res.ContainsKey("resortStats")) {
			return;
		}
		Dictionary<string, System.Object> dic = res["resortStats"] as Dictionary<string, System.Object>;
		if (dic == null) {
			return;
		}
		m_resortStats = ResortStats.ParseDictionary(dic);
	}
	/// <summary>
	/// Merges partitions by id, records which partition each pos belongs to, and then builds bus
	/// stops from the partitions' busStopIds.
	/// </summary>
	public void ParsePartitions(Dictionary<string, System.Object> res)
	{
		// リゾートにあるパーティション情報
		if (!res.ContainsKey("othersPartitions")) {
			return;
		}
		List<System.Object> dics = res["othersPartitions"] as List<System.Object>;
		if (dics == null) {
			return;
		}
		// リゾートにあるパーティションの情報を取得
		foreach (System.Object obj in dics) {
			var partitionDictionary = obj as Dictionary<string, System.Object>;
			if(partitionDictionary == null) {
				continue;
			}
			Partition partition = Partition.ParseDictionary(partitionDictionary);
			if (m_partitionMap.ContainsKey(partition.id)) {
				// Copying into the stored instance keeps every reference already held in
				// m_partitions valid.
				m_partitionMap[partition.id].Copy(partition);
			}
			else {
				m_partitions.Add(partition);
				m_partitionMap.Add(partition.id, partition);
			}
			foreach (int pos in partition.poses) {
				if (!m_partitionIdMap.ContainsKey(pos)) {
					m_partitionIdMap.Add(pos, partition.id);
				}
			}
		}
		// Stops shared by several partitions gather all their poses. For example, if partitions 5
		// (poses 10, 11) and 6 (pos 12) both list stop 2, stop 2 is created from one partition and
		// extended with the other, ending with 10, 11 and 12.
		foreach (Partition partition in m_partitionMap.Values) {
			foreach (int busStopId in partition.busStopIds) {
				BusStop busStop;
				if (m_busStopMap.TryGetValue(busStopId, out busStop)) {
					busStop.poses.AddRange(partition.poses);
					continue;
				}
				busStop = new BusStop(busStopId, partition.poses);
				m_busStops.Add(busStop);
				m_busStopMap.Add(busStopId, busStop);
			}
		}
	}
	/// <summary>
	/// Unlike ferries and partitions, a bus id already stored is not updated: the first record
	/// parsed for an id stays.
	/// </summary>
	public void ParseUserBuses(Dictionary<string, System.Object> res)
	{
		// リゾートにあるバスの情報
		if (!res.ContainsKey("othersBuses")) {
			return;
		}
		List<System.Object> dics = res["othersBuses"] as List<System.Object>;
		if (dics == null) {
			return;
		}
		// リゾートにあるバスの情報を取得
		foreach (System.Object obj in dics) {
			var busDictionary = obj as Dictionary<string, System.Object>;
			if(busDictionary == null) {
				continue;
			}
			UserBus userBus = new UserBus();
			userBus.Parse(busDictionary);
			if (!m_userBusesMap.ContainsKey(userBus.id)) {
				m_userBuses.Add(userBus);
				m_userBusesMap.Add(userBus.id, userBus);
			}
		}
	}

	public void ParseUserPlaneFerries(Dictionary<string, System.Object> res)
	{
		// リゾートにある船の情報
		if (!res.ContainsKey("othersPlaneFerries")) {
			return;
		}
		List<System.Object> dics = res["othersPlaneFerries"] as List<System.Object>;
		if (dics == null) {
			return;
		}
		// リゾートにある船の情報を取得
		foreach (System.Object obj in dics) {
			var planeFerryDictionary = obj as Dictionary<string, System.Object>;
			if(planeFerryDictionary == null) {
				continue;
			}
			UserPlaneFerry userPlaneFerry = new UserPlaneFerry();
			userPlaneFerry.Parse(planeFerryDictionary);
			// A known id is copied into the existing ferry, so the list entry is updated in place.
			if (m_userPlaneFerriesMap.ContainsKey(userPlaneFerry.id)) {
				m_userPlaneFerriesMap[userPlaneFerry.id].Copy(userPlaneFerry);
			}
			else {
				m_userPlaneFerries.Add(userPlaneFerry);
				m_userPlaneFerriesMap.Add(userPlaneFerry.id, userPlaneFerry);
			}
		}
	}

	/// <summary>
	/// Looks up each record by its parsed primary key. A known decoration is re-parsed in place; a
	/// new one goes into the list and into both maps.
	/// </summary>
	public void ParseUserDecoration(Dictionary<string, System.Object> res)
	{
		// リゾートにある装飾物の情報
		if (!res.ContainsKey("othersDecorations")) {
			return;
		}
		List<System.Object> dics = res["othersDecorations"] as List<System.Object>;
		if (dics == null) {
			return;
		}
		// リゾートにある装飾物の情報を取得
		foreach (System.Object obj in dics) {
			var userDecorationDictionary = obj as Dictionary<string, System.Object>;
			if(userDecorationDictionary == null) {
				continue;
			}
			UserDecoration userDecoration = new UserDecoration();
			int primaryKey = userDecoration.ParsePrimaryKey(userDecorationDictionary);
			if (m_userDecorationMap.ContainsKey(primaryKey)) {
				int oldPos = m_userDecorationMap[primaryKey].pos;
				m_userDecorationMap[primaryKey].Parse(userDecorationDictionary);
				userDecoration = m_userDecorationMap[primaryKey];
				// Keeps the pos map in step. For example, key 7 moving from pos 20 to 25 removes
				// entry 20 and adds 25. Dictionary.Add throws if another decoration already holds
				// the new pos.
				if (userDecoration.pos != oldPos) {
					m_userDecorationPosMap.Remove(oldPos);
					m_userDecorationPosMap.Add(userDecoration.pos, userDecoration);
				}
			}
			else {
				userDecoration.Parse(userDecorationDictionary);
				m_userDecorations.Add(userDecoration);
				m_userDecorationMap.Add(userDecoration.id, userDecoration);
				// Dictionary.Add throws ArgumentException if this pos is already in the map.
				m_userDecorationPosMap.Add(userDecoration.pos, userDecoration);
			}
		}
	}

	public List<Partition> partitions { get { return m_partitions; } }

	/// <summary>
	/// True when pos is listed in decorationPoses of any partition whose state is not Open; open
	/// partitions are skipped.
	/// </summary>
	public bool ExistsUserDecorationPosInPartition(int pos) {
		foreach (Partition partition in m_partitions) {
			if (partition.state == Partition.State.Open) {
				continue;
			}
			foreach (int posIndex in partition.decorationPoses) {
				if (pos == posIndex) {
					return true;
				}
			}
		}
		return false;
	}

	public int GetPartitionId(int buildingPos) {
		int partitionId;
		if (m_partitionIdMap.TryGetValue(buildingPos, out partitionId)) {
			return partitionId;
		}

		// -1 means the pos belongs to no parsed partition.
		return -1;
	}

	public void SendFollow() {
		// On success the result is parsed into this player's own user data. When a follow entry is
		// present, the popup's callback sets the new friend status.
		Singleton<NetworkManager>.I.Post("/ajax/friend/follow", new string[]{
			"id", m_otherUser.id.ToString()
		}, null, new HttpAuthSuccessCallback(delegate(Dictionary<string, System.Object> dic) {
			if (dic.ContainsKey("result")) {
				Dictionary<string, System.Object> result = dic["result"] as Dictionary<string, System.Object>;
				Singleton<ServerDataManager>.I.ParseUser(result);
				UserFriend newUserFriend = null;
				if (result.ContainsKey("follow")) {
					var userFriendDictionary = result["follow"] as Dictionary<string, System.Object>;
					newUserFriend = UserFriend.ParseDictionary(userFriendDictionary);
				}

				if (newUserFriend != null) {
					Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("FRIEND_FOLLOW"), delegate() {
						friendStatus.SetStatus(m_otherUser.id, (int)newUserFriend.status);
					});
				}
			}
		}));
	}

	public void SendRemove() {
		// On success this clears the unread-message mark for the visited user, re-parses this
		// player's data, and re-queries the friend status from the popup's callback.
		Singleton<NetworkManager>.I.Post("/ajax/friend/unfollow", new string[]{
			"id", m_otherUser.id.ToString()
		}, null, new HttpAuthSuccessCallback(delegate(Dictionary<string, System.Object> dic) {
			if (dic.ContainsKey("result")) {
				Singleton<LocalDataManager>.I.RemoveUnreadMessageUser(m_otherUser.id);
				Dictionary<string, System.Object> result = dic["result"] as Dictionary<string, System.Object>;
				Singleton<ServerDataManager>.I.ParseUser(result);
				Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("FRIEND_UNFOLLOW"), delegate() {
					sendFriendStatus();
				});
			}
		}));
	}
	// メニュー表示
	public void OnShowMenu() {
		// Shows the resort map and slides the left menu with the matching animator trigger;
		// OnHideMenu reverses both.
		resortManager.ShowResortMap();
		m_animatorLeftMenu.SetTrigger("ResortShowLeft");
	}
	public void OnHideMenu() {
		resortManager.HideResortMap();
		m_animatorLeftMenu.SetTrigger("ResortHideLeft");
	}

	/// <summary>
	/// ステータス情報の更新
	/// </summary>
	public void UpdateUserStatus() {
	}

	/// <summary>
	/// UserStatusPopupViewを取得する
	/// </summary>
	public UserStatusPopupView GetUserStatusPopupView() {
		// The as cast gives null when the member is not a UserStatusPopupView.
		return UserStatusPopupView as UserStatusPopupView;
	}

	void MenuViewListener.OnShowPopup() {
		this.OnShowPopup();
	}
	void MenuViewListener.OnHidePopup() {
		this.OnHidePopup();
	}
	Camera MenuViewListener.GetCam2dNGUI() {
		return this.GetCam2dNGUI();
	}
	Transform MenuViewListener.GetTrans2dNGUI() {
		return this.GetTrans2dNGUI();
	}
	bool MenuViewListener.IsOpenUserStatusPopupView() {
		return this.IsOpenUserStatusPopupView();
	}



	
	/// <summary>
	/// While the map is open, touches do nothing except the map button, which returns to the
	/// cached state.
	/// </summary>
	private class MapTouchEventState : SimpleSingleton<MapTouchEventState>, OtherResortController.TouchEventState {
		/// <summary>
		/// The state to go back to when the map button is tapped again.
		/// </summary>
		private OtherResortController.TouchEventState m_cachedTouchEventState;
		
		public MapTouchEventState() {
		}
		public OtherResortController.TouchEventState Init() {
			return this;
		}
		
		public OtherResortController.TouchEventState HandleTouchEvent(OtherResortController resort) {
			// Only a left press that hits a 2D button whose name starts with BtnResortMap leaves
			// this state; every other touch returns null and stays.
			if (Input.GetMouseButtonDown(0) && Singleton<ButtonManager>.I.Raycast(Input.mousePosition, resort.cam2d) != null) {
				Button button = Singleton<ButtonManager>.I.hitButton;
				if (button != null && button.btnName.Split('_')[0] == "BtnResortMap") {
					return m_cachedTouchEventState;
				}
			}
			return null;
		}
		/// <summary>
		/// Returns this so the caller can store the cache and hand back the map state as the next
		/// state in one step.
		/// </summary>
		public OtherResortController.TouchEventState SetCachedTouchEventState(OtherResortController.TouchEventState state) {
			m_cachedTouchEventState = state;
			return this;
		}
		
		public void UnsetSelect(OtherResortController resort) {
		}
	}



	/// <summary>
	/// 他ユーザーのリゾートの通常処理
	/// </summary>
	private class DefaultTouchEventState : SimpleSingleton<DefaultTouchEventState>, OtherResortController.TouchEventState {

		//タッチダウンしてから判定する時間
		private float m_touchTime = 0.8f;
		/// <summary>
		/// Set when a press lands on a building and cleared on every new press.
		/// </summary>
		private bool m_buildingTouchFlag = false;
		/// <summary>
		/// Screen position of the current press; the drag test compares against it.
		/// </summary>
		private Vector3 m_startTouchPos = Vector3.zero;
		private float m_timer = 0;
		/// <summary>
		/// Becomes true once a drag passes the threshold, and stops a release from clearing the
		/// selection.
		/// </summary>
		private bool m_slide = false;

		private GameObject m_selectHeadOffice;

		/// <summary>
		/// Set when a press hits a 2D or NGUI button, which keeps camera handling at the end of
		/// HandleTouchEvent off until a release clears the flag.
		/// </summary>
		private bool m_cameraMoveStopFlag = false;
		
		public DefaultTouchEventState() {

		}
		public OtherResortController.TouchEventState Init() {
			return this;
		}
		
		/// <summary>
		/// Order matters: the sky view sees every touch, then an open talk or the friend-status
		/// view can consume the frame before resort taps and camera movement are handled.
		/// </summary>
		public OtherResortController.TouchEventState HandleTouchEvent(OtherResortController resort) {

			if(resort.skyView) {
				resort.skyView.HandleTouchEvent();
			}

			if ( resort.IsPlayingTalkPlayer() ) {
				resort.m_talkPlayer.HandleTouchEvent();
				return null;
			}

			if (resort.friendStatus != null) {
				if (resort.friendStatus.HandleTouchEvent(resort)) {
					return null;
				}
			}
			
			// With two or more touches this block is skipped and only the camera handling at the
			// end runs.
			if ( Input.touchCount <= 1 )
			{
				//タッチダウン
				if (Input.GetMouseButtonDown(0))
				{
					m_startTouchPos = Input.mousePosition;
					m_buildingTouchFlag = false;
					m_timer = 0;
					m_slide = false;
					// The camera gets the press first, even when a button is hit below.
					resort.fieldCamera.HandleEvent();
					// Presses on 2D buttons move to the map state for BtnResortMap and otherwise
					// stay in this state.
					if (Singleton<ButtonManager>.I.Raycast(Input.mousePosition, resort.cam2d ) != null)
					{
						m_cameraMoveStopFlag = true;
						Button button = Singleton<ButtonManager>.I.hitButton;
						string[] split = button.btnName.Split('_');
						switch ( split[0] )
						{
						case "BtnResortMap":
							return SimpleSingleton<MapTouchEventState>.I.SetCachedTouchEventState(this);
						default:
							return null;
						}

					}
					else if (Singleton<ButtonManager>.I.Raycast(Input.mousePosition, resort.cam2dNGUI ) != null) {
						m_cameraMoveStopFlag = true;
						return null;
					}
					else if (Singleton<ButtonManager>.I.RaycastAll(Input.mousePosition, resort.cam3dRay, 38400) != null)
					{

						Button button = Singleton<ButtonManager>.I.hitButton;
						string[] split = button.btnName.Split('_');
						int index = 0;
						switch ( split[0] )
						{
						case "UserBuilding":
							m_buildingTouchFlag = true;
							index = int.Parse ( split[1] );
							UserBuildingView userBuildingView = resort.GetUserBuildingViewByPos(index);
							userBuildingView.imageAnimator.Play("BuildingMove", -1, float.NegativeInfinity);
							return null;
						case "BtnTrash":
							return SimpleSingleton<TrashTouchEventState>.I;
						}
					}
				}
				
				//ドラッグ中
				if ( Input.GetMouseButton ( 0 ) ) {
					// Both points are in viewport units with z cleared. The squared limit of 0.006
					// means a move of about 0.077 of the screen, since 0.0775 squared is about
					// 0.006, marks a slide.
					Vector3 end = resort.cam2d.ScreenToViewportPoint( Input.mousePosition );
					end.z = 0;
					Vector3 start = resort.cam2d.ScreenToViewportPoint( m_startTouchPos );
					start.z = 0;
					
					if (!m_slide) {
						Vector3 delta = end - start;
						if (delta.sqrMagnitude > 0.006f) {
							m_slide = true;
						}
					}
				}
				
				//タッチアップ
				if ( Input.GetMouseButtonUp(0) )
				{
					// hitButton is whatever the last raycast left, usually from the press of this
					// same touch.
					Button button = Singleton<ButtonManager>.I.hitButton;
					if (button != null)
					{
						string[] split = button.btnName.Split('_');
						int index = 0;
						switch(split[0])
						{
						case "UserBuilding":
							m_timer = 0;
							index = int.Parse(split[1]);
							Building building;
							UserBuildingView userBuildingView;
							// The number after the underscore is the building's pos, used both to
							// select the record and to fetch its view.
							resort.selectUserBuilding = resort.GetUserBuildingViewByPos(index).userBuilding;
							building = Singleton<ServerDataManager>.I.GetBuilding(resort.selectUserBuilding.buildingId);
							userBuildingView = resort.GetUserBuildingViewByPos(index);
							userBuildingView.PlayTouchAnimation();
							resort.SetSelectUserBuildingView(resort, userBuildingView);
							return null;

						case "BtnMenuLeft1":
						case "BtnMenuLeft2":
							{
								// BtnMenuLeft1 goes to OnlineSlot and BtnMenuLeft2 to OnlinePoker.
								ControllerName controllerName = split[0].Contains("BtnMenuLeft1") ? ControllerName.OnlineSlot : ControllerName.OnlinePoker;

								// When the visited user IsBigBear and the stored flag is not 1, a
								// talk scene plays first; its finish callback sets the flag and
								// then switches, so the talk shows only until that flag is stored.
								if ( resort.m_otherUser.IsBigBear() && Singleton<LocalDataManager>.I.CheckRivalReturnFlag() != 1 ) {
									// ライバル遭遇
									TalkChara[] charas = new TalkChara[]{
										new TalkChara(TalkSide.L, (int)Define.Charact.LEADER_BBOTTI_N),		// ボッティ君
										new TalkChara(TalkSide.R, (int)Define.Charact.UNCLE_HAG_N)			// ハグおじさん
									};
									
									TalkAction[] actions = new TalkAction[]{
										new TalkActionFukidashi(TalkSide.L, Util.GetString("RIVAL_RETURN_HOME_1"), false ),
										new TalkActionFukidashi(TalkSide.L, Util.GetString("RIVAL_RETURN_HOME_2"), false ),
										new TalkActionFukidashi(TalkSide.L, Util.GetString("RIVAL_RETURN_HOME_3"), false ),
										new TalkActionSecretaryFukidashi(TalkSide.R, SecretaryCharaView.AnimationKind.Stand3, Util.GetString("RIVAL_RETURN_HOME_4") ),
										new TalkActionSecretaryFukidashi(TalkSide.R, SecretaryCharaView.AnimationKind.Yorokobi, Util.GetString("RIVAL_RETURN_HOME_5") )
									};
									// Loads the talk player on first use and reuses it after that.
									Util.GetResourceObject<TalkPlayer>(ref resort.m_talkPlayer, "prefabs/View/Common/TalkPLayer", resort.transform, Vector3.zero );
									resort.m_talkPlayer.transform.localScale = Vector3.one;
									
									resort.m_talkPlayer.Init(resort.resortManager.carManager, null);
									// The mask fades in when the talk starts and out when it
									// hides.
									resort.m_talkPlayer.OnPlay = delegate() {
										resort.m_mask.FadeIn();
									};
									resort.m_talkPlayer.OnHide = delegate() {
										resort.m_mask.FadeOut();
									};
									resort.m_talkPlayer.Play(
										charas,
										actions,
										false,
										false,
										delegate() {
											Singleton<LocalDataManager>.I.SetRivalReturnFlag();
											Singleton<CasinoApp>.I.SwitchController( controllerName , null , null , 0.6f , false , false );
									});
									
								} else {
									Singleton<CasinoApp>.I.SwitchController( controllerName , null , null , 0.6f , false , false );
								}
							}
							return null;

						case "CharaFukidashi":
							Util.GetResourceObject<TalkPlayer>(ref resort.m_talkPlayer, "prefabs/View/Common/TalkPLayer", resort.transform, Vector3.zero );
							resort.m_talkPlayer.transform.localScale = Vector3.one;
							resort.m_talkPlayer.Init(resort.resortManager.carManager, null);

							// The number in the button name identifies the tapped character for
							// TapEvent, along with the visited user's appeal comment.
							int uId = int.Parse( split[1] );
							resort.resortManager.aiManager.TapEvent(null, resort.m_talkPlayer, uId, resort.m_otherUser.appealComment);
							return null;
							
						case "BtnHeadOffice":
							UnsetSelect(resort);
							return null;

						// 戻るボタン: 自分のリゾートか、来たカジノへ
						case "BtnBackResort":
							Singleton<CasinoApp>.I.SwitchController(ControllerName.Resort);
							return null;
						case "BtnBackCasino":
							Singleton<CasinoApp>.I.SwitchController(Singleton<CasinoApp>.I.oldControllerName);
							return null;

						case "BtnShark":
							Singleton<SoundManager>.I.PlaySound(512, false);
							// Only a shark that GoOutShark reports as Death starts the reward
							// coroutine, which gets the index plus one.
							if (resort.resortBgView.GoOutShark(int.Parse(split[1])) == SharkView.BeatenState.Death) {
								resort.StartCoroutine(GoOutSharkEffect(resort, button, int.Parse(split[1]) + 1));
							}
							return null;

						default:
							break;
							
						}
					}
					
					// A release without a slide that no case above returned from clears the
					// selection, so a tap on empty space deselects.
					if (!m_slide) {
						UnsetSelect(resort);
					}
					
					m_cameraMoveStopFlag = false;
					m_timer = 0;
				}
			}
			
			// Camera input runs every frame when no button is hit and no button press has blocked
			// it.
			if ((Singleton<ButtonManager>.I.hitButton == null) && !m_cameraMoveStopFlag) {
				resort.fieldCamera.HandleEvent();
			}
			
			return null;
		}

		/// <summary>
		/// The reward is read at sharkPos minus 1, the same index the tap used. The beat request is
		/// posted and its reply ignored; after three seconds the coin effect plays at the button if
		/// its object is still there.
		/// </summary>
		public IEnumerator GoOutSharkEffect(OtherResortController resort, Button button, int sharkPos) {

			// 報酬
			int coin = resort.resortBgView.GetSharkInfo(sharkPos - 1).reward;

			Singleton<NetworkManager>.I.Post("/ajax/communication/beatshark", new string[]{
				"toUserId", resort.m_otherUser.id.ToString(),
				"pos", sharkPos.ToString()
			}, null, new HttpAuthSuccessCallback(delegate(Dictionary<string, System.Object> res) {
			}), null, NetworkManager.RequestOptions.NONE);
			yield return new WaitForSeconds(3);
			if (button.gameObject != null) {
				Singleton<SoundManager>.I.PlaySound(7, false);
				resort.ShowCollectEffect(UserBuildingCollectEffect.EffectType.Coin, coin, button.gameObject);
			}
		}
		
		/// <summary>
		/// Keeps the target and shows only the Info head-office button. It returns this so that it
		/// can serve as the next state.
		/// </summary>
		public DefaultTouchEventState SetSelectHeadOfficeView(OtherResortController resort, GameObject target) {
			m_selectHeadOffice = target;
			List<HeadOfficeButton> buttons = new List<HeadOfficeButton>();
			buttons.Add( HeadOfficeButton.Info );
			resort.ActiveHeadOfficeButton(target, buttons.ToArray());
			return this;
		}
		
		/// <summary>
		/// Hides the building info and the head-office buttons and forgets the selected head
		/// office.
		/// </summary>
		public void UnsetSelect(OtherResortController resort) {
			resort.DeactiveBuildingInfoView();
			resort.HeadOfficeButtonsDeactive();
			if (m_selectHeadOffice != null) {
				m_selectHeadOffice = null;
			}
		}
	}
	
	/// <summary>
	/// ゴミ取得中
	/// </summary>
	private class TrashTouchEventState : SimpleSingleton<TrashTouchEventState>, OtherResortController.TouchEventState {
		
		public TrashTouchEventState() {
		}
		public OtherResortController.TouchEventState Init() {
			return this;
		}
		
		public OtherResortController.TouchEventState HandleTouchEvent(OtherResortController resort) {

			// A second finger cancels collecting and returns to the default state.
			if ( Input.touchCount > 1 )
			{
				return OtherResortController.DefaultTouchEventState.I;
			}
			
			// Raycasts while the button is held and on release, so dragging across several trash
			// buttons collects each one. The name carries the pos and the reward as its second and
			// third parts.
			if (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0)) {
				//タッチ先はリゾートのタイルかどうか
				if ( Singleton<ButtonManager>.I.RaycastAll(Input.mousePosition, resort.cam3dRay, 4096) != null ) {
					Button button = Singleton<ButtonManager>.I.hitButton;
					if ( button != null ) {
						string[] split = button.btnName.Split('_');

						if(split[0] == "BtnTrash"){
							CollectTrash(resort, button, int.Parse(split[1]), int.Parse(split[2]));
						}
					}
				}
			}
			
			// Releasing always ends collecting.
			if (Input.GetMouseButtonUp(0)) {
				return OtherResortController.DefaultTouchEventState.I;
			}
			
			return null;
		}

		private void CollectTrash(OtherResortController resort, Button button, int pos, int reward) {
			int coin = reward;
			// Unity's Destroy takes effect at the end of the frame, so the button object can still
			// serve as the effect's anchor below. The reward from the button name is shown as
			// coins, and the pickup post sends only pos and ignores the reply.
			GameObject.Destroy(button.gameObject);
			Singleton<SoundManager>.I.PlaySound(7, false);
			resort.ShowCollectEffect(UserBuildingCollectEffect.EffectType.Coin, coin, button.gameObject);
			Singleton<NetworkManager>.I.Post("/ajax/communication/pickuptrash", new string[]{
				"toUserId", resort.m_otherUser.id.ToString(),
				"pos", pos.ToString()
			}, null, new HttpAuthSuccessCallback(delegate(Dictionary<string, System.Object> res) {
			}), null, NetworkManager.RequestOptions.NONE);
		}
		
		public void UnsetSelect(OtherResortController resort) {
		}
	}

	/// <summary>
	/// 詳細情報
	/// </summary>
	private class DetailInfoTouchEventState : SimpleSingleton<DetailInfoTouchEventState>, OtherResortController.TouchEventState {
		
		public DetailInfoTouchEventState() {
		}
		public OtherResortController.TouchEventState Init() {
			return this;
		}
		
		public OtherResortController.TouchEventState HandleTouchEvent(OtherResortController resort) {
			// Returns to the default state once detailInfoView reports that it handled the touch;
			// otherwise it stays.
			if (resort.detailInfoView.HandleTouchEvent(resort)) {
				return OtherResortController.DefaultTouchEventState.I;
			}
			return null;
		}
		
		public void UnsetSelect(OtherResortController resort) {
		}
	}
	
	//-------------------------------------------------------------------------------------
	//タッチイベント
	//-------------------------------------------------------------------------------------
	public interface TouchEventState {
		OtherResortController.TouchEventState Init();
		OtherResortController.TouchEventState HandleTouchEvent(OtherResortController resort);
		void UnsetSelect(OtherResortController resort);
	}
	
}

/*
 * Manages the resort's characters. It keeps lifecycle records (LCDs) in m_resortCharaLCDList,
 * spawns a ResortCharaView for a record when that character is on screen, and routes it between
 * bus stops, buildings and the ferry or airport port. Init must run first: it stores the
 * appearance points and starts a repeating coroutine that reviews staying characters. LateInit
 * then seeds characters at buildings, places an owner on another player's resort, starts airport
 * arrivals and sets m_ready, which lets Update drain the queued removals. Every view is keyed by
 * m_nextId in m_resortCharaViewMap. Speech-bubble talks are limited to one character per talk type
 * through m_fukidashiTalkInfoMap.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ファイル説明：Home/Resortのキャラ管理マネージャー
/// </summary>
public class ResortAIManager : MonoBehaviour
{
	/// <summary>
	/// キャラを取得する
	/// </summary>
	public List<ResortCharaView> objCharas
	{
		// Returns the live list, not a copy. In this class, entries are added only by
		// addCharacterBase and removed by RemoveChara. MoveEndChara walks the same list.
		get {
			return m_objCharas;
		}
	}
	/// <summary>
	/// Serialized so the list shows in the Unity Inspector.
	/// </summary>
	[SerializeField]
	private List<ResortCharaView> m_objCharas = new List<ResortCharaView>();

	/// <summary>
	/// 対象のIDのキャラViewを取得する
	/// </summary>
	public ResortCharaView GetResortCharaView(int index)
	{
		ResortCharaView result = null;
		// Keys are the m_nextId values given at creation. TryGetValue leaves result null on a
		// miss, so an unknown id returns null.
		if (m_resortCharaViewMap.TryGetValue(index, out result)) {
			return result;
		}
		return null;
	}

	/// <summary>
	/// 対象のLCDのIDのキャラViewを取得する
	/// </summary>
	public ResortCharaView GetResortCharaViewForLCDNo(int lcdNo)
	{
		// Linear scan that returns the first view whose LCD number matches. Views without an LCD
		// are skipped: beach, visitor, fixed and event characters.
		foreach (KeyValuePair<int, ResortCharaView> pair in m_resortCharaViewMap) {
			ResortCharaLifeCycleData lcd = pair.Value.GetLCD();
			if (lcd != null && lcd.GetLcdNo() == lcdNo) {
				return pair.Value;
			}
		}
		return null;
	}

	/// <summary>
	/// 対象のキャラLCD(LifeCycleData)リストを取得する
	/// </summary>
	public List<ResortCharaLifeCycleData> GetLcdList()
	{
		// Returns the live list. Callers that add or remove entries change what the staying and
		// refresh loops process.
		return m_resortCharaLCDList;
	}

	/// <summary>
	/// Set by Init. Most methods dereference it through resortBgView or the building lookups, so
	/// Init must run before them.
	/// </summary>
	private ResortManager m_resortManager;																// ResortManager
	[SerializeField]
	private Transform m_transCharaRoot;																	// キャラ親
	[SerializeField]
	private Camera m_charaCamera;																		// キャラカメラ
	[SerializeField]
	private Camera m_rayCamera;																			// レイ用カメラ
	/// <summary>
	/// Indices 0 and 1 bound the bikini beach span along x.
	/// </summary>
	private List<Transform> m_bikiniCharaAppearancePoints;												// 海辺キャラ位置
	/// <summary>
	/// Used as two pairs, 0–1 and 2–3, by AddOtherVisitorChara and Update, so at least four points
	/// are needed.
	/// </summary>
	private List<Transform> m_visitorCharaAppearancePoints;                                             // ビジターキャラ位置
	private List<Transform> m_rivalCharaAppearancePoints;												// ライバル位置
	/// <summary>
	/// LateInit uses index 0 as the owner's start position and rotation, and index 1 as its end
	/// position.
	/// </summary>
	private List<Transform> m_otherCharaAppearancePoints;												// Otherキャラ位置
	private UserStatusView m_userStatusView;															// ユーザー情報View
	private Camera m_worldCamera;																		// 描画用カメラ
	private Camera m_cam2d;																				// UI用のカメラ
	/// <summary>
	/// Decided in LateInit. It is passed to each view at creation and checked by
	/// AttachFukidashiTalk.
	/// </summary>
	private bool m_fukidashiEnabled = false;															// 吹き出し表示有効フラグ
	private ResortController.EditMapViewFactory m_editMapViewFactory;									// EditMapViewFactory
	/// <summary>
	/// Starts at 1 and only increases. Each creator passes it to the view, registers the view under
	/// it in the map, then increments it, so ids are not reused.
	/// </summary>
	private int m_nextId = 1;																			// 次のID
	[SerializeField]
	private List<CharaTalk> m_activeCharaTalks = new List<CharaTalk>();									// 現在のアクティブなイベントトークリスト
	private int m_charaMax = 30;																		// キャラ数上限
	/// <summary>
	/// One entry per talk type. An entry blocks other characters from getting that type until
	/// DettachFukidashiTalk removes it.
	/// </summary>
	private Dictionary<CharaTalk.Type, FukidashiTalkInfo> m_fukidashiTalkInfoMap = new Dictionary<CharaTalk.Type, FukidashiTalkInfo>();	// 吹き出し用トーク情報
	/// <summary>
	/// When false, addCharacterBase and the staying-character check create nothing, and Update
	/// skips its removal queues.
	/// </summary>
	private bool m_playCharacters = true;																// キャラ再生フラグ
	/// <summary>
	/// Filled by EntryRemoveResortChara and drained by Update, which destroys each view through
	/// RemoveChara.
	/// </summary>
	private List<ResortCharaView> m_removeResortCharas = new List<ResortCharaView>();					// 削除対象リゾートキャラリスト
	/// <summary>
	/// Filled by EntryRemoveBeachChara. Update gives these views a new walk target instead of
	/// destroying them.
	/// </summary>
	private List<ResortCharaView> m_removeBeachCharas = new List<ResortCharaView>();					// 削除対象ビーチキャラリスト
	/// <summary>
	/// Set at the end of LateInit. Update does nothing until then.
	/// </summary>
	private bool m_ready = false;                                                                       // Ready状態
	private bool m_myResort;																			// 自分のリゾートか
	/// <summary>
	/// A value above zero on another player's resort makes LateInit place that avatar as a fixed
	/// character.
	/// </summary>
	private int m_resortOwnerAvatarId;																	// リゾートオーナーのアバターID

	// リゾート（ビーチ含まず）にいるキャラView
	[SerializeField]
	private List<ResortCharaView> m_resortBikiniCharaViews = new List<ResortCharaView>();

	// Resortにいる全キャラView
	private Dictionary<int, ResortCharaView> m_resortCharaViewMap = new Dictionary<int, ResortCharaView>();

	// キャラLCD
	[SerializeField]
	private List<ResortCharaLifeCycleData> m_resortCharaLCDList = new List<ResortCharaLifeCycleData>();

	// 建物からのスタートキャラ
	private Dictionary<UserBuildingView, List<ResortCharaView>> m_maxGuestCharas = new Dictionary<UserBuildingView, List<ResortCharaView>>();

	// 建物からのスタートキャラの待ち時間管理
	private Dictionary<UserBuildingView, IEnumerator> m_maxGuestCharasEnumrator = new Dictionary<UserBuildingView, IEnumerator>();

	// 上陸時間
	private static readonly float BUILDING_OUT_CHARA_TIME_INIT = 3.0f;

	// 建物から出る時間
	private static readonly float BUILDING_OUT_CHARA_TIME = 0.25f;

	// VIP上陸間隔
	public static readonly float VIP_INTERVAL = 300.0f;

	// VIP上陸スコア条件
	public static readonly int VIP_MONEY = 10;

	// VIPを最後に出した時刻
	public static float m_vipLastTime = 0.0f;

	// VIPキャラのLCD
	private int m_vipLcdNo = -1;

	// 飛行機が着陸してからキャラが出現するまで
	private static readonly float AIRPLANE_WAIT_TIME = 30.0f;

	/// <summary>
	/// キャラ数上限を取得する
	/// </summary>
	public int charaMax
	{
		get {
			// Read from server data on every access, not cached. addCharacterBase compares
			// charaCount against it.
			return Singleton<ServerDataManager>.I.GetPeopleNum();
		}
	}

	// Home に上陸するキャラデータ
	public List<Visitor> m_visitorList = new List<Visitor>();

	/// <summary>
	/// ユーザー情報Setter
	/// </summary>
	public UserStatusView userStatusView
	{
		set
		{
			m_userStatusView = value;
		}
	}
	/// <summary>
	/// 描画用カメラSetter
	/// </summary>
	public Camera worldCamera
	{
		set
		{
			m_worldCamera = value;
		}
	}
	/// <summary>
	/// UI用のカメラSetter
	/// </summary>
	public Camera cam2d
	{
		set
		{
			// Must be set before characters are created, because CreateCharaView passes it to each
			// view's InitAsync.
			m_cam2d = value;
		}
	}
	/// <summary>
	/// 吹き出し表示有効フラグSetter
	/// </summary>
	public bool fukidashiEnabled
	{
		get
		{
			// Changing the flag only affects later AttachFukidashiTalk calls and views created
			// afterwards. Existing views received the value when they were created.
			return m_fukidashiEnabled;
		}
		set
		{
			m_fukidashiEnabled = value;
		}
	}

	/// <summary>
	/// リゾートの人数を返却する
	/// </summary>
	public int charaCount
	{
		get {
			// Counts only views in MOVE state. For example, 3 beach characters, 1 fixed owner and
			// 5 walkers give 5.
			int count = 0;
			foreach (KeyValuePair<int, ResortCharaView> pair in m_resortCharaViewMap) {
				if (pair.Value.GetMoveType() == ResortCharaView.MOVE_TYPE.MOVE) {
					count++;
				}
			}
			return count;
		}
	}

	/// <summary>
	/// リゾートキャラを初期化する
	/// </summary>
	private void initResortChara(
		List<UserBus>                   userBuses,
		List<BusStop>                     busStops,
		UserBuildingManager     userBuildingManager
		)
	{
		// Integer division: 30 people allow 7 seeded characters, and fewer than 4 people allow
		// none.
		int resortCharaMax = (Singleton<ServerDataManager>.I.GetPeopleNum() / 4);

		int numResortChara = 0;
		numResortChara = 0;

		// バスストップを使用した路線があるバスストップのみリゾートキャラ作成
		foreach (BusStop busStop in busStops)
		{
			// Becomes true as soon as any bus with a non-empty route string lists this stop's id.
			bool bDisp = false;
			foreach (UserBus userBus in userBuses)
			{
				if( string.IsNullOrEmpty(userBus.routes) )
				{
					continue;	// 路線が設定されていないバスは無視
				}

				// Routes are comma-separated stop ids. int.Parse throws FormatException on any
				// piece that is not an integer, including an empty piece.
				string[] routes = userBus.routes.Split(',');

				foreach(string routeInfo in routes)
				{
					int busStopId = int.Parse( routeInfo );
					// 路線にバスストップがあるので表示
					if (busStopId == busStop.id)
					{
						bDisp = true;
						break;
					}
				}

				if (bDisp)
				{
					break;
				}
			}
			
			// わりふされてないので表示しない
			if (!bDisp)
			{
				continue;
			}

			// 路線が割り当てられているビルがあるバスストップのみが対象
			// シャッフルして滞在させる建物を決める
			List<System.Collections.Generic.KeyValuePair<int, int>> randList = new List<KeyValuePair<int, int>>();
			// First pass: collect the stop's positions whose building exists, is Open and has a
			// view, each paired with a random sort key.
			foreach(int pos in busStop.poses)
			{
				UserBuilding userBuilding = userBuildingManager.GetUserBuildingByPos(Singleton<ServerDataManager>.I.middleBuildingPosMap, Singleton<ServerDataManager>.I.largeBuildingPosMap, pos);

				// 対象ビルがない
				if(userBuilding == null)
				{
					continue;
				}

				// 未開拓（マスクされている場合）
				if(userBuilding.state != UserBuilding.State.Open)
				{
					continue;
				}

				// ビルが見つからない
				UserBuildingView userBuildingView = m_resortManager.GetUserBuildingViewById(userBuilding.id);
				if(userBuildingView == null)
				{
					continue;
				}

				KeyValuePair<int, int> kv = new KeyValuePair<int, int>(UnityEngine.Random.Range(0, int.MaxValue), pos);
				randList.Add( kv );
			}

			// シャッフル
			randList.Sort((KeyValuePair<int, int> a, KeyValuePair<int, int> b) =>
			{
				// Sorting by the random keys puts the positions in random order.
				return a.Key - b.Key;
			});

			// 滞在させる建物づ
			foreach(KeyValuePair<int, int> pair in randList)
			{
				// Second pass over the shuffled positions. It re-checks the same conditions and
				// places at most one character per bus stop, at the first position that passes.
				UserBuilding userBuilding = userBuildingManager.GetUserBuildingByPos(Singleton<ServerDataManager>.I.middleBuildingPosMap, Singleton<ServerDataManager>.I.largeBuildingPosMap, pair.Value);

				// 対象ビルがない
				if(userBuilding == null)
				{
					continue;
				}

				// 未開拓（マスクされている場合）
				if(userBuilding.state != UserBuilding.State.Open)
				{
					continue;
				}

				// ビルが見つからない
				UserBuildingView userBuildingView = m_resortManager.GetUserBuildingViewById(userBuilding.id);
				if(userBuildingView == null)
				{
					continue;
				}

				// 特定の個数のみ
				if (numResortChara >= resortCharaMax)
				{
					// Once the cap is reached, the remaining stops still run this loop but add
					// nothing.
					continue;
				}

				// データ作成
				ResortCharaLifeCycleData lcd = new ResortCharaLifeCycleData();
				{
					lcd.SetModelId(GetResortCharacterModelId());
					// GO_BUILDING phase with STAY state makes the record look as if the character
					// is already inside the building. The staying-character check then releases it
					// once its stay time passes.
					lcd.SetPhase(ResortCharaLifeCycleData.PHASE.GO_BUILDING);

					lcd.SetBusstopId(busStop.id);

					List<int> ids = Singleton<ResortRelayPointManager>.I.GetBusstopModelPosIds(busStop.id);
					// Picks one of the stop's model positions at random. The id list must not be
					// empty.
					lcd.SetBusstopModelId(ids[UnityEngine.Random.Range(0, ids.Count)]);

					lcd.SetState(ResortCharaLifeCycleData.STATE.STAY);
					// Unity's integer Random.Range excludes the upper bound, so the bag number is
					// 1 to 6.
					lcd.SetBagNo(UnityEngine.Random.Range(1, 7));

					// キャラが止まっている時間を設定
					float randTime = UnityEngine.Random.Range( 0, 10 ) * ResortAIManager.BUILDING_OUT_CHARA_TIME + ResortAIManager.BUILDING_OUT_CHARA_TIME_INIT;
					// Random.Range(0, 10) gives 0–9. Times 0.25 plus 3.0, that is 3.0 to 5.25
					// seconds; for example, 4 gives 4.0.
					lcd.SetStayTime(randTime);

					// 車から降りた場合
					lcd.ResetCarId();
					lcd.SetNowBuildingView(userBuildingView);

					// 訪問済みバスストップを登録
					int partitionId = Singleton<CasinoApp>.I.GetPartitionId(userBuildingView.userBuilding.pos);
					// Marks the stop as visited. Later, addCharacterGotoBuildingSubFerryBusstop
					// treats a repeated visit as a reason to send the character home.
					lcd.AddBusstopId(busStop.id);

					// 追加
					m_resortCharaLCDList.Add(lcd);
				}

				// 完了
				numResortChara++;

				// 次のチェックへ
				break;
			}
		}
	}

	/// <summary>
	/// リゾートがロードし終わった後の遅い初期化処理
	/// </summary>
	public void LateInit(bool myResort, int resortOwnerAvatarId, List<UserPlaneFerry> userPlaneFerries)
	{
		m_myResort = myResort;
		m_resortOwnerAvatarId = resortOwnerAvatarId;

		// Only the player's own resort with the final tutorial cleared seeds from the player's own
		// server data. Every other case, including the own resort before that tutorial, tries the
		// current controller's OtherResortController.
		if (m_myResort && Singleton<ServerDataManager>.I.ExistUserTutorial((int)Singleton<TutorialManager>.I.GetEndTutorialId()))
		{
			// チュートリアル最終ステップをクリア済みなら、キャラクターの吹き出し表示を有効にする
			m_fukidashiEnabled = true;
			
			initResortChara(
				Singleton<ServerDataManager>.I.userBuses,
				Singleton<CasinoApp>.I.busStops,
				Singleton<ServerDataManager>.I.userBuildingManager );
		}
		else
		{
			m_fukidashiEnabled = false;

			// OtherResortControllerのバス情報を使って、その路線にキャラを表示
			OtherResortController controller = Singleton<CasinoApp>.I.currentController.GetComponent<OtherResortController>();
			// Without that component no characters are seeded, and bubbles stay disabled.
			if (controller != null)
			{
				initResortChara(
					controller.userBuses,
					controller.busStops,
					controller.userBuildingManager );
			}
		}

		// 他人のリゾートではオーナーキャラを配置する
		if (!m_myResort && m_resortOwnerAvatarId > 0)
		{
			// One specific owner avatar id gets no talk and the NO_MOVE_ANIM type. Every other
			// owner gets the Other talk and NO_MOVE.
			AddNoMoveChara(
				modelId: m_resortOwnerAvatarId,
				startPos: m_otherCharaAppearancePoints[0].position,
				endPos: m_otherCharaAppearancePoints[1].position,
				rotation: m_otherCharaAppearancePoints[0].localEulerAngles,
				talkType: (m_resortOwnerAvatarId == 1100101 ? CharaTalk.Type.None : CharaTalk.Type.Other),
				moveType: (m_resortOwnerAvatarId == 1100101 ? ResortCharaView.MOVE_TYPE.NO_MOVE_ANIM : ResortCharaView.MOVE_TYPE.NO_MOVE)
			);
		}

		// Airport arrivals run independently and restart themselves after each wave.
		StartCoroutine(addAirportChara(userPlaneFerries));

		// Ready状態にする
		m_ready = true;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Init(
		List<Transform> bikiniCharaAppearancePoints,
		List<Transform> visitorCharaAppearancePoints,
		List<Transform> rivalCharaAppearancePoints,
		List<Transform> otherCharaAppearancePoints,
		ResortManager resortManager)
	{
		m_bikiniCharaAppearancePoints = bikiniCharaAppearancePoints;
        m_visitorCharaAppearancePoints = visitorCharaAppearancePoints;
		m_rivalCharaAppearancePoints = rivalCharaAppearancePoints;
		m_otherCharaAppearancePoints = otherCharaAppearancePoints;
		m_resortManager = resortManager;
		// Builds the active talk list and prunes stale records before the spawn loop begins.
		Refresh();

		// 建物からキャラを出現させる処理を開始
		StartCoroutine( updateEntryBuildingOutChara(BUILDING_OUT_CHARA_TIME_INIT) );
	}

	/// <summary>
	/// 建物からキャラを出現させる
	/// </summary>
	IEnumerator updateEntryBuildingOutChara(float waitTime)
	{
		// Waits, runs one staying-character check, then starts a fresh copy with the 0.25 s
		// interval. The first wait is 3 s. The chain lasts as long as Unity keeps this component's
		// coroutines running.
		yield return new WaitForSeconds(waitTime);

		// 建物からのキャラ処理
		AddCharacterGotoBusstop();

		// 再チェック
		StartCoroutine( updateEntryBuildingOutChara(BUILDING_OUT_CHARA_TIME) );
	}
	
	/// <summary>
	/// 初期化
	/// </summary>
	public void AttachEditMapViewFactory(ResortController.EditMapViewFactory editMapViewFactory)
	{
		m_editMapViewFactory = editMapViewFactory;
	}
	
	/// <summary>
	/// ビーチにいるキャラ数
	/// </summary>
	/// <value>ビーチのキャラ数.</value>
	public int beachCharaCount
	{
		get
		{
			// Includes visitor characters, since AddOtherVisitorChara adds them to the same list.
			return m_resortBikiniCharaViews.Count;
		}
	}
	
	/// <summary>
	/// ビーチキャラを追加
	/// </summary>
	public void AddBeachChara()
	{
		// キャラを置く位置の上限下限距離
		float XFrom = m_bikiniCharaAppearancePoints[1].position.x - m_bikiniCharaAppearancePoints[0].position.x;
		
		// 微妙に位置をずらす
		float XMinorDriftX = XFrom / 10;
		
		// ビーチにしかいないキャラのモデルIDリスト
		List<string> beachCharaIdList = Util.GetBeachCharaList();

		// リストがあったら、その中からランダムに決めて、なければ固定のID
		int characterId;
		// Beach-only model ids are strings parsed here. An empty list falls back to one fixed
		// model id.
		if (beachCharaIdList.Count > 0)
		{
			characterId = int.Parse(beachCharaIdList[UnityEngine.Random.Range(0, beachCharaIdList.Count)]);
		}
		else
		{
			characterId = 2050101;
		}

		// 出現位置
		Vector3 createPos = m_bikiniCharaAppearancePoints[0].position; 
		// Each existing beach character pushes the start one tenth of the span further along x,
		// plus 0.5–0.9 of a tenth at random. With a span of 20 and 3 characters: 6 + 1.0..1.8 =
		// 7.0..7.8 from point 0. Ten or more characters start beyond point 1.
		createPos.x += (XMinorDriftX * m_resortBikiniCharaViews.Count + UnityEngine.Random.Range(XMinorDriftX * 0.5f, XMinorDriftX * 0.9f));

		// 到着位置
		Vector3 endPos = m_bikiniCharaAppearancePoints[0].position;
		// The destination lies anywhere in the span along x, at point 0's y and z.
		endPos.Set(endPos.x + UnityEngine.Random.Range(0, XFrom), endPos.y, endPos.z);

		CharaItemData itemData = Singleton<CharaItemManager>.I.GetBeachItemData();

		ResortCharaView bikiniCharaView = CreateCharaView(characterId, createPos, m_myResort, m_fukidashiEnabled, null, null, itemData);
		// No bus stops or buildings; BEACH type keeps it out of charaCount and lets
		// TapEventAnimation handle its taps.
		bikiniCharaView.SetParam(m_nextId, -1, -1, null, endPos, null, ResortCharaView.MOVE_TYPE.BEACH, false);
		
		// 追加
		m_resortBikiniCharaViews.Add(bikiniCharaView);

		// 登録
		m_resortCharaViewMap.Add(m_nextId, bikiniCharaView);
		// The id is consumed even though the view is not in m_objCharas, so MoveEndChara skips
		// beach characters.
		m_nextId++;
	}

	/// <summary>
	/// ビーチビジターキャラを追加
	/// </summary>
	public void AddOtherVisitorChara(OtherVisitor visitor)
	{
        // A visitor whose uid already has a beach view is ignored, so repeated calls do not
        // duplicate it.
        foreach (var view in m_resortBikiniCharaViews)
        {
            if(view.m_visitorId == visitor.Uid)
            {
                return;
            }
        }

        // どのビーチに出現させるかを乱数で抽選
        int beachId = (UnityEngine.Random.Range(0, 2) == 0 ? 0 : 2);

        // キャラを置く位置の上限下限距離
        float XFrom = (m_visitorCharaAppearancePoints[beachId + 1].position.x - m_visitorCharaAppearancePoints[beachId].position.x);
		
		// 微妙に位置をずらす
		float XMinorDriftX = XFrom / 10;

        // beachId is 0 or 2 with equal chance, choosing the point pair 0–1 or 2–3. Drift and
        // destination use the same rule as AddBeachChara within that pair.
        int characterId = Singleton<ServerDataManager>.I.GetAvatarModelId(visitor.AvatarId);

        // 出現位置
        Vector3 createPos = m_visitorCharaAppearancePoints[beachId].position; 
        // The drift counts every beach view, bikini characters included, so both kinds share one
        // spacing sequence.
        createPos.x += (XMinorDriftX * m_resortBikiniCharaViews.Count + UnityEngine.Random.Range(XMinorDriftX * 0.5f, XMinorDriftX * 0.9f));

        // 到着位置
        Vector3 endPos = m_visitorCharaAppearancePoints[beachId].position;
        endPos.Set(endPos.x + UnityEngine.Random.Range(0, XFrom), endPos.y, endPos.z);

        ResortCharaView bikiniCharaView = CreateCharaView(characterId, createPos, m_myResort, m_fukidashiEnabled, null, null);
        // VISITOR type keeps it out of charaCount and makes Update and TapEventAnimation treat it
        // like a beach character.
        bikiniCharaView.SetParam(m_nextId, -1, -1, null, endPos, null, ResortCharaView.MOVE_TYPE.VISITOR, false);
        
		// 追加
		m_resortBikiniCharaViews.Add(bikiniCharaView);

		// 登録
		m_resortCharaViewMap.Add(m_nextId, bikiniCharaView);
        m_nextId++;

        // 喋らせる
		FukidashiIcon otherVisitorIcon = FukidashiIcon.OtherVisitor;
		bikiniCharaView.SetFukidashi(otherVisitorIcon, 1.8f);
		bikiniCharaView.SetVisitorName(visitor.Name);
        bikiniCharaView.SetVisitorCoin(visitor.Uid,0);
		// Stored so Update can later pick a new target inside the same point pair.
		bikiniCharaView.SetVisitorPos(beachId);
    }
	
	/// <summary>
	/// 移動しないキャラをリゾートに追加
	/// </summary>
	public void AddNoMoveChara(int modelId, Vector3 startPos, Vector3 endPos, Vector3 rotation, CharaTalk.Type talkType = CharaTalk.Type.None, ResortCharaView.MOVE_TYPE moveType = ResortCharaView.MOVE_TYPE.NO_MOVE)
	{
		// キャラ生成
		ResortCharaView resortCharaView = CreateCharaView(modelId, startPos, m_myResort, m_fukidashiEnabled, null, (ResortCharaView createdCharaView) =>
		                                                  {
			// キャラ初期化完了コールバック
			// ライバルの場合はアイテムを付ける
			if(talkType == CharaTalk.Type.Rival){
				// Runs only after the asynchronous model load finishes, and only a Rival talk adds
				// the item.
				createdCharaView.SetCharaItem();
			}
		});

		// The last argument disables tapping through SetParam for fixed characters.
		resortCharaView.SetParam(m_nextId,-1,-1,null,endPos,null,moveType,true);
		resortCharaView.transform.localEulerAngles = rotation;

		// トークを付与
		AttachFukidashiTalk(resortCharaView, talkType);
		
		// 追加
		m_resortCharaViewMap.Add(m_nextId, resortCharaView);
		// Not added to m_objCharas. NO_MOVE types are also excluded from charaCount.
		m_nextId++;
	}

	/// <summary>
	/// キャラ削除
	/// </summary>
	private void RemoveChara(ResortCharaView removeCharaView)
	{
		// バスストップから除外して，待機状態を解除する
		ResortBgView.BusstopInfo busstopInfo;
		// Takes the view out of the queue of the bus stop it was heading to, if that model
		// position has queue info.
		if(m_resortManager.resortBgView.busstopInfoMap.TryGetValue(removeCharaView.towardBusstopModelPosId, out busstopInfo))
		{
			busstopInfo.Remove(removeCharaView);
		}

		// lcdが残っていたら削除する
		if(removeCharaView.m_removeLcd)
		{
			// The view decides through m_removeLcd whether its record dies with it. RemoveLcd also
			// frees the VIP slot.
			RemoveLcd(removeCharaView.GetLCD());
		}

		// Matches the Add in CreateCharaView.
		Singleton<CullingObjectManager>.I.Remove(removeCharaView.cullingObjView);

		m_resortCharaViewMap.Remove(removeCharaView.id);
		// Beach views are not in this list, so this removal skips them. Beach views go through the
		// beach queue instead.
		m_objCharas.Remove(removeCharaView);
		
		// Frees this view's talk type before the object is destroyed, so another character can
		// take that talk.
		DettachFukidashiTalk(removeCharaView);
		Destroy(removeCharaView.gameObject);
	}
	
	/// <summary>
	/// キャラ生成
	/// </summary>
	private ResortCharaView CreateCharaView(int modelId, Vector3 createPos, bool myResort, bool fukidashiEnabled, ResortCharaLifeCycleData lcd, ResortCharaView.InstantiatedCallback callback, CharaItemData itemData = null)
	{
		// 生成
		ResortCharaView resortCharaView = ResortCharaView.Create(myResort, fukidashiEnabled, m_resortManager, this, m_transCharaRoot, Vector3.zero);

		// The view is initialised with the current m_nextId. Every caller must register it under
		// that same id before incrementing. The wrapper skips a null callback.
		resortCharaView.InitAsync(m_nextId, modelId, 1.3f, myResort, fukidashiEnabled, m_rayCamera, m_cam2d, (ResortCharaView createdCharaView) =>
		                          {
			// キャラ初期化完了コールバック
			if (callback != null)
			{
				callback(createdCharaView);
			}
		}, itemData);
		// Position and LCD are set at once, before the asynchronous load completes. The LCD may be
		// null.
		resortCharaView.SetPos(createPos);
		resortCharaView.SetLCD(lcd);
		
		// Every created view is registered for culling; RemoveChara unregisters it.
		Singleton<CullingObjectManager>.I.Add(resortCharaView.cullingObjView);

		return resortCharaView;
	}

	/// <summary>
	/// キャラ再生開始
	/// </summary>
	public void ActiveCharacters()
	{
		m_playCharacters = true;

		// キャラ動く
		foreach (KeyValuePair<int, ResortCharaView> pair in m_resortCharaViewMap)
		{
			// Resumes every registered view, including beach and fixed ones.
			pair.Value.ActivePlaying();
		}
	}

	/// <summary>
	/// キャラ再生終了
	/// </summary>
	public void DeactiveCharacters()
	{
		m_playCharacters = false;

		// キャラ止める
		foreach (KeyValuePair<int, ResortCharaView> pair in m_resortCharaViewMap)
		{
			// Pauses every registered view. New spawns and queued removals also stop while the
			// flag is false.
			pair.Value.Deactive();
		}
	}

	/// <summary>
	/// 開拓済みの建物数
	/// </summary>
	int GetOpenUserBuildingCount()
	{
		int cnt = 0;
		// Counts server buildings whose state is Open.
		foreach (UserBuilding userBuilding in Singleton<ServerDataManager>.I.userBuildings)
		{
			if( userBuilding.state == UserBuilding.State.Open)
			{
				++cnt;
			}
		}
		return cnt;
	}

	/// <summary>
	/// 上陸するキャラモデルIDを取得する
	/// </summary>
	public static int GetResortCharacterModelId()
	{
		// リゾートにいるキャラモデルIDリスト
		List<string> resortCharaIdList = Util.GetResortCharaList();

		// Adds each acquired avatar's model id unless some entry already contains it as a
		// substring. For example, an entry "1010101" blocks a second "1010101".
		foreach (UserAvatar userAvatar in Singleton<ServerDataManager>.I.userAvatars)
		{
			if (!userAvatar.isAcquired)
			{
				continue;
			}

			string modelId = Singleton<ServerDataManager>.I.GetAvatarModelId(userAvatar.avatarId).ToString();
			
			// 対象モデルIDが含まれているデータが見つからなかったら追加
			if (resortCharaIdList.Find(x => x.Contains(modelId)) == null)
			{
				resortCharaIdList.Add(modelId);
			}
		}

		// バグチェック（しなさそう）
		if (resortCharaIdList.Count <= 0)
		{
			// Fallback when no candidate exists: one of four fixed model ids at random.
			int[] ids = new int[] {
				1010101,
				2010101,
				1020101,
				2020101,
			};

			return ids[UnityEngine.Random.Range(0, ids.Length)];
		}

		int result = UnityEngine.Random.Range(0, resortCharaIdList.Count);

		// Entries must be integer strings, or int.Parse throws.
		int id = int.Parse(resortCharaIdList[result]);

		return id;
	}

	/// <summary>
	/// 上陸するキャラモデルIDを重複なしで取得する
	/// </summary>
	public static List<int> GetResortCharacterModelIdsNotRepeat(int num)
	{
		// リゾートにいるキャラモデルIDリスト
		List<string> resortCharaIdList = Util.GetResortCharaList();

		// Unlike GetResortCharacterModelId, this adds every avatar's model, acquired or not.
		foreach (UserAvatar userAvatar in Singleton<ServerDataManager>.I.userAvatars)
		{
			string modelId = Singleton<ServerDataManager>.I.GetAvatarModelId(userAvatar.avatarId).ToString();
			
			// 対象モデルIDが含まれているデータが見つからなかったら追加
			if (resortCharaIdList.Find(x => x.Contains(modelId)) == null)
			{
				resortCharaIdList.Add(modelId);
			}
		}

		// バグチェック（しなさそう）
		if (resortCharaIdList.Count > 0)
		{
			// Pairs each id with a random key and sorts, so the list comes back shuffled with each
			// candidate once. Callers index it modulo its length.
			List<KeyValuePair<int, string>> randList = new List<KeyValuePair<int, string>>();
			foreach(string id in resortCharaIdList)
			{
				KeyValuePair<int, string> kv = new KeyValuePair<int, string>(UnityEngine.Random.Range(0, int.MaxValue), id);
				randList.Add( kv );
			}

			// シャッフル
			randList.Sort((KeyValuePair<int, string> a, KeyValuePair<int, string> b) =>
			{
				return a.Key - b.Key;
			});

			List<int> resultIdList = new List<int>();
			foreach(KeyValuePair<int, string> id in randList)
			{
				int result = int.Parse(id.Value);
				resultIdList.Add(result);
			}

			return resultIdList;
		}
		else
		{
			int[] ids = new int[] {
				1010101,
				2010101,
				1020101,
				2020101,
			};

			// Fallback in fixed order when there are no candidates.
			return new List<int>(ids);
		}
	}

	private static int Compare(ResortCharaView a, ResortCharaView b)
	{
		// Null entries sort after non-null ones.
		if (a == null && b != null)
		{
			return 1;
		}
		else if (a != null && b == null)
		{
			return -1;
		}
		else
		{
			// Otherwise ascending by m_busstopCountNo: 2 against 5 gives -3, so the first view
			// comes first.
			return a.m_busstopCountNo - b.m_busstopCountNo;
		}
	}
	
	public List<ResortCharaView> GetGetOnRemoveChara(int busstopModelPosId)
	{
		// Collects views that reached the end of their path at the given stop, in the order given
		// by Compare.
		List<ResortCharaView> removeList = new List<ResortCharaView>();

		// 全チェック
		foreach (KeyValuePair<int, ResortCharaView> pair in m_resortCharaViewMap)
		{
			NavMeshAgentView.State state = pair.Value.state;

			// 目的地に辿り着いていない
			if (state != NavMeshAgentView.State.End)
			{
				continue;
			}

			// 同じバスストップに向かっていた場合
			if (pair.Value.towardBusstopModelPosId == busstopModelPosId)
			{
				removeList.Add(pair.Value);
			}
		}

		removeList.Sort(Compare);

		return removeList;
	}
	
	public void RemoveLcd(ResortCharaLifeCycleData lcd)
	{
		if (lcd.IsVip())
		{
			// Freeing the slot lets AddCharacterGotoBusstop choose a new VIP once the interval has
			// passed.
			m_vipLcdNo = -1;
		}

		m_resortCharaLCDList.Remove(lcd);
	}
	
	/// <summary>
	/// リゾートに指定人数以上キャラが存在しているかチェック
	/// </summary>
	public bool IsPeopleEntryOver()
	{
		// Counts records, not views, so riding and staying characters with no view still fill the
		// limit.
		return ( m_resortCharaLCDList.Count >= Singleton<ServerDataManager>.I.GetPeopleNum() );
	}

	/// <summary>
	/// バスストップにキャラ追加(Offスタート)
	/// </summary>
	public void AddCharacterGotoBusstop(Vector3 startPos, int towardBusstopModelPosId, int resourceCharacterModelId, bool firstChara = false, bool airport = false)
	{
		// すでに貯まっていたら追加しない
		if (IsPeopleEntryOver())
		{
			// Nothing is created or queued once the record count reaches the people limit.
			return;
		}

		UserBuildingView startUserBuildingView = null;
		int carId = -1;

		Vector3 endPos = Vector3.zero;
		// A stop id with no bus-stop transform ends the call silently.
		if (GetBusstopPosition(towardBusstopModelPosId, ref endPos))
		{
			CharaItemData itemData = null;

			// データ作成
			ResortCharaLifeCycleData lcd = new ResortCharaLifeCycleData();

			// チュートリアルが終わっていたら訪問者やVIPを出す
			if (Singleton<ServerDataManager>.I.ExistUserTutorial((int)Singleton<TutorialManager>.I.GetEndTutorialId()))
			{
				// Queued visitors come first, consumed front to back. A visitor also stamps
				// m_vipLastTime, which delays the next VIP by VIP_INTERVAL.
				if (m_visitorList.Count > 0)
				{
					// 訪問者のアバターのモデルを使う
					resourceCharacterModelId = Singleton<ServerDataManager>.I.GetAvatarModelId(m_visitorList[0].AvatarId);

					// だした時刻を保存
					m_vipLastTime = Time.time;

					lcd.SetVisitor(m_visitorList[0]);
					m_visitorList.RemoveAt(0);
				}
				else if (m_vipLcdNo == -1)
				{
					// VIPの出現間隔時間を過ぎていたらCharacterを出す
					if (m_vipLastTime == 0.0f || Time.time - m_vipLastTime >= VIP_INTERVAL)
					{
						// リゾートにいるキャラモデルIDリスト
						List<string> vipCharaIdList = new List<string>();
						// A VIP is tried only when no VIP record is alive. The first try happens
						// while m_vipLastTime is still 0; after that, each try waits 300 s. For
						// example, a VIP at time 100 allows the next from 400.
						List<string> resortCharaIdList = Util.GetResortCharaList();

						foreach (UserAvatar userAvatar in Singleton<ServerDataManager>.I.userAvatars)
						{
							if (!userAvatar.isAcquired)
							{
								continue;
							}

							// VIP candidates are acquired avatars whose model id is not contained
							// in the resort character list, so a VIP looks unlike ordinary
							// visitors.
							string modelId = Singleton<ServerDataManager>.I.GetAvatarModelId(userAvatar.avatarId).ToString();
							
							// 対象モデルIDが含まれているデータが見つからなかったら追加
							if (resortCharaIdList.Find(x => x.Contains(modelId)) == null)
							{
								vipCharaIdList.Add(modelId);
							}
						}

						// Vip の人はリストから抽選
						if (vipCharaIdList.Count > 0)
						{
							// Picks a candidate at random, flags the record and keeps its number
							// so only one VIP exists at a time. It then shows the arrival message.
							int index = UnityEngine.Random.Range(0, vipCharaIdList.Count);
							resourceCharacterModelId = int.Parse(vipCharaIdList[index]);

							// VIPに設定
							lcd.SetVip(true);

							// Vip Character の LCD を保存
							m_vipLcdNo = lcd.GetLcdNo();

							// だした時刻を保存
							m_vipLastTime = Time.time;

							// インフォメーションを表示
							m_resortManager.resortBgView.SendGameInformationMessage(Util.GetString("RESORT_INFORMATION_TEXT_VIP_COMING"), GameInformationView.IconType.None, 0);
						}
					}
				}
			}

			// 初期化
			lcd.SetModelId(resourceCharacterModelId);
			// FERRY_BUSSTOP is the phase that addCharacterBase rolls back when it cannot spawn the
			// view.
			lcd.SetPhase(ResortCharaLifeCycleData.PHASE.FERRY_BUSSTOP);
			lcd.SetAirport(airport);

			// ビルにもう行ってはいけない
			lcd.UpdateOldTripBuildingRate();

			// 追加
			m_resortCharaLCDList.Add(lcd);

			// バック更新
			List<CharaItem> charaBag = Singleton<ServerDataManager>.I.GetBagItems();
			// Picks one of the server bag items at random. The bag list must not be empty.
			int num = UnityEngine.Random.Range(0, charaBag.Count);
			int itemId = charaBag[num].itemId;

			// 3Dデータを取得
			itemData = Singleton<CharaItemManager>.I.GetBagItemData(itemId);
			lcd.SetBagNo(itemId);

			// チュートリアル用に初期値が入っていない場合は仮データを初期設定する
			if (!Singleton<ServerDataManager>.I.ExistUserTutorial((int)TutorialId.ResortOpening))
			{
				// Before the opening tutorial, the first airport passenger gets 1 and every other
				// character gets 2.
				lcd.SetTutorialFirst( (firstChara ? 1 : 2) );
			}

			// Sets out from the arrival point to the target stop, with no get-off stop and no
			// start building.
			if (lcd != null)
			{
				// キャラクターを追加
				addCharacterBase(startPos, endPos, lcd, carId, towardBusstopModelPosId, null, startUserBuildingView, true, itemData);
			}
		}
	}

	private bool addCharacterGotoBuildingSubFerryBusstop(Vector3 startPos, int getOffBusstopId, int getOffBusstopModelPosId, ResortCharaLifeCycleData lcd)
	{
		// 範囲内ランダムのビルを探す
		Vector3 endPos = Vector3.zero;
		// Tutorial-first characters look only at the category named FAIRY_WHEEN; others look only
		// at BEACH buildings.
		Building.Category parentCat = lcd.IsTutorialFirstHead() ? Building.Category.FAIRY_WHEEN : Building.Category.BEACH;

		// A null result means no candidate building. The method then returns false and the record
		// is left unchanged.
		UserBuildingView targetUserBuildingView = SearchTargetBuildingView(ref endPos, getOffBusstopModelPosId, parentCat);
		if (targetUserBuildingView != null)
		{
			int partitionId = Singleton<CasinoApp>.I.GetPartitionId(targetUserBuildingView.userBuilding.pos);

			// AddBusstopId returning true sends the character to the building. Otherwise it is
			// sent home to its port with SameBad set.
			if (lcd.AddBusstopId(getOffBusstopId))
			{
				// 3Dデータを取得
				CharaItemData itemData = Singleton<CharaItemManager>.I.GetBagItemData(lcd.GetBagNo());

				// ビルにGo
				lcd.SetPhase(ResortCharaLifeCycleData.PHASE.GO_BUILDING);
				lcd.SetNowBuildingView(targetUserBuildingView);
				lcd.SetBusstopId(getOffBusstopId);
				// The stop it got off at becomes the stop it returns to when leaving the building.
				lcd.SetBusstopModelId(getOffBusstopModelPosId);

				// ビルにもう行ってはいけない
				lcd.UpdateOldTripBuildingRate();

				addCharacterBase(
					startPos,
					endPos,
					lcd,
					getOffBusstopModelPosId,
					-1,
					targetUserBuildingView,
					null,
					false,
					itemData
				);
			}
			else
			{
				// 3Dデータを取得
				CharaItemData itemData = Singleton<CharaItemManager>.I.GetBagItemData(lcd.GetBagNo());

				// 範囲内にもうビルがない
				lcd.SetNowBuildingView(null);
				lcd.SetPhase(ResortCharaLifeCycleData.PHASE.RETURN_FERRY);
					
				// 同じかぶる
				lcd.SetSameBad(true);

				// ビルにもう行ってはいけない
				lcd.UpdateOldTripBuildingRate();

				getOffBusstopModelPosId = lcd.GetBusstopModelId();

				// Walks from the stop to the port position and port stop given by the record.
				addCharacterBase(
					startPos,
					lcd.GetPortPosition(m_resortManager.resortBgView),
					lcd,
					lcd.GetPortBusstopModelId(),
					-1,
					null,
					null,
					false,
					itemData);
			}
			// True means the character was placed, either at a building or on its way home.
			return true;
		}
		return false;
	}

	/// <summary>
	/// Getting off at the ferry or airport stop means the trip is over. Any other stop leads to a
	/// building search.
	/// </summary>
	private bool addCharacterGotoBuildingSubReturnBusstop(Vector3 startPos, int getOffBusstopId, int getOffBusstopModelPosId, ResortCharaLifeCycleData lcd)
	{
		// 帰り場合
		if (getOffBusstopModelPosId == ResortBgView.FERRY_PORT_BUSSTOP_MODEL_POS_ID || getOffBusstopModelPosId == ResortBgView.AIR_PORT_BUSSTOP_MODEL_POS_ID)
		{
			// 飛行機と船で戻りを分ける
			lcd.SetAirport(getOffBusstopModelPosId == ResortBgView.AIR_PORT_BUSSTOP_MODEL_POS_ID);

			// 港にGo
			lcd.SetPhase(ResortCharaLifeCycleData.PHASE.RETURN_FERRY);

			// ビルにもう行ってはいけない
			lcd.UpdateOldTripBuildingRate();

			// 3Dデータを取得
			CharaItemData itemData = Singleton<CharaItemManager>.I.GetBagItemData(lcd.GetBagNo());
			
			addCharacterBase(
				startPos,
				lcd.GetPortPosition(m_resortManager.resortBgView),
				lcd,
				getOffBusstopModelPosId,
				-1,
				null,
				null,
				false,
				itemData
			);
			return true;
		}
		else
		{
			// 範囲内ランダムのビルを探す
			return addCharacterGotoBuildingSubFerryBusstop(startPos, getOffBusstopId, getOffBusstopModelPosId, lcd);
		}
	}

	/// <summary>
	/// Writes the ferry appearance point into endPos regardless of the character.
	/// </summary>
	public void ReturnFerry(ref Vector3 endPos)
	{
		// 港の位置を返す
		endPos = m_resortManager.resortBgView.getOffFerryAppearancePoint.position;
	}

	/// <summary>
	/// 乗っているバスがバスストップに来たので降ろして次の目的地へ向かわせる
	/// </summary>
	public bool AddCharacterGotoBuilding(Vector3 startPos, int busstopId, int getOffBusstopModelPosId, int carId, bool startBusstop = false)
	{
		// Only riding records are considered. The first record that can be placed wins, so at most
		// one character leaves the bus per call.
		foreach (ResortCharaLifeCycleData lcd in m_resortCharaLCDList)
		{
			if (lcd.GetState() != ResortCharaLifeCycleData.STATE.RIDE)
			{
				continue;
			}

			// ルートが違う
			if (carId >= 0 && lcd.GetCarId() != carId)
			{
				continue;
			}

			// 乗ったバスストップに到着
			if (startBusstop && busstopId == lcd.GetBusstopId() )
			{
				continue;
			}

			switch (lcd.GetPhase())
			{
			// Arrivals and returning riders take the same path. Other phases stay on board.
			case ResortCharaLifeCycleData.PHASE.FERRY_BUSSTOP:
				{
					if (addCharacterGotoBuildingSubReturnBusstop(startPos, busstopId, getOffBusstopModelPosId, lcd))
					{
						return true;
					}
					break;
				}

			case ResortCharaLifeCycleData.PHASE.RETURN_BUSSTOP:
				{
					if (addCharacterGotoBuildingSubReturnBusstop(startPos, busstopId, getOffBusstopModelPosId, lcd))
					{
						return true;
					}

					break;
				}
			}
		}
		return false;
	}

	private bool addCharacterGotoBuildingSubGoBuilding(ResortCharaLifeCycleData lcd)
	{
		UserBuildingView view = lcd.GetNowBuildingView();
		// A building still waiting on a departing character keeps this one inside. It returns
		// false, so the check runs again on the next 0.25 s tick.
		if (view.IsMoneryCharaWait())
		{
			return false;
		}

		// 追加
		lcd.AddTripBuildingCount();

		int partitionId = Singleton<CasinoApp>.I.GetPartitionId(view.userBuilding.pos);
		Partition partition = Singleton<CasinoApp>.I.GetPartition(partitionId);

		// ビーチにいるのにサメがいる場合は港に向かう
		if (partition.category == Partition.Category.Beach && m_resortManager.resortBgView.IsSharkMovingFromPartitionId(partitionId))
		{
			// When a shark is moving in a beach partition, the character goes straight to its port
			// with SharkBad set and its trip count reset.
			lcd.SetNowBuildingView(null);
			lcd.SetPhase(ResortCharaLifeCycleData.PHASE.RETURN_FERRY);
			// 今、ビルにいない場合はFERRYに行って終了する

			lcd.SetSharkBad(true);
			lcd.ResetTripBuildingCount();

			int tmpBusstopModelPosId = lcd.GetBusstopModelId();

			// Marks the building as waiting until this departing character is handled.
			view.SetMoneyCharaWait(true);

			addCharacterBase(
				view.transform.position,
				lcd.GetPortPosition(m_resortManager.resortBgView),
				lcd,
				lcd.GetPortBusstopModelId(),
				-1,
				null,
				view, // 親ビル
				false,
				null
			);
		}
		else
		{
			// 限界までいったら終り
			if (lcd.IsTripBuildingCountMax(false))
			{
				// 最終チェック
				bool r = CheckTargetBuildingView(view, lcd.GetBusstopModelId());
				// At the trip limit, the character heads to its port only if the building is still
				// Open and still served by its stop. Otherwise it returns true and the caller
				// deletes the record.
				if (r)
				{
					lcd.SetNowBuildingView(null);
					lcd.SetPhase(ResortCharaLifeCycleData.PHASE.RETURN_FERRY);
					// 今、ビルにいない場合はFERRYに行って終了する

					int tmpBusstopModelPosId = lcd.GetBusstopModelId();

					// 3Dデータを取得
					CharaItemData itemData = Singleton<CharaItemManager>.I.GetResortCharaItemData(view.buildingId, lcd.IsTripBuildingCountMax(false));

					view.SetMoneyCharaWait(true);

					addCharacterBase(
						view.transform.position,
						lcd.GetPortPosition(m_resortManager.resortBgView),
						lcd,
						lcd.GetPortBusstopModelId(),
						-1,
						null,
						view, // 親ビル
						false,
						itemData
					);
				}
				else
				{
					return true; // これ以上止まっていられないのでデータを削除する
				}
			}
			else
			{
				// バスストップから帰る
				Vector3 endPos = Vector3.zero;
				// Below the limit the character walks back to its stop. A stop without a position
				// returns false and the record retries on a later tick.
				if (GetBusstopPosition(lcd.GetBusstopModelId(), ref endPos))
				{
					// 最終チェック
					bool r = CheckTargetBuildingView(view, lcd.GetBusstopModelId());
					if (r)
					{
						lcd.SetNowBuildingView(null);
						lcd.SetPhase(ResortCharaLifeCycleData.PHASE.RETURN_BUSSTOP);
						// 今、ビルにいないのでBusstopに戻る
						
						int tmpBusstopModelPosId = lcd.GetBusstopModelId();

						// 3Dデータを取得
						CharaItemData itemData = Singleton<CharaItemManager>.I.GetResortCharaItemData(view.buildingId, lcd.IsTripBuildingCountMax(false));

						view.SetMoneyCharaWait(true);
						
						// No get-off stop; the character walks toward its own stop, starting from
						// the building.
						addCharacterBase(
							view.transform.position,
							endPos,
							lcd,
							-1,
							tmpBusstopModelPosId,
							null,
							view, // 親ビル
							false,
							itemData
						);
					}
					else
					{
						return true; // これ以上止まっていられないのでデータを削除する
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// バスストップにキャラ追加(timerOnスタート)
	/// </summary>
	public void AddCharacterGotoBusstop()
	{
		// リゾートキャラが動いていないと作らない
		if (!m_playCharacters)
		{
			// While paused, staying characters keep waiting and no record is removed.
			return;
		}

		// Records are collected during the loop and removed afterwards, because RemoveLcd edits
		// the list being iterated.
		List<ResortCharaLifeCycleData> removeList = new List<ResortCharaLifeCycleData>();
		foreach (ResortCharaLifeCycleData lcd in m_resortCharaLCDList)
		{
			// 滞在中のみ
			if (lcd.GetState() != ResortCharaLifeCycleData.STATE.STAY)
			{
				continue;
			}

			// 止まっている一定時間に達していない
			if (!lcd.IsStayTime())
			{
				// The stay timer is kept inside the record; only records whose time has passed
				// move on.
				continue;
			}

			ResortCharaLifeCycleData.PHASE phase = lcd.GetPhase();
			switch (phase)
			{
			case ResortCharaLifeCycleData.PHASE.GO_BUILDING:
				{
					if (addCharacterGotoBuildingSubGoBuilding(lcd))
					{
						removeList.Add(lcd);
					}
					break;
				} // case: ResortCharaLifeCycleData.PHASE.GO_BUILDING

			// Staying records in any other phase are left for other code to handle.
			default:
				break;
			}
		}

		foreach (ResortCharaLifeCycleData lcd in removeList)
		{
			RemoveLcd(lcd);
		}
	}
	
	/// <summary>
	/// 任意で指定したバスストップにイベントキャラ追加
	/// </summary>
	public bool AddEventCharaGotoBuilding(int busStopId, int modelId, int userBuildingId)
	{
		// バスストップからキャラ出発
		Vector3 startCharaPos = Vector3.zero;
		// busStopId is looked up as a bus-stop model position. It returns false only when that
		// lookup fails.
		if (GetBusstopPosition(busStopId, ref startCharaPos))
		{
			// 対象UserIDを持つビルを探して位置を取得
			UserBuildingView targetUserBuildingView = m_resortManager.GetUserBuildingViewById(userBuildingId);
			if (targetUserBuildingView != null)
			{
				// Event characters have no record. They pass their own model id and cannot be
				// tapped; with a model id other than -1 they get no chit-chat.
				addCharacterBase(
					startCharaPos,
					targetUserBuildingView.transform.position,
					null,
					busStopId,
					-1,
					targetUserBuildingView, // 親ビル
					null,
					false,
					null,
					false,
					modelId,
					true);
			}
			return true;
		}

		return false;
	}

	/// <summary>
	/// キャラ追加の基礎処理
	/// </summary>
	private void addCharacterBase(
		Vector3 startPos,						// 出発点 
		Vector3 endPos,							// 到着点 
		ResortCharaLifeCycleData lcd,			// キャラ設定（イベントキャラの場合はNULLで，モデルが指定されていれば良い）
		int getOffBusstopModelPosId = -1,		// 降りたバス（general）
		int towardBusstopModelPosId = -1,		// 行き先のバス（general）
		UserBuildingView targetBuildingView = null,     // 目的地の建物（building）
		UserBuildingView startBuildingView = null,		// 出発地の建物（building）
		bool bFerry = false,					// 船で上陸するか
		CharaItemData itemData = null,			// アイテム情報
		bool b2dEffect = false,
		int characterId = -1,					// （イベントキャラの場合）モデルID指定
		bool tapDisable = false
		)
	{
		// Walkers are capped by charaMax. A record still in FERRY_BUSSTOP is dropped and its
		// visitor goes back to the front of the queue, to be the next one tried. Records in other
		// phases are kept without a view.
		if (charaCount >= charaMax)
		{
			if (lcd != null && lcd.GetPhase() == ResortCharaLifeCycleData.PHASE.FERRY_BUSSTOP)
			{
				// カウントに入るが船には乗られていないステータス
				RemoveLcd(lcd);
				if (lcd.GetVisitor() != null)
				{
					m_visitorList.Insert(0, lcd.GetVisitor());
				}
			}
			return;
		}

		// キャラが動いていないと作らない
		if (!m_playCharacters)
		{
			// Same rollback while characters are paused.
			if (lcd != null && lcd.GetPhase() == ResortCharaLifeCycleData.PHASE.FERRY_BUSSTOP)
			{
				// カウントに入るが船には乗られていないステータス
				RemoveLcd(lcd);
				if (lcd.GetVisitor() != null)
				{
					m_visitorList.Insert(0, lcd.GetVisitor());
				}
			}
			return;
		}

		// 【CASINO_FEVER
		bool existing = characterId != -1; // すでにどっからかくる
		// 】

		if (lcd != null)
		{
			// The model comes from the record, which overrides characterId.
			characterId = lcd.GetModelId();

			// 仮でWalkにしておく
			lcd.SetState(ResortCharaLifeCycleData.STATE.WALK);
		}
		else
		{
			// Without a record or a model id, a random resort model is used.
			if (characterId == -1)
			{
				// lcdがいない場合はここでモデルIDを取得する
				characterId = GetResortCharacterModelId();
			}
		}

		// キャラ生成
		ResortCharaView resortCharaView = CreateCharaView(characterId, startPos, m_myResort, m_fukidashiEnabled, lcd, (ResortCharaView createdCharaView) =>
		{
			// キャラ初期化完了コールバック
			Singleton<SoundManager>.I.PlaySoundWithHelper(
				createdCharaView.soundHelper,
				(int)SoundId.GET_ON_STRE,
				false,
				true,
				1.0f // volume
				);
		}, itemData);
		
		// 追加
		m_objCharas.Add(resortCharaView);

		// Every character spawned here is MOVE type, so it counts toward charaCount.
		resortCharaView.SetParam(m_nextId, getOffBusstopModelPosId, towardBusstopModelPosId, targetBuildingView, endPos, startBuildingView, ResortCharaView.MOVE_TYPE.MOVE, tapDisable);

		if (b2dEffect)
		{
			resortCharaView.Set2DEffect();
		}

		if (lcd != null && lcd.GetVisitor() != null)
		{
			// A visitor shows its name bubble, and a VIP shows an event bubble instead.
			resortCharaView.SetFukidashi(FukidashiIcon.Visitor, 2.4f);
			resortCharaView.SetVisitorName(lcd.GetVisitor().Name);
		}
		else if (lcd != null && lcd.IsVip())
		{
			resortCharaView.SetFukidashi(FukidashiIcon.GuideCharaEvent, 1.55f);
		}

		// 登録
		m_resortCharaViewMap.Add(m_nextId, resortCharaView);

		// Runs a culling pass on the new view immediately.
		Singleton<CullingObjectManager>.I.Culling(resortCharaView.cullingObjView);

		m_nextId++;

#region 【CASINO_FEVER
		// 既にどこからかくる
		if (existing)
		{
			// Characters spawned with an explicit model id stop here without chit-chat.
			return;
		}
#endregion

		// 幸運キャラ、訪問者
		if (lcd != null && lcd.GetPhase() != ResortCharaLifeCycleData.PHASE.GO_BUILDING)
		{
			// Only plain record-based characters entering GO_BUILDING, and characters without a
			// record, get a chit-chat talk. VIPs and visitors keep their own bubbles.
			// AttachFukidashiTalk still grants the type to only one character.
			return;
		}
		if (lcd != null && lcd.IsVip())
		{
			return;
		}
		if (lcd != null && lcd.GetVisitor() != null)
		{
			return;
		}

		// 吹き出しOK
		AttachFukidashiTalk(resortCharaView, CharaTalk.Type.ResortChitChat);
	}

	/// <summary>
	/// バスストップ位置を取得
	/// </summary>
	public bool GetBusstopPosition(int busstopId, ref Vector3 endPos)
	{
		// Returns false and leaves endPos untouched when the background has no transform for the
		// id.
		Transform busStopTransform = m_resortManager.resortBgView.GetBusStopPosition(busstopId);
		if (busStopTransform != null)
		{
			endPos = busStopTransform.position;
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// ビル最終チェック
	/// </summary>
	public bool CheckTargetBuildingView(UserBuildingView view, int getOffBusstopModelPosId)
	{
		// True only when the view stands at one of the stop's positions, a server building exists
		// there, and it is Open. An empty or missing position map gives false.
		if (userBuildingPosMap != null && userBuildingPosMap.Count > 0)
		{
			BusStop busStop = Singleton<CasinoApp>.I.GetBusStop(Singleton<ResortRelayPointManager>.I.GetBusstopId(getOffBusstopModelPosId));
			if (m_resortManager != null && busStop != null)
			{
				// ビルの中で条件を満たすものを探す
				foreach (int pos in busStop.poses)
				{
					// 帳簿上のビルがない
					UserBuilding userBuilding = Singleton<ServerDataManager>.I.GetUserBuildingByPos(pos);
					if (userBuilding == null)
					{
						continue;
					}

					// ビジュアル上のビルがない
					UserBuildingView userBuildingView = m_resortManager.GetUserBuildingViewByPos(pos);
					if (userBuildingView != null)
					{
						// 同じビル
						if (userBuildingView == view)
						{
							if (userBuildingView.userBuilding != null && userBuildingView.userBuilding.state == UserBuilding.State.Open)
							{
								return true;
							}
						}
					}
				}
			}
		}

		return false;
	}

	/// <summary>
	/// ビル検索
	/// </summary>
	public UserBuildingView SearchTargetBuildingView(ref Vector3 endPos, int getOffBusstopModelPosId, Building.Category category = Building.Category.None, Building.Category notCategory = Building.Category.None)
	{
		UserBuildingView targetUserBuildingView = null;
		// Candidates must exist on the server, be Open, have parseable parameters, have a view,
		// pass the category filters and accept more guests. With no candidate, the method returns
		// null and endPos is left untouched.
		if (userBuildingPosMap.Count > 0)
		{
			// ビルの中で条件を満たすものを探す
			List<WalkingTargetBuilding> buildings = new List<WalkingTargetBuilding>();
			BusStop busStop = Singleton<CasinoApp>.I.GetBusStop(Singleton<ResortRelayPointManager>.I.GetBusstopId(getOffBusstopModelPosId));
			int sum = 0;
			if (busStop != null)
			{
				foreach (int pos in busStop.poses)
				{
					// 帳簿上のビルがない
					UserBuilding userBuilding = Singleton<ServerDataManager>.I.GetUserBuildingByPos(pos);
					if (userBuilding == null)
					{
						continue;
					}
					// 未開拓
					if (userBuilding.state != UserBuilding.State.Open)
					{
						continue;
					}

					ResortStats resortStats = Singleton<CasinoApp>.I.resortStats;
					int guest = resortStats.GetPosGuest(userBuilding.pos);

					// 滞在できない建物を削除
					Building.CollectParams collectParams = Building.CollectParams.Parse(userBuilding.parameters);
					if(collectParams == null)
					{
						continue;
					}

					// ビジュアル上のビルがない
					UserBuildingView userBuildingView = m_resortManager.GetUserBuildingViewByPos(pos);
					if (userBuildingView != null)
					{
						// カテゴリー指定
						if( category != Building.Category.None && category != userBuildingView.building.category )
						{
							continue;
						}

						// カテゴリーが嫌だという指定
						if( notCategory != Building.Category.None && notCategory == userBuildingView.building.category )
						{
							continue;
						}

						// リタールンだと最大値がわからない
						bool maxCheckResult = true;
						maxCheckResult = userBuildingView.IsGuestMaxCharaEntry();

						if (maxCheckResult)
						{
							buildings.Add(new WalkingTargetBuilding(guest, userBuildingView));
							sum += guest;
						}
					}
				}
			}

			if (buildings.Count > 0)
			{
				// The pick is uniform over the candidates with Random.Range.
				int index = UnityEngine.Random.Range(0, buildings.Count);
				targetUserBuildingView = buildings[index].view;
				endPos = targetUserBuildingView.GetCharaMoveEndPos();
			}
		}

		return targetUserBuildingView;
	}

	/// <summary>
	/// 位置をキーにしたビルのマップを取得する
	/// </summary>
	public Dictionary<int, UserBuildingView> userBuildingPosMap
	{
		get
		{
			// Read through to the ResortManager on each access, so Init must have run.
			return m_resortManager.userBuildingViewPosMap;
		}
	}

	/// <summary>
	/// リゾート空間に存在するキャラの削除処理(1frame以内だから実質即削除)
	/// </summary>
	public void EntryRemoveResortChara(ResortCharaView view)
	{
		// Processed on the next Update that runs while ready and playing. While paused, the queue
		// keeps growing.
		m_removeResortCharas.Add(view);
	}

	/// <summary>
	/// ビーチのキャラの削除処理
	/// </summary>
	/// <param name="view">View.</param>
	public void EntryRemoveBeachChara(ResortCharaView view)
	{
		m_removeBeachCharas.Add(view);
	}

	#region Unity Lifecycle

	private void Update()
	{
		// Ready状態になっていなかったら何もしない
		if (!m_ready)
		{
			return;
		}

		// リゾートのキャラ動作フラグがたっていなかったら処理しない。
		if (!m_playCharacters)
		{
			return;
		}

		// RemoveChara must not queue into this list, since it is being iterated.
		foreach (ResortCharaView view in m_removeResortCharas)
		{
			RemoveChara(view);
		}
		m_removeResortCharas.Clear();

		// ビーチのやつはただ移動処理するだけ。
		foreach (ResortCharaView view in m_removeBeachCharas)
		{
			// Beach and visitor views are not destroyed. Each gets a new random target in its own
			// span, keeps its id and move type, and is marked ready again.
			float XFrom = 0.0f;
			Vector3 createPos = Vector3.zero;
			int pos = view.VisitorPos;
			if (view.GetMoveType() == ResortCharaView.MOVE_TYPE.VISITOR)
			{
				XFrom = (m_visitorCharaAppearancePoints[pos + 1].position.x - m_visitorCharaAppearancePoints[pos].position.x);
				createPos = m_visitorCharaAppearancePoints[pos].position;
			}
			else
			{
				XFrom = (m_bikiniCharaAppearancePoints[1].position.x - m_bikiniCharaAppearancePoints[0].position.x);
				createPos = m_bikiniCharaAppearancePoints[0].position;
			}
			createPos.Set(createPos.x + UnityEngine.Random.Range(0, XFrom), createPos.y, createPos.z);
			view.SetParam(view.id,  -1, -1, null, createPos, null, view.GetMoveType(), false);
			view.ReadyFinish();
		}
		m_removeBeachCharas.Clear();
	}

	#endregion Unity Lifecycle
	
	/// <summary>
	/// 建物の状況に合わせてトークとキャラデータを更新する
	/// </summary>
	public void Refresh()
	{
		// Counts owned buildings per building id, so only presence matters to the talk rules.
		Dictionary<int, int> buildingIdMap = new Dictionary<int, int>();
        
        foreach (UserBuilding userBuilding in Singleton<ServerDataManager>.I.userBuildings)
		{
			if (!buildingIdMap.ContainsKey(userBuilding.buildingId))
			{
				buildingIdMap.Add(userBuilding.buildingId, 0);
			}
            
			buildingIdMap[userBuilding.buildingId]++;
		}
        
		// Rebuilt from scratch. ExistsBuilding talks apply when the building named in
		// parameters[0] is owned, and NotExistsBuilding talks when it is not.
		m_activeCharaTalks.Clear();
        
		foreach (CharaTalk charaTalk in Util.GetCharaTalkList().list)
		{
			switch (charaTalk.type)
			{
			case CharaTalk.Type.ExistsBuilding:
				{
					int userBuildingId = int.Parse(charaTalk.parameters[0]);
					if (buildingIdMap.ContainsKey(userBuildingId))
					{
						m_activeCharaTalks.Add(charaTalk);
					}
					break;
				}
			case CharaTalk.Type.NotExistsBuilding:
				{
					int userBuildingId = int.Parse(charaTalk.parameters[0]);
					if (!buildingIdMap.ContainsKey(userBuildingId))
					{
						m_activeCharaTalks.Add(charaTalk);
					}
					break;
				}
			}
		}

		// Views whose current talk no longer fits lose the talk and bubble.
		foreach (KeyValuePair<int, ResortCharaView> pair in m_resortCharaViewMap)
		{
			if (pair.Value.charaTalk != null)
			{
				switch (pair.Value.charaTalk.type)
				{
				case CharaTalk.Type.ExistsBuilding:
				{
					int userBuildingId = int.Parse(pair.Value.charaTalk.parameters[0]);
					if (!buildingIdMap.ContainsKey(userBuildingId))
					{
						pair.Value.charaTalk = null;
						pair.Value.UnsetFukidashi();
					}
					break;
				}
				case CharaTalk.Type.NotExistsBuilding:
				{
					int userBuildingId = int.Parse(pair.Value.charaTalk.parameters[0]);
					if (buildingIdMap.ContainsKey(userBuildingId))
					{
						pair.Value.charaTalk = null;
						pair.Value.UnsetFukidashi();
					}
					break;
				}
				}
			}
		}

		// 乗っているバスや滞在しているビルがなくなったキャラをチェックする
		List<ResortCharaLifeCycleData> removeList = new List<ResortCharaLifeCycleData>();
		foreach (ResortCharaLifeCycleData lcd in m_resortCharaLCDList)
		{
			// A rider survives only if a bus with its car id still exists and has a route.
			if (lcd.GetState() == ResortCharaLifeCycleData.STATE.RIDE)
			{
				bool checkOk = false;
				foreach (UserBus userBus in Singleton<ServerDataManager>.I.userBuses)
				{
					if( userBus.id == lcd.GetCarId() && !string.IsNullOrEmpty(userBus.routes))
					{
						checkOk = true;
						break;
					}
				}

				// このキャラが乗っているバスが削除されたので削除予定対象に入れる
				if (!checkOk)
				{
					removeList.Add(lcd);
				}
			}
			else if (lcd.GetState() == ResortCharaLifeCycleData.STATE.STAY)
			{
				// A stayer survives only if its building view's userBuilding is the same object in
				// the server list and is Open. A record without a building view is removed.
				bool checkOk = false;
				foreach (UserBuilding b in Singleton<ServerDataManager>.I.userBuildings)
				{
					// このキャラが滞在しているビルが開拓済みで残っているか
					if (lcd.GetNowBuildingView() != null && b == lcd.GetNowBuildingView().userBuilding)
					{
						if (b.state == UserBuilding.State.Open)
						{
							checkOk = true;
							break;
						}
					}
				}
				if (!checkOk)
				{
					removeList.Add(lcd);
				}
			}
		}
		// Removed after the loop for the same reason as in the staying-character check.
		foreach (ResortCharaLifeCycleData lcd in removeList)
		{
			RemoveLcd(lcd);
		}
	}

	/// <summary>
	/// イベントのタップ評価
	/// </summary>
	public bool TapEventAnimation(int charaId)
	{
		// True means the tap is consumed: an unknown id, a character being removed or already
		// tapped, or a beach or visitor character.
		if (!m_resortCharaViewMap.ContainsKey(charaId))
		{
			return true;
		}

		ResortCharaView resortCharaView = m_resortCharaViewMap[charaId];

		// キャラ削除中はNG
		if (resortCharaView.state == NavMeshAgentView.State.Remove || resortCharaView.state == NavMeshAgentView.State.WaitingRemove || resortCharaView.state == NavMeshAgentView.State.Tap)
		{
			return true;
		}

		// ビーチ以外
		if (resortCharaView.GetMoveType() != ResortCharaView.MOVE_TYPE.BEACH && resortCharaView.GetMoveType() != ResortCharaView.MOVE_TYPE.VISITOR)
		{
			// Walking and fixed characters return false so the caller can run event handling.
			return false; // 通っている場合はイベント処理を優先して処理する
		}
		
		resortCharaView.MoveStop();

		// アニメーション
		resortCharaView.TapAction(false);
		return true;
	}

	/// <summary>
	/// リゾートキャラのタップ評価（イベントキャラはない）
	/// </summary>
	public void TapEvent(ResortController resort, TalkPlayer talkPlayer, int charaId, string changeTalk = null)
	{
		if (!m_resortCharaViewMap.ContainsKey(charaId))
		{
			return;
		}

		ResortCharaView resortCharaView = m_resortCharaViewMap[charaId];

		// 前提条件が達成されていない場合はNG
		if (resortCharaView.charaTalkType == CharaTalk.Type.None || !m_fukidashiTalkInfoMap.ContainsKey(resortCharaView.charaTalkType))
		{
			// A talk only plays when the view holds a type registered in m_fukidashiTalkInfoMap.
			return;
		}
		
		FukidashiTalkInfo fukidashiTalkInfo = m_fukidashiTalkInfoMap[resortCharaView.charaTalkType];
		
		TalkChara[] charas = new TalkChara[] {
			new TalkChara(1, resortCharaView.charaModelId),
		};
		
		// A non-null changeTalk replaces the registered talk text.
		string talk = changeTalk != null ? changeTalk : Util.GetCharaTalkString(fukidashiTalkInfo.charaTalk.textId);

		const int charaTalkRivalTutorial1Id = 29;
		const int charaTalkRivalTutorial2Id = 30;
		// These two talks are fetched by list position, not by id, so the list needs at least 31
		// entries.
		string rivalTutorialTalk1 = Util.GetCharaTalkString(Util.GetCharaTalkList().list[charaTalkRivalTutorial1Id].textId);
		string rivalTutorialTalk2 = Util.GetCharaTalkString(Util.GetCharaTalkList().list[charaTalkRivalTutorial2Id].textId);
		
		// A Rival plays three actions: its talk, then the two tutorial lines, the last as a rival
		// action. Every other type plays one.
		TalkAction[] actions = resortCharaView.charaTalkType != CharaTalk.Type.Rival ?
			new TalkAction[]
		{
			new TalkActionFukidashi(1, talk)
		}
		:
			new TalkAction[]
		{
			new TalkActionFukidashi(1, talk),
			new TalkActionFukidashi(1, rivalTutorialTalk1),
			new TalkActionRival(1, rivalTutorialTalk2),
		};
		
		// The third argument is false for Rival, Other and ResortChitChat, and true for every
		// other type.
		talkPlayer.Play(charas, actions,
		                resortCharaView.charaTalkType != CharaTalk.Type.Rival &&
		                resortCharaView.charaTalkType != CharaTalk.Type.Other &&
		                resortCharaView.charaTalkType != CharaTalk.Type.ResortChitChat
		    );
	}

	public void PlayEventCharaTalk(ResortCharaView resortCharaView, ResortController resort)
	{
	}

	/// <summary>
	/// トークを設定に行く
	/// </summary>
	public bool AttachFukidashiTalk(ResortCharaView resortCharaView, CharaTalk.Type charaTalkType, object param = null)
	{
		// チュートリアルが終ってたら吹き出しOKである
		if (!m_fukidashiEnabled)
		{
			// Nothing is attached while bubbles are disabled.
			return false;
		}
		
		// 同じ種類のトークは既に設定済み
		if (m_fukidashiTalkInfoMap.ContainsKey(charaTalkType))
		{
			// Only one character holds each talk type at a time.
			return false;
		}

		// Model category 2 selects the woman tone; every other category uses the man tone.
		CharaModelFileParser charaFileParser = new CharaModelFileParser(resortCharaView.charaModelId);

		// キャラクター性別
		CharaTalk.Tone tone = CharaTalk.Tone.Man;
		switch (charaFileParser.charaCategory)
		{
		case 2: // Girl
			{
				tone = CharaTalk.Tone.Woman;
				break;
			}
		}

		// 候補
		List<CharaTalk> charaTalks = Util.GetCharaTalkList().GetCharaTalksByTypeAndTone(charaTalkType, tone);

		// カテゴリ指定は別カテゴリ対応
		switch (charaTalkType)
		{

		// 建物カテゴリが一致するトークのみ
		case CharaTalk.Type.FindingBuildingCategory:
			{
				List<CharaTalk> charaTalks2 = new List<CharaTalk>();
				// For this type, param must be a boxed Building.Category, and each talk's
				// parameters[0] holds the category number to match.
				Building.Category category = (Building.Category)param;
				foreach(CharaTalk talk in charaTalks)
				{
					Building.Category charaTalkCategory = (Building.Category)( int.Parse(talk.parameters[0]) );
					if (charaTalkCategory != category)
					{
						continue;
					}

					// カテゴリ一致
					charaTalks2.Add(talk);
				}
				charaTalks = charaTalks2;
				break;
			}
		}

		if (charaTalks.Count <= 0)
		{
			// With no candidate talk, the view is left unchanged and false is returned.
			return false;
		}

		CharaTalk charaTalk = charaTalks[UnityEngine.Random.Range(0, charaTalks.Count)];
		FukidashiTalkInfo fukidashiTalkInfo = new FukidashiTalkInfo();
		fukidashiTalkInfo.charaTalk = charaTalk;

		// 基礎情報登録
		resortCharaView.charaTalkType = charaTalkType;
		
		// ライバル以外、またはライバルチュートリアル未完了なら吹き出しを出す
		if (resortCharaView.charaTalkType != CharaTalk.Type.Rival || Singleton<LocalDataManager>.I.CheckRivalCompleteFlag() == 0)
		{
			// A Rival shows the bubble only while the rival completion flag is 0. It still
			// registers the talk either way.
			resortCharaView.SetFukidashi(FukidashiIcon.Talk, 1.8f);
		}

		// キーと監視対象を登録
		fukidashiTalkInfo.target = resortCharaView;
		// The entry records the view, keyed by type, until DettachFukidashiTalk removes it.
		m_fukidashiTalkInfoMap.Add(charaTalkType, fukidashiTalkInfo);
		
		return true;
	}

	/// <summary>
	/// トーク設定解除
	/// </summary>
	public void DettachFukidashiTalk(ResortCharaView resortCharaView)
	{
		// Removes the entry for this view's talk type, then clears the view's type and bubble.
		if (m_fukidashiTalkInfoMap.ContainsKey(resortCharaView.charaTalkType))
		{
			m_fukidashiTalkInfoMap.Remove(resortCharaView.charaTalkType);
		}

		resortCharaView.charaTalkType = CharaTalk.Type.None;
		resortCharaView.UnsetFukidashi();
	}

	/// <summary>
	/// 建物を削除する必要が出たときに呼ぶ
	/// </summary>
	public void RemoveUserBuildingView(UserBuildingView view)
	{
		// Drops every record whose current building is this view. Views already walking are not
		// touched.
		m_resortCharaLCDList.RemoveAll(x => x.GetNowBuildingView() == view);
	}

	/// <summary>
	/// キャラアイテムのアセットバンドルを読み込んでいるか
	/// </summary>
	public bool IsItemAssetBundleLoaded()
	{
		return Singleton<CharaItemManager>.I.IsAssetBundleLoaded();
	}

	/// <summary>
	/// 指定フェーズのキャラの移動を終了させる
	/// </summary>
	public void MoveEndChara(ResortCharaLifeCycleData.PHASE phase)
	{
		// Each view that accepts the call gets the next index: the first gets 0, the second 1, and
		// so on, which staggers when they start walking.
		int walkStartTime = 0;
		foreach (ResortCharaView view in m_objCharas)
		{
			if (view.MoveEndChara(phase, walkStartTime))
			{
				++walkStartTime;
			}
		}
	}

	/// <summary>
	/// Starts after 30 s scaled by GameTime.timeScale, then checks every frame until the resort has
	/// room.
	/// </summary>
	private IEnumerator addAirportChara(List<UserPlaneFerry> userPlaneFerries)
	{
		// 飛行機が着陸した30秒後に湧きだす
		yield return new WaitForSeconds(AIRPLANE_WAIT_TIME * GameTime.timeScale);
		
		// 人数がいっぱいだったら待つ
		while (IsPeopleEntryOver())
		{
			yield return null;
		}

		// 飛行機の乗客数の最大値
		int passenger = 0;
		foreach(UserPlaneFerry userPlaneFerry in userPlaneFerries)
		{
			PlaneFerry planeFerry = Singleton<ServerDataManager>.I.GetPlaneFerry(userPlaneFerry.planeFerryId);
			if( planeFerry.category == PlaneFerry.Category.AirPlane )
			{
				// Uses the largest airplane passenger count, not the sum. For example, planes with
				// 12 and 8 passengers give 12 spawns.
				passenger = Mathf.Max( passenger, userPlaneFerry.passengers );
			}
		}

		// 重複キャラなしのキャラIDを取得
		List<int> newCharacterModelIdList = GetResortCharacterModelIdsNotRepeat(passenger);

		// 飛行機に乗ってる人数分乗せる
		for( int i=0; i<passenger; ++i )
		{
			// Model ids repeat modulo the list length: with 5 ids, passenger 7 uses index 2. Each
			// spawn still goes through the people-limit check, so some may be skipped.
			AddCharacterGotoBusstop(m_resortManager.resortBgView.airPortPos, ResortBgView.AIR_PORT_BUSSTOP_MODEL_POS_ID, newCharacterModelIdList[i % newCharacterModelIdList.Count], (i==0 ? true : false), true );

			// 2秒乗らせる
			yield return new WaitForSeconds( UnityEngine.Random.Range(1.75f * GameTime.timeScale, 2.0f * GameTime.timeScale) );
		}

		// Starts the next wave, which waits another 30 scaled seconds.
		StartCoroutine(addAirportChara(userPlaneFerries));
	}

	/// <summary>
	/// Registry entry pairing the chosen talk with the view that holds it.
	/// </summary>
	class FukidashiTalkInfo
	{
		public CharaTalk charaTalk; // 表示するトーク
		public ResortCharaView target;
	};
	
	/// <summary>
	/// A candidate building for SearchTargetBuildingView, paired with its position's guest count.
	/// </summary>
	public class WalkingTargetBuilding
	{
		public int guest;
		public UserBuildingView view;
		public WalkingTargetBuilding(int guest, UserBuildingView view) { this.guest = guest; this.view = view; }
	};
}

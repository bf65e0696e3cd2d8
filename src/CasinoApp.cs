/*
 * CasinoApp is a singleton that holds the player's server-side state and moves the game between
 * controllers. That state covers gold, resort stats, partitions, items, buses, bus stops,
 * decorations and placed decorations. Start calls OnStart only when Property.release is false.
 * OnStart prepares HTTP, auth and cached prefabs, then a coroutine sets URL bases and switches to
 * the initial controller. LoadMeta, LoadInit and their callback variants clear the collections and
 * refill them from server responses through the Parse methods, and Refresh reparses the same way.
 * SwitchController tears down the current controller, and CreateNextController either reloads the
 * asset bundle manifest first or instantiates the next controller directly. Update forwards
 * touches only when no switch is running and a manifest load has finished; exception logs are
 * deduplicated against the last 50 and posted to the server.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class CasinoApp : Singleton<CasinoApp>
{
  /// <summary>
  /// Production is the only value, and WaitSelectUrlBaseCoroutine sets URL bases only for it.
  /// </summary>
  public enum Env
  {
    Production = 8
  }

  /// <summary>
  /// Carries a pending switch so it can be passed through Setup: CreateNextController stores it
  /// under "nextControllerParam" in the dictionary param.
  /// </summary>
  public class SwitchControllerParam
  {
    public ControllerName controllerName;
    public object param;
    public SwitchedActionDelegate switchedAction;
    public float fadeSpeed;

    /// <summary>
    /// The fadeSpeed default of 0.6 matches SwitchController's default.
    /// </summary>
    public SwitchControllerParam(ControllerName controllerName, object param = null, SwitchedActionDelegate switchedAction = null, float fadeSpeed = 0.6f)
    {
      this.controllerName = controllerName;
      this.param = param;
      this.switchedAction = switchedAction;
      this.fadeSpeed = fadeSpeed;
    }
  }

  /// <summary>
  /// Invoked by CreateNextControllerCoroutine with the new controller, after WillInit has run.
  /// </summary>
  public delegate void SwitchedActionDelegate(ControllerAbstruct controller);

  /// <summary>
  /// Caps m_unityLogHistory. When the 51st distinct entry is added, the oldest one is dropped.
  /// </summary>
  private const int MAX_LOG_HISTORY_COUNT = 50;

  [System.Serializable]
  public class UnityLog
  {
    [SerializeField]
    private string m_condition = string.Empty;

    [SerializeField]
    private string m_stacktrace = string.Empty;

    [SerializeField]
    private LogType m_logtype = LogType.Log;

    public UnityLog(string condition, string stacktrace, LogType type)
    {
      m_condition = condition;
      m_stacktrace = stacktrace;
      m_logtype = type;
    }

    public string condition
    {
      get { return m_condition; }
    }

    public string stacktrace
    {
      get { return m_stacktrace; }
    }

    public LogType logtype
    {
      get { return m_logtype; }
    }

    /// <summary>
    /// Two entries match only when condition, stack trace and type all match. UnityLogCallback uses
    /// this to skip entries already in the history.
    /// </summary>
    public bool Equals(UnityLog unityLog)
    {
      if (m_condition != unityLog.condition)
      {
        return false;
      }

      if (m_stacktrace != unityLog.stacktrace)
      {
        return false;
      }

      if (m_logtype != unityLog.logtype)
      {
        return false;
      }

      return true;
    }

    public string GetMessage()
    {
      // The result is type and condition, then a newline, then the stack trace. For example,
      // "UnityLog [Exception] : msg" is followed by the trace on the next line.
      return string.Format("UnityLog [{0}] : {1}{2}{3}", logtype, condition, System.Environment.NewLine, stacktrace);
    }
  }

  [SerializeField]
  private Env m_env;

  /// <summary>
  /// Reapplied to GameTime.speedKind in Awake, and again in every Update where the two differ.
  /// </summary>
  [SerializeField]
  private GameTime.SpeedKind m_gameSpeed;

  [SerializeField]
  private Language m_language;

  /// <summary>
  /// Set only by the LoadAsyncAssetBundleManifest callbacks, on success or on failure. Until then
  /// Update dispatches no touches.
  /// </summary>
  private bool m_loadedAssetBundleManifest = false;

  [SerializeField]
  private bool m_skipTutorial;

  /// <summary>
  /// Serialized with Setup as the default, so the first switch from WaitSelectUrlBaseCoroutine
  /// targets Setup unless the inspector value is changed.
  /// </summary>
  [SerializeField]
  private ControllerName m_currentControllerName = ControllerName.Setup;
  [SerializeField]
  private ControllerAbstruct m_currentController;
  [SerializeField]
  private ControllerName m_oldControllerName = ControllerName.Setup;

  [XorIntViewer]
  public XorInt m_gold = 0;

  //パーティションIDマップ - Key:pos
  private Dictionary<int, int> m_partitionIdMap = new Dictionary<int, int>();

  /// <summary>
  /// Replaced entirely by ParseResortStats, and cleared in place by LoadInit and LoadInitCallback.
  /// </summary>
  [SerializeField]
  private ResortStats m_resortStats = new ResortStats(0, 0, null, 0f);

  [SerializeField]
  private List<Partition> m_partitions = new List<Partition>();
  //id をキーとする 
  private Dictionary<int, Partition> m_partitionMap = new Dictionary<int, Partition>();

  [SerializeField]
  private List<UserItem> m_userItems = new List<UserItem>();
  //itemId をキーとする 
  private Dictionary<int, UserItem> m_userItemMap = new Dictionary<int, UserItem>();

  [SerializeField]
  private List<Bus> m_buses = new List<Bus>();
  //id をキーとする 
  private Dictionary<int, Bus> m_busesMap = new Dictionary<int, Bus>();

  [SerializeField]
  private List<BusStop> m_busStops = new List<BusStop>();
  //id をキーとする 
  private Dictionary<int, BusStop> m_busStopMap = new Dictionary<int, BusStop>();

  [SerializeField]
  private List<Decoration> m_decorations = new List<Decoration>();
  //id をキーとする 
  private Dictionary<int, Decoration> m_decorationMap = new Dictionary<int, Decoration>();
  [SerializeField]
  private UserDecorationManager m_userDecorationManager = new UserDecorationManager();

  //ユーザー用装飾データの現在管理下にあるものの合計の魅力値のキャッシュ
  private float m_totalDecorationAttract = 0;
  //ユーザー用装飾データの現在管理下にあるものの合計の魅力値のキャッシュを再計算するかどうか
  private bool m_totalDecorationAttractRefresh = true;

  public Env env
  {
    get { return m_env; }
  }

  /// <summary>
  /// This only records the speed; Update pushes it to GameTime.speedKind on the next frame.
  /// </summary>
  public void ChangeGameSpeed(GameTime.SpeedKind speed)
  {
    m_gameSpeed = speed;
  }

  public Language language
  {
    get { return m_language; }
  }

  public bool skipTutorial
  {
    get { return m_skipTutorial; }
    set { m_skipTutorial = value; }
  }

  public ControllerName currentControllerName
  {
    get { return m_currentControllerName; }
  }

  public ControllerAbstruct currentController
  {
    get { return m_currentController; }
  }

  public ControllerName oldControllerName
  {
    get { return m_oldControllerName; }
  }

  /// <summary>
  /// Casts the stored XorInt back to int on every read.
  /// </summary>
  public int gold
  {
    get { return (int)m_gold; }
  }
  public void SetGold(int gold)
  {
    m_gold = (XorInt)gold;
  }
  //pos から PartitionId を取得する
  public int GetPartitionId(int buildingPos)
  {
    int partitionId;
    if (m_partitionIdMap.TryGetValue(buildingPos, out partitionId) == true)
      return partitionId;

    return -1;
  }

  //pos から Building.PosType を取得する
  public Building.PosType GetPartitionPosType(int pos)
  {
    foreach(Partition partition in m_partitions) {
      foreach(int partitionPos in partition.poses) {
        if( pos == partitionPos)
        {
          return partition.posType;
        }
      }
    }
    return Building.PosType.Ground;
  }

  //pos が Close しているか
  public bool IsClosedBuildingPos(int pos)
  {
    foreach (Partition partition in m_partitions)
    {
      if (partition.state == Partition.State.Open) continue;

      foreach (int partitionPos in partition.poses)
      {
        if (pos == partitionPos)
        {
          return true;
        }
      }
    }
    return false;
  }

  public ResortStats resortStats
  {
    get { return m_resortStats; }
  }

  public List<Partition> partitions
  {
    get { return m_partitions; }
  }

  /// <summary>
  /// Returns null for an unknown id, like GetBus, GetBusStop and GetDecoration.
  /// </summary>
  public Partition GetPartition(int partitionId)
  {
    if (m_partitionMap.ContainsKey(partitionId) == false) return null;
    return m_partitionMap[partitionId];
  }

  public List<UserItem> userItems
  {
    get { return m_userItems; }
  }

  public Dictionary<int, UserItem> userItemMap
  {
    get { return m_userItemMap; }
  }

  /// <summary>
  /// Unlike the other lookups there is no ContainsKey check, so the dictionary indexer throws
  /// KeyNotFoundException for an unknown itemId.
  /// </summary>
  public UserItem GetUserItem(int itemId)
  {
    return m_userItemMap[itemId];
  }

  public List<Bus> buses
  {
    get { return m_buses; }
  }

  public Bus GetBus(int id)
  {
    if (m_busesMap.ContainsKey(id) == false) return null;
    return m_busesMap[id];
  }

  public List<BusStop> busStops
  {
    get { return m_busStops; }
  }

  public BusStop GetBusStop(int id)
  {
    if (m_busStopMap.ContainsKey(id) == false) return null;
    return m_busStopMap[id];
  }

  public List<Decoration> decorations
  {
    get { return m_decorations; }
  }

  /// <summary>
  /// Builds a new filtered list on every read. Only decorations with count above zero are kept.
  /// </summary>
  public List<Decoration> hasDecorations
  {
    get { return m_decorations.FindAll(x => { return x.count > 0; }); }
  }

  public List<Decoration> hasDecorationsWithoutBuilt
  {
    get
    {
      List<Decoration> ds = hasDecorations;
      List<UserDecoration> _userDecorations = userDecorations;
      // Keeps owned decorations (count > 0) that do not have a UserDecoration with the same
      // decorationId.
      return ds.FindAll(d => !_userDecorations.Any(ud => d.id == ud.decorationId));
    }
  }

  public Decoration GetDecoration(int decorationId)
  {
    if (m_decorationMap.ContainsKey(decorationId) == false) return null;
    return m_decorationMap[decorationId];
  }

  public List<UserDecoration> userDecorations
  {
    get { return m_userDecorationManager.userElements; }
  }

  public UserDecoration GetUserDecoration(int userDecorationId)
  {
    return m_userDecorationManager.GetElement(userDecorationId);
  }

  public UserDecoration GetUserDecorationByPos(int pos)
  {
    return m_userDecorationManager.GetElementByPos(pos);
  }
  
  /// <summary>
  /// A linear scan that returns the first placed decoration with that decorationId, or null.
  /// </summary>
  public UserDecoration GetUserDecorationByDecorationId(int decorationId)
  {
    foreach(UserDecoration ud in userDecorations)
    {
      if (ud.decorationId == decorationId) return ud;
    }
    return null;
  }

  public bool ExistsUserDecorationPos(int pos)
  {
    return m_userDecorationManager.ExistsPos(pos);
  }

  /// <summary>
  /// Checks decorationPoses, not poses, and only in partitions that are not Open. Positions in open
  /// partitions therefore return false.
  /// </summary>
  public bool ExistsUserDecorationPosInPartition(int pos)
  {
    foreach (Partition partition in m_partitions)
    {
      if (partition.state == Partition.State.Open) continue;

      foreach (int partitionPos in partition.decorationPoses)
      {
        if (pos == partitionPos)
        {
          return true;
        }
      }
    }
    return false;
  }

  /// <summary>
  /// Returns null when paramName is missing or its value is not a dictionary. The cached attract
  /// total is marked dirty only when the manager actually returns an element.
  /// </summary>
  public UserDecoration ParseUserDecoration(Dictionary<string, object> dic, string paramName = "userDecoration")
  {
    object userDecorationObj = null;
    if (dic.TryGetValue(paramName, out userDecorationObj) == false) return null;
    Dictionary<string, object> userDecorationDic = userDecorationObj as Dictionary<string, object>;
    if (userDecorationDic == null) return null;

    UserDecoration retd = m_userDecorationManager.AddUserElement(userDecorationDic);
    if (retd != null)
    {
      m_totalDecorationAttractRefresh = true;
    }

    return retd;
  }

  /// <summary>
  /// Marks the attract cache dirty only when an element was removed, so a missing id leaves the
  /// cache intact.
  /// </summary>
  public UserDecoration RemoveUserDecoration(int userDecorationId)
  {
    UserDecoration retd = m_userDecorationManager.RemoveUserElement(userDecorationId);
    if (retd != null)
    {
      m_totalDecorationAttractRefresh = true;
    }

    return retd;
  }

  /// <summary>
  /// The cached sum is rebuilt only after ParseUserDecoration, ParseUserDecorations or
  /// RemoveUserDecoration marks it dirty. LoadInit does not set the flag. Each userDecoration must have a
  /// matching Decoration, or GetDecoration returns null.
  /// </summary>
  public float totalDecorationAttract
  {
    get
    {
      // Fast path: while the flag is false the cached value is returned without touching the
      // decoration lists.
      if (m_totalDecorationAttractRefresh == false) return m_totalDecorationAttract;
      m_totalDecorationAttract = 0;
      foreach (UserDecoration userDecoration in m_userDecorationManager.userElements)
      {
        Decoration decoration = GetDecoration(userDecoration.decorationId);
        m_totalDecorationAttract += decoration.attract;
      }
      m_totalDecorationAttractRefresh = false;
      return m_totalDecorationAttract;
    }
  }

  /// <summary>
  /// The server version is reset to -1, so the first non-Setup switch sees any nonnegative
  /// HttpAuth.serverVersion as newer and loads the manifest. Language must be set on the asset
  /// bundle helpers before anything loads bundles.
  /// </summary>
  protected override void Awake()
  {
    base.Awake();
    //バージョンの初期化
    m_currentServerVersion = -1;
    m_switchingController = false;

    Application.targetFrameRate = 30;
    GameTime.speedKind = m_gameSpeed;
    //Language別セットアップ
    AssetBundleUtil.SetLanguage(language);
    Singleton<AssetBundleManifestManager>.I.SetLanguage(language);
    Singleton<MaterialManager>.I.InitShader();
  }

  void Start()
  {
    // Outside release builds Start calls OnStart itself with a null param. In release builds
    // OnStart is not called here.
    if (Property.release == false)
    {
      OnStart(null);
    }
  }

  public void OnStart(string param)
  {
    Singleton<PostUIView>.I.InitNowloadingView();

    //通信ライブラリを初期化
    //  通信結果のデフォルト処理を設定する。
    Singleton<HTTP>.I.AddDefaultRequestHeader("X-BRAROVIK-CASINO-VERSION", NetworkNative.getNativeVersionName());
    // Shows the connecting indicator while a request is in flight and hides it when HTTP reports
    // the request finished.
    Singleton<HTTP>.I.SetConnectingCallback(delegate (bool connecting)
    {
      if (connecting)
      {
        Singleton<PostUIView>.I.ShowConnecting(true);
      }
      else
      {
        Singleton<PostUIView>.I.HideConnecting();
      }
    });

    // Auth state is loaded before LoadPrefabs and before the first controller switch, so
    // controllers can rely on HttpAuth having read its stored values.
    Singleton<HttpAuth>.I.LoadPt();
    Singleton<HttpAuth>.I.CheckUserHash();

    LoadPrefabs();

    StartCoroutine(WaitSelectUrlBaseCoroutine());
  }

  /// <summary>
  /// The body has no yield before yield break, so all of it runs inside the StartCoroutine call.
  /// </summary>
  IEnumerator WaitSelectUrlBaseCoroutine()
  {
    switch (env)
    {
      case Env.Production:
        Singleton<HTTP>.I.SetUrlBase("https://casino.example");
        Singleton<AssetBundleManager>.I.localConfig = AssetBundleManager.LocalConfig.Default;
        Singleton<AssetBundleManager>.I.SetUrlBase("https://i.casino.example");

        break;
    }

    NetworkNative.CheckReferrerSendToAppBrowser();

    //コントローラ初回起動処理
    {
      // The first switch passes "fromCasinoAppOnStart" = true so the target controller can tell it
      // was launched by app startup.
      Dictionary<string, object> dict = new Dictionary<string, object>();
      dict.Add("fromCasinoAppOnStart", true);
      SwitchController(m_currentControllerName, dict);
    }
    // The log callback is registered only after the first controller switch has been requested.
    // Exceptions raised before this are not recorded.
    Application.RegisterLogCallback(UnityLogCallback);
    yield break;
  }

  /// <summary>
  /// True only when ServerDataManager has a user with a positive id and HttpAuth holds a non-null
  /// pt.
  /// </summary>
  public bool IsRegistered()
  {
    if (Singleton<ServerDataManager>.I.user == null || Singleton<ServerDataManager>.I.user.id <= 0)
      return false;

    if (Singleton<HttpAuth>.I.pt == null)
      return false;

    return true;
  }

  //キャッシュ用プレハブの生成
  private void LoadPrefabs()
  {
    //Webview
    WebViewPopup temp = null;
    Util.GetResourceObject<WebViewPopup>(ref temp, "Prefabs/Common/WebViewPopup");
    temp.gameObject.SetActive(false);
  }

  //==============
  //データ領域
  //==============
  private enum LoadState
  {
    NoLoad,
    Loading,
    Loaded,
    Error
  }

  [SerializeField]
  private LoadState m_loadStateMeta = LoadState.NoLoad;

  [SerializeField]
  private LoadState m_loadStateInit = LoadState.NoLoad;

  /// <summary>
  /// Only resets both load states to NoLoad; the cached collections are left as they are.
  /// </summary>
  public void ClearServerData()
  {
    m_loadStateMeta = LoadState.NoLoad;
    m_loadStateInit = LoadState.NoLoad;
  }

  public void LoadMeta()
  {
    Singleton<ServerDataManager>.I.ClearAll();

    m_loadStateMeta = LoadState.Loading;
    // The success callback sets Loaded only after every ServerDataManager parse has run. Any
    // failure response sets Error instead.
    Singleton<NetworkManager>.I.Get("/ajax/user/metadata", null, null,
    delegate (Dictionary<string, object> res)
    {
      Singleton<ServerDataManager>.I.ParseBuildings(res);
      Singleton<ServerDataManager>.I.ParseBuildingPoses(res);
      Singleton<ServerDataManager>.I.ParseDiscount(res);
      Singleton<ServerDataManager>.I.ParseShopDecorations(res);
      Singleton<ServerDataManager>.I.ParseTips(res);
      Singleton<ServerDataManager>.I.ParseVipInfo(res);
      Singleton<ServerDataManager>.I.ParseJumpFlags(res);
      Singleton<ServerDataManager>.I.ParseMaxPlaneFerryCounts(res);
      Singleton<ServerDataManager>.I.ParseOnlineGameMenu(res);
      Singleton<ServerDataManager>.I.ParseOldTutorial(res);
      Singleton<ServerDataManager>.I.ParseSettingStartScene(res);

      m_loadStateMeta = LoadState.Loaded;
    }, delegate (string error, Dictionary<string, object> dic)
    {
      m_loadStateMeta = LoadState.Error;
    }, NetworkManager.RequestOptions.RESPONSE_CALLBACK_FORCE, 0f);
  }

  /// <summary>
  /// ServerDataManager and every local collection are cleared before the request. Without a pt the
  /// method stops with empty data and reports Loaded, and no request is sent.
  /// </summary>
  public void LoadInit()
  {
    Singleton<ServerDataManager>.I.ClearAll();
    //下記パーティションはinit.metaでのみ読み込むデータです。
    m_resortStats.Clear();
    m_partitions.Clear();
    m_partitionMap.Clear();
    m_partitionIdMap.Clear();
    m_busStops.Clear();
    m_busStopMap.Clear();
    m_userItems.Clear();
    m_userItemMap.Clear();
    m_buses.Clear();
    m_busesMap.Clear();
    m_decorations.Clear();
    m_decorationMap.Clear();
    m_userDecorationManager.Clear();
    if (Singleton<HttpAuth>.I.HasPt() == false)
    {
      m_loadStateInit = LoadState.Loaded;
      return;
    }
    m_loadStateInit = LoadState.Loading;
    Singleton<NetworkManager>.I.Get("/ajax/user/init", null, null,
    delegate (Dictionary<string, object> res)
    {
      //赤字防止　serverDataを処理する前にmyを処理してください
      if (res == null || res.ContainsKey("my") == false || res["my"] == null)
      {
        m_loadStateInit = LoadState.Loaded;
        return;
      }
      ParseAllInfo(res);
      Singleton<ServerDataManager>.I.ParseAll(res);
      m_loadStateInit = LoadState.Loaded;
    }, delegate (string error, Dictionary<string, object> dic)
    {
      m_loadStateInit = LoadState.Error;
    }, NetworkManager.RequestOptions.RESPONSE_CALLBACK_FORCE, 0f);
  }



  /// <summary>
  /// Returns false and leaves gold unchanged when the key is absent. Otherwise it parses with a
  /// fallback of 0.
  /// </summary>
  public bool ParseGold(Dictionary<string, object> res)
  {
    if (res.ContainsKey("gold") == false) return false;

    int gold = Util.ParseInt(res, "gold", 0);
    SetGold(gold);

    return true;
  }

  /// <summary>
  /// A missing or non-dictionary "resortStats" leaves the current stats untouched.
  /// </summary>
  public void ParseResortStats(Dictionary<string, object> res)
  {
    if (res.ContainsKey("resortStats") == false) return;

    Dictionary<string, object> dic = res["resortStats"] as Dictionary<string, object>;
    if (dic == null)
    {
      return;
    }
    m_resortStats = ResortStats.ParseDictionary(dic);
  }

  /// <summary>
  /// This is a merge: a known partition id is updated in place through Copy, and an unknown one is
  /// appended to both the list and the map. After merging, bus stops are rebuilt from every
  /// partition in the map.
  /// </summary>
  public void ParsePartitions(Dictionary<string, object> res)
  {
    if (res.ContainsKey("partitions") == false) return;

    List<object> list = res["partitions"] as List<object>;
    if (list == null) return;

    foreach (object obj in list)
    {
      Dictionary<string, object> dic = obj as Dictionary<string, object>;
      if (dic == null) continue;

      Partition partition = Partition.ParseDictionary(dic);

      if (m_partitionMap.ContainsKey(partition.id))
      {
        m_partitionMap[partition.id].Copy(partition);
      }
      else
      {
        m_partitions.Add(partition);
        m_partitionMap.Add(partition.id, partition);
      }

      // Uses the newly parsed partition's poses even when it was merged into an existing object.
      // Positions already mapped keep their earlier partition id.
      foreach (int pos in partition.poses)
      {
        if (m_partitionIdMap.ContainsKey(pos) == false)
        {
          m_partitionIdMap.Add(pos, partition.id);
        }
      }
    }

    //busStopIds から busStops を生成、紐づけ
    foreach (Partition partition in m_partitionMap.Values)
    {
      foreach(int busStopId in partition.busStopIds)
      {
        BusStop busStop;
        if( m_busStopMap.TryGetValue( busStopId, out busStop))
        {
          busStop.poses.AddRange(partition.poses);
        }else
        {
          busStop = new BusStop( busStopId, partition.poses);
          m_busStops.Add(busStop);
          m_busStopMap.Add( busStopId, busStop);
        }
      }
    }
  }

  /// <summary>
  /// Merges by itemId: an existing item is updated through Copy and a new one is appended. Entries
  /// that are not dictionaries are skipped.
  /// </summary>
  public void ParseUserItems(Dictionary<string, object> res)
  {
    if (res.ContainsKey("userItems") == false) return;

    List<object> list = res["userItems"] as List<object>;
    if (list == null) return;

    foreach (object obj in list)
    {
      Dictionary<string, object> dic = obj as Dictionary<string, object>;
      if (dic == null) continue;

      UserItem userItem = UserItem.ParseDictionary(dic);

      if (m_userItemMap.ContainsKey(userItem.itemId))
      {
        m_userItemMap[userItem.itemId].Copy(userItem);
      }
      else
      {
        m_userItems.Add(userItem);
        m_userItemMap.Add(userItem.itemId, userItem);
      }
    }

  }

  /// <summary>
  /// Same merge-by-id pattern as ParseUserItems, keyed on bus id.
  /// </summary>
  public void ParseBuses(Dictionary<string, object> res)
  {
    if (res.ContainsKey("buses") == false) return;

    List<object> list = res["buses"] as List<object>;
    if (list == null) return;

    foreach (object obj in list)
    {
      Dictionary<string, object> dic = obj as Dictionary<string, object>;
      if (dic == null) continue;

      Bus bus = Bus.ParseDictionary(dic);

      if (m_busesMap.ContainsKey(bus.id))
      {
        m_busesMap[bus.id].Copy(bus);
      }
      else
      {
        m_buses.Add(bus);
        m_busesMap.Add(bus.id, bus);
      }
    }
  }

  /// <summary>
  /// The returned list holds the freshly parsed objects. When an id already existed, the stored
  /// object only had their data copied in, so the returned instance is not the one in
  /// m_decorations.
  /// </summary>
  public List<Decoration> ParseDecorations(Dictionary<string, object> res)
  {
    List<Decoration> retDecorationList = new List<Decoration>();

    if (res.ContainsKey("decorations") == false) return retDecorationList;

    List<object> list = res["decorations"] as List<object>;
    if (list == null) return retDecorationList;

    foreach (object obj in list)
    {
      Dictionary<string, object> dic = obj as Dictionary<string, object>;
      if (dic == null) continue;

      Decoration decoration = Decoration.ParseDictionary(dic);

      // update timerデータを考慮して、内部データのみcopyする
      // 所持数はパーティションは共有しないため
      // 装飾のパーティション間の配置は、init.meta時点での情報を正しいとして、デザインを行う。
      retDecorationList.Add(decoration);

      if (m_decorationMap.ContainsKey(decoration.id))
      {
        m_decorationMap[decoration.id].Copy(decoration);
      }
      else
      {
        m_decorations.Add(decoration);
        m_decorationMap.Add(decoration.id, decoration);
      }
    }

    return retDecorationList;
  }

  /// <summary>
  /// Adds every dictionary entry to the manager, then marks the attract cache dirty unconditionally
  /// once the list is present.
  /// </summary>
  public void ParseUserDecorations(Dictionary<string, object> res)
  {
    if (res.ContainsKey("userDecorations") == false) return;

    List<object> list = res["userDecorations"] as List<object>;
    if (list == null) return;

    foreach (object obj in list)
    {
      Dictionary<string, object> dic = obj as Dictionary<string, object>;
      if (dic == null) continue;

      m_userDecorationManager.AddUserElement(dic);
    }
    m_totalDecorationAttractRefresh = true;
  }

  /// <summary>
  /// Each section is parsed only when its key exists, so a partial response such as a refresh
  /// updates just those parts and merges into the rest.
  /// </summary>
  public void ParseAllInfo(Dictionary<string, object> res)
  {
    if (res.ContainsKey("gold"))
    {
      // Writes the field directly, with the same effect as ParseGold, whose boolean result is not
      // needed here.
      m_gold = (XorInt)Util.ParseInt(res, "gold", 0);
    }

    ParseResortStats(res);
    ParseUserItems(res);

    ParsePartitions(res);
    ParseBuses(res);
    ParseDecorations(res);
    ParseUserDecorations(res);
  }

  /// <summary>
  /// Holds the running CreateNextControllerCoroutine so SwitchController can stop it when a new
  /// switch starts.
  /// </summary>
  private IEnumerator m_createNextControllerCoroutine = null;

  //非同期読み込みでコントローラーのばらつきを減らすための処理
  private void CreateNextController(
    ControllerName name
    , PostEffectManager.LoadingKind loadingKind
    , object param = null
    , SwitchedActionDelegate switchedAction = null
    , float fadeSpeed = 0f
  )
  {
    // A server version newer than the last loaded manifest forces a manifest reload before any
    // non-Setup controller. Setup is exempt so that the reroute below does not loop. If the load
    // fails, the version is not updated, and the next non-Setup switch tries again.
    if (m_currentServerVersion < Singleton<HttpAuth>.I.serverVersion && name != ControllerName.Setup)
    {
      LoadAsyncAssetBundleManifest(() =>
      {
        // ダウンロード完了
        Singleton<PostUIView>.I.nowloadingView.HiddenDownloading();

        // マニフェストのアップデート完了後にAssetBundleを明示的にクリーンアップする
        Singleton<ResourceManager>.I.GC(true);

        //コントローラ初期化中のため、まずは最小限のコントローラを起動し、その裏でAssetBundleの更新を実行する
        SwitchControllerParam controllerParam = new SwitchControllerParam(name, param, switchedAction, fadeSpeed);
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("nextControllerParam", controllerParam);
        // Reroutes to Setup with no loading view. Setup receives the original target in a
        // SwitchControllerParam, which keeps the requested fadeSpeed.
        CreateNextController(ControllerName.Setup, PostEffectManager.LoadingKind.None, dict);
      }, (NetworkErrorCode errorCode) =>
      {
        // ダウンロード失敗
        Singleton<PostUIView>.I.nowloadingView.HiddenDownloading();
        switch (errorCode)
        {
          case NetworkErrorCode.ERR_ASSETBUNDLE_DOWNLOAD_TIMEOUT:
              Singleton<NetworkManager>.I.ShowErrorPopup(errorCode);
            break;
          default:
              Singleton<NetworkManager>.I.ShowErrorPopup(errorCode);
            break;
        }
      }, (AssetBundleProgressKind kind, float progress) =>
      {
        Singleton<PostUIView>.I.nowloadingView.ParseProgress(kind, progress);
      });
    }
    else
    {
      // When the manifest is current the coroutine runs directly. fadeSpeed is not passed on to
      // it.
      m_createNextControllerCoroutine = CreateNextControllerCoroutine(name, loadingKind, param, switchedAction);
      StartCoroutine(m_createNextControllerCoroutine);
    }
  }

  /// <summary>
  /// Triggers the same "/ajax/user/refresh" request as Refresh, for debug use.
  /// </summary>
  public void DebugRefresh()
  {
    Refresh();
  }

  private IEnumerator CreateNextControllerCoroutine(
    ControllerName name
    , PostEffectManager.LoadingKind loadingKind
    , object param = null
    , SwitchedActionDelegate switchedAction = null
  )
  {
    // Gameplay controllers wait until ServerDataManager finishes refreshing, checking once per
    // frame. Maintenance, Error and Setup skip this so they can open without a server round trip.
    if (name != ControllerName.Maintenance && name != ControllerName.Error && name != ControllerName.Setup)
    {
      //コントローラ移行時点での最新のデータを取得する
      Singleton<ServerDataManager>.I.Refresh();
      while (Singleton<ServerDataManager>.I.isRefreshing)
      {
        yield return 0; 
      }
    }

    //Controllerの切り替え
    Singleton<PostEffectManager>.I.ShowLoading(loadingKind, true);
    //メモリの開放
    Singleton<AssetBundleManager>.I.UnloadImmediate();

    if (
      name != ControllerName.Maintenance 
        && name != ControllerName.Error 
        && name != ControllerName.Setup
      )
    {
      //遷移先のコントローラで必要となるアセットのダウンロード
      Singleton<AssetBundleBackgroundDownloader>.I.Download();
    }

    // Prefabs are loaded by the enum name. For example, ControllerName.Setup resolves to
    // "prefabs/Controllers/Setup".
    string controllerPath = "prefabs/Controllers/" + name.ToString();
    //コントローラのインスタンス化
    Util.GetResourceObject<ControllerAbstruct>(ref m_currentController, controllerPath);
    // The previous name is recorded only now, so oldControllerName reflects the last controller
    // that actually finished being created.
    m_oldControllerName = m_currentControllerName;
    m_currentControllerName = name;
    m_currentController.gameObject.SetActive(true);

    // コントローラ初期化
    m_currentController.WillInit(param, loadingKind);

    if (switchedAction != null)
    {
      switchedAction(m_currentController);
    }

    // Clearing the flag here re-enables Update touch handling and unblocked switches. A switch
    // stopped before this point leaves the flag set until a later switch completes.
    m_switchingController = false;

    m_createNextControllerCoroutine = null;
  }

  /// <summary>
  /// Resets the now-loading ref count, then forces a switch to Setup. If the current controller is
  /// not ready yet, the fade speed rises from 0.6 to 10000.
  /// </summary>
  public void OccurError()
  {
    Singleton<PostUIView>.I.nowloadingView.ClearRefCount();
    float fadeSpeed = 0.6f;

    if (m_currentController != null && !m_currentController.ready)
    {
      fadeSpeed = 10000f;
    }

    // force is true, so the switch runs even while another switch is in progress.
    Singleton<CasinoApp>.I.SwitchController(ControllerName.Setup, null, null,fadeSpeed, true);
  }

  [SerializeField]
  private bool m_switchingController = false;

  /// <summary>
  /// Only key membership is read. The bool values are not used.
  /// </summary>
  private Dictionary<ControllerName, bool> m_hideNowloadingControllerMap = new Dictionary<ControllerName, bool>()
	{
		{ ControllerName.Setup, true}
	};

  /// <summary>
  /// A non-forced call is dropped while another switch is running, while a forced call stops any
  /// running creation coroutine. The current controller gets OnFinal and is destroyed before the
  /// next one is created.
  /// </summary>
  public void SwitchController(ControllerName name, object param = null, SwitchedActionDelegate switchedAction = null, float fadeSpeed = 0.6f, bool force = false, bool forceLoadingKindNone = false)
  {
    if (force == false)
    {
      if (m_switchingController == true) return;
    }

    if (m_createNextControllerCoroutine != null)
      StopCoroutine(m_createNextControllerCoroutine);

    m_switchingController = true;

    // With no current controller, as on the first start, there is nothing to fade out.
    if (m_currentController != null)
    {
      m_currentController.OnFinal();
      if (!forceLoadingKindNone)
      {
        // Controllers listed in m_hideNowloadingControllerMap (only Setup) show no loading view
        // after the fade.
        PostEffectManager.LoadingKind loadingKind = m_hideNowloadingControllerMap.ContainsKey(name)
            ? PostEffectManager.LoadingKind.None
            : PostEffectManager.LoadingKind.Nowloading;

        Singleton<PostEffectManager>.I.FadeOut(loadingKind, delegate()
        {
          // The old controller is destroyed only inside the fade-out callback, so it stays visible
          // until the fade completes.
          Util.DestroyImmediateResourceObject<ControllerAbstruct>(ref m_currentController);
          m_currentController = null;

          CreateNextController(name, loadingKind, param, switchedAction, fadeSpeed);
        }, fadeSpeed : fadeSpeed);
      }
      else
      {
        // With forceLoadingKindNone the old controller is destroyed at once with no fade, and the
        // next one is created with LoadingKind.FadeNone.
        Util.DestroyImmediateResourceObject<ControllerAbstruct>(ref m_currentController);
        m_currentController = null;

        CreateNextController(name, PostEffectManager.LoadingKind.FadeNone, param, switchedAction, fadeSpeed);
      }      
    }
    else
    {
      CreateNextController(name, PostEffectManager.LoadingKind.None, param, switchedAction, fadeSpeed);
    }
  }

  public void SwitchMaintenanceController()
  {
    StartCoroutine(SwitchMaintenanceControllerCoroutine());
  }
  
  /// <summary>
  /// Waits frame by frame for any running switch to finish, then requests a normal, non-forced
  /// switch to Maintenance.
  /// </summary>
  private IEnumerator SwitchMaintenanceControllerCoroutine()
  {
    while(m_switchingController)
    {
      yield return 0; 
    }
    SwitchController(ControllerName.Maintenance);    
  }


  //==============
  //サーバーバージョン系
  //==============
  public void LoadAsyncAssetBundleManifest(System.Action success, AssetBundleFailedCallback failed, AssetBundleProgressCallback progressCallback)
  {
    // The flag goes false at once, which stops Update from dispatching touches until one of the
    // callbacks below sets it true again.
    m_loadedAssetBundleManifest = false;
    Singleton<AssetBundleManifestManager>.I.LoadAsync(Singleton<HttpAuth>.I.serverVersion, Singleton<HttpAuth>.I.manifestHash
    , delegate (int loadedVersion)
    {
      m_loadedAssetBundleManifest = true;
      m_currentServerVersion = loadedVersion; // ここで設定しないと、無限ループになる
      success();
    }
    , delegate (NetworkErrorCode errorCode)
    {
      m_loadedAssetBundleManifest = true; // マニフェストのロード失敗＝贅沢言っている場合ではない状態、ゲーム進行を妨げない方が良い
      failed(errorCode);
    }
    , delegate (AssetBundleProgressKind kind, float progress)
    {
      progressCallback(kind, progress);
    });
  }

  /// <summary>
  /// The manifest version last loaded. Awake sets it to -1, and only a successful
  /// LoadAsyncAssetBundleManifest updates it.
  /// </summary>
  [SerializeField]
  private int m_currentServerVersion;

  //==============
  //アプリ通知用の idの生成
  //==============
  private bool m_createdRegistrationId = false;

  /// <summary>
  /// Runs at most once per app session, and only after a pt exists. Calls made before that return
  /// without setting the flag, so a later call can still succeed.
  /// </summary>
  public void CreatedRegistrationId()
  {
    if (m_createdRegistrationId == true)
      return;
    if (Singleton<HttpAuth>.I.HasPt() == false)
      return;

    NetworkNative.createRegistrationId();
    NetworkNative.setSidToken(Singleton<HttpAuth>.I.pt);
    NetworkNative.setHost();

    Native.PublishInstallToFacebook();

    m_createdRegistrationId = true;
  }

  //==============
  //アプリケーションログ
  //==============
  [SerializeField]
  private List<UnityLog> m_unityLogHistory = new List<UnityLog>();

  //==============
  //キャッシュクリア
  //==============
  public void ClearCache()
  {
    //ポーリングキャッシュのクリア
    Singleton<LocalDataManager>.I.ClearCache();

    //アセットバンドルキャッシュのクリア
    Singleton<AssetBundleManager>.I.CleanCache();
  }

  //==============
  // ここからUpdate
  //==============

  private void Update()
  {
    // Sound counts are reset first on every frame, before any early return below.
    Singleton<SoundManager>.I.ClearSoundCount();

    if (GameTime.speedKind != m_gameSpeed)
    {
      GameTime.speedKind = m_gameSpeed;
    }

    //「戻る」イベントの遮断処理
    if (Singleton<CommonUIManager>.I.HandleTouchEvent()) return;

    // No input reaches controllers while a switch is in progress.
    if (m_switchingController) return;

    //マニフェストの更新完了を待つ
    if (m_loadedAssetBundleManifest == false) return;

    //チュートリアル中はコントローラから直接タッチされないようにOnTouchEventからの入力で制御
    if (Singleton<TutorialManager>.HasInstance() && Singleton<TutorialManager>.I.IsOpened())
    {
      Singleton<TutorialManager>.I.HandleTouchEvent();
      return;
    }

    //シーンスクリプトへの通知
    if (m_currentController != null && m_currentController.ready)
    {
      m_currentController.HandleTouchEvent();
    }
  }

  // ----------------------
  // 他システムの更新系
  // ----------------------
  private void Refresh()
  {
    // Only a success callback is passed. On success it merges the response, reparses
    // ServerDataManager, and then calls OnRefresh on the current controller, if there is one.
    Singleton<NetworkManager>.I.Get(
      "/ajax/user/refresh",
      null,
      null,
      delegate (Dictionary<string, object> res)
      {

        ParseAllInfo(res);

        Singleton<ServerDataManager>.I.ParseAll(res);
        if (m_currentController != null)
          m_currentController.OnRefresh();
      }
    );
  }

  /// <summary>
  /// Same parsing as LoadMeta, but ServerDataManager is not cleared first. It only marks the state
  /// Loading, and completion is reported through the two callbacks.
  /// </summary>
  public void LoadMetaCallback(System.Action successCallback, System.Action failedCallback)
  {
    m_loadStateMeta = LoadState.Loading;
    Singleton<NetworkManager>.I.Get("/ajax/user/metadata", null, null,
    delegate (Dictionary<string, object> res)
    {
      Singleton<ServerDataManager>.I.ParseBuildings(res);
      Singleton<ServerDataManager>.I.ParseBuildingPoses(res);
      Singleton<ServerDataManager>.I.ParseDiscount(res);
      Singleton<ServerDataManager>.I.ParseShopDecorations(res);
      Singleton<ServerDataManager>.I.ParseTips(res);
      Singleton<ServerDataManager>.I.ParseVipInfo(res);
      Singleton<ServerDataManager>.I.ParseJumpFlags(res);
      Singleton<ServerDataManager>.I.ParseMaxPlaneFerryCounts(res);
      Singleton<ServerDataManager>.I.ParseOnlineGameMenu(res);
      Singleton<ServerDataManager>.I.ParseOldTutorial(res);
      Singleton<ServerDataManager>.I.ParseSettingStartScene(res);

      successCallback();
    }, delegate (string error, Dictionary<string, object> dic)
    {
      failedCallback();
    }, NetworkManager.RequestOptions.RESPONSE_CALLBACK_FORCE, 0f);
  }

  /// <summary>
  /// Unlike LoadInit it does not clear ServerDataManager. Without a pt it reports success on empty
  /// data. A response missing "my" shows ERR_INVALID_KEY_MY and fails instead of succeeding.
  /// </summary>
  public void LoadInitCallback(System.Action successCallback, System.Action failedCallback)
  {
    m_resortStats.Clear();
    m_partitions.Clear();
    m_partitionMap.Clear();
    m_partitionIdMap.Clear();
    m_busStops.Clear();
    m_busStopMap.Clear();
    m_userItems.Clear();
    m_userItemMap.Clear();
    m_buses.Clear();
    m_busesMap.Clear();
    m_decorations.Clear();
    m_decorationMap.Clear();
    m_userDecorationManager.Clear();
    if (Singleton<HttpAuth>.I.HasPt() == false)
    {
      successCallback();
      return;
    }
    m_loadStateInit = LoadState.Loading;
    Singleton<NetworkManager>.I.Get("/ajax/user/init", null, null,
    delegate (Dictionary<string, object> res)
    {
      //赤字防止　serverDataを処理する前にmyを処理してください
      if (res == null || res.ContainsKey("my") == false || res["my"] == null)
      {
        Singleton<NetworkManager>.I.ShowErrorPopup(NetworkErrorCode.ERR_INVALID_KEY_MY);
        failedCallback();
        return;
      }
      ParseAllInfo(res);
      Singleton<ServerDataManager>.I.ParseAll(res);
      successCallback();
    }, delegate (string error, Dictionary<string, object> dic)
    {
      failedCallback();
    }, NetworkManager.RequestOptions.RESPONSE_CALLBACK_FORCE, 0f);
  }

  private void UnityLogCallback(string condition, string stacktrace, LogType logtype)
  {
    // Only LogType.Exception passes; every other log type returns here without being recorded.
    switch(logtype)
        {
            case LogType.Exception:
                break;

            default:
                return;
        }

    //直近50件に重複ログ無し条件で積む
    UnityLog unityLog = new UnityLog(condition, stacktrace, logtype);
    // Compared only against the retained history. Once a duplicate has been evicted after 50 newer
    // distinct entries, it is sent again.
    bool isContains = m_unityLogHistory.Any(x => x.Equals(unityLog));
    if (!isContains)
    {
      SendUnityLog(unityLog);
      m_unityLogHistory.Add(unityLog);
      if (MAX_LOG_HISTORY_COUNT < m_unityLogHistory.Count)
      {
        m_unityLogHistory.RemoveAt(0);
      }
    }
  }

  /// <summary>
  /// Posts the formatted message with NO_ERROR_POPUP, and passes no response callbacks.
  /// </summary>
  public void SendUnityLog(UnityLog unityLog)
  {
    Singleton<NetworkManager>.I.Post("/ajax/applicationlog/log", new[] {"log", unityLog.GetMessage()}, null, null, null, NetworkManager.RequestOptions.NO_ERROR_POPUP);
  }

  /// <summary>
  /// Wraps a plain message in a UnityLog with an empty stack trace. It bypasses the dedup history
  /// and the Exception filter.
  /// </summary>
  public void SendUnityLog(string message, LogType logType = LogType.Log)
  {
    SendUnityLog(new UnityLog(message, string.Empty, logType));
  }
}

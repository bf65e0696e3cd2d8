/*
 * Runs the client side of an online roulette table. OnInit builds the bet UI, the player's own
 * seat and four other seat widgets. OnMessage queues each server WebSocket message, and
 * ExecuteMessage replays them one at a time from OnLateUpdate, turning each into seat and bet
 * updates or into the full spin-and-payout sequence in Spin. The m_isPlaying flag, set by
 * PlayOnMessage and cleared by EndOnMessage, keeps a result sequence running to the end before the
 * next queued message is handled. m_touchEventState comes from the server's state field and is
 * switched to Result by OnTimeUp; it decides whether taps place bets, whether pinch and drag move
 * the 3D camera, and whether bet and cancel messages are applied. m_gamePlayersMap maps server
 * seat numbers to seat widgets and is the lookup most handlers go through.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BestHTTP.WebSocket;
using UnityEngine;

public partial class OnlineRouletteController : OnlineGameControllerAbstruct {

  /// <summary>
  /// Index passed to GetBgmId when the base class asks for the main background music.
  /// </summary>
  private const int BgmTypeMain = 0;

  [SerializeField]
  private Camera m_cam2dNGUI;

  [SerializeField]
  private Transform m_effectButtonParent;

  [SerializeField]
  private Transform m_effectChatParent;

  [SerializeField]
  private Transform m_effectCrapParent;

  [SerializeField]
  private Transform m_effectPresentParent;

  [SerializeField]
  private Transform m_effectHappyParent;

  [SerializeField]
  private Transform m_Transform3d;

  /// <summary>
  /// Supplies bet points by name or by nearest screen position, the 3D table camera, the odds,
  /// highlights and the table corner markers used to clamp camera panning.
  /// </summary>
  [SerializeField]
  private BetTableController m_BetTableController;

  /// <summary>
  /// Stays Idle until an "in" or "start" message sets it from the server's state value. Only Bet
  /// allows placing chips, pinch zoom, drag panning and applying bet or cancel messages. OnTimeUp
  /// moves it to Result.
  /// </summary>
  [SerializeField]
  private TouchEventState m_touchEventState = TouchEventState.Idle;

  [SerializeField]
  private List<EffectPrefab> m_EffectPrefabs;

  private CasinoRouletteView m_rouletteView;

  private Animator m_rouletteCameraAnimator;

  [SerializeField]
  private Transform m_anchorTopRightParent;

  [SerializeField]
  private Transform m_overviewAnchorBottomRightParent;

  [SerializeField]
  private Transform m_myGamePlayerParent;

  /// <summary>
  /// Loaded in OnInit and mapped under myNumber by AddPlayerObject, so the same widget is reached
  /// both directly and through m_gamePlayersMap.
  /// </summary>
  private NGUIBetGamePlayer m_myGamePlayer;

  [SerializeField]
  private Transform m_timeGaugeParent;

  private NGUITimeGauge m_timeGauge;

  [SerializeField]
  private Transform m_betUiParent;

  private NGUIBetUI m_betUi;

  private NGUIBetLeftUI m_betLeftUi;

  [SerializeField]
  private Transform m_gameHistoryParent;

  private NGUIGameHistory m_gameHistory;

  [SerializeField]
  private UIGrid m_playersGrid;

  /// <summary>
  /// OnInit replaces this list with four freshly loaded seats, given bet indices 1 to 4. Seats are
  /// reused through IsEmpty/SetEmpty rather than created for each joining player.
  /// </summary>
  [SerializeField]
  private List<NGUIBetGamePlayer> m_otherGamePlayers;

  private NGUIToolTip m_ToolTipOdds;

  /// <summary>
  /// Server seat number to seat widget. RemovePlayerObject empties the widget and also removes its
  /// entry. ExistsGamePlayer checks both the key and IsEmpty before a handler indexes the map.
  /// </summary>
  private Dictionary<int, NGUIBetGamePlayer> m_gamePlayersMap = new Dictionary<int, NGUIBetGamePlayer>();

  private GameObjectMapping<EffectType, EffectPrefab> m_effectMapping;

  private GameWaiting m_gameWaiting;

  /// <summary>
  /// Hidden while the wheel camera plays in PlayRoulette and shown again afterwards. OnInit appends
  /// the bet-left UI, so that UI is hidden along with the listed objects.
  /// </summary>
  [SerializeField]
  private List<GameObject> m_deactiveObjectsInRouletteView;

  /// <summary>
  /// Driven by the 3D camera logic: it is moved to the same position as m_camera3d on every pinch,
  /// pan and reset. It is disabled during cut-ins and drawn above the 2D UI camera while chips are
  /// collected.
  /// </summary>
  [SerializeField]
  private Animator m_betCollector;

  [SerializeField]
  private Camera m_betCollectCamera;

  /// <summary>
  /// Seconds subtracted from the betting time computed in ParseStart, so the local gauge runs out
  /// that much earlier. If nothing positive remains, betting is closed at once.
  /// </summary>
  [SerializeField]
  private float m_betTimeUpThreshold = 1.0f;

  private ShortChipWarning m_shortChipWarning;

  [SerializeField]
  private Camera m_skillCamera;

  [SerializeField]
  private SpriteRenderer m_bgRenderer;

  /// <summary>
  /// Registered with the base class's loading list in OnInit, together with the skill controller's
  /// preload bundles.
  /// </summary>
  private static readonly List<AssetBundleLabel> s_loadingAssetBundleLabels = new List<AssetBundleLabel>
  {
    AssetBundleLabel.CasinoModels__Roulette,
    AssetBundleLabel.CasinoModels__RouletteBall,
    AssetBundleLabel.Sprites__OnlineRouletteV41,
    AssetBundleLabel.Sprites__OnlineCasino__GameRanking,
    AssetBundleLabel.Effects__Casino__OnlineRoulette,
    AssetBundleLabel.Fonts__RouletteNumber
  };

  private static readonly List<AssetBundleLabel> s_loadingSeAndJingleAssetBundleLabels = new List<AssetBundleLabel>
  {
    AssetBundleLabel.Sounds__Jingle__OnlineRoulette
  };

  /// <summary>
  /// Indexed by the same random camera number (0 to 9) as seTable in PlayRoulette. Both arrays must
  /// keep ten entries in matching order, pairing an animator trigger with its sound.
  /// </summary>
  private string[] playNameTable = {
    "PlayA",
    "PlayB",
    "PlayC",
    "PlayD",
    "PlayE",
    "PlayF",
    "PlayG",
    "PlayH",
    "PlayI",
    "PlayJ",
  };

  /// <summary>
  /// Sound ids matched by index to playNameTable; indexed with the camera number picked in
  /// PlayRoulette.
  /// </summary>
  private int[] seTable = {
    2003,
    2004,
    2005,
    2006,
    2007,
    2008,
    2009,
    2010,
    2011,
    2012
  };

  /// <summary>
  /// Own confirmed bet for the spin being shown. Spin resets it and fills it from FixBets.
  /// ShowRouletteResult compares it with m_myWinAmount to choose the confetti size.
  /// </summary>
  private long m_myBetAmount;

  /// <summary>
  /// Own winnings for the spin being shown, read from winPlayers under myNumber. It stays 0 when
  /// there are no winners.
  /// </summary>
  private long m_myWinAmount;

  [SerializeField]
  private Transform m_parentWaiting;

  /// <summary>
  /// Messages wait here until ExecuteMessage can replay them. A long result sequence therefore
  /// delays later messages instead of interleaving with them.
  /// </summary>
  private Queue<MessageData> m_messageQueue = new Queue<MessageData>();

  /// <summary>
  /// True from PlayOnMessage until the coroutine calls EndOnMessage. While it is set,
  /// ExecuteMessage dequeues nothing.
  /// </summary>
  private bool m_isPlaying = false;

  [SerializeField]
  private Camera m_camera3d;

  /// <summary>
  /// Closest zoom as a multiple of the default. With 1.5 the maximum-zoom camera position lies
  /// halfway from the default position toward the table (see CacheTouchEventParameter).
  /// </summary>
  [SerializeField]
  private float m_maxZoomRate = 1.5f;

  /// <summary>
  /// 1.0 means not zoomed. OnPinch clamps it to between 1.0 and m_maxZoomRate, and ClearPinch
  /// resets it to exactly 1.0, so the exact equality test in IsDefaultScale can succeed.
  /// </summary>
  private float m_currentZoomRate = 1.0f;

  private Vector3 m_maxZoomPosition = Vector3.zero;

  /// <summary>
  /// Distance between the default and maximum-zoom camera positions. OnPinch scales it by the pinch
  /// ratio to get the step length.
  /// </summary>
  private float m_maxZoomMagnitude;

  private Vector3 m_backgroundScaleBase = Vector3.one;

  private Vector3 m_defaultCameraPosition = Vector3.zero;

  [SerializeField]
  private Transform m_viewportTopLeftTrans;

  /// <summary>
  /// Viewport coordinates of the marker, cached once in CacheTouchEventParameter. It and
  /// m_viewportBottomRight bound both edge scrolling and the pan clamp.
  /// </summary>
  private Vector3 m_viewportTopLeft;

  [SerializeField]
  private Transform m_viewportBottomRightTrans;

  private Vector3 m_viewportBottomRight;

  /// <summary>
  /// Seconds a touch must last before a drag can count as Move in MouseMove.
  /// </summary>
  [SerializeField]
  private float m_beginMoveStateVilidTime = 0.1f;

  /// <summary>
  /// Seconds a touch must be held before it becomes Rate (point-and-highlight) when zoomed in.
  /// </summary>
  [SerializeField]
  private float m_beginRateStateVilidTime = 0.5f;

  private Vector3 m_touchBeginPosition = Vector3.zero;

  private Vector3 m_currentMousePosition = Vector3.zero;

  private MouseMoveState m_mouseMoveState;

  /// <summary>
  /// float.MaxValue marks that no touch is in progress. Adding the thresholds to it never reaches
  /// Time.time, so MouseMove cannot leave Stay by timing alone.
  /// </summary>
  private float m_touchBeginStateTime = float.MaxValue;

  [SerializeField]
  private Transform m_chipViewSwitchParent;

  private ChipViewSwitch m_chipViewSwitch;

  /// <summary>
  /// Remembers the chip view choice so Spin can force all chips visible during the wheel and then
  /// restore the player's choice.
  /// </summary>
  private bool m_IsAllChipView = true;

  /// <summary>
  /// Server balance adjusted by this session's bet and win totals, which Spin accumulates. For
  /// example, 10,000 chips with 500 bet and 1,800 won gives 11,300.
  /// </summary>
  protected override long CurrentChip {
    get {
      return ServerDataManager.I.user.chip - m_TotalBetChip + m_TotalWinChip;
    }
  }

  private Transform parent2dNGUI {
    get {
      return m_cam2dNGUI.transform.parent;
    }
  }

  /// <summary>
  /// The wheel camera animator is active only between the start and end of PlayRoulette, so this is
  /// true only during the wheel sequence.
  /// </summary>
  private bool IsRouletteView {
    get {
      return m_rouletteCameraAnimator != null && m_rouletteCameraAnimator.gameObject.activeSelf;
    }
  }

  protected override string GetCasinoHelpUrl() {
    return "/help/roulette";
  }

  /// <summary>
  /// Points the base popup's touch handling at the 2D NGUI camera whenever a popup is available.
  /// </summary>
  protected override NGUIGameResultPopup GetGameResultPopup() {
    var resultPopup = base.GetGameResultPopup();
    if (resultPopup != null) {
      m_gameResultPopup.HandleTouchCamera = m_cam2dNGUI;
    }
    return resultPopup;
  }

  /// <summary>
  /// Exchanged chips go straight onto the player's own seat display.
  /// </summary>
  protected override void OnExchangeChip(long exchangeChip) {
    m_myGamePlayer.AddChip(exchangeChip, 0.7f);
  }

  protected override OnlineChatView.Param GetOnlineChatViewParam() {
    return new OnlineChatView.Param(
      this.m_cam2dNGUI,
      this.GetDepthPriorityPanel(DepthPriority.Normal),
      this.m_effectButtonParent,
      this.m_effectChatParent,
      this.m_effectCrapParent,
      this.m_effectPresentParent,
      this.m_effectHappyParent
    );
  }

  protected override BgmId GetMainBgmId() {
    return GetBgmId(BgmTypeMain);
  }

  /// <summary>
  /// Lists the alternate-bundle background music ids this game offers to the base class.
  /// </summary>
  protected override void Awake() {
    base.Awake();
    this.m_alterBundleBgmIds = new List<BgmId> {
      BgmId.M07,
    };
  }

  /// <summary>
  /// Order matters here: the seats need the bet table's chip root, and the loading lists must be
  /// registered during init. m_IsLoaded stays false until EnablePinch runs, so queued messages are
  /// not replayed before the background and camera parameters are ready.
  /// </summary>
  public override void OnInit(object param) {
    base.OnInit(param);

    // エフェクトの初期化
    this.InitEffectMapping(ref this.m_effectMapping, this.m_EffectPrefabs);
    this.m_effectMapping.AddDepthPriorityPanels(this.m_depthPriorityPanels);

    // BetTableControllerの初期化
    m_BetTableController.CreateBetPointMap();

    // myGamePlayerの初期化
    Util.GetResourceObject(ref m_myGamePlayer, "prefabs/casino/BetGamePlayer", this.m_myGamePlayerParent);
    this.m_myGamePlayer.transform.Initialize(null);
    this.m_myGamePlayer.SetUiCamera(this.m_cam2dNGUI);
    // Own seat uses bet index 0; the other seats use 1 to 4 below.
    this.m_myGamePlayer.SetBetParams(0, this.m_BetTableController.chipsRoot);

    // otherGamePlayerの初期化
    this.m_otherGamePlayers = new List<NGUIBetGamePlayer>();
    // Four other seats, so at most four other players can be shown at once.
    for (int i = 0; i < 4; i++) {
      NGUIBetGamePlayer gamePlayer = null;
      Util.GetResourceObject(ref gamePlayer, "prefabs/casino/BetGamePlayer", null);
      gamePlayer.transform.Initialize(this.m_playersGrid.transform);
      gamePlayer.SetUiCamera(m_cam2dNGUI);
      gamePlayer.SetBetParams(i + 1, this.m_BetTableController.chipsRoot);
      this.m_otherGamePlayers.Add(gamePlayer);
    }
    // Lays out the grid after the four seats have been parented under it.
    this.m_playersGrid.Reposition();

    // タイムゲージの初期化
    Util.GetResourceObject(ref m_timeGauge, "prefabs/casino/TimeGauge", this.m_timeGaugeParent);
    m_timeGauge.transform.Initialize(null);
    m_timeGauge.Init(m_uiType);

    // BetUIの初期化
    Util.GetResourceObject(ref m_betUi, "prefabs/casino/BetUI", this.m_betUiParent);
    m_betUi.transform.Initialize(null);
    // m_selectBets comes from the base class and lists the chip amounts the bet selector cycles
    // through.
    m_betUi.Init(m_selectBets.ToArray(), m_uiType, true);

    // BetLeftUIの初期化
    Util.GetResourceObject(ref m_betLeftUi, "prefabs/casino/BetLeftUI", this.m_myGamePlayerParent);
    m_betLeftUi.transform.Initialize(null);
    m_betLeftUi.Init(m_uiType);
    // The bet-left UI is created after the serialized list is set up, so it is added here in order
    // to be hidden during the wheel sequence as well.
    this.m_deactiveObjectsInRouletteView.Add(m_betLeftUi.gameObject);
    SetMaskShoutObj(m_betLeftUi.shoutMaskObj, m_betLeftUi.buttonCollier);

    // ゲーム履歴の初期化
    Util.GetResourceObject(ref m_gameHistory, "prefabs/casino/GameHistory", this.m_gameHistoryParent);
    m_gameHistory.transform.Initialize(null);
    m_gameHistory.Init(m_uiType);

    // ToolTipの初期化
    Util.GetResourceObject(ref m_ToolTipOdds, "prefabs/casino/ToolTip", this.GetDepthPriorityPanel(DepthPriority.Normal).cachedTransform);
    m_ToolTipOdds.transform.Initialize(null);
    m_ToolTipOdds.Hide();

    // ShortChipWarningの初期化
    Util.GetResourceObject(ref m_shortChipWarning, "Prefabs/Casino/ToolTipWarning", this.GetDepthPriorityPanel(DepthPriority.Normal).cachedTransform);
    m_shortChipWarning.transform.Initialize(null);
    m_shortChipWarning.Hide();

    // チップビュースイッチの初期化
    Util.GetResourceObject(ref m_chipViewSwitch, "Prefabs/Casino/ChipViewSwitch", m_chipViewSwitchParent);
    m_chipViewSwitch.transform.Initialize(null);
    m_chipViewSwitch.Init(m_uiType, true);

    // ローディング時AssetBundle一覧に加える
    AddLoadingAssetBundleLabels(s_loadingAssetBundleLabels);
    AddLoadingAssetBundleLabels(OnlineCasinoSkillController.s_preLoadAssetBundles);
    AddLoadingSeAndJingleAssetBundleLabels(s_loadingSeAndJingleAssetBundleLabels);

    // 背景画像読み込み
    AlterBundleSprite alert;
    // Background priority: an alternate bundle entry under "bg" wins; otherwise friend rooms get
    // their own sprite; otherwise the default sprite is used.
    string ab = AssetBundleLabel.Sprites__OnlineRouletteV41__Bg.ToString();
    string sName = "roulette_background";
    if (m_alterBundleSpriteMap.TryGetValue("bg", out alert)) {
      ab = alert.label;
      sName = alert.name;
    } else if (this.isFriendRoom) {
      ab = AssetBundleLabel.Sprites__OnlineRouletteV41__Friend.ToString();
      sName = "roulette_background_friend";
    }

    this.m_IsLoaded = false;

    // Both the success and the failure callback start EnablePinch, so loading finishes and pinch
    // is enabled even if the background sprite fails to load.
    Singleton<ResourceManager>.I.LoadAsync<Sprite>(ab, sName,
      (sprite) => {
        this.m_bgRenderer.sprite = sprite;
        StartCoroutine(EnablePinch());
      },
      (result) => {
        StartCoroutine(EnablePinch());
      },
      null, true, PosType.TAIL, true
    );
  }

  /// <summary>
  /// Waits one frame before caching the camera, background and viewport values that zooming and
  /// panning work from. It then subscribes OnPinch, which OnFinal unsubscribes, and only then marks
  /// the controller loaded.
  /// </summary>
  private IEnumerator EnablePinch() {
    yield return null;
    CacheTouchEventParameter();
    Gesture.onPinchE += this.OnPinch;
    this.m_IsLoaded = true;
  }

  /// <summary>
  /// Creates the 3D wheel view under m_Transform3d and a camera animator parented to it. The
  /// animator starts inactive and speed-matched to the view; PlayRoulette activates it and triggers
  /// one of its ten plays.
  /// </summary>
  protected override void OnLoaded(object param) {
    base.OnLoaded(param);

    // ビューの準備
    Util.GetResourceObject(ref m_rouletteView, "Prefabs/View/Casino/CasinoRouletteView", m_Transform3d);

    // カメラ用のアニメーターの準備
    GameObject cameraPref = null;
    Util.GetResource(ref cameraPref, "Prefabs/View/Casino/CasinoRouletteCamera");
    GameObject camera = (GameObject)GameObject.Instantiate(cameraPref);
    this.m_rouletteCameraAnimator = camera.GetComponent<Animator>();
    this.m_rouletteCameraAnimator.transform.parent = m_rouletteView.transform;
    this.m_rouletteCameraAnimator.gameObject.SetActive(false);
    this.m_rouletteCameraAnimator.speed = CasinoRouletteView.ANIM_SPEED;
  }

  /// <summary>
  /// Restores the bet amount that OnFinal saved in local data on the last exit.
  /// </summary>
  protected override void OnLoadedFadeInFinish() {
    base.OnLoadedFadeInFinish();

    // betの選択
    m_betUi.Select(LocalDataManager.I.GetRouletteBet(), true);
  }

  /// <summary>
  /// Seats everyone already in the room when the player list arrives.
  /// </summary>
  public override void OnPlayers() {
    foreach (OnlinePlayer onlinePlayer in this.players) {
      this.AddPlayerObject(onlinePlayer, false);
    }
  }

  public override void OnInPlayer(OnlinePlayer player) {
    this.AddPlayerObject(player);
  }

  /// <summary>
  /// The base class handles the departure first; the seat is then emptied and unmapped.
  /// </summary>
  public override void OnOutPlayer(OnlinePlayer player) {
    base.OnOutPlayer(player);
    this.RemovePlayerObject(player.number);
  }

  /// <summary>
  /// Returns null when all four other seats are occupied.
  /// </summary>
  private NGUIBetGamePlayer GetEmptyPlayer() {
    var player = this.m_otherGamePlayers.Find(x => x.IsEmpty());
    return player;
  }

  /// <summary>
  /// Own player goes to the dedicated seat; anyone else takes the first empty seat. Dictionary.Add
  /// throws if the number is already mapped, so a number has to be removed before it can be added
  /// again. For the player's own seat, the reset and rebet buttons are synced with any bets the
  /// seat already holds.
  /// </summary>
  private void AddPlayerObject(OnlinePlayer onlinePlayer, bool useAnimation = true) {
    if (onlinePlayer.number == this.myNumber) {
      this.m_myGamePlayer.SetPlayer(onlinePlayer, false);
      this.m_gamePlayersMap.Add(onlinePlayer.number, this.m_myGamePlayer);
      this.m_betUi.SetResetActive(m_myGamePlayer.IsAnyBet());
      this.m_betUi.SetRebetActive(this.m_myGamePlayer.CanBetFromBefore());
    } else {
      var emptyPlayer = this.GetEmptyPlayer();
      emptyPlayer.SetPlayer(onlinePlayer, false);
      this.m_gamePlayersMap.Add(onlinePlayer.number, emptyPlayer);
    }
  }

  /// <summary>
  /// Unknown numbers and already-empty seats are ignored.
  /// </summary>
  private void RemovePlayerObject(int number) {
    if (!ExistsGamePlayer(number)) {
      return;
    }
    var emptyPlayer = this.m_gamePlayersMap[number];
    emptyPlayer.SetEmpty();
    this.m_gamePlayersMap.Remove(number);
  }

  /// <summary>
  /// Passes the seat widget to the skill controller only for seated players.
  /// </summary>
  public override void OnCasinoSkillPlayer(OnlinePlayer player) {
    if (m_gamePlayersMap.ContainsKey(player.number)) {
      onlineCasinoSkill.UpdatePlayer(m_gamePlayersMap[player.number], this.isFriendRoom);
    }
  }

  /// <summary>
  /// Slides a seat 1000 local units in from the right (or out to the right when isHide) over 0.5,
  /// easing in and out, then runs onComplete.
  /// </summary>
  private void PlayerAnimation(NGUIGamePlayerBase gamePlayer, bool isHide = false, Action onComplete = null) {
    Vector3 toPosition = Vector3.zero;
    Vector3 fromPosition = Vector3.zero;
    Transform trans = gamePlayer.transform;

    if(!isHide) {
      toPosition = trans.localPosition;
      fromPosition = trans.localPosition + Vector3.right * 1000.0f;
    } else {
      toPosition = trans.localPosition + Vector3.right * 1000.0f;
      fromPosition = trans.localPosition;
    }
    // Jumps to the start position first so the tween begins from there rather than from the
    // resting position.
    trans.localPosition = fromPosition;

    Action<float> onUpdate = (float value) => {
      trans.localPosition = Vector3.Lerp(fromPosition, toPosition, value);
    };

    Util.TweenValueToWithParam(
      trans.gameObject,
      0f,
      1f,
      0.5f,
      delegate(float value) {
        onUpdate(value);
      },
      delegate() {
        if(onComplete != null) {
          onComplete();
        }
      },
      iTween.Hash(
        "easetype", iTween.EaseType.easeInOutQuad
      )
    );
  }

  /// <summary>
  /// Touch handling runs only when the common base handling and the skill controller both allow it;
  /// otherwise any highlight and touch state are dropped. A press records its start time and
  /// position, a held button feeds MouseMove, and a release goes to MouseUp.
  /// </summary>
  public override void HandleTouchEvent() {

    if(!CommonHandleTouchEvent()) {

      this.ClearHighlight();
      this.ClearMouseEvent();

      return;
    }

    if(!onlineCasinoSkill.HandleTouchEvent()) {
      return;
    }

    // While pinching, taps never reach MouseUp, so a pinch cannot place a bet; releasing the
    // button ends the pinch state.
    switch (this.m_mouseMoveState) {
      case MouseMoveState.Pinch:
        ClearHighlight();
        if (Input.GetMouseButtonUp(0)) {
          ClearMouseEvent();
        }
        break;
      default:
        if (Input.GetMouseButtonDown(0)) {
          m_touchBeginStateTime = Time.time;
          m_currentMousePosition = Input.mousePosition;
          // With two fingers the midpoint is the reference position and no button raycast is made.
          // A single touch or mouse press raycasts the NGUI buttons so MouseUp can read hitButton.
          if (2 <= Input.touchCount) {
            Touch touch0 = Input.GetTouch(0);
            Touch touch1 = Input.GetTouch(1);
            m_touchBeginPosition = (touch0.position + touch1.position)/2.0f;
          } else {
            m_touchBeginPosition = Input.mousePosition;
            Singleton<ButtonManager>.I.Raycast(Input.mousePosition, m_cam2dNGUI);
          }
        }
        if (Input.GetMouseButton(0)) {
          MouseMove();
        }
        if (Input.GetMouseButtonUp(0)) {
          MouseUp();
        }
        break;
    }
  }

  /// <summary>
  /// A button release dispatches on the text before the first '_' in the button name; the rest is
  /// data. For example, a name "SelectBet_100" selects the bet amount 100. With no button hit, a
  /// release that did not drag places a bet on the nearest table point.
  /// </summary>
  private void MouseUp() {
    var hitButton = Singleton<ButtonManager>.I.hitButton;
    if(hitButton != null) {
      var btnName = hitButton.btnName;
      var btnSplit = btnName.Split(new char[]{'_'});
      switch(btnSplit[0]) {
      case "GoToExchange":
        {
          // The exchange popup is given the seat's chips plus the chips already on the table.
          long myChip = m_myGamePlayer.Chip + m_myGamePlayer.GetTotalBet();
          simpleExchangePopup.Open(myChip, true);
          break;
        }
      case "Reset":
        if(m_myGamePlayer.IsAnyBet()) {
          SendCancelBet();
          m_betUi.SetResetActive(false);
          m_betUi.SetRebetActive(false);
        }
        break;
      case "Rebet":
        // Rebet first cancels any current bets, then resends the previous round's mapping flagged
        // as a rebet. Both buttons are greyed out until a bets or cancel message re-enables them.
        if(m_myGamePlayer.CanBetFromBefore()) {
          if(m_myGamePlayer.IsAnyBet()) {
            SendCancelBet();
          }
          SendBetChip(m_myGamePlayer.GetSendBeforeMapping(), true);
          m_betUi.SetResetActive(false);
          m_betUi.SetRebetActive(false);
        }
        break;
      case "Shout":
        if(!IsActiveWaiting()) {
          OnlineChatListView.OpenOrClose(m_onlineGameType);
        }
        break;
      case "Player":
        if(!IsActiveWaiting()) {
          SoundManager.I.PlaySound(1, false, false, 1.0f);
          var player = hitButton.GetComponentInParent<NGUIGamePlayerBase>();
          if(player != null && !player.IsEmpty()) {
            if(player.OnlinePlayer.number != this.myNumber) {
              ShowOnlineCommuView(player.OnlinePlayer, player.avatar);
            } else if (!isFriendRoom) {
              onlineCasinoSkill.ShowMenu(m_myGamePlayer);
            }
          }
        }
        break;
      case "left":
        m_betUi.SelectLeft();
        break;
      case "right":
        m_betUi.SelectRight();
        break;
      case "SelectBet":
        m_betUi.Select(int.Parse(btnSplit[1]), false);
        break;
      case "MyChipView":
        if (!IsActiveWaiting() && m_touchEventState == TouchEventState.Bet) {
          SwitchChipView(false);
        }
        break;
      case "AllChipView":
        if (!IsActiveWaiting() && m_touchEventState == TouchEventState.Bet) {
          SwitchChipView(true);
        }
        break;
      }
    } else {

      // Bets are placed only during betting, and not when the touch turned into a camera drag.
      if(m_touchEventState == TouchEventState.Bet) {

        if(this.m_mouseMoveState != MouseMoveState.Move) {
          var nearestPoint = this.m_BetTableController.GetNearestBetPoint(Input.mousePosition);
          if(nearestPoint != null) {
            if(0 < m_myGamePlayer.Chip) {
              // The bet is the smaller of the selected amount and the seat's chips. For example,
              // with 300 chips and 500 selected, 300 is bet; if 9,800 is already on the table and
              // the maximum is 10,000, then 9,800 + 300 exceeds it and a warning is shown instead.
              long count = Util.Min(m_betUi.selectBet, m_myGamePlayer.Chip);
              long totalBet = m_myGamePlayer.GetTotalBet() + count;
              if (this.m_maxBetChip < totalBet) {
                this.ShowToolTipWarning(Util.GetStringFormat("OVER_BET_WARNING", Util.FormatNumber(this.m_maxBetChip)), nearestPoint);
                ClearHighlight();
                ClearMouseEvent();
                return;
              }
              // Chips are placed locally right after sending. When the server's bets message
              // arrives, UpdateBet adds only the amount above what the seat already shows, so they
              // are not counted twice.
              SendBetChip(nearestPoint.Name, count);
              m_myGamePlayer.Bet(nearestPoint, count, true);
              m_betUi.SetResetActive(m_myGamePlayer.IsAnyBet());
            } else if (0 < m_myGamePlayer.GetTotalBet()) {
              this.ShowToolTipWarning(Util.GetString("SHORT_CHIP_BET_WARNING"), nearestPoint);
            } else {
              Singleton<CommonUIManager>.I.ShowPopupYesNo(Util.GetString("SHORT_CHIP") + Environment.NewLine + Util.GetString("GO_TO_EXCHANGE"), false, () => {
                long myChip = m_myGamePlayer.Chip + m_myGamePlayer.GetTotalBet();
                simpleExchangePopup.Open(myChip, true);
              }, null, null);
            }
          }
        }
      }
    }

    // Every release ends by clearing the highlight and touch state; the over-bet branch does the
    // same before returning early.
    this.ClearHighlight();
    this.ClearMouseEvent();
  }

  /// <summary>
  /// Projects the bet point through the 3D table camera, keeps its distance as depth, converts the
  /// result into the 2D NGUI camera's world space, and raises it 70 units. The warning is played
  /// from there to a point 70 units higher.
  /// </summary>
  private void ShowToolTipWarning(string text, BetTableController.RouletteBetPoint betPoint) {
    var cam3d = this.m_BetTableController.Get3dCamera();
    var pos = cam3d.WorldToScreenPoint(betPoint.GetPosition(0));
    var depth = (cam3d.transform.position - betPoint.GetPosition(0)).magnitude;
    var screenPos3d = new Vector3(pos.x, pos.y, depth);
    pos = m_cam2dNGUI.ScreenToWorldPoint(screenPos3d);
    pos.y += 70.0f;
    m_shortChipWarning.Play(text, pos, pos + new Vector3(0f, 70f, 0f), 3.0f);
  }

  /// <summary>
  /// Wraps a single point and amount into the map form the server command takes.
  /// </summary>
  private void SendBetChip(string point, long count) {
    Dictionary<string, long> betPoints = new Dictionary<string, long>();
    betPoints.Add(point, count);
    this.SendBetChip(betPoints);
  }

  /// <summary>
  /// One "bets" command carries point names mapped to chip counts, plus whether it is a rebet.
  /// </summary>
  private void SendBetChip(IDictionary<string, long> betPoints, bool isRebet = false) {
    WebSocketManager.I.Send("send", "bets", "betPoints", betPoints, "isRebet", isRebet);
  }

  /// <summary>
  /// Asks the server to cancel all of this player's bets. The seat is cleared later, when the
  /// server's "cancel" message is replayed.
  /// </summary>
  private void SendCancelBet() {
    WebSocketManager.I.Send("send", "cancel");
  }

  /// <summary>
  /// playerChips maps seat numbers (as strings) to each seat's total on this point. int.Parse
  /// throws on a non-numeric key, and unseated numbers are skipped.
  /// </summary>
  private void UpdateBet(BetTableController.RouletteBetPoint betPoint, Dictionary<string, object> playerChips) {
    foreach (var playerChip in playerChips) {
      int number = int.Parse(playerChip.Key);
      if (!ExistsGamePlayer(number)) {
        continue;
      }
      long chips = Util.ConvertLong(playerChip.Value);
      UpdateBet(betPoint, number, chips);
    }
  }

  /// <summary>
  /// Treats the server value as the seat's total on the point and adds only the increase. For
  /// example, server 300 against a shown 200 adds 100; a shown 300 or more adds nothing. Decreases
  /// arrive through CancelBet or FixBets instead.
  /// </summary>
  private void UpdateBet(BetTableController.RouletteBetPoint betPoint, int number, long chips) {
    if (!ExistsGamePlayer(number)) {
      return;
    }
    NGUIBetGamePlayer player = this.m_gamePlayersMap[number];
    NGUIBetGamePlayer.PlayerBet playerBet = player.GetBet(betPoint);
    long count = chips - playerBet.chipCount;
    if (0 < count) {
      player.Bet(betPoint, count, number == this.myNumber);
    }
  }

  /// <summary>
  /// Clears chips on every mapped seat, including the player's own.
  /// </summary>
  private void ClearAllPlayerBet() {
    foreach (var player in this.m_gamePlayersMap.Values) {
      player.ClearAllBet();
    }
  }

  /// <summary>
  /// Chat bubbles are anchored at the avatar's screen position, right-pivoted for the player's own
  /// seat and left-pivoted for others. Returns null for unseated numbers.
  /// </summary>
  protected override OnlineChatPosition GetOnlineChatPosition(int number) {
    if (!ExistsGamePlayer(number)) {
      return null;
    }
    var player = m_gamePlayersMap[number];
    var avatarUiTransform = player.avatar.transform;
    var avvatarWorldPosition = avatarUiTransform.position;
    var camera2d = this.IsRouletteView ? m_cam2dNGUI : m_cam2dNGUI;
    var screenPosition = camera2d.WorldToScreenPoint(avvatarWorldPosition);
    return new OnlineChatPosition(screenPosition, number == this.myNumber ? OnlineChatView.Pivot.Right : OnlineChatView.Pivot.Left);
  }

  /// <summary>
  /// Same anchor as the chat position; the bottom pivot is used for all seats.
  /// </summary>
  protected override OnlineChatPosition GetOnlineCommuPosition(int number) {
    if (!ExistsGamePlayer(number)) {
      return null;
    }
    var player = m_gamePlayersMap[number];
    var avatarUiTransform = player.avatar.transform;
    var avvatarWorldPosition = avatarUiTransform.position;
    var camera2d = this.IsRouletteView ? m_cam2dNGUI : m_cam2dNGUI;
    var screenPosition = camera2d.WorldToScreenPoint(avvatarWorldPosition);
    return new OnlineChatPosition(screenPosition, number == this.myNumber ? OnlineChatView.Pivot.Bottom : OnlineChatView.Pivot.Bottom);
  }

  public override Vector3 GetOnlineCommuChipOffset() {
    return new Vector3(50f, -20f, 0f);
  }

  /// <summary>
  /// Clap stamps on the player's own seat use a smaller offset than on other seats.
  /// </summary>
  public override Vector3 GetOnlineCommuClapStampOffset(int toNumber) {
    if (toNumber == this.myNumber)
      return new Vector3(80f, 0f, 0f);
    return new Vector3(110f, -40f, 0f);
  }

  protected override ModelThumbnailView GetModelThumbnailView(int number) {
    NGUIBetGamePlayer player;
    return this.m_gamePlayersMap.TryGetValue(number, out player) ? player.avatar : null;
  }

  /// <summary>
  /// Own chips are not synced here; other seats are found by user id rather than seat number.
  /// </summary>
  public override void OnSyncChip(int userId, long chip) {
    if (this.m_myGamePlayer.OnlinePlayer.UserId == userId) {
      return;
    }
    var player = this.m_gamePlayersMap.Values.Where(x => x.OnlinePlayer.UserId == userId).FirstOrDefault();
    if(player != null) {
      player.SetChip(chip);
    }
  }

  /// <summary>
  /// Saves the current bet amount for OnLoadedFadeInFinish to restore next time, and unsubscribes
  /// the pinch handler added in EnablePinch.
  /// </summary>
  public override void OnFinal() {
    base.OnFinal();
    if(this.m_betUi != null) {
      LocalDataManager.I.SetRouletteBet(this.m_betUi.selectBet);
    }
    Gesture.onPinchE -= this.OnPinch;
  }

  /// <summary>
  /// Effect mapping and skill controller are disposed before the base teardown.
  /// </summary>
  protected override void OnDestroy() {
    if(this.m_effectMapping != null) {
      this.m_effectMapping.Dispose();
    }
    if(onlineCasinoSkill.IsImplimented) {
      onlineCasinoSkill.Dispose();
    }
    base.OnDestroy();
  }

  /// <summary>
  /// Hides the odds tooltip and the bet point highlight together.
  /// </summary>
  private void ClearHighlight() {
    this.m_ToolTipOdds.Hide();
    this.m_BetTableController.HideEffect();
  }

  /// <summary>
  /// Replays one result: reconcile bets, play cut-ins, the start effect and the wheel, then show
  /// the outcome, skill successes, winning odds and chip collection, and finally reset for the next
  /// round. Chip counts sent by the server are applied only at the very end, after the animations
  /// have run.
  /// </summary>
  private IEnumerator Spin(Dictionary<string,object> json) {

    this.DeactivateShoutButton(true);
    OnlineChatListView.Close();
    OnlineChatListView.HideCommuView();

    int winNum = Util.ParseInt(json, "winNum");
    Dictionary<string, object> bets = Util.ParseDictionary(json, "bets");
    Dictionary<string, object> userChips = Util.ParseDictionary(json, "userChips");
    Dictionary<string, object> winPoints = Util.ParseDictionary(json, "winPoints");
    Dictionary<string, object> winPlayers = Util.ParseDictionary(json, "winPlayers");

    // Both amounts are zeroed before FixBets. If winPlayers is missing, the win amount stays 0 for
    // this round.
    m_myBetAmount = 0;
    m_myWinAmount = 0;
    // FixBets trims every seat to the server's confirmed bets and returns the player's own
    // confirmed total, which is added to the session bet total used by CurrentChip.
    m_myBetAmount = FixBets(bets);
    m_TotalBetChip += m_myBetAmount;

    // winPlayers maps seat numbers (as strings) to win amounts; the player's own entry feeds the
    // session win total.
    if(winPlayers != null) {
      m_myWinAmount = Util.ParseLong(winPlayers, myNumber.ToString());
      m_TotalWinChip += m_myWinAmount;
    }

    // Drops own bets on any point the server did not list in "mbp".
    FixMyBetPoints(json);

    // The round's bets are backed up, for a later rebet, only when something was actually bet.
    if (0 < m_myBetAmount) {
      this.m_myGamePlayer.BackupBet();
    }

    if (json.ContainsKey("odds")) {
      var odds = json["odds"] as Dictionary<string, object>;
      this.m_BetTableController.ResetOdds(odds);
    }

    // Allin演出
    yield return StartCoroutine(PlayAllinCutin());

    yield return StartCoroutine(PlaySpinStart());

    // 回しエフェクト演出前は強制的に全表示
    bool isAll = m_IsAllChipView;
    if(!isAll) {
      this.SwitchOtherPlayerChip(true);
    }

    yield return StartCoroutine(PlayRoulette(winNum));

    this.ActivateShoutButton();
    yield return StartCoroutine(this.ShowRouletteResult(winNum, winPlayers));

    // Maps seat numbers to skill result flags. Zero entries are skipped here. The 1.5-second pause
    // runs whenever the map has any entry, including zero entries.
    Dictionary<int, int> resultCasinoSkills = OnlineCasinoSkillController.ParseResultCasinoSkills(json);
    foreach (var resultCasinoSkill in resultCasinoSkills) {
      if (resultCasinoSkill.Value == 0) {
        continue;
      }
      if (resultCasinoSkill.Key == this.myNumber) {
        StartCoroutine(onlineCasinoSkill.SuccessSkillCoroutine(m_myGamePlayer));
      } else if (ExistsGamePlayer(resultCasinoSkill.Key)) {
        var skillPlayer = this.m_gamePlayersMap[resultCasinoSkill.Key];
        StartCoroutine(onlineCasinoSkill.SuccessSkillCoroutine(skillPlayer));
      }
    }
    if (0 < resultCasinoSkills.Count) {
      yield return new WaitForSeconds(1.5f);
    }

    yield return StartCoroutine(ShowWinPointOdds(winPoints, resultCasinoSkills));

    // The collect camera is raised just above the 2D UI camera for the collection animation, then
    // put back to its saved depth.
    if (winPlayers != null) {

      float depth = m_betCollectCamera.depth;
      m_betCollectCamera.depth = m_cam2dNGUI.depth + 0.1f;
      yield return StartCoroutine(ShowChipCollect(winPlayers));
      m_betCollectCamera.depth = depth;

    }

    // Shows a win amount tooltip over each winning seat for one second, then destroys them all.
    var toolTips = new List<NGUIToolTip>();

    if (winPlayers != null) {
      var parent = this.GetDepthPriorityPanel(DepthPriority.Normal).cachedTransform;
      foreach (string strNum in winPlayers.Keys) {
        int number = Util.ConvertInt(strNum);
        if (!ExistsGamePlayer(number)) {
          continue;
        }
        var player = this.m_gamePlayersMap[number];
        long winAmount = Util.ParseLong(winPlayers, strNum);
        NGUIToolTip toolTip = null;
        Util.GetResourceObject(ref toolTip, "prefabs/casino/ToolTip", null);
        toolTip.transform.Initialize(parent);
        var pos = this.m_cam2dNGUI.WorldToScreenPoint(player.transform.position);
        toolTip.ShowChips(m_cam2dNGUI, pos, winAmount);
        toolTips.Add(toolTip);
      }
    }

    yield return new WaitForSeconds(1.0f);

    foreach (NGUIToolTip tooltip in toolTips) {
      GameObject.Destroy(tooltip.gameObject);
    }
    toolTips.Clear();

    // Round reset: show the waiting overlay, clear highlights and every seat's chips, and turn off
    // the wheel lights before refreshing rankings.
    this.ShowWaiting();
    this.ClearHighlight();
    this.ClearAllPlayerBet();
    this.m_rouletteView.HideLights();

    gameRankingView.RefleshPanelRanking();
    gameRankingView.RefleshListViewRankingAfterGame();

    bool hasBet = 0 < m_myBetAmount;
    OneGameEnd(hasBet, json);

    yield return new WaitForSeconds(1.0f);
    // userChips is keyed by user id, unlike bets and winPlayers, which are keyed by seat number.
    this.FixUserChips(userChips);
    this.EnableExchange();
    // Restores the my-chips-only view if that was chosen before the spin.
    if(!isAll) {
      this.SwitchOtherPlayerChip(false);
    }
    m_chipViewSwitch.Enable();
  }

  /// <summary>
  /// The player's own all-in cut-in takes priority when its alternate prefab exists. Otherwise the
  /// first other all-in seat whose cut-in prefab exists gets a cut-in, on the right when the seat
  /// is past the middle of the screen (viewport x above 0.5) and on the left otherwise. At most one
  /// cut-in plays.
  /// </summary>
  private IEnumerator PlayAllinCutin() {
    AlterBundlePrefab alterBundlePrefab = null;
    if (m_alterBundlePrefabMap.TryGetValue((int)EffectType.CutinAllInMy, out alterBundlePrefab) && m_myGamePlayer.IsAllin()) {
      this.OnPlayCutin();
      this.m_effectMapping.Show(EffectType.CutinAllInMy, m_effectMapping.GetDefaultParent(EffectType.CutinAllInMy));
      alterBundlePrefab.PlaySound();
      yield return StartCoroutine(alterBundlePrefab.Wait());
      this.m_effectMapping.Destroy(EffectType.CutinAllInMy);
      this.OnPlayCutinComplete();
    } else {
      foreach (NGUIBetGamePlayer gamePlayer in this.m_gamePlayersMap.Values) {
        if (!gamePlayer.IsEmpty() && gamePlayer.OnlinePlayer.number != this.myNumber && gamePlayer.IsAllin()) {
          Vector3 viewPortPoint = m_cam2dNGUI.WorldToViewportPoint(gamePlayer.transform.position);
          EffectType effectType = 0.5f < viewPortPoint.x ? EffectType.CutinAllInOtherRight : EffectType.CutinAllInOtherLeft;
          if (m_alterBundlePrefabMap.TryGetValue((int)effectType, out alterBundlePrefab)) {
            GameObject go = this.m_effectMapping.Get(effectType, m_effectMapping.GetDefaultParent(effectType));
            Util.RandomActivateObject(go);
            alterBundlePrefab.PlaySound();
            yield return StartCoroutine(alterBundlePrefab.Wait());
            this.m_effectMapping.Destroy(effectType);
            break;
          }
        }
      }
    }
  }

  /// <summary>
  /// A missing or empty "mbp" list clears all of the player's own bets; otherwise only points
  /// absent from the list are cleared.
  /// </summary>
  private void FixMyBetPoints(Dictionary<string, object> json) {
    List<string> myBetPoints = Util.ParseListString(json, "mbp");
    if (myBetPoints != null && 0 < myBetPoints.Count) {
      foreach (NGUIBetGamePlayer.PlayerBet playerBet in m_myGamePlayer.betMapping.Values) {
        if (!myBetPoints.Contains(playerBet.betPoint.Name)) {
          m_myGamePlayer.ClearBet(playerBet.betPoint);
        }
      }
    } else {
      m_myGamePlayer.ClearAllBet();
    }
  }

  /// <summary>
  /// For each occupied seat, a server amount lower than the displayed total shrinks the bet and
  /// refunds the difference to the seat's chips. For example, 1,000 shown against 700 confirmed
  /// sets 700 and returns 300. A seat missing from bets, or a null bets map, counts as 0. The
  /// player's own total is returned, reduced if it was trimmed.
  /// </summary>
  private long FixBets(Dictionary<string, object> bets) {
    long myBetAmount = m_myGamePlayer.GetTotalBet();
    foreach (int number in this.m_gamePlayersMap.Keys) {
      long fixedBet = 0;
      NGUIBetGamePlayer gamePlayer = this.m_gamePlayersMap[number];
      if (gamePlayer.IsEmpty()) {
        continue;
      }
      long totalBet = gamePlayer.GetTotalBet();
      string key = number.ToString();
      if (bets != null && bets.ContainsKey(key)) {
        fixedBet = Util.ParseLong(bets, key);
      }
      if (fixedBet < totalBet) {
        gamePlayer.SetBet(fixedBet);
        gamePlayer.AddChip(totalBet - fixedBet, 0f);
        if (number == this.myNumber) {
          myBetAmount = fixedBet;
        }
      }
    }
    return myBetAmount;
  }

  /// <summary>
  /// Only seats whose chip count differs from the server value are updated; users missing from the
  /// map are left as they are.
  /// </summary>
  private void FixUserChips(Dictionary<string, object> userChips) {
    if (userChips != null) {
      foreach (NGUIBetGamePlayer gamePlayer in this.m_gamePlayersMap.Values) {
        if (gamePlayer.IsEmpty()) {
          continue;
        }
        string key = gamePlayer.OnlinePlayer.UserId.ToString();
        if (!userChips.ContainsKey(key)) {
          continue;
        }
        long chip = Util.ParseLong(userChips, key);
        if (gamePlayer.Chip != chip) {
          gamePlayer.SetChip(chip);
        }
      }
    }
  }

  /// <summary>
  /// The odds tooltip starts at the bet point's screen position; MoveToolTip animates it and
  /// destroys it on completion.
  /// </summary>
  private void ShowWinOdds(BetPoint betPoint, CasinoSkill casinoSkill) {

    NGUIToolTip toolTip = null;
    Util.GetResourceObject(ref toolTip, "prefabs/casino/ToolTip", null);
    toolTip.transform.Initialize(GetDepthPriorityPanel(DepthPriority.Normal).cachedTransform);
    var screenPosition = this.m_BetTableController.WorldToScreenPoint(betPoint.GetPosition(0));
    toolTip.ShowWinOdds(m_cam2dNGUI, screenPosition, betPoint.Odds, casinoSkill);
    NGUIToolTip.MoveToolTip(toolTip.gameObject, () => {
      GameObject.Destroy(toolTip.gameObject);
    });
  }

  /// <summary>
  /// winPoints holds, for each winning point, the chips each seat won on it. The win chips are laid
  /// on the point and its odds shown, with the rarest treasure skill that fired among its winners.
  /// </summary>
  private IEnumerator ShowWinPointOdds(Dictionary<string, object> winPoints, Dictionary<int, int> resultCasinoSkills) {
    if (winPoints == null) {
      yield break;
    }
    foreach (var winPoint in winPoints) {
      var betPoint = this.m_BetTableController.GetBetPoint(winPoint.Key);
      var winningPlayers = winPoint.Value as Dictionary<string, object>;
      // Points unknown to the bet table, and entries that are not seat maps, are skipped.
      if (betPoint == null || winningPlayers == null) {
        continue;
      }
      CasinoSkill highRaritySkill = null;
      foreach (string strNum in winningPlayers.Keys) {
        int number = Util.ConvertInt(strNum);
        if (!this.ExistsGamePlayer(number)) {
          continue;
        }
        var gamePlayer = this.m_gamePlayersMap[number];
        gamePlayer.CreateWinChips(betPoint, Util.ParseLong(winningPlayers, strNum));
        // Only a skill flag of exactly 1 counts. Among those seats, the skill with the highest
        // rarity is shown with the odds.
        if (resultCasinoSkills.ContainsKey(number) && resultCasinoSkills[number] == 1) {
          var avatar = ServerDataManager.I.GetAvatarByModelId(gamePlayer.OnlinePlayer.AvatarId);
          var casinoSkill = ServerDataManager.I.GetCasinoSkill(avatar.casinoSkillId);
          if (casinoSkill != null && (highRaritySkill == null || highRaritySkill.rarity < casinoSkill.rarity)) {
            highRaritySkill = casinoSkill;
          }
        }
      }
      Singleton<SoundManager>.I.PlaySound(338);
      this.ShowWinOdds(betPoint, highRaritySkill);
    }
    // A single one-second wait follows all points rather than one wait per point.
    yield return new WaitForSeconds(1.0f);
  }

  /// <summary>
  /// Convert.ToInt32 throws on a non-numeric key; unseated numbers are skipped. Each winner's Win
  /// animation is given both the 2D and the 3D camera.
  /// </summary>
  private IEnumerator ShowChipCollect(Dictionary<string, object> winningPlayers) {
    foreach (string strNum in winningPlayers.Keys) {
      int number = Convert.ToInt32(strNum);
      if(!this.ExistsGamePlayer(number)) {
        continue;
      }
      NGUIBetGamePlayer gamePlayer = m_gamePlayersMap[number];
      long winAmount = Util.ParseLong(winningPlayers, strNum);
      gamePlayer.Win(winAmount, m_cam2dNGUI, m_BetTableController.Get3dCamera(), true);
    }
    yield return new WaitForSeconds(1.0f);
  }

  /// <summary>
  /// With no bet it only waits three seconds. Otherwise the result popup is shown, and closing it
  /// hides the popup and destroys the three confetti effects that ShowRouletteResult may have left
  /// running.
  /// </summary>
  private IEnumerator PlayResultPopup(int betAmount, int winAmount, int winCount) {
    if (betAmount <= 0) {
      yield return new WaitForSeconds(3.0f);
    } else {
      NGUIGameResultPopup gameResultPopup = GetGameResultPopup();
      gameResultPopup.ResetPosition();
      yield return gameResultPopup.Show(
        betAmount,
        winAmount,
        0.5f,
        true,
        true,
        () => {
          gameResultPopup.Hide();
          this.m_effectMapping.Destroy(EffectType.KamiFubukiLarge);
          this.m_effectMapping.Destroy(EffectType.KamiFubukiMiddle);
          this.m_effectMapping.Destroy(EffectType.KamiFubukiSmall);
        },
        false,
        winCount
      );
    }
  }

  /// <summary>
  /// The start effect stays up for three seconds in total before it is destroyed.
  /// </summary>
  private IEnumerator PlaySpinStart() {
    this.ClearHighlight();
    SoundManager.I.NormalizePlaySound(59, 0.2f, 1.8f);
    this.m_effectMapping.Show(EffectType.StartSpin, m_effectMapping.GetDefaultParent(EffectType.StartSpin));
    yield return new WaitForSeconds(1.5f);
    yield return new WaitForSeconds(1.5f);
    this.m_effectMapping.Destroy(EffectType.StartSpin);
  }

  /// <summary>
  /// Random.Range with int arguments excludes the upper bound, so cameraNumber is 0 to 9 and always
  /// indexes both ten-entry tables. Waits are divided by ANIM_SPEED; at a speed of 2 the 7.5-second
  /// wait becomes 3.75 seconds.
  /// </summary>
  private IEnumerator PlayRoulette(int winningNumber) {
    // カメラナンバーの設定
    int cameraNumber = UnityEngine.Random.Range(0, 10);
    this.m_rouletteView.SetCameraNo(cameraNumber);

    // 自分のかけた場所をハイライト
    var betNumbers = this.GetBetNumbers(this.myNumber);
    // Lights every wheel number covered by the player's own bets.
    betNumbers.ForEach(x => this.m_rouletteView.ShowLight(x));

    // 邪魔なオブジェクトを隠す
    foreach (GameObject go in this.m_deactiveObjectsInRouletteView) {
      go.SetActive(false);
    }

    // ルーレット開始
    this.m_rouletteView.Play(winningNumber);
    this.m_rouletteCameraAnimator.gameObject.SetActive(true);
    this.m_rouletteCameraAnimator.speed = CasinoRouletteView.ANIM_SPEED;

    // プレイヤー
    m_playersGrid.transform.Translate(0f, 0f, -3000f);
    m_effectPresentParent.gameObject.SetActive(false);
    // Resets any zoom and touch state so the 3D camera is at its default position for the wheel
    // sequence.
    ClearPinch();

    // 回しSEを再生
    SoundManager.I.PlaySound(seTable[cameraNumber], false, false, 1.0f);
    string playName = playNameTable[cameraNumber];
    this.m_rouletteCameraAnimator.SetTrigger(playName);
    this.m_rouletteView.UpdateBall();
    yield return new WaitForSeconds(7.5f / CasinoRouletteView.ANIM_SPEED);

    RouletteNumberResult rouletteNumberResult = null;
    Util.GetResourceObject(ref rouletteNumberResult, "Prefabs/Casino/RouletteNumberResult", m_overviewAnchorBottomRightParent);
    rouletteNumberResult.transform.Initialize(null);
    rouletteNumberResult.transform.localPosition = new Vector3(-150f, 100f, 0f);
    rouletteNumberResult.Show(winningNumber);

    yield return new WaitForSeconds(2f / CasinoRouletteView.ANIM_SPEED);
    GameObject.Destroy(rouletteNumberResult.gameObject);

    // Deactivating the animator also makes IsRouletteView false again.
    this.m_rouletteCameraAnimator.gameObject.SetActive(false);

    // オブジェクトを再び表示しておく
    foreach (GameObject go in this.m_deactiveObjectsInRouletteView) {
      go.SetActive(true);
    }

    // メインビューにプレイヤーをもどす
    m_playersGrid.transform.Translate(0f, 0f, 3000f);
    m_effectPresentParent.gameObject.SetActive(true);
    yield return new WaitForSeconds(0.5f);
  }

  /// <summary>
  /// Union of the wheel numbers covered by every bet point on which the seat has chips, without
  /// duplicates, in first-seen order. Returns an empty list for unseated numbers.
  /// </summary>
  private List<int> GetBetNumbers(int number) {
    var result = new List<int>();
    if (!ExistsGamePlayer(number)) {
      return result;
    }
    var player = this.m_gamePlayersMap[number];

    var betNumbers = player.betMapping
      .Where(x => 0 < x.Value.chipCount)
      .Select(x => (x.Key as BetTableController.RouletteBetPoint).Numbers);

    foreach (var numbers in betNumbers) {
      foreach (int num in numbers) {
        if (!result.Contains(num)) {
          result.Add(num);
        }
      }
    }

    return result;
  }

  /// <summary>
  /// The win or miss effects play only if the player has bets on the table. Confetti size depends
  /// on the win relative to the bet: at most 3 times is small, at most 12 times is middle, and
  /// above that is large. For example, a 100 bet winning 350 gets middle, and winning 1,300 gets
  /// large. The confetti is not destroyed in this method.
  /// </summary>
  private IEnumerator ShowRouletteResult(int winningNumber, Dictionary<string, object> winningPlayers) {
    m_BetTableController.ShowWiningPoint(winningNumber);
    m_gameHistory.SetRouletteHistory(winningNumber);
    yield return new WaitForSeconds(1.3f);
    if (m_myGamePlayer.IsAnyBet()) {
      bool isSuccess = false;
      if(winningPlayers != null) {
        isSuccess = winningPlayers.Keys.Any(x => int.Parse(x) == myNumber);
      }

      if(isSuccess) {
        AlterBundlePrefab alterBundlePrefab = null;
        // Winning while all-in replaces the confetti and success effect with a cut-in, if its
        // alternate prefab exists.
        if(m_alterBundlePrefabMap.TryGetValue((int)EffectType.CutinWinAllIn, out alterBundlePrefab) && m_myGamePlayer.IsAllin()) {
          this.OnPlayCutin();
          this.m_effectMapping.Show(EffectType.CutinWinAllIn, m_effectMapping.GetDefaultParent(EffectType.CutinWinAllIn));
          alterBundlePrefab.PlaySound();
          yield return StartCoroutine(alterBundlePrefab.Wait());
          this.m_effectMapping.Destroy(EffectType.CutinWinAllIn);
          this.OnPlayCutinComplete();

        } else {
          SoundManager.I.NormalizePlaySound(1018, 0.2f, 1.8f);
          if(m_myWinAmount <= m_myBetAmount * 3) {
            this.m_effectMapping.Show(EffectType.KamiFubukiSmall, m_effectMapping.GetDefaultParent(EffectType.KamiFubukiSmall), null, Vector3.zero);
          } else if(m_myWinAmount <= m_myBetAmount * 12) {
            this.m_effectMapping.Show(EffectType.KamiFubukiMiddle, m_effectMapping.GetDefaultParent(EffectType.KamiFubukiMiddle), null, Vector3.zero);
          } else {
            this.m_effectMapping.Show(EffectType.KamiFubukiLarge, m_effectMapping.GetDefaultParent(EffectType.KamiFubukiLarge), null, Vector3.zero);
          }
          this.m_effectMapping.Show(EffectType.ResultSuccess, m_effectMapping.GetDefaultParent(EffectType.ResultSuccess), null, Vector3.zero);
          yield return new WaitForSeconds(2f);
          this.m_effectMapping.Destroy(EffectType.ResultSuccess);
        }
      } else {
        SoundManager.I.NormalizePlaySound(521, 0.2f, 1.8f);
        this.m_effectMapping.Show(EffectType.ResultMiss, m_effectMapping.GetDefaultParent(EffectType.ResultMiss), null, Vector3.zero);
        yield return new WaitForSeconds(2f);
        this.m_effectMapping.Destroy(EffectType.ResultMiss);
      }
      yield return new WaitForSeconds(0.2f);
    }
    // The skill controller is hidden whether or not the player had bets.
    onlineCasinoSkill.Hide();
  }

  /// <summary>
  /// Waits for the base class's ready flag, then plays the start effect only if betting is still
  /// open.
  /// </summary>
  private IEnumerator PlayBetStart() {
    while (!this.ready) {
      yield return null;
    }
    if(m_touchEventState == TouchEventState.Bet) {
      SoundManager.I.PlaySound(600, false, false, 1.0f);
      this.m_effectMapping.Show(EffectType.StartBet, m_effectMapping.GetDefaultParent(EffectType.StartBet));
      yield return new WaitForSeconds(3f);
      this.m_effectMapping.Destroy(EffectType.StartBet);
    }
  }

  /// <summary>
  /// Ends betting locally: closes the casino menu, resets the gauge, disables the chip view switch
  /// and the reset and rebet buttons, and moves to Result, which stops bet taps, pinch and panning.
  /// </summary>
  private void OnTimeUp() {
    if (m_onlineCasinoMenu != null) {
      this.onlineCasinoMenu.MenuClose();
    }
    m_timeGauge.Reset();
    m_chipViewSwitch.Disable();
    m_betUi.SetResetActive(false);
    m_betUi.SetRebetActive(false);
    this.m_touchEventState = TouchEventState.Result;
  }

  /// <summary>
  /// A seat counts as existing only if it is mapped and still holds a player.
  /// </summary>
  private bool ExistsGamePlayer(int number) {
    return m_gamePlayersMap.ContainsKey(number) && !m_gamePlayersMap[number].IsEmpty();
  }

  private bool IsActiveWaiting() {
    return m_gameWaiting != null && m_gameWaiting.gameObject.activeSelf;
  }

  /// <summary>
  /// HideWaiting destroys this instance. Showing it also hides the skill camera, deactivates the
  /// bet and shout UI, and closes the chat list if it is open.
  /// </summary>
  private void ShowWaiting() {
    Util.GetResourceObject(ref m_gameWaiting, "Prefabs/Casino/Waiting", m_parentWaiting, Vector3.zero);
    m_gameWaiting.transform.Initialize(null);
    m_gameWaiting.SetMessageKey("ROULETTE_WAITING_TEXT");
    m_gameWaiting.Show();
    m_skillCamera.gameObject.SetActive(false);
    this.m_betUi.Deactive();
    this.DeactivateShoutButton(true);
    m_chipViewSwitch.Disable();
    if(this.IsOpenOnlineChat()) {
      OnlineChatListView.Close();
    }
  }

  /// <summary>
  /// Undoes ShowWaiting.
  /// </summary>
  private void HideWaiting() {
    if(m_gameWaiting != null) {
      GameObject.Destroy(m_gameWaiting.gameObject);
    }
    m_skillCamera.gameObject.SetActive(true);
    this.m_betUi.Active();
    this.ActivateShoutButton();
    m_chipViewSwitch.Enable();
  }

  protected override IEnumerator ShowGameStartEffect() {
    yield return StartCoroutine(this.PlayGameStartEffect(m_gameStartEffect, this.parent2dNGUI, this.GetDepthPriorityPanel(DepthPriority.Normal)));
  }

  protected override void OnStartLiveRanking () {
    base.OnStartLiveRanking();
    this.ShowLiveRankingEffect(this.parent2dNGUI, this.GetDepthPriorityPanel(DepthPriority.Normal));
  }

  protected override void BackToCasino(bool isShowResult = true, RoomOutType roomOutType = RoomOutType.NONE, string customMessage = null) {
    base.BackToCasino(isShowResult, roomOutType, customMessage);
    m_effectMapping.HideAll();
  }

  /// <summary>
  /// Replays at most one queued message per frame.
  /// </summary>
  protected override void OnLateUpdate() {
    base.OnLateUpdate();
    this.ExecuteMessage();
  }

  /// <summary>
  /// Messages the base class rejects are not queued. Messages without "msg" are accepted but not
  /// queued. For "result", the game state is saved locally as soon as it arrives, before its queued
  /// replay.
  /// </summary>
  public override bool OnMessage(WebSocket web, Dictionary<string, object> json) {
    if(!base.OnMessage(web, json)) {
      return false;
    }

    if (!json.ContainsKey("msg")) {
      return true;
    }

    var msg = json["msg"] as string;
    switch(msg) {
      case "result":
        LocalDataManager.I.SetOnlineGameState(this.gameId, m_onlineGameType, m_roomLevel);
        break;
    }

    // The arrival time lets ParseStart subtract the time a message spent waiting in the queue.
    this.m_messageQueue.Enqueue(new MessageData() {
      msg = msg,
      json = json,
      receiveTime = Util.launchElapsedTime,
    });

    return true;
  }

  /// <summary>
  /// Waits until loading has finished and the previous message's coroutine has ended. A message of
  /// an unknown kind is dequeued and dropped without setting m_isPlaying.
  /// </summary>
  private void ExecuteMessage() {
    if(!this.IsLoaded() || this.m_isPlaying || this.m_messageQueue.Count == 0) {
      return;
    }

    MessageData messageData = this.m_messageQueue.Dequeue();
    switch(messageData.msg) {
      case "in":
        this.PlayOnMessage(this.ParseIn(messageData));
      break;
      case "start":
        this.PlayOnMessage(this.ParseStart(messageData));
      break;
      case "bets":
        this.PlayOnMessage(this.ParseBets(messageData));
      break;
      case "result":
        this.PlayOnMessage(this.ParseResult(messageData));
      break;
      case "cancel":
        this.PlayOnMessage(this.ParseCancel(messageData));
      break;
    }
  }

  /// <summary>
  /// Each replay coroutine must call EndOnMessage, or the queue stops.
  /// </summary>
  private void PlayOnMessage(IEnumerator coroutine) {
    m_isPlaying = true;
    StartCoroutine(coroutine);
  }

  private void EndOnMessage() {
    m_isPlaying = false;
  }

  /// <summary>
  /// Fills the history from the "history" list, adopts the server state, and shows the waiting
  /// overlay unless betting is open.
  /// </summary>
  private IEnumerator ParseIn(MessageData messageData) {
    if(messageData.json.ContainsKey("history")) {
      var histories = messageData.json["history"] as List<object>;
      foreach(var history in histories) {
        this.m_gameHistory.SetRouletteHistory(Util.ConvertInt(history));
      }
    }
    this.m_touchEventState = (TouchEventState)Util.ParseInt(messageData.json, "state");
    if(this.m_touchEventState != TouchEventState.Bet) {
      ShowWaiting();
    }
    EndOnMessage();
    yield return null;
  }

  private IEnumerator ParseStart(MessageData messageData) {
    m_touchEventState = (TouchEventState)Util.ParseInt(messageData.json, "state");
    if(m_touchEventState == TouchEventState.Bet) {

      // Remaining seconds, computed as the arrival time (truncated to int) plus "ts", minus the
      // current time and the threshold. For example, arriving at 100.7, ts 15, now 101.2,
      // threshold 1: 100 + 15 - 101.2 - 1 = 12.8 seconds.
      var remainTime = (int)messageData.receiveTime + Util.ParseInt(messageData.json, "ts") - Util.launchElapsedTime - m_betTimeUpThreshold;
      if(0 < remainTime) {
        HideWaiting();
        ClearHighlight();
        ClearAllPlayerBet();
        StartCoroutine(PlayBetStart());
        m_timeGauge.StartTimer(remainTime, this.OnTimeUp);

        // A start message can carry bets already placed, so a player joining or reconnecting
        // mid-round sees them.
        var bets = messageData.json["bets"] as Dictionary<string, object>;
        if(bets != null) {
          UpdateBets(bets);
          m_betUi.SetResetActive(m_myGamePlayer.IsAnyBet());
          m_betUi.SetRebetActive(m_myGamePlayer.CanBetFromBefore());
        }

        if(messageData.json.ContainsKey("odds")) {
          var odds = messageData.json["odds"] as Dictionary<string, object>;
          this.m_BetTableController.ResetOdds(odds);
        }
      } else {
        // Too little time left: betting is closed at once without the start effect or gauge.
        this.OnTimeUp();
      }
    }
    EndOnMessage();
    yield return null;
  }

  /// <summary>
  /// Updates the reset and rebet buttons when the bets are the player's own or when "num" is 0. A
  /// rebet disables the rebet button.
  /// </summary>
  private IEnumerator ParseBets(MessageData messageData) {
    if(m_touchEventState == TouchEventState.Bet) {
      var bets = messageData.json["betPoints"] as Dictionary<string, object>;
      if(bets != null) {
        UpdateBets(bets);
        int number = Util.ParseInt(messageData.json, "num");
        if(number == myNumber || number == 0) {
          bool isRebet = Util.ParseBoolean(messageData.json, "isRebet");
          m_betUi.SetResetActive(m_myGamePlayer.IsAnyBet());
          m_betUi.SetRebetActive(!isRebet && m_myGamePlayer.CanBetFromBefore());
        }
      }
    }
    EndOnMessage();
    yield return null;
  }

  /// <summary>
  /// Keys are point names, and each value maps seats to their totals on that point.
  /// </summary>
  private void UpdateBets(Dictionary<string, object> bets) {
    foreach (var pair in bets) {
      BetTableController.RouletteBetPoint betPoint = m_BetTableController.GetBetPoint(pair.Key);
      Dictionary<string, object> playerChips = pair.Value as Dictionary<string, object>;
      this.UpdateBet(betPoint, playerChips);
    }
  }

  /// <summary>
  /// Clears all bets of the named seat; the player's own buttons are re-synced.
  /// </summary>
  private IEnumerator ParseCancel(MessageData messageData) {
    if(m_touchEventState == TouchEventState.Bet) {
      int number = Util.ParseInt(messageData.json, "num");
      if(this.ExistsGamePlayer(number)) {
        var gamePlayer = this.m_gamePlayersMap[number];
        gamePlayer.CancelBet();
        if(number == this.myNumber) {
          m_betUi.SetResetActive(m_myGamePlayer.IsAnyBet());
          m_betUi.SetRebetActive(m_myGamePlayer.CanBetFromBefore());
        }
      }
    }
    EndOnMessage();
    yield return null;
  }

  /// <summary>
  /// Closes betting and exchange and locks the ranking list before running Spin. m_isPlaying stays
  /// set until Spin finishes.
  /// </summary>
  private IEnumerator ParseResult(MessageData messageData) {
    OnTimeUp();
    DisableExchange();
    gameRankingView.SetListViewUpdateLock(true);
    yield return StartCoroutine(Spin(messageData.json));
    EndOnMessage();
  }

  /// <summary>
  /// The collect camera is turned off while a cut-in plays and back on afterwards.
  /// </summary>
  protected override void OnPlayCutin() {
    base.OnPlayCutin();
    m_betCollectCamera.enabled = false;
  }

  protected override void OnPlayCutinComplete() {
    base.OnPlayCutinComplete();
    m_betCollectCamera.enabled = true;
  }

  /// <summary>
  /// Example: camera at (0,10,-10), table at the origin, m_maxZoomRate 1.5 gives toTable
  /// (0,-10,10), a maximum-zoom position of (0,5,-5) and a magnitude of about 7.07. The background
  /// scale and the viewport markers are cached at the same time.
  /// </summary>
  private void CacheTouchEventParameter() {
    m_defaultCameraPosition = m_camera3d.transform.position;

    Vector3 toTable = m_BetTableController.transform.position - m_defaultCameraPosition;
    m_maxZoomPosition = m_defaultCameraPosition + toTable * (m_maxZoomRate - 1.0f);

    m_maxZoomMagnitude = (m_maxZoomPosition - m_defaultCameraPosition).magnitude;
    m_backgroundScaleBase = m_bgRenderer.transform.localScale;

    m_viewportTopLeft = m_cam2dNGUI.WorldToViewportPoint(m_viewportTopLeftTrans.position);
    m_viewportBottomRight = m_cam2dNGUI.WorldToViewportPoint(m_viewportBottomRightTrans.position);
  }

  /// <summary>
  /// Acts only during betting. The pinch magnitude is taken relative to half the screen height and
  /// negated. For example, a magnitude of 54 on a 1080-pixel screen gives -0.1, which moves the
  /// camera 0.1 of m_maxZoomMagnitude back toward the default position and lowers the zoom rate by
  /// 0.05.
  /// </summary>
  private void OnPinch(PinchInfo pinchInfo) {
    if (this.m_touchEventState != TouchEventState.Bet) {
      return;
    }

    Transform cameraTransform = m_camera3d.transform;

    Vector3 nextPosition = Vector3.zero;
    float rateRatio = -(pinchInfo.magnitude / (Screen.height / 2f));
    float magnitude = m_maxZoomMagnitude * rateRatio;

    // 背景
    Transform backgroundTransform = m_bgRenderer.transform;
    Vector3 backgroundNextPosition = Vector3.zero;

    // A negative ratio moves the camera back toward the default position and shifts the background
    // along with it. A positive ratio moves the camera toward the maximum-zoom position.
    if (rateRatio < 0f) {
      // カメラ処理
      Vector3 v = m_defaultCameraPosition - cameraTransform.position;
      Vector3 moveVector = v.normalized * magnitude;
      nextPosition = cameraTransform.position - moveVector;
      // 背景処理
      float moveXRate = -(moveVector.x / v.x);
      float moveZRate = -(moveVector.z / v.z);
      // v is zero when the camera is already at the default position, so these ratios can be NaN;
      // the offset goes through Util.ToConvertNan before it is added.
      backgroundNextPosition = new Vector3(-(backgroundTransform.localPosition.x * moveXRate), -(backgroundTransform.localPosition.y * moveZRate), 0f);
    } else {
      Vector3 v = m_maxZoomPosition - m_defaultCameraPosition;
      Vector3 moveVector = v.normalized * magnitude;
      nextPosition = cameraTransform.position + moveVector;
    }

    // Moving above the default height resets the zoom completely. Positions between the
    // maximum-zoom and default heights are applied. Positions beyond the maximum zoom are ignored.
    if (m_defaultCameraPosition.y < nextPosition.y) {
      ClearPinch();
    } else if (nextPosition.y <= m_defaultCameraPosition.y && m_maxZoomPosition.y <= nextPosition.y) {
      float rate = m_currentZoomRate + rateRatio * (m_maxZoomRate - 1.0f);
      m_currentZoomRate = Mathf.Clamp(rate, 1.0f, m_maxZoomRate);

      cameraTransform.position = nextPosition;
      m_betCollectCamera.transform.position = nextPosition;

      backgroundTransform.localScale = m_backgroundScaleBase * m_currentZoomRate;
      backgroundTransform.localPosition += Util.ToConvertNan(backgroundNextPosition);
    }
    // Set even when the move was rejected, so HandleTouchEvent suppresses bets until the touch is
    // released.
    m_mouseMoveState = MouseMoveState.Pinch;
  }

  /// <summary>
  /// Restores the cameras and background to their cached defaults and clears the touch state.
  /// </summary>
  private void ClearPinch() {
    ClearMouseEvent();
    m_currentZoomRate = 1.0f;
    m_camera3d.transform.position = m_defaultCameraPosition;
    m_betCollectCamera.transform.position = m_defaultCameraPosition;
    m_bgRenderer.transform.localScale = m_backgroundScaleBase;
    m_bgRenderer.transform.localPosition = Vector3.zero;
  }

  /// <summary>
  /// Touch state machine. From Stay, two fingers give Move; at default zoom the touch goes straight
  /// to Rate, so panning needs zoom. Otherwise a move of at least about 3.2 pixels (squared
  /// distance 10) after 0.1 seconds gives Move, and a 0.5-second hold gives Rate.
  /// </summary>
  private void MouseMove() {
    if (m_touchEventState != TouchEventState.Bet) {
      return;
    }
    switch (m_mouseMoveState) {
      case MouseMoveState.Stay:
        if (2 <= Input.touchCount) {
          m_mouseMoveState = MouseMoveState.Move;
        }
        else if (IsDefaultScale()) {
          m_mouseMoveState = MouseMoveState.Rate;
        }
        else {
          if (m_touchBeginStateTime + m_beginMoveStateVilidTime <= Time.time
              && 10f <= (Input.mousePosition - m_touchBeginPosition).sqrMagnitude) {
            m_mouseMoveState = MouseMoveState.Move;
          }
          else if (m_touchBeginStateTime + m_beginRateStateVilidTime <= Time.time) {
            m_mouseMoveState = MouseMoveState.Rate;
          }
        }
        m_currentMousePosition = Input.mousePosition;
        if (m_mouseMoveState != MouseMoveState.Stay) {
          ClearHighlight();
        }
        break;

      // Pans by the change since the last frame. Resetting the start time each frame keeps the
      // state consistent while the drag continues.
      case MouseMoveState.Move:
        var currentPosition = Vector3.zero;
        if (2 <= Input.touchCount) {
          Touch touch0 = Input.GetTouch(0);
          Touch touch1 = Input.GetTouch(1);
          currentPosition = (touch0.position + touch1.position)/2.0f;
        }
        else {
          currentPosition = Input.mousePosition;
        }
        Vector3 deltaVector = currentPosition - m_currentMousePosition;
        MoveCamera(deltaVector);
        m_touchBeginStateTime = Time.time;
        m_currentMousePosition = currentPosition;
        break;

      // When zoomed in, holding near an edge outside the cached viewport rectangle scrolls 5 units
      // per frame. The nearest bet point is highlighted, and its odds are shown 0.15 of the
      // viewport height above the finger.
      case MouseMoveState.Rate:
        if (!IsDefaultScale()) {
          Vector3 mousePosViewportMove = m_cam2dNGUI.ScreenToViewportPoint(Input.mousePosition);
          if (mousePosViewportMove.x < m_viewportTopLeft.x) {
            MoveCamera(Vector3.right * 5f);
          }
          else if (m_viewportBottomRight.x < mousePosViewportMove.x) {
            MoveCamera(Vector3.left * 5f);
          }
          if (m_viewportTopLeft.y < mousePosViewportMove.y) {
            MoveCamera(Vector3.down * 5f);
          }
          else if (mousePosViewportMove.y < m_viewportBottomRight.y) {
            MoveCamera(Vector3.up * 5f);
          }
        }
        var nearestPoint = this.m_BetTableController.GetNearestBetPoint(Input.mousePosition);
        if (nearestPoint != null) {
          var mousePosViewport = m_cam2dNGUI.ScreenToViewportPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0f));
          mousePosViewport.y += 0.15f;
          var mousePos = m_cam2dNGUI.ViewportToScreenPoint(mousePosViewport);
          mousePos.z = 0.0f;
          this.m_BetTableController.ShowHighRight(nearestPoint);
          m_ToolTipOdds.ShowOdds(m_cam2dNGUI, mousePos, nearestPoint.Odds);
        }
        m_currentMousePosition = Input.mousePosition;
        break;
    }
  }

  /// <summary>
  /// The screen delta is scaled by the board scale. The camera moves against it in x and z, while
  /// the background moves with the unscaled delta. Each axis is then clamped against the table
  /// corner markers, measured before and after a trial move, so the table edge does not pass the
  /// cached viewport rectangle.
  /// </summary>
  private void MoveCamera(Vector3 delta) {
    Vector3 boardScale = m_BetTableController.mainBoardScale;
    Vector3 newDelta = new Vector3(delta.x * boardScale.x, delta.y * boardScale.y, delta.z * boardScale.z);

    Transform cameraTransform = m_camera3d.transform;
    Vector3 position = cameraTransform.position;
    Vector3 nextCameraPosition = position - new Vector3(newDelta.x, 0f, newDelta.y);
    Transform bgTransform = m_bgRenderer.transform;
    Vector3 pos = bgTransform.position;
    Vector3 nextBackgroundPosition = pos + delta;

    Vector3 beforeCameraTopLeftPos = m_camera3d.WorldToViewportPoint(m_BetTableController.globalTopLeft.position);
    Vector3 beforeCameraBottomRightPos = m_camera3d.WorldToViewportPoint(m_BetTableController.globalBottomRight.position);

    cameraTransform.position = nextCameraPosition;
    Vector3 afterCameraTopLeftPos = m_camera3d.WorldToViewportPoint(m_BetTableController.globalTopLeft.position);
    Vector3 afterCameraBottomRightPos = m_camera3d.WorldToViewportPoint(m_BetTableController.globalBottomRight.position);

    // Example: viewport left 0.1, table left edge at 0.05 before the move and 0.12 after. The move
    // is scaled by the 0.05 gap; had the edge started inside the rectangle, the x movement would
    // be cancelled.
    if (0f < delta.x && m_viewportTopLeft.x < afterCameraTopLeftPos.x) {
      if (beforeCameraTopLeftPos.x < m_viewportTopLeft.x) {
        float xDelta = m_viewportTopLeft.x - beforeCameraTopLeftPos.x;
        nextCameraPosition.x = position.x - newDelta.x * xDelta;
        nextBackgroundPosition.x = pos.x + delta.x * xDelta;
      }
      else {
        nextCameraPosition.x = position.x;
        nextBackgroundPosition.x = pos.x;
      }
    }
    else if (delta.x < 0f && afterCameraBottomRightPos.x < m_viewportBottomRight.x) {
      if (m_viewportBottomRight.x < beforeCameraBottomRightPos.x) {
        float xDelta = m_viewportBottomRight.x - beforeCameraBottomRightPos.x;
        nextCameraPosition.x = position.x - newDelta.x * xDelta;
        nextBackgroundPosition.x = pos.x + delta.x * xDelta;
      }
      else {
        nextCameraPosition.x = position.x;
        nextBackgroundPosition.x = pos.x;
      }
    }

    // Screen y maps to the camera's z axis.
    if (0f < delta.y && m_viewportBottomRight.y < afterCameraBottomRightPos.y) {
      if (beforeCameraBottomRightPos.y < m_viewportBottomRight.y) {
        float yDelta = m_viewportBottomRight.y - beforeCameraBottomRightPos.y;
        nextCameraPosition.z = position.z - newDelta.y * yDelta;
        nextBackgroundPosition.y = pos.y + delta.y * yDelta;
      }
      else {
        nextCameraPosition.z = position.z;
        nextBackgroundPosition.y = pos.y;
      }
    }
    else if (delta.y < 0f && afterCameraTopLeftPos.y < m_viewportTopLeft.y) {
      if (m_viewportTopLeft.y < beforeCameraTopLeftPos.y) {
        float yDelta = m_viewportTopLeft.y - beforeCameraTopLeftPos.y;
        nextCameraPosition.z = position.z - newDelta.y * yDelta;
        nextBackgroundPosition.y = pos.y + delta.y * yDelta;
      }
      else {
        nextCameraPosition.z = position.z;
        nextBackgroundPosition.y = pos.y;
      }
    }
    // The collect camera follows the 3D camera.
    cameraTransform.position = nextCameraPosition;
    m_betCollectCamera.transform.position = nextCameraPosition;
    bgTransform.position = nextBackgroundPosition;
  }

  /// <summary>
  /// Returns the touch state to Stay with the no-touch start time.
  /// </summary>
  private void ClearMouseEvent() {
    m_touchBeginPosition = Vector3.zero;
    m_touchBeginStateTime = float.MaxValue;
    m_currentMousePosition = Vector3.zero;
    m_mouseMoveState = MouseMoveState.Stay;
  }

  /// <summary>
  /// Exact comparison; it works because 1.0 is only ever set or clamped to exactly.
  /// </summary>
  private bool IsDefaultScale() {
    return m_currentZoomRate == 1.0f;
  }

  /// <summary>
  /// Records the choice, updates the switch display and applies it to the other seats.
  /// </summary>
  public void SwitchChipView(bool isAllChipView) {
    m_IsAllChipView = isAllChipView;
    this.m_chipViewSwitch.SwitchChipView(isAllChipView);
    SwitchOtherPlayerChip(isAllChipView);
  }

  /// <summary>
  /// Shows every seat's chips, or hides those of seats that are empty or whose number differs from
  /// myNumber, then repositions the chips on the table.
  /// </summary>
  private void SwitchOtherPlayerChip(bool isAllChipView) {
    foreach(var gameplayer in this.m_otherGamePlayers) {
      if (isAllChipView) {
        gameplayer.ShowChips();
      } else if( gameplayer.IsEmpty() || gameplayer.OnlinePlayer.number != this.myNumber) {
        gameplayer.HideChips();
      }
    }
    this.m_BetTableController.RepositionChips();
  }

  /// <summary>
  /// Values are cast to int as keys into m_alterBundlePrefabMap, so the explicit numbers must stay
  /// as they are.
  /// </summary>
  private enum EffectType {
    StartSpin,
    ResultSuccess,
    ResultMiss,
    StartBet,
    KamiFubukiLarge,
    CharaView,
    KamiFubukiMiddle,
    KamiFubukiSmall = 8,
    CutinAllInMy = 24,
    CutinAllInOtherRight = 25,
    CutinAllInOtherLeft = 26,
    CutinWinAllIn = 28,
  }

  [Serializable]
  private class EffectPrefab : GameObjectPrefab<EffectType> {}

  /// <summary>
  /// Cast directly from the server's integer state, so Idle, Bet and Result must keep the values 0,
  /// 1 and 2.
  /// </summary>
  private enum TouchEventState {
    Idle,
    Bet,
    Result,
  }

  /// <summary>
  /// One queued server message, with its arrival time on the launch clock.
  /// </summary>
  private class MessageData {
    public string msg;
    public Dictionary<string, object> json;
    public float receiveTime;
  }

  /// <summary>
  /// Stay until a touch is classified; Move pans, Rate highlights a bet point (and edge-scrolls
  /// when zoomed), and Pinch is set by OnPinch.
  /// </summary>
  private enum MouseMoveState {
    Stay = 0,
    Move = 1,
    Rate = 2,
    Pinch = 3,
  }
}

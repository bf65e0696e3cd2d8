/*
 * Runs one online casino game room on top of the shared controller base. The init parameter
 * dictionary gives the game, bet limit, level, event and friend-room code, and a bundle-info
 * request is added to the init requests. While loading, IsLoaded drives a WebSocket entry
 * handshake (None, SentIn, ReceivedIn) that finishes when OnMessage gets an "in" reply for this
 * game. OnMessage then keeps the player list and map in step and sends chat, error, chip and
 * reconnect messages to virtual hooks for subclasses. Leaving goes through BackToCasino: send
 * "out", check the host, play the result cut-in and popup, then switch controller. OnUpdate plays
 * queued effects one at a time and moves live ranking between started and ended.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using BestHTTP.WebSocket;

public abstract class OnlineGameControllerAbstruct : ControllerAbstruct, WebSocketListener {
	/// <summary>
	/// UnityEngine.Random.Range with int arguments excludes the upper bound, so the ping delay is a
	/// whole number of seconds from 600 to 869.
	/// </summary>
	private const int PIN_WAIT_TIME_MIN					= 600;
	private const int PIN_WAIT_TIME_MAX					= 870;
	/// <summary>
	/// TERMS_VALUE times INTERVAL_SEC is 300 seconds, the block size the breakthrough notice
	/// countdown uses.
	/// </summary>
	private const int TERMS_VALUE						= 5;
	private const int INTERVAL_SEC						= 60;

	#region union with lua

	/// <summary>
	/// Filled from the init parameter "gameId"; an "in" message carrying any other gameId is
	/// ignored by OnMessage.
	/// </summary>
	[SerializeField] private int				m_gameId;						// ゲームID
	[SerializeField] protected OnlineGame.Type	m_onlineGameType;				// ルームタイプ
	/// <summary>
	/// Taken from the rId of the accepted "in" message; later messages whose rId differs stop
	/// before the player and per-message handling.
	/// </summary>
	[SerializeField] protected int				m_roomId;						// ルームID
	/// <summary>
	/// Set from "myNum" on entry; it picks the chat position, the skipped own commu messages, the
	/// "infos" lookup and CurrentChip.
	/// </summary>
	[SerializeField] private int				m_myNumber;						// 自分のプレイヤー番号
	/// <summary>
	/// Overwritten by any message for the current room that carries "pId".
	/// </summary>
	[SerializeField] private int				m_playId;						// プレイ中に付与されるハッシュ値
	[SerializeField] protected OnlineGameAppInfoModel m_OnlineGameAppInfo;		// OnlineGameAppInfoModel

	[SerializeField] protected int				m_liveRankingGameId;			// ライブランキングのゲームID

	/// <summary>
	/// Set true when the exit runs and reset by OnInit; while true, OnFinal does not send a second
	/// "out" and touch input only reaches the result popup.
	/// </summary>
	protected bool								m_isClosing						 = false;								// 遷移中/ブレークスルー中/リザルト中

	protected InRoomState						m_inRoomState 					 = InRoomState.None;
	protected OnlineGame.RoomLevel				m_roomLevel;
	protected bool								m_isSlotTutorial				 = false;
	#endregion

	[SerializeField] protected bool				m_ConnectWebSocket				= true;

	/// <summary>
	/// m_players and m_playerMap hold the same players: the list keeps arrival order and the map
	/// looks up by player number. Only AddOnlinePlayer, RemovePlayer and ClearPlayers change them,
	/// and they update both together.
	/// </summary>
	[SerializeField] private List<OnlinePlayer>	m_players						= null;					//プレイヤー一覧

	[SerializeField] protected bool				m_isUseRankingView				= true;					// ランキングビューを使用するかどうか

	/// <summary>
	/// Stays long.MaxValue unless the init parameter is a dictionary, in which case "maxBet"
	/// replaces it.
	/// </summary>
	protected long								m_maxBetChip					= long.MaxValue;		// 最大ベット数

	/// <summary>生データを保持。元々無かった場合は null、変な値の場合は parse error になり得る</summary>
	private object m_initParam;

	protected OnlineChatView					m_onlineChatView     			 = null;					// オンラインコミュニケーション表示ビュー

	/// <summary>
	/// If either total is above zero when leaving, a non-friend exit may send tutorial 44, and a
	/// result screen plays when one is asked for.
	/// </summary>
	[SerializeField] protected long				m_TotalBetChip					 = 0L;					// 合計ベット数
	[SerializeField] protected long				m_TotalWinChip					 = 0L;					// 合計/払戻額
	protected int m_casinoGrandPrixPoint = 0;															// カジノGPポイント
	protected bool								m_isStopHandleTouch				 = false;				// 操作のストップ制御

	private Dictionary<int, OnlinePlayer>		m_playerMap						 = new Dictionary<int, OnlinePlayer>();	//プレイヤーマップ
	
	protected int								m_event							 = 0;					// カジノ杯イベントID

	[SerializeField] protected UIPanel			m_parentGameResult				 = null;				// リザルトの親のUIパネル
	protected NGUIGameResultPopup				m_gameResultPopup				 = null;				// ゲームリザルトNGUI
	protected CasinoGrandPrixGameResultPopup	m_casinoGrandPrixGameResultPopup = null;				// カジノGPリザルトNGUI
	protected GameRankingView					m_gameRankingView				 = null;				// ランキングViewの参照

	protected GameInformationView				m_gameInformationView			 = null;				// ゲーム関連の情報（カジノGPタイムアタックの情報など）
	protected EventScheduleListView				m_eventScheduleListView			 = null;				// イベント一覧ビュー
	[SerializeField] protected Transform		m_transAnchorTopRight			 = null;				// トップ右の参照
	protected OnlineCasinoMenu					m_onlineCasinoMenu				 = null;
	[SerializeField] protected Transform		m_transAnchorLeft				 = null;				// 左アンカー
	private OnlineCasinoSkillController			m_onlineCasinoSkill				 = null;				// スキル処理

	protected OnlineGameEvent					m_onlineGameEvent				 = null;				// オンラインゲームのイベント情報
	private SimpleExchangePoupView				m_simpleExchangePopup			 = null;				// 簡易チップ交換ポップアップ

	/// 定期通信を無効にする場合は true にすること
	protected bool m_pinActionDisable = false;

	#region EXCHANGE_RELATED

	/// <summary>
	/// Reward progress is looked up once per controller on the first bet game end, then counted
	/// locally in ongoingPlayCount.
	/// </summary>
	private bool								isAlreadySearchCasinoReward		 = false;
	protected int								ongoingPlayCount				 = 0;
	private CasinoReward						nextOpenCasinoReward			 = null;
	/// <summary>
	/// Set only by GoToGameFromSchedule. Every exit path then runs it instead of the plain return
	/// to the casino.
	/// </summary>
	private System.Action                       m_goToGameFromSchedule			 = null;				// スケジュールからゲームへ移動用
	/// <summary>
	/// Added to the loading list by OnInit for every game, along with the sound list below.
	/// </summary>
	public static readonly List<AssetBundleLabel> loadingAssetBundlePathes = new List<AssetBundleLabel>() {
		AssetBundleLabel.CharaItemModels__ItemV2,
		AssetBundleLabel.Animations__Character__CommonV42,
		AssetBundleLabel.Animations__Character__OnlineGameCommon,
		AssetBundleLabel.Effects__Casino__Common__OnlineChat,
	};

	public static readonly List<AssetBundleLabel> loadingSeAndJingleAssetBundlePathes = new List<AssetBundleLabel>() {
		AssetBundleLabel.Sounds__Se__Casino,
	};

	#endregion

	/// <summary>
	/// チャット表示位置を取得する
	/// </summary>
	/// <returns>チャット表示位置情報(スクリーン座標とピボット)</returns>
	/// <param name="number">プレイヤー番号</param>
	protected abstract OnlineChatPosition GetOnlineChatPosition(int number);

	/// <summary>
	/// コミュニケーション表示位置を取得する
	/// </summary>
	/// <returns>チャット表示位置情報(スクリーン座標とピボット)</returns>
	/// <param name="number">プレイヤー番号</param>
	protected abstract OnlineChatPosition GetOnlineCommuPosition(int number);

	public abstract Vector3 GetOnlineCommuChipOffset();

	/// <summary>
	/// ModelThumbnailViewを取得
	/// </summary>
	protected abstract ModelThumbnailView GetModelThumbnailView(int number);

	/// <summary>
	/// The simple exchange popup's OnExchange callback is wired to this when the popup is first
	/// created.
	/// </summary>
	protected abstract void OnExchangeChip(long exchangeChip);

	/// <summary>
	/// A null or empty URL turns the Help button into a no-op.
	/// </summary>
	protected abstract string GetCasinoHelpUrl();

	/// <summary>
	/// プレイヤー一覧受信時の処理
	/// </summary>
	public abstract void OnPlayers();

	/// <summary>
	/// プレイヤー入室時の処理
	/// </summary>
	public abstract void OnInPlayer(OnlinePlayer player);

	#region ONLINE_CHIP_EXTENSION
	[SerializeField] private GameObject			m_maskShoutObj			= null;		// シャウトのマスク
	[SerializeField] private BoxCollider		m_shoutCollider			= null;		// シャウトのColliderの参照

	/// <summary>
	/// Static and shared by all controllers. OnlineCasino counts as "no forced target", and
	/// getBackControllerName resets it to that after reading any other value.
	/// </summary>
	protected static ControllerName				s_forceBackControllerName		= ControllerName.OnlineCasino;
	protected OnlineGameControllerAbstruct.LiveRankingInfo m_liveRankingInfo = null;	// ライブランキング情報
	protected bool								m_liveRankingStarted			= false;// ライブランキングを開始しているかどうか
	/// <summary>
	/// Effect coroutines wait here until OnUpdate starts them through PlayEffect; m_isEffectPlaying
	/// keeps it to one at a time.
	/// </summary>
	protected Queue<IEnumerator>				m_effectQueue					= new Queue<IEnumerator>();				// エフェクト再生キュー
	protected bool								m_isEffectPlaying				= false;								// エフェクト再生中
	#endregion ONLINE_CHIP_EXTENSION

	public int gameId { get { return m_gameId; } }		// gameIdの参照
	public OnlineGame.Type onlineGameType { get { return m_onlineGameType; } }	// onlineGameTypeの参照
	/// <summary>
	/// Falls back to the game id when no positive live-ranking id came in the bundle info; 0 or -1
	/// gives m_gameId.
	/// </summary>
	public int liveRankingGameId {													// liveRankingGameIdの参照
		get {
			if(m_liveRankingGameId <= 0) {
				return m_gameId;
			}
			return m_liveRankingGameId;
		}
	}
	public int myNumber { get { return m_myNumber; } }
	public int playId { get { return m_playId; } }
	public List<OnlinePlayer> players { get { return m_players; } }
	/// <summary>InitParam を Dictionary として返す</summary>
	public Dictionary<string, object> dicInitParam { get { return m_initParam as Dictionary<string, object>; } }

	/// <summary>
	/// チャット表示ビューの作成
	/// </summary>
	protected virtual OnlineChatView.Param GetOnlineChatViewParam() {
		return new OnlineChatView.Param();
	}

	/// <summary>
	/// OnlineChatListViewの取得
	/// </summary>
	public virtual OnlineChatView OnlineChatListView {
		// Created on first access and then cached, so OnSelectedChat is subscribed only once. It
		// is placed at this player's commu position, or at the screen origin with a centered pivot
		// when the subclass gives no position.
		get {
			if( m_onlineChatView == null ) {
				OnlineChatPosition pos = this.GetOnlineCommuPosition( this.myNumber );
				if( pos != null ) {
					m_onlineChatView = OnlineChatView.CreateOnlineChatView( transform, pos.pos, pos.pivot, GetOnlineChatViewParam() );
				}
				else {
					m_onlineChatView = OnlineChatView.CreateOnlineChatView( transform, Vector3.zero, OnlineChatView.Pivot.Center, GetOnlineChatViewParam() );
				}
				m_onlineChatView.OnSelectedChat += OnSelectedChat;
			}
			return m_onlineChatView;
		}
	}

	/// <summary>現在のチップ数</summary>
	protected virtual long CurrentChip { get { return this.GetPlayer(this.myNumber).Chip; } }

	/// <summary>
	/// チャット選択時の処理
	/// </summary>
	/// <param name="id">チャットID</param>
	protected virtual void OnSelectedChat(int id) {
		// The chat id goes to the server, and the bubble is drawn locally right away for this
		// player's own seat.
		Singleton<SoundManager>.I.PlaySound( 1 );

		Singleton<WebSocketManager>.I.Send( new object[] { "send", "chat", "chatId" , id } );
		this.ShowOnlineChat( this.myNumber, id );
	}

	/// <summary>
	/// オンラインチャットの表示
	/// </summary>
	/// <param name="number">プレイヤー番号</param>
	/// <param name="id">チャットID</param>
	/// <param name="onComplete">表示できたかどうか</param>
	protected virtual void ShowOnlineChat( int number, int id, System.Action<bool> onComplete = null ) {
		// When the subclass has no position for the number, nothing is shown and onComplete is
		// never called.
		OnlineChatPosition pos = this.GetOnlineChatPosition( number );
		if( pos != null ) {
			this.OnlineChatListView.ShowOnlineChat( number, id, pos.pos, pos.pivot, onComplete );
		}
	}

	/// <summary>
	/// オンラインコミュニケーションのスタンプを押す場所のオフセットを取得
	/// </summary>
	/// <returns>オフセット</returns>
	/// <param name="toNumber">相手のプレイヤー番号</param>
	public virtual Vector3 GetOnlineCommuClapStampOffset( int toNumber ) {
		return Vector3.zero;
	}

	/// <summary>
	/// オンラインコミュニケーションの表示
	/// </summary>
	protected virtual void ShowOnlineCommuView( OnlinePlayer player, ModelThumbnailView modelThumbnailView ) {
		this.ShowOnlineCommuView(player.number, player.UserId, modelThumbnailView);
	}
	/// <summary>
	/// Does nothing when no commu position exists for the number; otherwise the view opens there
	/// for that user and this game id.
	/// </summary>
	protected virtual void ShowOnlineCommuView( int number, int userId, ModelThumbnailView modelThumbnailView ) {
		OnlineChatPosition pos = this.GetOnlineCommuPosition( number );
		if( pos != null ) {
			this.OnlineChatListView.ShowOnlineCommuView( pos.pos, pos.pivot, userId,  number, modelThumbnailView, this.gameId );
		}
	}

	/// <summary>
	/// ゲーム結果ポップアップの取得
	/// </summary>
	protected virtual NGUIGameResultPopup GetGameResultPopup() {
		// Created lazily under the result parent panel, so m_parentGameResult must be assigned
		// before any result is shown.
		if(m_gameResultPopup == null) {
			m_gameResultPopup = NGUIGameResultPopup.CreateNGUIGameResultPopup(m_parentGameResult.transform, false);
		}
		return m_gameResultPopup;
	}

	/// <summary>
	/// カジノGPリザルトの取得
	/// </summary>
	/// <returns>カジノGPリザルトポップアップ</returns>
	protected virtual CasinoGrandPrixGameResultPopup GetCasinoGrandPrixGameResultPopup() {
		if( m_casinoGrandPrixGameResultPopup == null ) {
			m_casinoGrandPrixGameResultPopup = CasinoGrandPrixGameResultPopup.CreateCasinoGrandPrixGameResultPopup( m_parentGameResult.transform );
		}
		return m_casinoGrandPrixGameResultPopup;
	}

	/// <summary>
	/// ゲームランキングViewを取得
	/// </summary>
	public virtual GameRankingView gameRankingView {
		get {
			if(m_gameRankingView == null) {
				// Uses liveRankingGameId and m_event, so both must be set by the bundle info and
				// init parameter before first access.
				m_gameRankingView = GameRankingView.CreateGameRankingView(m_onlineGameType, transform, liveRankingGameId, m_event);
				// ユーザー情報ウィンドウを表示する用
				m_gameRankingView.OnTouchPanelPlayer += this.OnTouchRankingPlayer;
				m_gameRankingView.OnTouchListViewPlayer += this.OnTouchRankingPlayer;
			}
			return m_gameRankingView;
		}
	}
	protected virtual bool HasGameRankingView() {
		return (m_gameRankingView != null);
	}

	/// <summary>
	/// ゲームインフォメーションを取得
	/// </summary>
	public virtual GameInformationView gameInformationView {
		get {
			if(m_gameInformationView == null) {
				m_gameInformationView = GameInformationView.CreateGameInformation(this.transform, CustomCameraDepth.CasinoGameInformationViewDepth);
				m_gameInformationView.SetDisplayMode(GameInformationView.DisplayMode.Game);
			}
			return m_gameInformationView;
		}
	}
	/// <summary>
	/// イベント一覧ビューを取得
	/// </summary>
	protected virtual EventScheduleListView eventScheduleListView {
		get {
			if(m_eventScheduleListView == null) {
				m_eventScheduleListView = EventScheduleListView.CreateEventScheduleListViewItem(this, this.transform);
			}
			return m_eventScheduleListView;
		}
	}

	/// <summary>
	/// Loaded once from resources under the top-right anchor, scaled to one and pushed 300 units
	/// back on z.
	/// </summary>
	public virtual OnlineCasinoMenu onlineCasinoMenu{	//メニュー
		get{
			if (m_onlineCasinoMenu != null){
				return m_onlineCasinoMenu;
			}

			Util.GetResourceObject<OnlineCasinoMenu>(ref m_onlineCasinoMenu,
				"Prefabs/Casino/OnlineCasinoMenu",
				m_transAnchorTopRight,
				Vector3.zero);
			m_onlineCasinoMenu.gameObject.transform.localScale = Vector3.one;
			m_onlineCasinoMenu.gameObject.transform.localPosition = Vector3.back * 300f;
			return m_onlineCasinoMenu;
		}
	}

	protected FriendRoomCode friendRoomCode{		//ルーム証明コード
		get;
		private set;
	}

	/// <summary>
	/// True only when the code object exists and holds a non-empty code. OnInit creates that object
	/// only when the left anchor is set, so a code without an anchor leaves this false while the
	/// ranking view is still turned off.
	/// </summary>
	protected bool isFriendRoom{
		get{
			return friendRoomCode != null && !string.IsNullOrEmpty(friendRoomCode.roomCode);
		}
	}

	/// <summary>
	/// Prefers a component on the same GameObject and initializes it with this controller;
	/// otherwise it keeps a newly constructed instance without calling Init.
	/// </summary>
	protected OnlineCasinoSkillController onlineCasinoSkill{
		get{
			if (m_onlineCasinoSkill == null){
				m_onlineCasinoSkill = this.GetComponent<OnlineCasinoSkillController>();
				if (m_onlineCasinoSkill != null){
					m_onlineCasinoSkill.Init(this);
				} else {
					m_onlineCasinoSkill = new OnlineCasinoSkillController();
				}
			}
			return m_onlineCasinoSkill;
		}
	}

	/// <summary>オンラインゲームのイベント情報を取得</summary>
	public OnlineGameEvent onlineGameEvent {
		get {
			return m_onlineGameEvent;
		}
	}

	/// <summary>オンラインゲームのイベント情報が設定されているかどうか</summary>
	public bool IsInOnlineGameEvent {
		get {
			return (m_onlineGameEvent != null);
		}
	}

	/// <summary>簡易チップ交換ポップアップを取得</summary>
	public virtual SimpleExchangePoupView simpleExchangePopup {
		// Loaded once from resources; its exchange and close callbacks go to OnExchangeChip and
		// OnExchangeClose.
		get {
			if(m_simpleExchangePopup != null) {
				return m_simpleExchangePopup;
			}
			Util.GetResourceObject<SimpleExchangePoupView>(ref m_simpleExchangePopup,
														"Prefabs/Casino/SimpleExchangePopup",
														this.transform);
			m_simpleExchangePopup.OnExchange = OnExchangeChip;
			m_simpleExchangePopup.OnExchangePopupClosed = OnExchangeClose;
			return m_simpleExchangePopup;
		}
	}

	/// <summary>簡易チップ交換ポップアップが開いているかどうか</summary>
	protected bool IsOpenSimpleExchangePopup() {
		// Reads the field so that the check does not load the popup.
		if(m_simpleExchangePopup == null) {
			return false;
		}
		return m_simpleExchangePopup.isOpen;
	}

	protected virtual void OnExchangeClose(){
	}

	/// <summary>チップ交換を有効化</summary>
	protected virtual void EnableExchange() {
		// The exchange button is unmasked only once the tutorial has ended.
		if(Singleton<TutorialManager>.I.IsEndTutorial()) {
			onlineCasinoMenu.EnableButtonWithMask( true, OnlineCasinoMenu.GameMenuButtonType.Exchange);
		}
	}

	/// <summary>チップ交換を無効化</summary>
	protected virtual void DisableExchange() {
		// The popup is closed before the button is masked, so an exchange cannot continue after
		// the button is disabled.
		if(this.IsOpenSimpleExchangePopup()) {
			this.simpleExchangePopup.Close();
		}
		onlineCasinoMenu.EnableButtonWithMask( false, OnlineCasinoMenu.GameMenuButtonType.Exchange);
	}
	
	/// <summary>Casinoアプリからプレイヤー情報を取得</summary>
	protected OnlinePlayer GetOnlinePlayerFromCasinoApp() {
		User user = Singleton<ServerDataManager>.I.user;
		// Builds a player with number 0 from the server user data; it is not added to the player
		// list or map.
		OnlinePlayer player = new OnlinePlayer(0, user.name, user.chip, user.avatarId, user.id, user.rank1);
		
		return player;
	}

	/// <summary>
	/// オンラインチャットが開いているかどうか
	/// </summary>
	protected bool IsOpenOnlineChat() {
		return m_onlineChatView != null && m_onlineChatView.isOpen;
	}
	
	/// <summary>
	/// オンラインコミュニケーションが開いているかどうか
	/// </summary>
	protected bool IsOpenOnlineCommuView() {
		// The commu view counts as open when its GameObject is active.
		return m_onlineChatView != null && m_onlineChatView.OnlineCommuView != null && m_onlineChatView.OnlineCommuView.gameObject.activeSelf;
	}

	/// <summary>
	/// ヘルプ表示
	/// </summary>
	protected void ShowHelpView(){
		if( !string.IsNullOrEmpty( GetCasinoHelpUrl() ) ){
			Singleton<WebViewPopup>.I.Open( GetCasinoHelpUrl(), Util.GetString("GAME_HELP_VIEW_TITLE"));
		}
	}
	/// <summary>
	/// ランクのパネルが開いているかどうか
	/// </summary>
	protected bool IsOpenRankingPanel() {
		return m_gameRankingView != null && m_gameRankingView.IsPanelOpen();
	}
	/// <summary>
	/// ランクのリストが開いているかどうか
	/// </summary>
	protected bool IsOpenRankingListView() {
		return m_gameRankingView != null && m_gameRankingView.IsListViewOpen();
	}
	/// <summary>
	/// イベント一覧が開いているかどうか
	/// </summary>
	/// <returns>イベント一覧が開いているかどうか</returns>
	protected bool IsOpenEventScheduleListView() {
		return m_eventScheduleListView != null && m_eventScheduleListView.isOpen;
	}

	/// <summary>
	/// ゲームリザルトが開いているかどうか
	/// </summary>
	protected bool IsOpenGameResultPopup() {
		return (m_gameResultPopup != null && m_gameResultPopup.IsOpen);
	}

	#region Override InitAdditive

	/// <summary>
	/// Stores the raw parameter, reads game settings from it when it is a dictionary, then adds the
	/// bundle-info request. "isFriend" is "1" only when a room code was given, and the response
	/// goes to _ParseAlterBundleInfo.
	/// </summary>
	protected override List<NetworkManager.Request> GetWillInitRequests(object param = null) {
		this.m_initParam = param;
		Dictionary<string, object> dicParam = this.dicInitParam;
		string friendRoomCode = string.Empty;
		if(dicParam != null) {
			m_gameId = Util.ParseInt(dicParam, "gameId");
			m_maxBetChip = Util.ParseLong(dicParam, "maxBet");
			m_isSlotTutorial = Util.ParseBoolean(dicParam, "isTutorial");
			m_roomLevel = (OnlineGame.RoomLevel)Util.ParseInt(dicParam, "level");
			m_event = Util.ParseInt(dicParam, "event");
			friendRoomCode = Util.ParseString(dicParam, "code");
		}

		List<NetworkManager.Request> requests = base.GetWillInitRequests(param);
		// Starts a new list when the base class asks for no requests.
		if(requests == null){
			requests = new List<NetworkManager.Request>();
		} 
		requests.Add(new NetworkManager.Request(NetworkManager.Request.Method.Post, "/ajax/onlinegameapp/getbundleinfo",new string[]{
			"gameId" , gameId.ToString(),
			"isFriend", string.IsNullOrEmpty(friendRoomCode) ? "0" : "1",
			}, null, dic => {
				this._ParseAlterBundleInfo( dic );
			}));
		return requests;
	}

	protected override void _ParseAlterBundleInfo(Dictionary<string, object> dic) {
		base._ParseAlterBundleInfo( dic );
		
		// A missing "ranking" key defaults to 1, which keeps the ranking view on; any other value
		// turns it off.
		m_isUseRankingView = Util.ParseInt(dic, "ranking", 1) == 1;

		object liveRankingGameIdObj = null;
		// The live-ranking id and info are replaced only when their keys are present. A
		// non-dictionary "liveRanking" still produces an info whose fields stay at their defaults.
		if(dic.TryGetValue("liveRankingGameId", out liveRankingGameIdObj)) {
			m_liveRankingGameId = Util.ConvertInt(liveRankingGameIdObj);
		}
		object liveRankingObj = null;
		if(dic.TryGetValue("liveRanking", out liveRankingObj)) {
			m_liveRankingInfo = new LiveRankingInfo(liveRankingObj as Dictionary<string, object>);
		}
		// The shared bet choices are cleared and refilled only when "selectBets" is a list.
		if(dic.ContainsKey("selectBets")) {
			List<object> selects = dic["selectBets"] as List<object>;
			if(selects != null) {
				m_selectBets.Clear();
				foreach(object select in selects) {
					m_selectBets.Add(Util.ConvertLong(select));
				}
			}
		}
	}



	protected override void OnLoaded(System.Object param) {
		base.OnLoaded(param);

		// Play history is not written for the slot tutorial or an untyped game; a friend room
		// writes both its game type and the FriendRoom entry.
		if (!this.m_isSlotTutorial && m_onlineGameType != OnlineGame.Type.None) {
			Singleton<LocalDataManager>.I.InsertCasinoPlayHistory(m_onlineGameType);
			if(isFriendRoom) {
				Singleton<LocalDataManager>.I.InsertCasinoPlayHistory(OnlineGame.Type.FriendRoom);
			}
		}
		StartCoroutine(ReadyGameStart());
		// When the current controller is a casino lobby, fresh breakthrough data is fetched from
		// the server; otherwise the cached limit info is used.
		if(Singleton<CasinoApp>.I.currentController.controllerName == ControllerName.OnlineCasino || Singleton<CasinoApp>.I.currentController.controllerName == ControllerName.OnlineVipRoom) {
			EnqueueCasinoChipExtensionBreakthrough();
		}else{
			ShowOnlinaGameBreakThroughLimitNotice();
		}

		// Start Pin Action
		setPinActionDisable();
		if( !m_pinActionDisable ){
			StartCoroutine(pinAction());
		}
	}

	/// <summary>
	/// Waits 600 to 869 seconds, sends a ping whose response is ignored, then starts a new copy of
	/// itself. The loop ends only when coroutines are stopped, for example by the StopAllCoroutines
	/// in BackToCasino.
	/// </summary>
	private IEnumerator pinAction(){


		float waitTime = UnityEngine.Random.Range(PIN_WAIT_TIME_MIN, PIN_WAIT_TIME_MAX);
		yield return new WaitForSeconds(waitTime);
		
		Singleton<NetworkManager>.I.Get("/ajax/onlinegameapp/ping",null,null,res => {
		},null,NetworkManager.RequestOptions.NO_SAFETY | NetworkManager.RequestOptions.RESPONSE_CALLBACK_FORCE, 1f);
		
		StartCoroutine(pinAction());
	}

	protected virtual void setPinActionDisable(){
	}


	/// <summary>
	/// オンラインゲーム入室時の演出や処理の再生
	/// </summary>
	private IEnumerator ReadyGameStart() {
		if(isFriendRoom) {	//フレンドルーム時
			friendRoomCode.Open();
		}
		else if(Singleton<TutorialManager>.I.IsEndTutorial()) {
			m_effectQueue.Enqueue(ShowGameStartEffect());	// エフェクト表示用キュー更新
			if(Singleton<JumpFlagManager>.I != null) {
				Singleton<JumpFlagManager>.I.Check();
			}
			if( m_isUseRankingView && gameRankingView != null ) {
				gameRankingView.ChangeRankingView(false);
			}
		}
		
		Singleton<CommonUIManager>.I.OnOpening += OnOpeningCommonUI;
		yield break;
	}

	/// <summary>
	/// ゲーム開始時のエフェクト表示
	/// </summary>
	protected virtual IEnumerator ShowGameStartEffect() {
		yield break;
	}

	/// <summary>
	/// ゲーム開始時のエフェクト表示
	/// </summary>
	protected IEnumerator PlayGameStartEffect(GameStartEffect effect, Transform parent, UIPanel panel) {
		if(m_gameStartEffect != null && m_gameStartEffect.IsOpen()) {
			GameObject effectGo = null;
			bool isLoadComplete = false;

			// ロード
			string label = PartialAssetBundleLabel.Effects__Casino__Common__Start__.ToString() + m_gameStartEffect.name.ToString();
			Singleton<ResourceManager>.I.LoadAsync<GameObject>(label, m_gameStartEffect.name, refObj => {
				this.SetTimeOut(0.5f, () => {
					effectGo = GameObject.Instantiate(refObj) as GameObject;
					Util.RefreshShader(effectGo);
					SyncNGUIDepthHelper syncNguiDepthHelper = effectGo.AddComponent<SyncNGUIDepthHelper>();
					syncNguiDepthHelper.SetTarget(panel, 0, false);
					effectGo.transform.parent = parent;
					effectGo.transform.localScale = Vector3.one;
					effectGo.transform.localPosition = Vector3.back * 100f;
					isLoadComplete = true;
				});
			});
			while(isLoadComplete == false) {
				yield return new WaitForEndOfFrame();
			}

			// 再生
			this.SetTimeOut(0.5f, () => {
				m_gameStartEffect.PlaySound();
			});

			yield return new WaitForSeconds(m_gameStartEffect.second);

			// 非表示
			this.SetTimeOut(1f, () => {
				if(effectGo != null) {
					Destroy(effectGo);
				}
			});	
		}else{
			// With no open start effect the coroutine still yields once, so it finishes right
			// away.
			yield return new WaitForSeconds(0f);
		}
	}

	#endregion

	/// <summary>
	/// 1ゲーム終了時の処理
	/// </summary>
	/// <param name="isBet">レスポンスにisBet情報が付加されるかどうか</param>
	/// <returns>1ゲーム終了時の処理</returns>
	/// <param name="response">レスポンス</param>
	protected bool OneGameEnd(bool isBet, Dictionary<string, object> response = null) {
		this.ParseInfos(response);
		//ゲーム中のアバターとの会話リセット
		Singleton<LocalDataManager>.I.ClearOnlineGameState();
		if(!isFriendRoom && isBet) {
			// カジノ交換報酬獲得
			if(!this.isAlreadySearchCasinoReward) {
				this.isAlreadySearchCasinoReward = true;
				this.nextOpenCasinoReward = Singleton<ServerDataManager>.I.GetNextOpenCasinoReward(this.m_onlineGameType, this.m_event);
			}
			if(this.nextOpenCasinoReward != null && this.ongoingPlayCount < this.nextOpenCasinoReward.remainingPlayCount) {
				this.ongoingPlayCount++;
				// The listed counts 1, 5, 10, 30, 50 and 100 do nothing, the same as default; only
				// 0 has an effect.
				switch(this.nextOpenCasinoReward.remainingPlayCount - this.ongoingPlayCount) {
				case 1:
				case 5:
				case 10:
				case 30:
				case 50:
				case 100:
					break;
				case 0:
					this.gameInformationView.AddOnceMessage(string.Format(Util.GetString("IN_GAME_REWARD_UNLOCK_MESSAGE")), GameInformationView.IconType.None, 540, 3f);
					this.nextOpenCasinoReward = null;
					break;
				default:
					break;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// ライブランキングの開始
	/// </summary>
	protected virtual void OnStartLiveRanking() {
		// Marked started before the view call, so OnUpdate does not start it again even when no
		// ranking view exists.
		m_liveRankingStarted = true;
		if(this.gameRankingView != null) {
			this.gameRankingView.StartLiveRanking(m_liveRankingInfo);
		}
	}

	/// <summary>
	/// 演出の表示
	/// </summary>
	protected void ShowLiveRankingEffect(Transform parent, UIPanel panel) {
		if(m_liveRankingInfo != null) {
			int roomLevel = (int)m_liveRankingInfo.roomLevel;
			m_effectQueue.Enqueue(ShowRankingEffect(AssetBundleLabel.Effects__Casino__Common__Event, string.Format("LiveRankingStart{0}", roomLevel), parent, panel));
		}
	}

	/// <summary>
	/// Polls every frame until the load callback supplies the prefab. The instance is then kept in
	/// sync with the panel depth, sound 600 plays after 0.5 s, and the object is destroyed 3 s
	/// later, 3.5 s after it appears.
	/// </summary>
	protected IEnumerator ShowRankingEffect(AssetBundleLabel label, string assetName, Transform parent, UIPanel panel) {
		GameObject loadedObject = null;
		Singleton<ResourceManager>.I.LoadAsync<GameObject>(label.ToString(), assetName, refObj => {
			loadedObject = refObj;
		});
		while(loadedObject == null) {
			yield return null;
		}

		GameObject effectGo = GameObject.Instantiate(loadedObject) as GameObject;
		Util.RefreshShader(effectGo);
		SyncNGUIDepthHelper syncNguiDepthHelper = effectGo.AddComponent<SyncNGUIDepthHelper>();
		syncNguiDepthHelper.SetTarget(panel, 0, false);
		effectGo.transform.parent = parent;
		effectGo.transform.localScale = Vector3.one;
		effectGo.transform.localPosition = Vector3.back * 100f;

		yield return new WaitForSeconds(0.5f);
		Singleton<SoundManager>.I.PlaySound(600);
		yield return new WaitForSeconds(3f);

		Destroy(effectGo);
	}

	/// <summary>
	/// オンラインカジノのゲーム遷移
	/// </summary>
	/// <param name="gameId">遷移先ゲームID</param>
	/// <param name="param">渡すパラメーターのDictionaryデータ</param>
	/// <param name="linkType">ゲーム-遷移先でのスケジュール参加状態</param>
	/// <param name="fromGame">ゲーム-ゲーム移動であるかどうか</param>
	private void SwitchOnineGame(int gameId, Dictionary<string, object> param, int linkType, bool fromGame) {
		OnlineGame game = Singleton<ServerDataManager>.I.onlineGameList.Find(x => x.id == gameId);
		if(game != null && Singleton<ServerDataManager>.I.user.level >= game.unlockLevel && linkType == 0) {
			if(fromGame && !Singleton<LocalDataManager>.I.fromGameToGameFlag){
				Singleton<LocalDataManager>.I.SetFromGameToGameFlag();
			}
			OnlineCasinoControllerAbstract.SwitchOnlineGameController(game, 0, null);	//from game to game
		}
		else {
			Singleton<CasinoApp>.I.SwitchController(ControllerName.OnlineCasino, param);	//Casinoへ
		}
	}

	/// <summary>
	/// スケジュールからゲームへ移動
	/// </summary>
	/// <param name="gameId">遷移先ゲームID</param>
	/// <param name="param">渡すパラメーターのDictionaryデータ</param>
	/// <param name="linkType">ゲーム-遷移先でのスケジュール参加状態</param>
	public void GoToGameFromSchedule(int gameId, Dictionary<string, object> param, int linkType) {
		if(Singleton<CasinoApp>.I.currentControllerName == ControllerName.OnlineCasino || Singleton<CasinoApp>.I.currentControllerName == ControllerName.OnlineVipRoom) {
			this.SwitchOnineGame(gameId, param, linkType, false);
		}
		else {
			if(this.gameId == gameId && !isFriendRoom) {
				return;
			}
			m_goToGameFromSchedule = () => this.SwitchOnineGame(gameId, param, linkType, true);
			this.BackToCasino(true);
		}
	}

	/// <summary>
	/// NONE leaves without asking. The CONFIRM types and CUSTOM run the exit only when the player
	/// answers yes.
	/// </summary>
	protected enum RoomOutType {
		NONE,
		CONFIRM,
		CONFIRM_LOSE,
		CUSTOM,
	};
	/// <summary>
	/// カジノへ戻るための演出やデータ送信
	/// </summary>
	/// <param name="isShowResult">リザルト表示するかどうか</param>
	protected virtual void BackToCasino(bool isShowResult = true, RoomOutType roomOutType = RoomOutType.NONE, string customMessage = null) {
		// The exit steps are wrapped in a closure so that the confirmation popups below can run
		// them only after "yes".
		System.Action Execute = () => {
			m_isClosing = true; // ゲーム終了フラグ

			if(m_ConnectWebSocket && Singleton<WebSocketManager>.I.IsOpened()) {
				// Sends "out" with the back-home flag only while the socket is open.
				this.OutRoom(true);
			}

			if (HasGameRankingView()) {
				this.gameRankingView.HidePanel();
			}

			if(!isFriendRoom) {
				// The tutorial is sent only after a non-friend game in which chips were bet or
				// won, and only if the user does not already have it.
				if(0 < m_TotalBetChip || 0 < m_TotalWinChip) {
					if(!Singleton<ServerDataManager>.I.ExistUserTutorial(44)) {
						// チップ交換チュートリアルを知らなければ、見せる
						Singleton<TutorialManager>.I.SendClearTutorial(44);
					}
				}
			}

			{
				// The back target is read here, which also clears any forced target. When it is
				// the VIP room, the host check asks for the VIP node.
				ControllerName backController = getBackControllerName();
				bool connectVipRoom = (backController == ControllerName.OnlineVipRoom);
				this.ReconnectWebSocket(() => {
					// Stops every coroutine on this controller, including the ping loop, queued
					// effects and breakthrough countdown, before the result plays.
					this.StopAllCoroutines();

					//ゲーム中のアバターとの会話リセット
					Singleton<LocalDataManager>.I.ClearOnlineGameState();
					// With no bet and no win, or when isShowResult is false, the result is skipped
					// and the stored schedule switch or the casino return runs at once.
					if (isShowResult && (0 < m_TotalBetChip || 0 < m_TotalWinChip)){ //リザルト演出
						this.StartCoroutine(PlayCutinEffects(() => {
							ShowResultPopup();
						}));
					}
					else {	//リザルト非表示
						if(m_goToGameFromSchedule != null) {
							m_goToGameFromSchedule();
						}
						else {
							OnlineCasinoControllerAbstract.SwitchCasinoController();
						}
					}
				}, connectVipRoom);
			}
		};
		switch(roomOutType) {
			case RoomOutType.CONFIRM:
				Singleton<CommonUIManager>.I.ShowPopupYesNo(Util.GetString("ROOM_OUT_CONFIRM"), false, () => { Execute(); }, null);
				break;
			case RoomOutType.CONFIRM_LOSE:
				Singleton<CommonUIManager>.I.ShowPopupYesNo(Util.GetString("ROOM_OUT_CONFIRM_LOSE"), false, () => { Execute(); }, null);
				break;
			case RoomOutType.CUSTOM:
				string message = (customMessage != null) ? customMessage : Util.GetString("ROOM_OUT_CONFIRM_LOSE");
				Singleton<CommonUIManager>.I.ShowPopupYesNo(message, false, () => { Execute(); }, null);
				break;
			default:
				Execute();
				break;
		}
	}

	/// <summary>
	/// ゲーム結果ポップアップを表示する
	/// </summary>
	private void ShowResultPopup() {
		this.OnPlayCutin();
		NGUIGameResultPopup gameResultPopup = this.GetGameResultPopup();
		if(isFriendRoom) {
			gameResultPopup.Show(m_TotalBetChip, m_TotalWinChip, 1.3f, true, true, () => {
				if(m_goToGameFromSchedule != null) {
					m_goToGameFromSchedule();
				}
				else {
					OnlineCasinoControllerAbstract.SwitchCasinoController();
				}
			}, true, 0, null, null);
		}
		else {
			string[] messageKeys = null;
			Dictionary<int, int> getAvatars = new Dictionary<int, int>();

			// Net result; for example 1000 bet and 3000 won gives 2000. Unachieved achievements
			// with an avatar and a value up to 2000 are collected, keyed by their value.
			long winChip = m_TotalWinChip - m_TotalBetChip;

			Dictionary<int, Achievement> totalWinChip = Singleton<ServerDataManager>.I.GetAchievementMap(73);
			if(0 < winChip && totalWinChip != null) {
				foreach(Achievement achievement in totalWinChip.Values.Where(a => !a.isAchieved)) {
					if(achievement.avatarId != 0 && achievement.value <= winChip) {
						getAvatars.Add(achievement.value, achievement.avatarId);
					}
				}
				if(0 < getAvatars.Count) {
					messageKeys = new string[] { "ONCE_TOTAL_WIN_CHIP_MESSAGE" };
				}
			}

			// 獲得アバターがあるか、所持チップがある場合
			if(messageKeys != null || 0L < this.CurrentChip) {
				gameResultPopup.Show(m_TotalBetChip, m_TotalWinChip, 1.3f, true, true, () => {
					if(CasinoGrandPrixGameResultPopup.IsShouldShow(gameId, m_casinoGrandPrixPoint)) {
						gameResultPopup.Hide();
						CasinoGrandPrixGameResultPopup popup = GetCasinoGrandPrixGameResultPopup();
						popup.Show(gameId, m_casinoGrandPrixPoint, () => {
							if(m_goToGameFromSchedule != null) {
								m_goToGameFromSchedule();
							}
							else {
								OnlineCasinoControllerAbstract.SwitchCasinoController();
							}
						});
					}
					else {
						if(m_goToGameFromSchedule != null) {
							m_goToGameFromSchedule();
						}
						else {
							OnlineCasinoControllerAbstract.SwitchCasinoController();
						}
					}
				}, true, 0, messageKeys, getAvatars);
			}
			else {
				// チップ回復のリクエスト
				Singleton<ServerDataManager>.I.SyncAndPost("/ajax/userrecovery/addchip", new string[0], null, dic => {
					bool recoveried = false;
					RecoveryResult result = null;
					if(dic.ContainsKey("recoveried")) {
						// Counts as recovered only when the response has the "recoveried" key and
						// it parses to 0. Only then is a RecoveryResult built for the ChipRecovery
						// controller.
						recoveried = (Util.ParseInt(dic, "recoveried") == 0);
					}

					if(recoveried) {
						result = new RecoveryResult(this.gameId, dic);
					}

					gameResultPopup.Show(m_TotalBetChip, m_TotalWinChip, 1.3f, true, true, () => {
						if(CasinoGrandPrixGameResultPopup.IsShouldShow(gameId, m_casinoGrandPrixPoint)) {
							gameResultPopup.Hide();
							CasinoGrandPrixGameResultPopup popup = GetCasinoGrandPrixGameResultPopup();
							popup.Show(gameId, m_casinoGrandPrixPoint, () => {
								// After a recovery the ChipRecovery controller replaces both the
								// stored schedule switch and the casino return.
								if(recoveried) {
									Singleton<CasinoApp>.I.SwitchController(ControllerName.ChipRecovery, result);
								}
								else {
									if(m_goToGameFromSchedule != null) {
										m_goToGameFromSchedule();
									}
									else {
										OnlineCasinoControllerAbstract.SwitchCasinoController();
									}
								}
							});
						}
						else if(recoveried) {
							Singleton<CasinoApp>.I.SwitchController(ControllerName.ChipRecovery, result);
						}
						else {
							if(m_goToGameFromSchedule != null) {
								m_goToGameFromSchedule();
							}
							else {
								OnlineCasinoControllerAbstract.SwitchCasinoController();
							}
						}
					}, true, 0, messageKeys, getAvatars);
				}, (errorMessage, dic) => {
					// On a failed recovery request the popup still shows and the normal exit
					// follows, so the player is never left on the result screen.
					gameResultPopup.Show(m_TotalBetChip, m_TotalWinChip, 1.3f, true, true, () => {
						if(CasinoGrandPrixGameResultPopup.IsShouldShow(gameId, m_casinoGrandPrixPoint)) {
							gameResultPopup.Hide();
							CasinoGrandPrixGameResultPopup popup = GetCasinoGrandPrixGameResultPopup();
							popup.Show(gameId, m_casinoGrandPrixPoint, () => {
								if(m_goToGameFromSchedule != null) {
									m_goToGameFromSchedule();
								}
								else {
									OnlineCasinoControllerAbstract.SwitchCasinoController();
								}
							});
						}
						else {
							if(m_goToGameFromSchedule != null) {
								m_goToGameFromSchedule();
							}
							else {
								OnlineCasinoControllerAbstract.SwitchCasinoController();
							}
						}
					}, true, 0, messageKeys, getAvatars);
				}, NetworkManager.RequestOptions.RESPONSE_CALLBACK_FORCE); // 失敗時も受け取る
			}
		}
	}

	/// <summary>
	/// リザルト時の演出
	/// </summary>
	private IEnumerator PlayCutinEffects(System.Action callback) {
		if(!isFriendRoom && m_commonEffectMapping != null){
			AlterBundlePrefab alterBundlePrefab = null;
			CommonEffectType effectType = CommonEffectType.None;

			long diffChip = m_TotalWinChip - m_TotalBetChip;
			// TotalWinOver10000
			if(effectType == CommonEffectType.None && 10000 <= diffChip && m_alterBundlePrefabMap.TryGetValue(1004, out alterBundlePrefab)) {
				effectType = CommonEffectType.TotalWinOver10000;
			}

			// TotalWinOver5000
			if(effectType == CommonEffectType.None && 5000 <= diffChip && m_alterBundlePrefabMap.TryGetValue(1003, out alterBundlePrefab)) {
				effectType = CommonEffectType.TotalWinOver5000;
			}

			// TotalWin
			if(effectType == CommonEffectType.None && 0 < diffChip && m_alterBundlePrefabMap.TryGetValue(1000, out alterBundlePrefab)) {
				effectType = CommonEffectType.TotalWin;
			}

			// LostAllChip
			if(effectType == CommonEffectType.None && this.CurrentChip == 0 && m_alterBundlePrefabMap.TryGetValue(1002, out alterBundlePrefab)) {
				effectType = CommonEffectType.LostAllChip;
			}

			// TotalLose
			if(effectType == CommonEffectType.None && diffChip < 0 && m_alterBundlePrefabMap.TryGetValue(1001, out alterBundlePrefab)) {
				effectType = CommonEffectType.TotalLose;
			}

			if(effectType != CommonEffectType.None) {
				Transform parent = m_commonEffectMapping.GetDefaultParent(effectType);
				if(parent != null) {
					bool isLoaded = false;
					// The load callback freezes input and closes the chat views, then shows the
					// result background 0.5 s later, so the background appears behind the cut-in.
					m_commonEffectMapping.LoadAsync(effectType, (go) => {
						isLoaded = true;

						this.OnPlayCutin();
						NGUIGameResultPopup gameResultPopup = this.GetGameResultPopup();
						if(gameResultPopup != null) {
							this.SetTimeOut(0.5f, () => {
								gameResultPopup.ShowBackground();
							});
						}
					}, parent);

					// 全部読み込まれるまで待つ
					while(isLoaded == false) {
						yield return null;
					}

					// 再生
					alterBundlePrefab.PlaySound();

					// The coroutine waits for the prefab's own wait to finish before input is
					// released and the result popup is shown.
					yield return StartCoroutine(alterBundlePrefab.Wait());

					this.OnPlayCutinComplete();
				}
			}
		}
		callback();
	}

	/// <summary>
	/// リザルト演出時の操作などの停止処理
	/// </summary>
	protected virtual void OnPlayCutin() {
		// Cutin開始時に処理
		m_isStopHandleTouch = true;
		if(this.IsOpenOnlineChat()) {
			this.OnlineChatListView.Close();
		}
		if(this.IsOpenOnlineCommuView()) {
			this.OnlineChatListView.HideCommuView();
		}

		// The shout button is masked for 3 seconds along with the closed chat views.
		this.TempMaskShout(3);
	}

	/// <summary>
	/// リザルト演出完了時の操作などの再開処理
	/// </summary>
	protected virtual void OnPlayCutinComplete() {
		// カットイン完了時に処理
		m_isStopHandleTouch = false;
	}

	/// <summary>
	/// カジノ側への遷移時に再接続をさせる
	/// </summary>
	/// <param name="callback">カジノ側へ遷移させる処理のコールバック</param>
	/// <param name="connectVipRoom">VIPルームへのWebSocket接続を試行する</param>
	protected void ReconnectWebSocket(System.Action callback, bool connectVipRoom = false) {
		OnlineGameAppInfoModel info = OnlineGameAppInfoModel.GetDevelopmentInfo(Singleton<CasinoApp>.I.env);
		string oldHost = Singleton<WebSocketManager>.I.NodeInfo.NodeHost;

		if(!m_ConnectWebSocket || info != null || string.IsNullOrEmpty(oldHost)) {
			// 開発環境の場合は、再接続せずにそのまま終了させる
			if(callback != null) {
				callback();
			}
			return;
		}

		string[] args;
		if(connectVipRoom) {
			args = new string[] { "host", oldHost, "vip", "1" };
		}
		else {
			args = new string[] { "host", oldHost};
		}
		// The callback runs only from this response handler, so the exit waits for the server's
		// reply.
		Singleton<NetworkManager>.I.Get("/ajax/onlinegameapp/check", args, null, response => {
			bool isChangeHost = false;
			if(response.ContainsKey("changeHost")) {
				isChangeHost = Convert.ToBoolean(response["changeHost"]);
			}

			if(isChangeHost) {
				Singleton<WebSocketManager>.I.Close();
			}
			if(callback != null) {
				callback();
			}
		});
	}

	/// <summary>
	/// プレイヤーの取得
	/// </summary>
	protected OnlinePlayer GetPlayer(int number) {
		// Returns null for any number that is not currently in the room.
		if(!m_playerMap.ContainsKey(number)) {
			return null;
		}
		return m_playerMap[number];
	}

	/// <summary>
	/// パースしたチップ情報を取得する
	/// </summary>
	public static Dictionary<int, long> ParseUserChips(Dictionary<string, object> json) {
		Dictionary<int, long> ret = new Dictionary<int, long>();
		if(!json.ContainsKey("userChips")) {
			return ret;
		}
		Dictionary<string, object> userChips = json["userChips"] as Dictionary<string, object>;
		if(userChips == null) {
			return ret;
		}
		
		foreach(KeyValuePair<string, object> kvp in userChips) {
			int k = int.Parse(kvp.Key);
			long v = Util.ConvertLong(kvp.Value);
			ret.Add(k, v);
		}
		return ret;
	}
	
	/// <summary>
	/// ゲームの背景ロードリクエストを投げるかどうか
	/// </summary>
	protected virtual bool IsLoadRequestCasinoBg(){
		// The background is loaded only on devices that do not report low physical memory.
		return !Util.IsHardwarePhysicalLowMemory();
	}

	/// <summary>
	/// オンラインゲームのアニメーションロードリクエストを投げるかどうか
	/// </summary>
	protected virtual bool IsLoadRequestAnimationsCharacterOnlineGame() {
		return true;
	}

	/// <summary>
	/// オンラインゲームのジングルロードリクエストを投げるかどうか
	/// </summary>
	protected virtual bool IsLoadJingleOnlineGame() {
		return true;
	}

	/// <summary>
	/// ゲーム中に利用する自分のアバターに関するAssetBundleLabelを取得
	/// </summary>
	public static List<string> GetPlayerAssetBundleLables() {
		List<string> labels = new List<string>();
		int modelId = Singleton<ServerDataManager>.I.GetAvatarModelId(Singleton<ServerDataManager>.I.user.avatarId);
		
		if(modelId != 0) {
			CharaModelFileParser parser = new CharaModelFileParser(modelId);
			labels.Add(PartialAssetBundleLabel.CharaPrefabs__.ToString() + parser.prefabId);
			labels.Add(PartialAssetBundleLabel.CharaTextures__.ToString() + parser.textureId);
		}
		
		return labels;
	}

	/// <summary>
	/// Resets the closing flag and collects the asset bundles to load, some of them by hook or by
	/// memory. If a room code is given it sets up the friend room and turns off the ranking view.
	/// The menu is set up outside the slot tutorial. dicInitParam is read here, so it is null
	/// unless GetWillInitRequests has already stored the parameter.
	/// </summary>
	public override void OnInit(object param = null) {
		base.OnInit(param);
		
		m_isClosing = false; // ゲーム終了フラグ

		// 背景とアバターのモーションのロード
		if(IsLoadRequestCasinoBg()) {
			AddLoadingAssetBundleLabels(new List<AssetBundleLabel> () { AssetBundleLabel.CasinoModels__Bg });
		}

		if(IsLoadRequestAnimationsCharacterOnlineGame()) {
			AddLoadingAssetBundleLabels(new List<AssetBundleLabel> () { AssetBundleLabel.Animations__Character__OnlineGame });
		}

		if(IsLoadJingleOnlineGame()) {
			AddLoadingSeAndJingleAssetBundleLabels(new List<AssetBundleLabel> () { AssetBundleLabel.Sounds__Jingle__OnlineGame });
		}

		AddLoadingAssetBundleLabels(loadingAssetBundlePathes);
		AddLoadingSeAndJingleAssetBundleLabels(loadingSeAndJingleAssetBundlePathes);
		if(!Util.IsHardwarePhysicalLowMemory()) {
			AddLoadingAssetBundleLabels(ResortController.GetUserBuildingAssetBundleLables());
		}

		AddLoadingAssetBundleLabels( GetPlayerAssetBundleLables () );
		
		string friendRoomCode = string.Empty;
		Dictionary<string, object> dicParam = this.dicInitParam;
		if(dicParam != null) {
			friendRoomCode = Util.ParseString(dicParam, "code");
		}

		if (!string.IsNullOrEmpty (friendRoomCode)) {
			if (this.m_transAnchorLeft != null) {
				this.friendRoomCode = FriendRoomCode.CreateFriendRoomCode (this.m_transAnchorLeft);
				this.friendRoomCode.SetRoomCode (friendRoomCode);
			}
			// Turned off even when no code panel could be made, because the code alone marks a
			// friend-room visit here.
			m_isUseRankingView = false;
		}
		if (!m_isSlotTutorial)
		{
			if (onlineCasinoMenu != null)
			{
				onlineCasinoMenu.Init(m_uiType);
			}
		}
		
		// 期限情報を更新
		Singleton<ServerDataManager>.I.ExpireUser();
		// The quest expiry runs at most once, and only when the user has a quest for this game
		// type.
		foreach(UserCasinoQuest uq in Singleton<ServerDataManager>.I.userCasinoQuests) {
			CasinoQuest casinoQuest = Singleton<ServerDataManager>.I.GetCasinoQuest(uq.casinoQuestId);
			if(casinoQuest.onlineGameType != m_onlineGameType) {
				continue;
			}
			Singleton<ServerDataManager>.I.ExpireUserCasinoQuest();
			break;
		}
	}

	/// <summary>
	/// Polled until it returns true. The first poll opens the socket and shows the connecting
	/// indicator; later polls stay false until OnMessage accepts an "in" reply. Without a WebSocket
	/// connection, loading ends as soon as the base is loaded.
	/// </summary>
	protected override bool IsLoaded() {
		if(!base.IsLoaded()) {
			return false;
		}
		
		if(!m_ConnectWebSocket) {
			return true;
		}
		
		switch(m_inRoomState) {
		case InRoomState.None:
			this.ConnectWebSocket();
			Singleton<PostUIView>.I.ShowConnecting(true);
			m_inRoomState = InRoomState.SentIn;
			return false;
		case InRoomState.SentIn:
			return false;
		case InRoomState.ReceivedIn:
			break;
		}
		
		Singleton<PostUIView>.I.HideConnecting();
		return true;
	}
	
	/// <summary>
	/// WebSocket接続プロセスを実行する
	/// </summary>
	protected virtual void ConnectWebSocket(bool isReconnect = false) {
		// Registers for socket callbacks before opening, so the "in" reply reaches OnMessage.
		Singleton<WebSocketManager>.I.AddListener(this);
		string[] args = null;
		// The VIP flag is needed both when inside the VIP room and when returning to it.
		// getBackControllerName uses up any forced target, so the forced target is kept and put
		// back afterwards for later callers.
		ControllerName forcedBackControllerName = s_forceBackControllerName;
		if(Singleton<CasinoApp>.I.currentControllerName == ControllerName.OnlineVipRoom || getBackControllerName() == ControllerName.OnlineVipRoom) {
			args = new string[] { "vip", "1" };
		}
		s_forceBackControllerName = forcedBackControllerName;
		// Once the socket opens, sends "in" with only the whitelisted keys from the init parameter
		// plus the node's host, uri and ports. The "reconnect" key is then removed from the shared
		// parameter so that a later connect is a normal entry.
		Singleton<WebSocketManager>.I.Open(args, () => {
			Dictionary<string, object> sendParams = dicInitParam;
			Dictionary<string, object> json = new Dictionary<string, object>();
			json.Add("send", "in");
			foreach(string key in sendParams.Keys) {
				switch(key) {
				case "gameId":
				case "roomId":
				case "open":
				case "x":
				case "z":
				case "reconnect":
					json.Add(key, sendParams[key]);
					break;
				}
			}
			sendParams.Remove("reconnect");

			OnlineGameAppInfoModel info = Singleton<WebSocketManager>.I.NodeInfo;
			json["host"] = info.NodeHost;
			json["uri"] = info.NodeUri;
			json["ports"] = info.NodePorts;
			
			Singleton<WebSocketManager>.I.Send(json);
		});
	}
	
	/// <summary>
	/// Sends "out" only if the exit path has not already done it, then drops the socket listener
	/// and the event subscriptions.
	/// </summary>
	public override void OnFinal() {
		base.OnFinal();
		if(!m_isClosing && m_ConnectWebSocket && Singleton<WebSocketManager>.I.IsOpened()) {
			this.OutRoom();
		}
		Singleton<WebSocketManager>.I.RemoveListener(this);
		if(m_gameRankingView != null) {
			m_gameRankingView.OnTouchPanelPlayer -= this.OnTouchRankingPlayer;
			m_gameRankingView.OnTouchListViewPlayer -= this.OnTouchRankingPlayer;
		}

		Singleton<CommonUIManager>.I.OnOpening -= OnOpeningCommonUI;
	}
	
	/// <summary>
	/// プレイヤーの追加
	/// </summary>
	private OnlinePlayer AddOnlinePlayer(OnlinePlayer onlinePlayer) {
		if(m_playerMap.ContainsKey(onlinePlayer.number)) {
			return null;
		}
		m_players.Add(onlinePlayer);
		m_playerMap.Add(onlinePlayer.number, onlinePlayer);
		return onlinePlayer;
	}
	
	/// <summary>
	/// プレイヤーの削除
	/// </summary>
	private OnlinePlayer RemovePlayer(int number) {
		if(!m_playerMap.ContainsKey(number)) {
			return null;
		}
		
		OnlinePlayer player = m_playerMap[number];
		m_players.Remove(player);
		m_playerMap.Remove(number);
		return player;
	}
	
	/// <summary>
	/// ルーム退室を実行する
	/// </summary>
	protected void OutRoom(bool isBackHome = false) {
		// The back-home flag goes over the wire as "1" or "0".
		Singleton<WebSocketManager>.I.Send(new object[]{
			"send", "out", "isBackHome", isBackHome ? "1" : "0"
		});
	}

	/// <summary>
	/// プレイヤーのClear
	/// </summary>
	protected void ClearPlayers() {
		m_players.Clear();
		m_playerMap.Clear();
	}
	
	/// <summary>
	/// The first switch handles "in" and "event" before room filtering. An "in" for another game
	/// returns false. Then any message whose rId is not the current room returns false. Example:
	/// after entering room 12, a message with rId 7 is dropped after any "event" update. Messages
	/// that pass the filter apply pId and the player changes, then go to the second switch; the
	/// method returns true.
	/// </summary>
	public virtual bool OnMessage(WebSocket web, Dictionary<string, object> json) {
		
		int rId = Util.ParseInt(json, "rId", 0);
		string msg = Util.ParseString(json, "msg");
		
		switch(msg) {
		case "in":
			int gameId = Util.ParseInt(json, "gameId", 0);
			if(gameId != this.gameId) {
				return false;
			}
			
			m_roomId = rId;
			if(json.ContainsKey("myNum")) {
				m_myNumber = Util.ParseInt(json, "myNum", 0);
			}
			
			if(json.ContainsKey("players")) {
				this.ClearPlayers();
				// A players list replaces the room's whole roster, and then the subclass and skill
				// hooks run.
				foreach(OnlinePlayer player in OnlinePlayer.ParseOnlinePlayers(json, "players")) {
					this.AddOnlinePlayer(player);
				}
				this.OnPlayers();
				OnCasinoSkillPlayers();
			}
			
			// Setting this state lets the next IsLoaded poll finish loading.
			m_inRoomState = InRoomState.ReceivedIn;

			break;
		case "event":
			if(json.ContainsKey("event")) {
				OnlineGameEvent onlineGameEvent = new OnlineGameEvent();
				onlineGameEvent.Parse(Util.ParseDictionary(json, "event"));

				// An "event" message without an event payload clears the current event. Skills are
				// applied again to every player either way.
				m_onlineGameEvent = onlineGameEvent;
			} else {
				m_onlineGameEvent = null;
			}
			OnCasinoSkillPlayers();
			break;
		}
		
		if(this.m_roomId != rId) {
			return false;
		}
		
		if(json.ContainsKey("pId")) {
			m_playId = Util.ParseInt(json, "pId", 0);
		}

		if(json.ContainsKey("inPlayer")) {
			Dictionary<string, object> add = json["inPlayer"] as Dictionary<string, object>;
			OnlinePlayer onlinePlayer = new OnlinePlayer(add);
			OnlinePlayer newPlayer = this.AddOnlinePlayer(onlinePlayer);
			if(newPlayer != null) {
				this.OnInPlayer(newPlayer);
				OnCasinoSkillPlayer(newPlayer);
			}
		}
		
		// Only the number is read from the leaving player, and the hooks run only if that player
		// was present.
		if(json.ContainsKey("outPlayer")) {
			Dictionary<string, object> del = json["outPlayer"] as Dictionary<string, object>;
			OnlinePlayer offlinePlayer = new OnlinePlayer(del);
			OnlinePlayer delPlayer = this.RemovePlayer(offlinePlayer.number);
			if(delPlayer != null) {
				this.OnOutPlayer(delPlayer);
			}
		}
		
		switch(msg) {
		case "error":
			int errId = Util.ParseInt(json, "errId", 0);
			string text = Util.ParseString(json, "text");
			this.OnError(errId, text);
			break;
		case "syncChip":
			// A sync message without both uid and chip is ignored.
			if(!json.ContainsKey("uid") || !json.ContainsKey("chip")) {
				break;
			}
			int userId = Util.ParseInt(json, "uid", 0);
			long chip = Util.ParseLong(json, "chip");
			this.OnSyncChip(userId, chip);
			break;
		case "chat":
			int chatNumber = Util.ParseInt(json, "num", 0);
			this.ShowOnlineChat(chatNumber, Util.ParseInt(json, "chatId", 0));
			break;
		case "commu":
		{
			int fromNumber = Util.ParseInt(json, "from", 0);
			int toNumber = Util.ParseInt(json, "to", 0);
			OnlineChatView.COMMU_TYPE commuType = (OnlineChatView.COMMU_TYPE)Util.ParseInt(json, "type", 0);
			int commuId = Util.ParseInt(json, "id", 0);
			// Commu messages this player sent are skipped. Positions with no commu seat fall back
			// to the zero vector.
			if(fromNumber != this.myNumber){
				OnlineChatPosition fromPos = this.GetOnlineCommuPosition( fromNumber );
				Vector3 posFrom = Vector3.zero;
				if( fromPos != null ) {
					posFrom = this.OnlineChatListView.GetPos(fromPos.pos, fromPos.pivot);
				}
				OnlineChatPosition toPos = this.GetOnlineCommuPosition( toNumber );
				Vector3 posTo = Vector3.zero;
				if( toPos != null ) {
					posTo = this.OnlineChatListView.GetPos(toPos.pos, toPos.pivot);
				}
				this.OnlineChatListView.ShowCommuItem(toNumber, posFrom, posTo, commuType, commuId, this, this.GetModelThumbnailView(toNumber) );
			}
		}
			break;
		// Saves the new node, closes the socket and marks the shared init parameter with reconnect
		// and the new roomId, then connects again. The next "in" therefore carries both keys, and
		// "reconnect" is dropped after sending.
		case "reconnect":
			// ホスト移設が実施された為、再接続が必要
			string host = Util.ParseString(json, "host");
			string uri = Util.ParseString(json, "uri");
			List<int> ports = Util.ParseListInt(json, "ports");
			OnlineGameAppInfoModel newHost = new OnlineGameAppInfoModel(host, uri, ports);
			Singleton<WebSocketManager>.I.SetNodeInfo(newHost);
			Singleton<WebSocketManager>.I.Close();

			Dictionary<string, object> sendParams = dicInitParam;
			if(sendParams != null) {
				sendParams["reconnect"] = true;
				sendParams["roomId"] = Util.ParseInt(json, "roomId", 0);
			}

			this.ConnectWebSocket(false);
			break;
		}
		
		return true;
	}
	
	/// <summary>
	/// A disconnect and a socket error both end in the same popup and controller switch.
	/// </summary>
	public virtual void OnDisconnected() {
		this._OnDisconnectInternal();
	}

	public virtual void OnErrorOccured(Exception ex) {
		this._OnDisconnectInternal();
	}

	public virtual void OnConnectionFailure(){
	    // A failed connection always goes back to the resort, even from a game.
	    Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("WEB_SOCKET_CONNECTION_ERROR_AND_BACK_RESORT"),() => {
			Singleton<CasinoApp>.I.SwitchController(ControllerName.Resort);
		});
	}

	/// <summary>
	/// From the casino lobby the player is sent to the resort; from any other controller, back to
	/// the casino lobby.
	/// </summary>
	private void _OnDisconnectInternal() {
		ControllerName switchControllerName;
		string message;
		if(Singleton<CasinoApp>.I.currentControllerName == ControllerName.OnlineCasino) {
			message = Util.GetString("WEB_SOCKET_CONNECTION_ERROR_AND_BACK_RESORT");
			switchControllerName = ControllerName.Resort;
		}
		else {
			message = Util.GetString("WEB_SOCKET_CONNECTION_ERROR_AND_BACK_CASINO");
			switchControllerName = ControllerName.OnlineCasino;
		}
		Singleton<CommonUIManager>.I.ShowPopup(message,() => {
			Singleton<CasinoApp>.I.SwitchController(switchControllerName);
		});
	}

	public virtual void OnClosed(WebSocket web, UInt16 code, string msg) {
		
	}

	public virtual void OnPause(bool isPause) {
		
	}

	/// <summary>
	/// チップ交換へ移動
	/// </summary>
	protected virtual void GotoExchange() {
		// Leaves the room before switching, and passes an action that asks the lobby to open the
		// exchange.
		this.OutRoom();
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("action", "GoToExchange");
		Singleton<CasinoApp>.I.SwitchController(ControllerName.OnlineCasino, param);
	}

	/// <summary>
	/// チップ情報の同期
	/// </summary>
	public virtual void OnSyncChip(int userId, long chip) {

	}
	
	/// <summary>
	/// エラー時の処理
	/// </summary>
	public virtual void OnError(int errId, string text) {
		ControllerName moveController = ControllerName.OnlineCasino;
		switch(controllerName) {
		case ControllerName.OnlineCasino:
			moveController = ControllerName.Resort;
			break;
		default:
			break;
		}
		
		bool isCommonError = false;
		if(100 <= errId && errId <= 199) {	//サーバーアプリケーションエラー
			Singleton<CommonUIManager>.I.ShowPopup(text, () => { Singleton<WebSocketManager>.I.Close(); Singleton<CasinoApp>.I.OccurError(); });
			isCommonError = true;
		}
		if(200 <= errId && errId <= 299) {	//ユーザーエラー
			Singleton<CommonUIManager>.I.ShowPopup(text, () => { Singleton<CasinoApp>.I.SwitchController(moveController); });
			isCommonError = true;
		}
		if(errId == 400) {					//収支オーバー
			Singleton<CommonUIManager>.I.ShowPopupYesNo(text, false, () => {
				Singleton<NetworkManager>.I.LaunchMyselfMarket(null);
				Singleton<CasinoApp>.I.SwitchController(moveController);
			}, () => {
				Singleton<CasinoApp>.I.SwitchController(moveController);
			});
			isCommonError = true;
		}
		
		if(!isCommonError) {
			Singleton<CommonUIManager>.I.ShowPopup(text);
		}
	}

	/// <summary>
	/// Applies the per-player skill hook to every player in arrival order.
	/// </summary>
	public virtual void OnCasinoSkillPlayers() {
		foreach(OnlinePlayer player in m_players) {
			this.OnCasinoSkillPlayer(player);
		}
	}

	public virtual void OnCasinoSkillPlayer(OnlinePlayer player) {

	}
	
	/// <summary>
	/// Closes the commu view if it was showing the player who left.
	/// </summary>
	public virtual void OnOutPlayer (OnlinePlayer player) {
		if(this.IsOpenOnlineCommuView() && player.number == this.OnlineChatListView.commuViewNumber) {
			this.OnlineChatListView.HideCommuView();
		}
	}
	/// <summary>
	/// ランク情報タッチ時の動作
	/// </summary>
	protected virtual void OnTouchRankingPlayer(RankingPlayerBase rankingPlayer) {
		this.UserStatusPopupView.Show(UserStatusPopup.MODE.CASINO_GAME, rankingPlayer.Model.userId);
	}
	
	protected void SetMaskShoutObj(GameObject maskShoutObj, BoxCollider collider) {
		m_maskShoutObj = maskShoutObj;
		m_shoutCollider = collider;
	}
	
	public void ActivateShoutButton () {
		if(m_maskShoutObj != null && m_maskShoutObj.activeSelf) {
			m_maskShoutObj.SetActive(false);
		}
		if(m_shoutCollider != null && !m_shoutCollider.enabled) {
			m_shoutCollider.enabled = true;
		}
	}
	
	public void DeactivateShoutButton (bool withMask = true) {
		if(withMask && m_maskShoutObj != null && !m_maskShoutObj.activeSelf) {
			m_maskShoutObj.SetActive(true);
		}
		if(m_shoutCollider != null && m_shoutCollider.enabled) {
			m_shoutCollider.enabled = false;
		}
		
	}
	
	/// <summary>
	/// No-op when no mask object is set, so the collider also stays enabled in that case.
	/// </summary>
	public void TempMaskShout (float time = 3f) {
		if (m_maskShoutObj == null) {
			return;
		}
		this.StartCoroutine(this._TempMaskShout(time));
	}
	
	/// <summary>
	/// Masks and disables the shout button, then unmasks and enables it after the given time.
	/// </summary>
	private IEnumerator _TempMaskShout (float time) {
		this.DeactivateShoutButton();
		yield return new WaitForSeconds(time);
		this.ActivateShoutButton();
	}
	
	/// <summary>
	/// Returns true only when no overlay or shared button took the touch and the subclass may
	/// handle it. Checks go in priority order: closing, stopped input, Escape held, web view,
	/// schedule list, exchange popup, user status, chat, commu, then ranking view. The first open
	/// one takes the touch.
	/// </summary>
	protected virtual bool CommonHandleTouchEvent() {
		if(m_isClosing) {
			if(this.IsOpenGameResultPopup()) {
				m_gameResultPopup.HandleTouchEvent();
			}
			return false;
		}

		if(m_isStopHandleTouch) {
			return false;
		}

		if(Input.GetKey(KeyCode.Escape)) {
			return false;
		}
		
		if(WebViewPopup.isOpen) {
			Singleton<WebViewPopup>.I.HandleTouchEvent();
			return false;
		}
		
		if(this.IsOpenEventScheduleListView()) {
			this.eventScheduleListView.HandleTouchEvent();
			return false;
		}
		
		if(this.IsOpenSimpleExchangePopup()) {
			this.simpleExchangePopup.HandleTouchEvent();
			return false;
		}
		
		if(IsOpenUserStatusPopupView()){
			UserStatusPopupView.HandleTouchEvent(null);
			return false;
		}

		if(this.IsOpenOnlineChat()) {
			this.OnlineChatListView.HandleTouchEvent(this);
			return false;
		}
		
		if(this.IsOpenOnlineCommuView()) {
			this.OnlineChatListView.HandleTouchEventCommu(this);
			return false;
		}
		
		// Reading the property here creates the ranking view if it does not exist yet.
		if(this.gameRankingView != null && this.gameRankingView.HandleTouchEvent()) {	//ヌル対策
			return false;
		}
		
		// A button release away from Home and Menu closes an open menu, and the touch still passes
		// through to the switch and the subclass.
		if(Input.GetMouseButtonUp(0)) {
			// 左クリック（UP）を検知すれば必ず実行
			Button hitButton = Singleton<ButtonManager>.I.hitButton;
			// Any click outside Home and Menu closes the open menu; Menu toggles it below.
			if(hitButton == null || (hitButton.btnName != "Home" && hitButton.btnName != "Menu")) {
				if(m_onlineCasinoMenu != null && onlineCasinoMenu.isOpen) {
					onlineCasinoMenu.MenuClose();
				}
			}
			if(hitButton != null){
				switch(hitButton.btnName){
				case "Menu":
					if( m_onlineCasinoMenu != null ){
						if(onlineCasinoMenu.isOpen) {
							onlineCasinoMenu.MenuClose();
						} else {
							onlineCasinoMenu.MenuOpen();
						}
					}
					return false; // メニュー開閉操作は、反応しなかった事にして終了

				case "Help":
					this.ShowHelpView();
					return false;

				case "Event":
					if(!this.IsOpenEventScheduleListView()) {
						this.eventScheduleListView.Show();
					}
					return false;

				case "Home" :
					// Home starts the exit without a confirmation, with the result screen shown.
					if(m_isClosing == false) {
						this.BackToCasino();
						return false;
					}
					break;
				case "FriendRoomCode" :
					if( friendRoomCode != null ){
						if(!friendRoomCode.isOpen){
							friendRoomCode.Open();
						}else{
							friendRoomCode.Hide();
						}
					}						
					return false;
				}
			}
		}

		return true;
	}

	/// <summary>
	/// エスケープキーを押した際の動作
	/// </summary>
	protected virtual void OnEscapeKey() {
		// Escape asks for confirmation before leaving, unlike the Home button.
		this.BackToCasino(true, RoomOutType.CONFIRM);
	}

	/// <summary>
	/// CommonUIの表示制御に合わせて開いているポップアップを制御する
	/// </summary>
	protected virtual void OnOpeningCommonUI() {
		if(WebViewPopup.isOpen) {
			Singleton<WebViewPopup>.I.Close();
		}
		if(this.IsOpenEventScheduleListView()) {
			this.eventScheduleListView.Close();
		}
		if(this.IsOpenSimpleExchangePopup()) {
			this.simpleExchangePopup.Close();
		}
		if(IsOpenUserStatusPopupView()){
			UserStatusPopupView.Hide();
		}
		if(this.IsOpenOnlineChat()) {
			this.OnlineChatListView.Close();
		}
		if(this.IsOpenOnlineCommuView()) {
			this.OnlineChatListView.HideCommuView();
		}
		if(this.IsOpenRankingListView()) {
			this.gameRankingView.HideListView();
		}
	}
	
	/// <summary>
	/// ゲームの情報をリザルトから取得
	/// </summary>
	/// <param name="dic">レスポンスのDictionaryデータ</param>
	protected void ParseInfos(Dictionary<string, object> dic) {
		if(dic == null || !dic.ContainsKey("infos")) {
			return;
		}
		
		string numString = this.myNumber.ToString();
		Dictionary<string, object> infos = dic["infos"] as Dictionary<string, object>;
		if(infos == null || !infos.ContainsKey(numString)) {
			return;
		}
		
		List<object> messages = infos[numString] as List<object>;
		if(messages == null) {
			return;
		}
		
		foreach(object message in messages) {
			string messageString = message as string;
			if(String.IsNullOrEmpty(messageString)) {
				continue;
			}
			
			this.gameInformationView.AddOnceMessage(messageString, GameInformationView.IconType.CasinoGp, 540, 3f);
		}
	}

	#region LiveRankingInfo
	/// <summary>
	/// Built from "sTime" and "eTime", which are compared directly with the server's current time.
	/// A null dictionary leaves every field at 0.
	/// </summary>
	public class LiveRankingInfo {
		// ゲームID
		public int gameId {get; private set;}
		// ランキング開始時刻
		public int startTime {get; private set;}
		// ランキング終了時刻
		public int endTime {get; private set;}
		// ルームレベル
		public OnlineGame.RoomLevel roomLevel {get; private set;}

		public LiveRankingInfo(Dictionary<string, object> dic) {
			if(dic != null) {
				this.gameId = Util.ParseInt(dic, "gameId");
				this.startTime = Util.ParseInt(dic, "sTime");
				this.endTime = Util.ParseInt(dic, "eTime");
				this.roomLevel = (OnlineGame.RoomLevel)Util.ParseInt(dic, "level");
			}
		}

		// ランキングが開始しているかどうか
		public bool IsStarted() {
				// Example with start 100 and end 200: now 150 is started; now 200 is still started
				// because ending needs now > 200; now 201 has ended.
				return this.startTime <= Singleton<ServerDataManager>.I.serverNow && !this.IsEnded();
		}

		// ランキングが終了しているかどうか
		public bool IsEnded() {
				return this.endTime < Singleton<ServerDataManager>.I.serverNow;
		}
	};
	#endregion

	#region ONLINE_CHIP_EXTENSION

	// static accessors for Controller
	public static void SetForceBackControllerName(ControllerName ctrlName) {
		// The next getBackControllerName call returns this value once and then resets it to
		// OnlineCasino.
		s_forceBackControllerName = ctrlName;
	}
	/// <summary>
	/// Returns and clears a forced target first. Otherwise it returns the VIP room when the
	/// previous controller was the VIP room and the current one is not the casino lobby; in every
	/// other case it returns the lobby. Read the forced value before calling if it must survive.
	/// </summary>
	public static ControllerName getBackControllerName() {
		if(s_forceBackControllerName != ControllerName.OnlineCasino) {
			ControllerName tmp = s_forceBackControllerName;
			s_forceBackControllerName = ControllerName.OnlineCasino;
			return tmp;
		}
		if((Singleton<CasinoApp>.I.oldControllerName == ControllerName.OnlineVipRoom) && (Singleton<CasinoApp>.I.currentControllerName != ControllerName.OnlineCasino)) {
			return ControllerName.OnlineVipRoom;
		}
		return ControllerName.OnlineCasino;
	}

	/// <summary>
	/// カジノGP中かどうか
	/// </summary>
	protected bool IsCasinoGpNow() {
		// A casino GP never runs in a friend room, whatever the server says about the game.
		return !isFriendRoom && Singleton<ServerDataManager>.I.IsWinRanking(gameId);
	}

	/// <summary>
	/// None has not connected yet, SentIn is waiting for the reply, and ReceivedIn has accepted
	/// "in".
	/// </summary>
	protected enum InRoomState {
		None,
		SentIn,
		ReceivedIn,
	};

	/// <summary>
	/// カジノチップ増量ブレークスルーに関する情報を取得
	/// </summary>
	protected virtual void EnqueueCasinoChipExtensionBreakthrough() {
		// Stores the server's remaining seconds and the current server time, then starts the
		// countdown by name with the stored refreshingAt value.
		Singleton<NetworkManager>.I.Post("/ajax/casinochipextensionbreakthrough/remain", null, null, (dic) => {
			int breakthroughRemainingSec = Util.ParseInt(dic, "breakthroughRemainingSec");
			Singleton<ServerDataManager>.I.casinoChipExtensionInfo.SetRefreshingAt(breakthroughRemainingSec);
			Singleton<ServerDataManager>.I.casinoChipExtensionInfo.SetLastServerTime(Singleton<ServerDataManager>.I.serverNow);
			StartCoroutine("ShowExtensionChipBreakThroughNotice", (int)Singleton<ServerDataManager>.I.casinoChipExtensionInfo.refreshingAt);
		});
	}

	/// <summary>
	/// オンラインゲーム入室時のブレークスルー制限情報を更新
	/// </summary>
	protected virtual void ShowOnlinaGameBreakThroughLimitNotice() {
		if(Singleton<ServerDataManager>.I.casinoChipExtensionInfo.refreshingAt > 0) {
			// Starts the countdown only when a refresh is pending, and passes the cached limit
			// time.
			StartCoroutine("ShowExtensionChipBreakThroughNotice", Singleton<ServerDataManager>.I.casinoChipExtensionInfo.limitTime);
		}
	}

	/// <summary>
	/// Shows the current limit at once, then notices in 300-second steps down to 60, then the end
	/// message. Example 1000 s: terms 3, wait 100 → 900, wait 300 → 600, wait 300 → 300, wait 240 →
	/// 60, wait 60 → end. With 300 s or less: 200 waits 140 → 60, then 60 → end; 50 waits 50 → end.
	/// </summary>
	private IEnumerator ShowExtensionChipBreakThroughNotice(int refreshingAt) {
		if(Singleton<ServerDataManager>.I.casinoChipExtensionInfo.limitTime <= 0) {
			yield break;
		}

		this.ShowExtensionChipBreakThroughLimit(false, Singleton<ServerDataManager>.I.casinoChipExtensionInfo.limitTime);
		int terms = refreshingAt / 300; //300秒単位の区切り数
		int nextNoticeSec = refreshingAt - (terms * TERMS_VALUE * INTERVAL_SEC);
		// Exactly 300 seconds goes to the shorter branch because the check is strict.
		if(refreshingAt > 300){ //残り5分まで300秒ずつ(TERMS_VALUE * INTERVAL_SEC)まとめたものを表示
			yield return new WaitForSeconds(nextNoticeSec);
			this.ShowExtensionChipBreakThroughLimit(false, terms * TERMS_VALUE * INTERVAL_SEC);
			for(int i = 0; i < terms - 1; i++) {
				// Stops early if the limit has run out between notices.
				if(Singleton<ServerDataManager>.I.casinoChipExtensionInfo.limitTime <= 0) {
					yield break;
				}
				yield return new WaitForSeconds(300);
				this.ShowExtensionChipBreakThroughLimit(false, (terms - i - 1) * TERMS_VALUE * INTERVAL_SEC);
			}
			//終わる前60秒をもう一度表示
			yield return new WaitForSeconds((TERMS_VALUE - 1) * INTERVAL_SEC);
			this.ShowExtensionChipBreakThroughLimit(false, INTERVAL_SEC);
			//残り0秒 終わるメッセージを表示させて消す
			yield return new WaitForSeconds(INTERVAL_SEC);
			this.ShowExtensionChipBreakThroughLimit(true, 0);
		}else{ //5分以下の場合は60秒表示してあまったら終了メッセージを
			int lastNoticeSec = refreshingAt - INTERVAL_SEC;
			if(lastNoticeSec > 0){
				yield return new WaitForSeconds(lastNoticeSec);
				this.ShowExtensionChipBreakThroughLimit(false, INTERVAL_SEC);
				yield return new WaitForSeconds(INTERVAL_SEC);
				this.ShowExtensionChipBreakThroughLimit(true, 0);
			}else{
				yield return new WaitForSeconds(refreshingAt);
				this.ShowExtensionChipBreakThroughLimit(true, 0);
			}
		}
	}

	/// <summary>
	/// ブレークスルー制限の表示
	/// </summary>
	private void ShowExtensionChipBreakThroughLimit(bool isEnd, int limitTime) {
		// The end message replaces any earlier notice in the information view.
		if(isEnd) {
			gameInformationView.Remove(5);
			gameInformationView.AddOnceMessage(Util.GetStringFormat("EXCHANGE_CHIP_LIMITED_NOTICE_END_TEXT"), GameInformationView.IconType.BreakThrough, 0, 3f);
		}else{
			// A non-end notice with no time left shows nothing and leaves the earlier message in
			// place.
			if(limitTime <= 0) {
				return;
			}
			gameInformationView.Remove(5);
			gameInformationView.AddOnceMessage(Util.GetStringFormat("EXCHANGE_CHIP_LIMITED_NOTICE_TEXT", Util.FormatTime(limitTime)), GameInformationView.IconType.BreakThrough, 0, 3f);
		}
	}
	#endregion ONLINE_CHIP_EXTENSION

	/// <summary>
	///  Update
	/// </summary>
	protected override void OnUpdate() {
		base.OnUpdate();
		// Ranking moves from not started to started once, and from started to ended once. On end
		// the info is cleared so it cannot start again.
		if(m_liveRankingInfo != null && m_isUseRankingView && !isFriendRoom) {
			// Live ranking is not run in friend rooms or when ranking is turned off; the effect
			// queue below is still checked.
			if(!m_liveRankingStarted && m_liveRankingInfo.IsStarted()) {
				// ライブランキング開始
				this.OnStartLiveRanking();
			}
			if(m_liveRankingStarted && m_liveRankingInfo.IsEnded()) {
				// ライブランキング終了
				if(this.gameRankingView != null) {
					this.gameRankingView.EndLiveRanking();
				}
				m_liveRankingInfo = null;
				m_liveRankingStarted = false;
			}
		}
		// StartCoroutine runs PlayEffect up to its first yield, so the flag is set before the next
		// frame and only one effect plays at a time.
		if(!m_isEffectPlaying && 0 < m_effectQueue.Count) {
			StartCoroutine(PlayEffect());
		}
	}

	// オンラインゲームのイベント再生処理
	protected virtual IEnumerator PlayEffect() {
		// The check is repeated because the coroutine can also be started by a subclass or from
		// somewhere other than OnUpdate.
		if(!m_isEffectPlaying && 0 < m_effectQueue.Count) {
			IEnumerator effect = m_effectQueue.Dequeue();
			m_isEffectPlaying = true;
			yield return StartCoroutine(effect);
			m_isEffectPlaying = false;
		}
	}

	/// <summary>UIタイプ</summary>
	[SerializeField] protected UiType m_uiType = UiType.Normal;

	/// <summary>UIタイプ</summary>
	public enum UiType {
		Normal = 0,
		Vip
	};
}

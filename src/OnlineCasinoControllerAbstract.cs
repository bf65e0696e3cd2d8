/*
 * Drives the online casino and VIP room lobbies: camera and menu layout, lazily created popups,
 * the rotating game and rate wheels, server calls for chip exchange and token rewards, watching
 * players, and the launch of individual online games. All input goes through one TouchEventState
 * object. HandleTouchEvent asks the current state for the next one, runs that state's LateUpdate,
 * then calls Terminate on the old state and Init on the new; SetNextTouchEventState does the same
 * swap from coroutines and network callbacks. The nested states reach straight into the
 * controller's fields, so opening a view, hiding the menus, toggling depth of field and choosing
 * the next state all happen inside them. OnUpdate moves the wheels with inertia each frame.
 * OnLoaded asks the server which limited casino objects and event talks apply, and those results
 * queue actions in popupQueue instead of opening popups at once.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BestHTTP.WebSocket;


/// <summary>
/// Several virtual hooks, such as checkCasinoBgAvailableObject and setCasinoBgAvailableButton, are
/// empty at this level, so the casino-object checks have no visible effect unless a subclass
/// overrides them.
/// </summary>
public class OnlineCasinoControllerAbstract :
	OnlineGameControllerAbstruct,
	MenuViewListener
{
	/// <summary>
	/// Index the game wheel centres on when SetGameListItemAngles is called with no argument. With
	/// m_rotOffset at 5, this rotates the root to 5 degrees.
	/// </summary>
	private const int DEFAULT_GAME_LIST_INDEX = 1;
	protected const int DEFAULT_LIMITED_OBJ_ID = 1;
	protected const int FIXED_LIMITED_OBJ_ID_START = 100;
	protected const int BUTTON_TYPE_TOKEN_EXCHANGE = 1;
	protected const int BUTTON_TYPE_CASINO_GP = 2;
	/// <summary>
	/// Value of an entry's rand field that puts it into the random draw in checkCasinoBgAvailable,
	/// where one such entry is skipped on each check.
	/// </summary>
	protected const int RANDOM_ENABLE = 1;

	[SerializeField]
	protected Collider m_btnMachineIconCollider;

	// カメラ //
	[SerializeField]
	protected Transform m_characterRoot;

	[SerializeField]
	protected Camera m_camera2d;
	[SerializeField]
	protected Camera m_camera3dUI;
	[SerializeField]
	protected Camera m_camera3dNGUI;
	[SerializeField]
	protected Camera m_camera2dFront;
	[SerializeField]
	protected Transform m_trans2d;
	[SerializeField]
	protected Transform m_trans3dUI;
	[SerializeField]
	protected Transform m_trans3d;
	[SerializeField]
	protected Transform m_trans2dNGUI;
	[SerializeField]
	protected Camera m_cam2dNGUI;
	[SerializeField]
	protected Transform m_trans2dNGUIAnchorRight;
	[SerializeField]
	protected MaskView m_mask;
	
	protected UserStatusView m_objUserStatusView;
	protected MenuView m_objMenuView;

	// 年齢確認 //
	protected AgeDialogView m_ageDialogView;

	/// **************************************
	/// スケーラブル
	/// ***************************************
	[SerializeField]
	protected FlexibleScreen m_flexibleScreen;

	// Popup描画 //
	protected Queue<Action> m_popupQueue = new Queue<Action>();

	// アチーブメント通知 //
	protected AchievementNotification m_achievementNotification = new AchievementNotification();

	/// <summary>
	/// When false, PlayTitle still initialises the player but skips the title animation.
	/// </summary>
	protected bool m_bPlayTitle = true;

	protected ExchangePopupViewAbstract m_exchangePopupView;

	// Casino Camera.
    protected CasinoCamera m_casinoCamera;

    // アバターセレクト
    protected AvatarSelectView m_avatarSelectView;

	public bool IsOpenExchangePopup()
	{
		// Reads the field, not a lazy property, so asking never creates the view. A view that was
		// never created counts as closed; the other IsOpen helpers follow the same rule.
		if (m_exchangePopupView == null)
		{
			return false;
		}
		return m_exchangePopupView.isOpen;
	}

	// トークンに関する
	protected TokenExchangeViewAbstract m_tokenExchangeView;

	protected TokenExchangePopup m_tokenExchangePopup;

	protected TalkPlayer m_talkPlayer;

	/// <summary>
	/// Records whether ShowMenu or HideMenu last slid the menus. It starts true, so the first
	/// ShowMenu moves only the left and right menus and leaves the bottom menu, resort and change
	/// buttons where they are.
	/// </summary>
	protected bool m_isMenuOpen = true;

	protected AvatarGetPopup m_avatarGetPopup;

	// フリーチャット
	protected FreeChatView m_freeChatView;
	[SerializeField]
	protected GameObject m_rightMenu;
	[SerializeField]
	private GameObject m_leftMenu;
	[SerializeField]
	protected GameObject m_bottomMenu;
	[SerializeField]
	protected GameObject m_objResort;
	[SerializeField]
	protected GameObject m_objRestoreButton;
	[SerializeField]
	protected GameObject m_objChange;
	[SerializeField]
	protected GameObject m_scheduleButton;
	[SerializeField]
	protected GameObject m_tokenButton;
	[SerializeField]
	protected GameObject m_exchangeButton;
	[SerializeField]
	protected GameObject m_exchangeButton2;
	[SerializeField]
	protected GameObject m_bottomMenuNormal;
	[SerializeField]
	protected GameObject m_bottomMenuEvent;

	/// <summary>
	/// Every cached game that has a friend room, in server order. DrawGameList uses it to decide
	/// whether the wheel gets a FriendRoom item, and DrawGameRates builds the friend-room rate list
	/// from it.
	/// </summary>
	protected List<OnlineGame> m_friendGames = new List<OnlineGame>();

	/// <summary>
	/// First non-event game of each type for the current lobby kind, giving one wheel item per
	/// type. CacheOnlineGameMenu rebuilds it.
	/// </summary>
	[SerializeField]
	protected List<OnlineGame> m_games = new List<OnlineGame>();

	/// <summary>
	/// All non-event games of each type, in server order. A type's list holds its rate entries, and
	/// BootGame indexes it with the 1-based rate minus one.
	/// </summary>
	protected Dictionary<OnlineGame.Type, List<OnlineGame>> m_gameSets = new Dictionary<OnlineGame.Type, List<OnlineGame>>();

	/// <summary>
	/// First event game of each type, filled the same way as m_games.
	/// </summary>
	[SerializeField]
	protected List<OnlineGame> m_events = new List<OnlineGame>();

	/// <summary>
	/// All event games of each type, in server order, indexed like m_gameSets.
	/// </summary>
	protected Dictionary<OnlineGame.Type, List<OnlineGame>> m_eventSets = new Dictionary<OnlineGame.Type, List<OnlineGame>>();

	/// <summary>
	/// Set by CacheOnlineGameMenu when any event game is cached. setBottomMenuPosition reads it to
	/// show the event button.
	/// </summary>
	protected bool m_hasEvent = false;
	/// <summary>
	/// Number of items now on the game wheel, counting a FriendRoom item.
	/// UpdateCurrentGameListIndex and MoveGameList treat 0 to m_gameCount-1 as valid.
	/// </summary>
	protected int m_gameCount = 4;
	protected int m_eventCount = 4;

	// プレゼント
	[SerializeField]
	protected GameObject m_PresentButton;
	[SerializeField]
	protected UILabel m_PresentCountText;
	protected UserPresentListView m_UserPresentListView;

	[SerializeField]
	protected UILabel m_clearAchievementText;
	[SerializeField]
	protected GameObject m_objClearAchievement;

	// リーグランキング.
	protected LeagueRankingView m_leagueRankingView;
	
	[SerializeField]
	protected UserDivisionStatusView m_userDivisionStatusView;

	// ミニゲームのリワードをもらった時の情報表示
	protected BuildingInfoPopup m_buildingInfoPopup;

	protected SkillBuildingInfoPopup m_skillBuildingInfoPopup;

	protected DecorationInfoPopup m_decorationInfoPopup;

	protected BusInfoPopup m_busInfoPopup;

	protected ItemInfoPopup m_itemInfoPopup;

	protected PlaneFerryInfoPopup m_planeFerryInfoPopup;

	protected AvatarInfoPopup m_avatarInfoPopup;

	public RewardUnlockPopup m_rewardUnlockPopup;

	protected GameObject m_rewardUnlockPopupObj;	// コイン、ダイヤ獲得ポップアップ.

	// 進行ルール選択ビュー.
	protected DaifugoRuleSelectView m_daifugoRuleSelectView;

	[SerializeField]
	private UILabel m_newAvatarCountLabel;     // new number

	[SerializeField]
	private GameObject m_objNewAvatarCount;    // new object

	protected GameObject m_giftGetPopupObj;
	protected GiftGetPopup m_giftGetPopup;

	#region カジノ関係のメンバー変数
	protected PlayerHandleTouchEvent m_playerHandleTouchEvent;

	protected CasinoAIManagerAbstract m_aiManager;
	/// <summary>
	/// Set once the player view and virtual stick are built, so InitPlayer does its setup only
	/// once.
	/// </summary>
	private bool m_initPlayer = false;
	protected VirtualStick m_virtualStick;
	protected CasinoPlayerView m_casinoPlayerView;

	[SerializeField]
	protected Transform m_objTitle;

	/// <summary>
	/// Raised by OnDisconnected and consumed by OnClosed to decide whether to reconnect.
	/// </summary>
	private bool m_isWebSocketReconnect;

	#endregion

	#region トークン取得済み件数表示
	[SerializeField]
	protected UILabel m_NewTokenExchangeCountText;
	#endregion

	// HandleTouchEventの戻り値がnull以外の場合にTerminateとInitが呼ばれる
	public interface TouchEventState
	{
		/// <summary>
		/// HandleTouchEvent returns null to stay or the state to switch to. LateUpdate runs after
		/// it every frame on the same state. Terminate and Init bracket each switch. States are
		/// shared singletons, so their fields persist between visits.
		/// </summary>
		TouchEventState HandleTouchEvent(OnlineCasinoControllerAbstract ctrl);
		void Init(OnlineCasinoControllerAbstract ctrl);
		void Terminate(OnlineCasinoControllerAbstract ctrl);
		void LateUpdate(OnlineCasinoControllerAbstract ctrl);
	}

	// カジノゲーム一覧関連
	#region カジノゲーム一覧関連
	[SerializeField]
	protected OnlineGameListItemViewV2 m_prefabGameListItemView;
	/// <summary>
	/// True from a press in the game list state until the release. MoveGameList pauses its inertia
	/// while this is set.
	/// </summary>
	[SerializeField]
	protected bool m_isSlidingGameList = false;
	[SerializeField]
	protected bool m_isSlidingEventList = false;
	[SerializeField]
	protected Transform m_transGameListItems;
	protected bool m_enableGameSelectSound = false;
	protected bool m_enableEventSelectSound = false;
	/// <summary>
	/// Index of the game item nearest the wheel's centre angle. UpdateCurrentGameListIndex keeps it
	/// in step with the rotation.
	/// </summary>
	[SerializeField]
	protected int m_currentGameListIndex;
	/// <summary>
	/// Item the wheel should scroll to after a tap, or -1 for none. It is cleared when
	/// UpdateCurrentGameListIndex reaches that item.
	/// </summary>
	[SerializeField]
	protected int m_targetGameListIndex = -1;
	/// <summary>
	/// Wheel item views in wheel order. Item i sits at -i * m_rotOffset degrees under
	/// m_transGameListItems.
	/// </summary>
	protected List<OnlineGameListItemViewV2> m_objGameListItemViews = new List<OnlineGameListItemViewV2>();
	/// <summary>
	/// Degrees between neighbouring items, shared by the game and rate wheels.
	/// </summary>
	protected float m_rotOffset = 5f;

	#endregion

	#region ゲームレート一覧関連
	[SerializeField]
	protected OnlineGameRateListItemView m_prefabRateListItemView;
	protected bool m_isSlidingRateList = false;
	[SerializeField]
	protected Transform m_transRateListItems;
	/// <summary>
	/// Difference between the wheel's rotation and the finger's angle at the press, so dragging
	/// turns the wheel relative to where it was grabbed instead of jumping. Both wheels share it.
	/// </summary>
	[SerializeField]
	protected float m_diffRotateZ = 0f;
	/// <summary>
	/// Number of rate items drawn by DrawGameRates; it bounds the rate wheel indices.
	/// </summary>
	protected int m_rateCount = 0;
	protected int m_currentRateListIndex = 0;
	protected int m_targetRateListIndex = -1;
	protected List<OnlineGameRateListItemView> m_objRateListItemViews = new List<OnlineGameRateListItemView>();
	#endregion

	// ゲーム一覧用だけど流用されるスライドダッシュ速度
	[SerializeField]
	protected float m_slideSpeed = 0f;
	[SerializeField]
	protected Animator m_animatorGameList;
	[SerializeField]
	protected Animator m_animatorRateList;
	[SerializeField]
	protected exSpriteFont m_gameListTipsText;
	[SerializeField]
	protected Transform m_transOnlineGameListEffect;
	[SerializeField]
	protected Transform m_transRateList;
	[SerializeField]
	protected Transform m_transGameList;
	[SerializeField]
	protected GameObject m_frameHeaderText;
	[SerializeField]
	protected SpriteRenderer m_frameHeaderRenderer;
	[SerializeField]
	protected SpriteRenderer m_gameFrameBaseLRenderer;
	[SerializeField]
	protected SpriteRenderer m_gameFrameBaseRRenderer;
	[SerializeField]
	protected SpriteRenderer m_rateFrameBaseLRenderer;
	[SerializeField]
	protected SpriteRenderer m_rateFrameBaseRRenderer;
	/// <summary>
	/// Pending rate list hide coroutine. ShowRateList stops it so a delayed deactivate cannot hide
	/// a list that was just reopened.
	/// </summary>
	protected Coroutine m_RateListCoroutine = null;
	/// <summary>
	/// Pending game list hide coroutine. ShowGameList stops it for the same reason.
	/// </summary>
	protected Coroutine m_GameListCoroutine = null;

	/// <summary>
	/// Skits from the server's event data. checkCasinoBgEvent appends to this list, and the queued
	/// talk plays the whole list.
	/// </summary>
	private List<WinRankingState.Skit> m_skitList = new List<WinRankingState.Skit>();

	/// <summary>
	/// When false, AddWatchingPlayer places watching players reported at Baccarat at Daifugo
	/// instead.
	/// </summary>
	protected bool m_daifugo = true;

	/// <summary>
	/// GoResort and GoCasino clear this before leaving the lobby.
	/// </summary>
	protected bool m_saveCachedPlayerPos = true;

	/// <summary>
	/// While true, DefaultTouchEventState ignores all input.
	/// </summary>
	protected bool m_defaultTouchDisable;

	/// <summary>
	/// Current input state. HandleTouchEvent does nothing while it is null.
	/// </summary>
	public TouchEventState m_touchEventState;

	/// <summary>
	/// Static, so every controller instance shares one flag. ExchangePopUpTouchEventState sets it
	/// when the knob is pressed and clears it on the next press or release.
	/// </summary>
	[SerializeField]
	protected static bool m_isSlidingExchangeTsumami = false;

	/// <summary>
	/// Snapshot of another player shown in the lobby, built from a server dictionary with short
	/// keys.
	/// </summary>
	protected class WatchingPlayer
	{
		public int userId;
		public string name;
		public int avatarId;
		public string rank1;
		public float x;
		public float z;
		public OnlineGame.Type gameType;
		public CasinoCharaView casinoCharaView;
		public WatchingPlayer(Dictionary<string, object> dic)
		{
			// The avatar id is converted to a model id. A message with gameType carries no
			// position, so x and z stay 0. Without gameType, x and z are read and gameType keeps
			// its default value.
			userId = Util.ParseInt(dic, "uid", 0);
			name = Util.ParseString(dic, "nm");
			avatarId = Util.ParseInt(dic, "aId", 0);
			avatarId = Singleton<ServerDataManager>.I.GetAvatarModelId(avatarId);
			rank1 = Util.ParseString(dic, "r1");
			object obj = null;
			if (dic.TryGetValue("gameType", out obj)) {
				gameType = (OnlineGame.Type)Util.ConvertInt(obj);
			} else {
				x = Util.ParseFloat(dic, "x");
				z = Util.ParseFloat(dic, "z");
			}
		}
	}

	/// <summary>
	/// Players whose character m_aiManager has placed, keyed by user id.
	/// </summary>
	protected Dictionary<int, WatchingPlayer> m_watchingPlayerMap = new Dictionary<int, WatchingPlayer>();
	/// <summary>
	/// Players received before m_aiManager created its characters, keyed by user id.
	/// AddWatchingPlayer adds to it with Dictionary.Add, so the same id arriving twice throws.
	/// </summary>
	protected Dictionary<int, WatchingPlayer> m_stockWatchingPlayerMap = new Dictionary<int, WatchingPlayer>();

	public Camera cam2d
	{
		get { return m_camera2d; }
	}

	public Camera camera3dUI
	{
		get { return m_camera3dUI; }
	}

	public Camera camera3dNGUI
	{
		get { return m_camera3dNGUI; }
	}

	public Camera cam2dFront
	{
		get { return m_camera2dFront; }
	}

	public Transform trans2d
	{
		get { return m_trans2d; }
	}

	public Transform trans3dUI
	{
		get { return m_trans3dUI; }
	}

	public Transform trans3d
	{
		get { return m_trans3d; }
	}

	public Transform trans2dNGUI
	{
		get { return m_trans2dNGUI; }
	}

	public Camera cam2dNGUI
	{
		get { return m_cam2dNGUI; }
	}

	public Transform trans2dNGUIAnchorRight
	{
		get { return m_trans2dNGUIAnchorRight; }
	}

	public UserStatusView userStatus
	{
		get {
			// Created from a prefab under the top-right anchor on first access and cached after
			// that. Awake reads this property, so the view exists from startup.
			if (m_objUserStatusView != null) {
				return m_objUserStatusView;
			}
			Util.GetResourceObject<UserStatusView>(ref m_objUserStatusView, "Prefabs/View/Common/UserStatus", m_transAnchorTopRight, Vector3.zero);
			m_objUserStatusView.transform.localPosition = Vector3.zero;
			m_objUserStatusView.transform.localScale = Vector3.one;
			return m_objUserStatusView;
		}
	}

	public MenuView menu
	{
		get {
			if (m_objMenuView != null) {
				return m_objMenuView;
			}
			// Created on first use. The menu's buttons are enabled only when the user has the
			// tutorial step returned by GetActuallyEndTutorialId.
			Util.GetResourceObject<MenuView>(ref m_objMenuView, "prefabs/View/Common/Menu", m_trans2dNGUIAnchorRight, Vector3.zero);
			m_objMenuView.transform.localScale = Vector3.one;
			m_objMenuView.transform.localPosition = Vector3.zero;
			m_objMenuView.SetButtonActive(Singleton<ServerDataManager>.I.ExistUserTutorial((int)Singleton<TutorialManager>.I.GetActuallyEndTutorialId()));
			return m_objMenuView;
		}
	}

	public AgeDialogView ageDialogView
	{
		get {
			if (m_ageDialogView != null) {
				return m_ageDialogView;
			}
			Util.GetResourceObject<AgeDialogView>(ref m_ageDialogView, "prefabs/View/Common/AgeDialog", trans2dNGUI, Vector3.zero);
			m_ageDialogView.Init(cam2dNGUI);
			return m_ageDialogView;
		}
	}

	public override GameRankingView gameRankingView
	{
		get { return null; }
	}

	public CasinoCamera casinoCamera
	{
		get { return m_casinoCamera; }
	}

	public AvatarSelectView avatarSelectView
	{
		get {
			if (m_avatarSelectView != null) {
				return m_avatarSelectView;
			}
            Util.GetResourceObject<AvatarSelectView>(ref m_avatarSelectView, "prefabs/View/Casino/AvatarSelectView", trans2dNGUI, Vector3.zero);
            m_avatarSelectView.transform.localScale = Vector3.one;
			m_avatarSelectView.Init(m_cam2dNGUI);
			return m_avatarSelectView;
		}
	}

	public TokenExchangePopup tokenExchangePopup
	{
		get {
			if (m_tokenExchangePopup != null) {
				return m_tokenExchangePopup;
			}
			Util.GetResourceObject<TokenExchangePopup>(ref m_tokenExchangePopup, "prefabs/View/Casino/TokenExchangePopup", trans2dNGUI, Vector3.zero);
            m_tokenExchangePopup.transform.localScale = Vector3.one;
			m_tokenExchangePopup.SetCamera(cam2dNGUI);
			return m_tokenExchangePopup;
		}
	}

	public bool IsOpenTokenExchangePopup()
	{
		if (m_tokenExchangePopup == null)
		{
			return false;
		}
		return m_tokenExchangePopup.isOpen;
	}

	/// <summary>
	/// isGet is set by SetGet after a successful reward purchase and cleared by ClearGet in
	/// closeGiftGetPopup. TokenExchangeTouchState checks it to hand input to GiftPopupTouchState.
	/// </summary>
	public bool IsGetTokenExchangePopup()
	{
		if (m_tokenExchangePopup == null)
		{
			return false;
		}
		return m_tokenExchangePopup.isGet;
	}

	public override OnlineCasinoMenu onlineCasinoMenu
	{
		get { return null; }
	}

	public TalkPlayer talkPlayer
	{
		get {
			if (m_talkPlayer != null) {
				return m_talkPlayer;
			}
			// Parented to the controller itself. Playing and hiding fade the shared mask in and
			// out.
			Util.GetResourceObject<TalkPlayer>(ref m_talkPlayer, "prefabs/View/Common/TalkPLayer", transform, Vector3.zero);

			m_talkPlayer.OnPlay = () => {
				m_mask.FadeIn();
			};

			m_talkPlayer.OnHide = () => {
				m_mask.FadeOut();
			};
			return m_talkPlayer;
		}
	}

	public bool IsPlayingTalkPlayer()
	{
		if (m_talkPlayer == null)
		{
			return false;
		}
		return m_talkPlayer.isPlaying;
	}

	protected void DestroyTalkPlayer()
	{
		Util.DestroyResourceObject<TalkPlayer>(ref m_talkPlayer, 0f);
	}

	public AvatarGetPopup avatarGetPopup
	{
		get {
			if (m_avatarGetPopup != null) {
				return m_avatarGetPopup;
			}
			// Parented to the controller. Opening and closing drive the same shared mask as the
			// talk player.
			Util.GetResourceObject<AvatarGetPopup>(ref m_avatarGetPopup, "prefabs/View/Resort/AvatarGetPopup", transform, Vector3.zero);
			m_avatarGetPopup.OnOpen = () => {
				m_mask.FadeIn();
			};
			m_avatarGetPopup.OnClose = () => {
				m_mask.FadeOut();
			};
			return m_avatarGetPopup;
		}
	}

	public bool IsOpenAvatarGetPopup()
	{
		if (m_avatarGetPopup == null)
		{
			return false;
		}
		return m_avatarGetPopup.isOpen;
	}

	public bool IsOpenFreeChatView()
	{
		if (m_freeChatView == null)
		{
			return false;
		}
		return m_freeChatView.isOpen;
	}

	public GameObject ObjResort
	{
		get {return m_objResort;}
	}

	public GameObject ObjChange
	{
		get {return m_objChange;}
	}

	public GameObject ExchangeButton
	{
		get {return m_exchangeButton;}
	}

	public override GameInformationView gameInformationView {
		get {
			// Created once at the casino information depth and set to lobby mode.
			// DefaultTouchEventState switches its active flag every frame.
			if (m_gameInformationView == null) {
				m_gameInformationView = GameInformationView.CreateGameInformation(transform, CustomCameraDepth.CasinoInformationViewDepth);
				m_gameInformationView.SetDisplayMode(GameInformationView.DisplayMode.Lobby);
			}
			return m_gameInformationView;
		}
	}

	/// <summary>
	/// Passed to achievement notifications as their callback. It always shows the trophy1 icon,
	/// does not use iconType or soundId, and then refreshes the present and achievement badges.
	/// </summary>
	public void GameInformationViewCallback(string message, GameInformationView.IconType iconType, int soundId = 0)
	{
		// これはこのクラス専用
		gameInformationView.AddAchievementMessage(message, GameInformationView.IconType.trophy1);
		CheckUserPresent();
		CheckClearAchievement();
	}

	public Queue<Action> popupQueue
	{
		get {return m_popupQueue;}
	}

	public void CheckUserPresent()
	{
		// The label is rewritten only when the count is positive. At zero the button is hidden, so
		// the old text never shows.
		int iUserPresentCount = Singleton<ServerDataManager>.I.presentCount;
		if (0 < iUserPresentCount) {
			m_PresentCountText.text = iUserPresentCount.ToString();
		}
		m_PresentButton.SetActive(0 < iUserPresentCount);
	}

	public UserPresentListView UserPresentListView
	{
		get {
			if (m_UserPresentListView == null) {
				// Built once per instance, offset by -100 on z. Its OnAccept handler refreshes the
				// present badge, user and gold. UserPresentListViewTouchEventState destroys the
				// view on exit; Unity then reports the field as null, so the next access builds a
				// new view with a fresh handler.
				Util.GetResourceObject<UserPresentListView>(ref m_UserPresentListView, "prefabs/View/Resort/UserPresentList", trans2dNGUI, Vector3.back * 100f);
				m_UserPresentListView.SetCamera(cam2dNGUI);
				m_UserPresentListView.OnAccept += () => {
					CheckUserPresent();
					userStatus.SetUser(Singleton<ServerDataManager>.I.user);
					userStatus.SetGold(Singleton<CasinoApp>.I.gold);
				};
			}
			return m_UserPresentListView;
		}
	}

	public AchievementNotification achievementNotification
	{
		get { return m_achievementNotification; }
	}

	// 達成済みのお知らせ数 //
	public void CheckClearAchievement() {
		// When the stored count is zero, local data is asked to create the entries and the count
		// is read again. Only a positive result shows the badge.
		int iClearAchievementCount = Singleton<LocalDataManager>.I.ClearAchievementCount();
		if(iClearAchievementCount == 0) {
			Singleton<LocalDataManager>.I.CreateClearAchievement();
			iClearAchievementCount = Singleton<LocalDataManager>.I.ClearAchievementCount();
		}
		if(0 < iClearAchievementCount) {
			m_clearAchievementText.text = iClearAchievementCount.ToString();
			m_objClearAchievement.SetActive(true);
		} else {
			m_objClearAchievement.SetActive(false);
		}
	}

	// リーグランキング関連.
	protected TouchEventState ShowLeagueRankingView()
	{
		// Creates a fresh view on each call and routes its ranking callback into the division
		// status view. The returned state destroys the view when it closes.
		m_leagueRankingView = LeagueRankingView.CreateLeagueRankingView(transform);
		m_leagueRankingView.rankingCallback = m_userDivisionStatusView.SetLeagueRanking;
		m_leagueRankingView.Show();

		return SimpleSingleton<LeagueRankingViewTouchEventState>.I;
	}

	// ミニゲームのリワードをもらった時の情報表示
	public void ShowRewardInfo(CasinoReward reward) {
		// Picks the popup by reward type. A building whose max-level avatar has a casino skill
		// uses the skill variant. Reward types not listed here show nothing.
		int iRewardId = reward.itemId;
		switch(reward.type) {
		case Reward.Type.Building:
				{
					Building building = Singleton<ServerDataManager>.I.GetBuilding(iRewardId);
					Avatar avatar = Singleton<ServerDataManager>.I.GetAvatar(building.maxLevelAvatarId);
					if(avatar.hasCasinoSkill) {
						skillBuildingInfoPopup.Show(iRewardId);
					} else {
						buildingInfoPopup.Show(iRewardId);
					}
				}
				break;
		case Reward.Type.Decoration:
			decorationInfoPopup.Show(iRewardId);
			break;
		case Reward.Type.PlaneFerry:
			planeFerryInfoPopup.ShowForUI(iRewardId);
			break;
		case Reward.Type.Bus:
			busInfoPopup.ShowForUI(iRewardId);
			break;
		case Reward.Type.Item:
			itemInfoPopup.Show(iRewardId);
			break;
		case Reward.Type.Avatar:
			avatarInfoPopup.Show(iRewardId);
			break;
		}
	}

	// 施設詳細表示.
	public BuildingInfoPopup buildingInfoPopup
	{
		get {
			if (m_buildingInfoPopup != null) {
				return m_buildingInfoPopup;
			}
			// Like the other info popups below, it is created on first use under the 2D NGUI root,
			// given the NGUI camera and reset to unit scale.
			Util.GetResourceObject<BuildingInfoPopup>(ref m_buildingInfoPopup, "prefabs/View/Common/BuildingInfoPopup", trans2dNGUI, Vector3.zero);
			m_buildingInfoPopup.Init(cam2dNGUI);
			m_buildingInfoPopup.transform.localScale = Vector3.one;
			return m_buildingInfoPopup;
		}
	}

	public bool IsOpenBuildingInfoPopup()
	{
		if (m_buildingInfoPopup == null)
		{
			return false;
		}
		return m_buildingInfoPopup.isOpen;
	}

	// スキル施設詳細表示.
	public SkillBuildingInfoPopup skillBuildingInfoPopup
	{
		get {
			if (m_skillBuildingInfoPopup != null) {
				return m_skillBuildingInfoPopup;
			}
			Util.GetResourceObject<SkillBuildingInfoPopup>(ref m_skillBuildingInfoPopup, "prefabs/View/Common/SkillBuildingInfoPopup", trans2dNGUI, Vector3.zero);
			m_skillBuildingInfoPopup.Init(cam2dNGUI);
			m_skillBuildingInfoPopup.transform.localScale = Vector3.one;
			return m_skillBuildingInfoPopup;
		}
	}

	public bool IsOpenSkillBuildingInfoPopup()
	{
		if (m_skillBuildingInfoPopup == null)
		{
			return false;
		}
		return m_skillBuildingInfoPopup.isOpen;
	}

	// リゾートの装飾.
	public DecorationInfoPopup decorationInfoPopup
	{
		get {
			if (m_decorationInfoPopup != null) {
				return m_decorationInfoPopup;
			}
			Util.GetResourceObject<DecorationInfoPopup>(ref m_decorationInfoPopup, "prefabs/View/Common/DecorationInfoPopup", trans2dNGUI, Vector3.zero);
			m_decorationInfoPopup.Init(cam2dNGUI);
			m_decorationInfoPopup.transform.localScale = Vector3.one;
			return m_decorationInfoPopup;
		}
	}

	public bool IsOpenDecorationInfoPopup()
	{
		if (m_decorationInfoPopup == null)
		{
			return false;
		}
		return m_decorationInfoPopup.isOpen;
	}

	// バス関連 //
	public BusInfoPopup busInfoPopup
	{
		get {
			if (m_busInfoPopup != null) {
				return m_busInfoPopup;
			}
			Util.GetResourceObject<BusInfoPopup>(ref m_busInfoPopup, "prefabs/View/Resort/BusInfoPopup", trans2dNGUI, Vector3.zero);
			m_busInfoPopup.Init(cam2dNGUI);
			m_busInfoPopup.transform.localScale = Vector3.one;
			return m_busInfoPopup;
		}
	}

	public bool IsOpenBusInfoPopup()
	{
		if (m_busInfoPopup == null)
		{
			return false;
		}
		return m_busInfoPopup.isOpen;
	}

	// アイテム
	public ItemInfoPopup itemInfoPopup
	{
		get {
			if (m_itemInfoPopup != null) {
				return m_itemInfoPopup;
			}
			Util.GetResourceObject<ItemInfoPopup>(ref m_itemInfoPopup, "prefabs/View/Common/ItemInfoPopup", trans2dNGUI, Vector3.zero);
			m_itemInfoPopup.Init(cam2dNGUI);
			m_itemInfoPopup.transform.localScale = Vector3.one;
			return m_itemInfoPopup;
		}
	}

	public bool IsOpenItemInfoPopup()
	{
		if (m_itemInfoPopup == null)
		{
			return false;
		}
		return m_itemInfoPopup.isOpen;
	}

	// 飛行機 //
	public PlaneFerryInfoPopup planeFerryInfoPopup
	{
		get {
			if (m_planeFerryInfoPopup != null) {
				return m_planeFerryInfoPopup;
			}
			Util.GetResourceObject<PlaneFerryInfoPopup>(ref m_planeFerryInfoPopup, "prefabs/View/Resort/PlaneFerryInfoPopup", trans2dNGUI, Vector3.zero);
			m_planeFerryInfoPopup.Init(cam2dNGUI);
			m_planeFerryInfoPopup.transform.localScale = Vector3.one;
			return m_planeFerryInfoPopup;
		}
	}

	// アバター
	public AvatarInfoPopup avatarInfoPopup
	{
		get {
			if (m_avatarInfoPopup != null) {
				return m_avatarInfoPopup;
			}
			Util.GetResourceObject<AvatarInfoPopup>(ref m_avatarInfoPopup, "prefabs/View/Common/AvatarInfoPopup", trans2dNGUI, Vector3.zero);
			m_avatarInfoPopup.Init(cam2dNGUI);
			m_avatarInfoPopup.transform.localScale = Vector3.one;
			return m_avatarInfoPopup;
		}
	}

	public bool IsOpenAvatarInfoPopup()
	{
		if (m_avatarInfoPopup == null)
		{
			return false;
		}
		return m_avatarInfoPopup.isOpen;
	}

	protected override bool IsLoadRequestCasinoBg() {
		return true;
	}

	protected override bool IsLoadJingleOnlineGame() {
		return false;
	}

	public bool IsOpenPlaneFerryInfoPopup()
	{
		if (m_planeFerryInfoPopup == null)
		{
			return false;
		}
		return m_planeFerryInfoPopup.isOpen;
	}

	// 情報表示を閉じる.
	public void CloseRewardInfoPopupView()
	{
		// Closes whichever info popups are open. The IsOpen checks read fields, so popups that
		// were never shown are not created just to be closed.
		if( IsOpenBuildingInfoPopup() )
		{
			buildingInfoPopup.Close();
		}
		if( IsOpenSkillBuildingInfoPopup() )
		{
			skillBuildingInfoPopup.Close();
		}
		if( IsOpenDecorationInfoPopup() )
		{
			decorationInfoPopup.Close();
		}
		if( IsOpenBusInfoPopup() )
		{
			busInfoPopup.Close();
		}
		if( IsOpenItemInfoPopup() )
		{
			itemInfoPopup.Close();
		}
		if( IsOpenPlaneFerryInfoPopup() )
		{
			planeFerryInfoPopup.Close();
		}
		if( IsOpenAvatarInfoPopup() )
		{
			avatarInfoPopup.Close();
		}
	}

	// 情報表示が開いているかどうか.
    public bool IsOpenRewardInfoPopup()
	{
		// True if any info popup is open. TokenExchangeTouchState uses this to hand input to
		// ShowRewardInfoPopUpTouchEventState.
		if( m_buildingInfoPopup != null && IsOpenBuildingInfoPopup() )
		{
			return true;
		}
		if( m_skillBuildingInfoPopup != null && IsOpenSkillBuildingInfoPopup() )
		{
			return true;
		}
		if( m_decorationInfoPopup != null && IsOpenDecorationInfoPopup() )
		{
			return true;
		}
		if( m_busInfoPopup != null && IsOpenBusInfoPopup() )
		{
			return true;
		}
		if( m_itemInfoPopup != null && IsOpenItemInfoPopup() )
		{
			return true;
		}
		if( m_planeFerryInfoPopup != null && IsOpenPlaneFerryInfoPopup() )
		{
			return true;
		}
		if( m_avatarInfoPopup != null && IsOpenAvatarInfoPopup() )
		{
			return true;
		}
		return false;
	}

	// コイン、ダイヤ獲得ポップアップ.
	public GameObject RewardUnlockPopupObj
	{
		// Every read destroys the previous popup object, loads a new one and clears
		// m_rewardUnlockPopup, so callers should read it once per popup and keep the result.
		// Unity's Destroy takes effect at the end of the frame.
		get {
			if (m_rewardUnlockPopupObj != null)
			{
				Destroy(m_rewardUnlockPopupObj);
				m_rewardUnlockPopupObj = null;
			}
			m_rewardUnlockPopup = null;
			Util.GetResourceGameObject(ref m_rewardUnlockPopupObj, "Prefabs/View/Casino/RewardUnlockPopup", m_trans2dNGUI);
			m_rewardUnlockPopupObj.transform.localScale = Vector3.one;
			return m_rewardUnlockPopupObj;
		}
	}

	// 進行ルール選択ビュー.
	public DaifugoRuleSelectView daifugoRuleSelectView
	{
		get {
			if (m_daifugoRuleSelectView != null) {
				return m_daifugoRuleSelectView;
			}
			// Created on demand. While it reports isOpen, the controller's HandleTouchEvent gives
			// it all input ahead of the current state.
			Util.GetResourceObject<DaifugoRuleSelectView>(ref m_daifugoRuleSelectView, "prefabs/View/Casino/DaifugoRuleSelectView", m_trans2dNGUI, Vector3.zero);
			m_daifugoRuleSelectView.Init(m_cam2dNGUI);
			return m_daifugoRuleSelectView;
		}
	}

	// 進行ルール選択ビューが開いているかどうか.
	public bool IsOpenDaifugoRuleSelectView()
	{
		if (m_daifugoRuleSelectView == null)
		{
			return false;
		}
		return m_daifugoRuleSelectView.isOpen;
	}

	protected void DestroyDaifugoRuleSelectView()
	{
		Util.DestroyResourceObject<DaifugoRuleSelectView>(ref m_daifugoRuleSelectView, 0f);
	}

	/*----------------
	 * NEW数表示
	 * ---------------*/
	protected void RefreshNewAvatarCount()
	{
		// Counts avatars in the shown set that the user owns and that are not yet marked as seen.
		// Example: five ids, three acquired, one of those already seen, gives a badge of 2. Awake
		// seeds the seen set with every acquired avatar when it is empty, so a first run shows no
		// badge.
		HashSet<int> avatarIds = null;
		AvatarSelectView.GetShowAvatarIds(out avatarIds);

		int iNewAvatarCount = 0;
		foreach (int iAvatarId in avatarIds)
		{
			//未獲得は除外する
			if (!Singleton<ServerDataManager>.I.IsAcquiredUserAvatar(iAvatarId))
			{
				continue;
			}

			//取得済みでも、確認済みなら除外する
			if (Singleton<LocalDataManager>.I.ContainsShowedAvatar(iAvatarId))
			{
				continue;
			}
			iNewAvatarCount++;
		}

		if(iNewAvatarCount == 0)
		{
			m_objNewAvatarCount.SetActive(false);
		}
		else
		{
			m_newAvatarCountLabel.text = iNewAvatarCount.ToString();
			m_objNewAvatarCount.SetActive(true);
		}
	}

	private IEnumerator closeGiftGetPopup()
	{
		// GiftPopupTouchState starts this once, after the gift popup reports closed. It waits half
		// a second, destroys the popup, clears the token popup's get flag so
		// TokenExchangeTouchState stops redirecting, and moves input back to
		// TokenExchangeTouchState. A gift-close tutorial, if triggered, opens after its own delay.
		yield return new WaitForSeconds(0.5f);
		Destroy(m_giftGetPopupObj);
		m_giftGetPopupObj = null;
		m_tokenExchangePopup.ClearGet();
		SetNextTouchEventState(SimpleSingleton<TokenExchangeTouchState>.I);

		float waitTime;
		TutorialId id = Singleton<TutorialManager>.I.IsTriggerGiftClose(out waitTime);
		if (id != TutorialId.None) {
			Util.SetTimeOut(waitTime, () => {
				Singleton<TutorialManager>.I.Open(id);
			});
		}
	}

	#region ピント操作
	/// <summary>
	/// Turns on depth of field and hides the 3D UI camera while it is on. DeactiveDoF reverses
	/// both, so states that open and close views call the two as a pair.
	/// </summary>
	public void ActiveDoF(bool fadeEnabled = false)
	{
		Singleton<PostEffectManager>.I.ActiveDoF(fadeEnabled, false);
		
		//カメラマスク消す
		m_camera3dUI.gameObject.SetActive(false);
	}

	public void DeactiveDoF()
	{
		Singleton<PostEffectManager>.I.DeactiveDoF(null);

		//カメラマスク出す
		m_camera3dUI.gameObject.SetActive(true);
	}
	#endregion ピント操作

	#region unityによってアワワされる系
	protected override void Awake()
	{
		// Adds the player touch handler and loads the casino camera under the 3D root before
		// anything uses them. Reading userStatus here creates the status view early.
		base.Awake();
		m_playerHandleTouchEvent = this.gameObject.AddComponent<PlayerHandleTouchEvent>();
		Util.GetResourceObject<CasinoCamera>(ref m_casinoCamera, "Prefabs/Casino/CasinoCamera", m_trans3d);

		userStatus.SetCamera(m_cam2dNGUI);
		m_trans2d.gameObject.SetActive(false);

		// すでに見たアバターがない場合はセットしておく
		if (Singleton<LocalDataManager>.I.showedAvatars.Count == 0)
		{
			// Runs only when the seen set is empty. Every avatar already acquired is marked as
			// seen, so RefreshNewAvatarCount counts only avatars gained later.
			foreach (var userAvatar in Singleton<ServerDataManager>.I.userAvatars)
			{
				if (!userAvatar.isAcquired)
				{
					continue;
				}
				var avatar = Singleton<ServerDataManager>.I.GetAvatar(userAvatar.avatarId);
				Singleton<LocalDataManager>.I.AddShowedAvatar(avatar.id);
			}
		}
	}

	protected override void OnDestroy()
	{
		// Drops the prefab references and clears the item lists without destroying their objects.
		// Depth of field is switched off only if the post-effect manager instance still exists.
		base.OnDestroy();

		m_prefabGameListItemView = null;
		if (m_objGameListItemViews != null)
		{
			m_objGameListItemViews.Clear();
		}
		m_prefabRateListItemView = null;
		if (m_objRateListItemViews != null)
		{
			m_objRateListItemViews.Clear();
		}

		if (Singleton<PostEffectManager>.HasInstance())
		{
			Singleton<PostEffectManager>.I.DeactiveDoF(null);
		}
	}
	#endregion unityによってアワワされる系

	protected override bool IsLoaded()
	{
		return base.IsLoaded();
	}

	public void InitPlayer()
	{
		// Safe to call more than once. With no avatar chosen it returns without setting
		// m_initPlayer, so a later call after avatar selection still builds the player.
		if (m_initPlayer)
		{
			return;
		}
		if (Singleton<ServerDataManager>.I.user.avatarId == 0)
		{
			return;
		}
		m_initPlayer = true;
		// The player view loads its model asynchronously. The animator is added in the completion
		// callback, not here.
		m_casinoPlayerView.InitAsync(OnlineGame.Type.None, m_camera3dUI, m_casinoCamera.rayCamera, Singleton<ServerDataManager>.I.GetAvatarModelId(Singleton<ServerDataManager>.I.user.avatarId), 0f, (CasinoPlayerView instantiatedObj) => {
			instantiatedObj.AddAnimator();
		});
		m_casinoPlayerView.SetPlayerName(Singleton<ServerDataManager>.I.user.name);
		m_casinoPlayerView.SetPlayerNameActive(true);
		m_casinoPlayerView.gameObject.name = "CasinoPlayerView";

		// バーチャルスティックとの連結初期化
		float scale = 0.66f;
		// The stick is built hidden and inactive; DefaultTouchEventState activates it.
		Util.GetResourceObject<VirtualStick>(ref m_virtualStick, "Prefabs/Common/VirtualJoyStick", trans2dNGUI, Vector3.zero);
		m_virtualStick.transform.localScale = new Vector3(scale, scale, scale);
		m_virtualStick.SetPuniconSpriteColor(0, Color.gray);
		m_virtualStick.SetPuniconSpriteColor(1, Color.gray);
		m_virtualStick.SetVirtualStickDisp(false);
		m_virtualStick.gameObject.SetActive(false);

		var rootView = trans2dNGUI.GetComponent<UIRoot>();
		var manualH = rootView.manualHeight / scale;

		// The stick is scaled by 0.66, so its manual size is the root's virtual height divided by
		// 0.66, with width at the screen's aspect ratio. Example: manualHeight 640 on a 1920x1080
		// screen gives height 969 and width 1723 after truncation.
		m_virtualStick.SetManualSize((int)((float)Screen.width * (manualH / (float)Screen.height)),
		                             (int)manualH);
		// Links the stick, player view and camera so PlayerHandleTouchEvent can move the player.
		// Its ready flag gates DefaultTouchEventState.
		m_playerHandleTouchEvent.Init(m_virtualStick, m_casinoPlayerView, m_casinoCamera.gameObject);
	}

	public void PlayTitle()
	{
		InitPlayer();
		if (m_bPlayTitle)
		{
			m_objTitle.gameObject.SetActive(true);
			Util.PlayAnimation(m_objTitle.animation, null);
		}
	}

	// TitleStateからPlayTitleを呼ぶためにラップ.
	public void StartTitlePlay()
	{
		// Used after avatar selection when no tutorial takes over: focus returns, the title plays
		// and the menus slide in.
		DeactiveDoF();
		PlayTitle();	
		
		ShowMenu();
	}

	protected override void ConnectWebSocket(bool isReconnect = false)
	{
		// On a fresh connect with no open socket, the stored connection info is reset first. The
		// base call always receives false, so a reconnect and a first connect differ only in that
		// reset.
		if(isReconnect == false && !Singleton<WebSocketManager>.I.IsOpened()) {
			Singleton<WebSocketManager>.I.ResetConnectionInfo();
		}
		base.ConnectWebSocket(false);
	}

	public override void OnDisconnected()
	{
		// Only marks that a reconnect is wanted. The reconnect itself happens in OnClosed, after
		// the base close handling.
		m_isWebSocketReconnect = true;
	}

	public override void OnClosed(WebSocket web, UInt16 code, string msg)
	{
		base.OnClosed(web, code, msg);
		// Reconnects once per disconnect; the flag is cleared after the call.
		if(m_isWebSocketReconnect) {
			// 再接続
			ConnectWebSocket(true);
			m_isWebSocketReconnect = false;
		}
	}

	public void ShowMenu()
	{
		// The left and right menus slide in on every call. The bottom menu, resort and change
		// buttons slide in only when the menus were marked closed. ForceMenuOn runs only once the
		// tutorial end step is recorded.
		iTween.MoveTo(m_leftMenu, iTween.Hash("x", 0f, "time", 0.3f, "easetype", iTween.EaseType.linear, "islocal", true));
		iTween.MoveTo(m_rightMenu, iTween.Hash("x", 0f, "time", 0.4f, "easetype", iTween.EaseType.linear, "islocal", true));
		
		if (Singleton<ServerDataManager>.I.ExistUserTutorial((int)Singleton<TutorialManager>.I.GetEndTutorialId())) {
			menu.ForceMenuOn();
		}
		
		//滑る動作中は下部メニューは出さない
		if(m_isMenuOpen) { return; }
		
		m_isMenuOpen = true;
		iTween.MoveTo(m_bottomMenu, iTween.Hash("y", 0f, "time", 0.3f, "easetype", iTween.EaseType.linear, "islocal", true));
		iTween.MoveTo(m_objResort, iTween.Hash("x", 0f, "time", 0.3f, "easetype", iTween.EaseType.linear, "islocal", true));
		iTween.MoveTo(m_objChange, iTween.Hash("x", 0f, "time", 0.3f, "easetype", iTween.EaseType.linear, "islocal", true));
	}

	public void HideMenu()
	{
		// Does nothing if the menus are already hidden. Otherwise it slides every menu off screen
		// (left, resort and change to -400 on x, bottom to -200 on y, right to +700 on x) and
		// forces the menu panel off.
		if(!m_isMenuOpen) { return; }
		m_isMenuOpen = false;
		iTween.MoveTo(m_leftMenu, iTween.Hash("x", -400f, "time", 0.3f, "easetype", iTween.EaseType.linear, "islocal", true));
		iTween.MoveTo(m_bottomMenu, iTween.Hash("y", -200f, "time", 0.3f, "easetype", iTween.EaseType.linear, "islocal", true));
		iTween.MoveTo(m_rightMenu, iTween.Hash("x", 700f, "time", 0.4f, "easetype", iTween.EaseType.linear, "islocal", true));
		iTween.MoveTo(m_objResort, iTween.Hash("x", -400f, "time", 0.3f, "easetype", iTween.EaseType.linear, "islocal", true));
		iTween.MoveTo(m_objChange, iTween.Hash("x", -400f, "time", 0.3f, "easetype", iTween.EaseType.linear, "islocal", true));

		menu.ForceMenuOff();
	}

	public void SendCreateUserCasinoReward(CasinoReward casinoReward, TokenExchangePopup popup, Action callback = null)
	{
		// Buys a token reward using the popup's cost and count. On success the callback runs
		// first, then user data is refreshed and new buildings, decorations, buses and plane
		// ferries are flagged as new locally. The gift popup is then built and the token list
		// refreshed, and closing the popup with SetGet lets TokenExchangeTouchState move to
		// GiftPopupTouchState. On failure the callback runs and the popup closes.
		var postParams = new string[] {
			"casinoRewardId", casinoReward.id.ToString(),
			"cost", popup.buyCost.ToString(),
			"count", popup.buyCount.ToString(),
		};

		Singleton<NetworkManager>.I.Post(
			"/ajax/casinoreward/create", postParams, null, (dic) => {
				if (callback != null)
				{
					callback();
				}
				User user = Singleton<ServerDataManager>.I.ParseUser(dic);
				if (user != null)
				{
					userStatus.SetUser(user);
				}

				var buildings = Singleton<ServerDataManager>.I.ParseBuildings(dic);
				foreach (var building in buildings)
				{
					Singleton<LocalDataManager>.I.AddNewBuildingList(building.id, building.id.ToString());
				}

				var avatars = Singleton<ServerDataManager>.I.ParseCasinoReward(dic);

				var decorations = Singleton<CasinoApp>.I.ParseDecorations(dic);
				foreach (var decoration in decorations)
				{
					Singleton<LocalDataManager>.I.AddNewDecorationList(decoration.id, decoration.id.ToString());
				}

				var userBuses = Singleton<ServerDataManager>.I.ParseUserBuses(dic);
				foreach (var userBus in userBuses)
				{
					Singleton<LocalDataManager>.I.AddNewBusList(userBus.busId, userBus.busId.ToString());
				}

				var userPlaneFerries = Singleton<ServerDataManager>.I.ParseUserPlaneFerries(dic);
				foreach (var userPlaneFerry in userPlaneFerries)
				{
					Singleton<LocalDataManager>.I.AddNewPlaneFerryList(userPlaneFerry.planeFerryId, userPlaneFerry.planeFerryId.ToString());
				}
				// Plane ferries in the server data's reward list are flagged too, besides those
				// parsed from this response.
				foreach (var userPlaneFerry in Singleton<ServerDataManager>.I.userPlaneFerriesReward)
				{
					Singleton<LocalDataManager>.I.AddNewPlaneFerryList(userPlaneFerry.planeFerryId, userPlaneFerry.planeFerryId.ToString());
				}
				
				Singleton<CasinoApp>.I.ParseUserItems(dic);
				var avatar = Singleton<ServerDataManager>.I.ParseUserAvatar(dic);

				// ギフト獲得ポップアップ表示
				Util.GetResourceGameObject(ref m_giftGetPopupObj, "Prefabs/View/Casino/GiftGetPopup", this.transform);
				// The gift popup is parented to the controller and kept in m_giftGetPopup for
				// GiftPopupTouchState.
				m_giftGetPopup = m_giftGetPopupObj.GetComponent<GiftGetPopup>();
				m_giftGetPopup.Init(casinoReward);

				m_tokenExchangeView.RefreshList(false);
				popup.Close();
				popup.SetGet();
			}, (error, dic) => {
				if (callback != null)
				{
					callback();
				}
				popup.Close();
			}, NetworkManager.RequestOptions.NONE, 1.0f);
	}

	public void SendAddChip(int addChip, int exchangeRate)
	{
		// Exchanges for chips at the given rate. On success the status view updates and the
		// exchange animation restarts. If the server returns totalExChip, that running total feeds
		// the achievement check. On failure CloseExchangePopupView runs, which is empty at this
		// level.
		string[] post_params = new string[] {
			"addChip", addChip.ToString(),
			"rate", exchangeRate.ToString()
		};
		
		Singleton<NetworkManager>.I.Post(
			"/ajax/user/addchip", post_params, null, (dic) => {
				User user = Singleton<ServerDataManager>.I.ParseUser(dic);
				if (user != null)
				{
					userStatus.SetUser(user);
				}
				
				m_exchangePopupView.SetStartPosition();
				StartCoroutine(m_exchangePopupView.SetAnimExchangeSubmit());
				
				if(dic.ContainsKey("totalExChip")) {
					m_achievementNotification.SendNotifyAchievement(60, Util.ParseInt(dic, "totalExChip", 0), m_popupQueue, GameInformationViewCallback);
				}
			}, (error, dic) => {
				CloseExchangePopupView();
			}, NetworkManager.RequestOptions.NONE, 1.0f);
	}

	// 下部メニューの位置をイベントの有無に合わせる
	protected void setBottomMenuPosition()
	{
		// With an event and the tutorial done, the normal and event buttons sit 170 on either side
		// of centre, both shifted 140 right when the change button is shown. Example: an active
		// change button puts normal at 310 and event at -30. Otherwise the normal button is
		// centred and the event button hidden.
		if (m_hasEvent && Singleton<TutorialManager>.I.IsEndTutorial()) {
			float posX = m_objChange.activeSelf ? 140f : 0f;
			m_bottomMenuNormal.transform.localPosition = new Vector3(170f + posX, 0, 0);
			if (m_bottomMenuEvent != null) {
				m_bottomMenuEvent.SetActive(true);
				m_bottomMenuEvent.transform.localPosition = new Vector3(-170f + posX, 0, 0);
			}
		} else {
			m_bottomMenuNormal.transform.localPosition = new Vector3(0, 0, 0);
			if (m_bottomMenuEvent != null) {
				m_bottomMenuEvent.SetActive(false);
			}
		}
	}

	protected void CacheOnlineGameMenu()
	{
		// Rebuilds every game cache from the server list, keeping only games whose VIP flag
		// matches the current controller. Games with an event room go to the event caches and the
		// rest to the normal ones. The list caches keep the first game per type, while the set
		// caches keep every game of a type in server order. Example: non-VIP Slot A, Slot B and
		// Roulette give m_games [Slot A, Roulette] and m_gameSets[Slot] [A, B].
		ControllerName controllerName = Singleton<CasinoApp>.I.currentControllerName;
		bool isVIPGame = controllerName == ControllerName.OnlineVipRoom;

		// キャッシュクリア
		m_games.Clear();
		m_gameSets.Clear();
		m_events.Clear();
		m_eventSets.Clear();
		m_friendGames.Clear();
		m_hasEvent = false;

		if (Singleton<ServerDataManager>.I.onlineGameList != null)
		{
			OnlineGame onlineGameMenu;
			foreach (OnlineGame online_game in Singleton<ServerDataManager>.I.onlineGameList)
			{
				onlineGameMenu = online_game;
				if (onlineGameMenu.isVip != isVIPGame)
				{
					continue;
				}

				if (!onlineGameMenu.HasEventRoom())
				{
					// 重複を削除
					if (!m_games.Any(x => x.type == onlineGameMenu.type))
					{
						m_games.Add(onlineGameMenu);
					}
					if (!m_gameSets.ContainsKey(onlineGameMenu.type))
					{
						m_gameSets.Add(onlineGameMenu.type, new List<OnlineGame>());
					}
					m_gameSets[onlineGameMenu.type].Add(onlineGameMenu);
				}
				else
				{
					// 重複を削除
					if (!m_events.Any(x => x.type == onlineGameMenu.type))
					{
						m_events.Add(onlineGameMenu);
					}
					if (!m_eventSets.ContainsKey(onlineGameMenu.type))
					{
						m_eventSets.Add(onlineGameMenu.type, new List<OnlineGame>());
					}
					m_eventSets[onlineGameMenu.type].Add(onlineGameMenu);
					m_hasEvent = true;
				}

				// Friend rooms are collected from both normal and event games, one entry per game.
				if (onlineGameMenu.HasFriendRoom())
				{
					m_friendGames.Add(onlineGameMenu);
				}
			}
		}

		// The bottom menu layout depends on the m_hasEvent value just computed.
		setBottomMenuPosition();
	}

	public void TapGameListButton(bool isEvent, OnlineGame.Type selectType = OnlineGame.Type.None)
	{
		// The caches are refreshed before drawing, so the wheel reflects the latest server list.
		// If selectType is set and present on the wheel, it becomes the centred item.
		CacheOnlineGameMenu();
		Singleton<SoundManager>.I.PlaySound(SoundId.ClickGame, false, false, 1f);
		ShowGameList(OnlineGame.Type.None, selectType, isEvent);
	}

	public TouchEventState BootGame(bool isEvent, OnlineGame.Type iGameType, int iGameRate = 1, bool bForce = false)
	{
		// Starts a game directly or opens its rate wheel. It returns null when the game was
		// switched to or could not be found, and RateListTouchEventState when the rate wheel
		// opened. iGameRate is 1-based into the type's set. A type with one rate boots at once;
		// with several, it boots only when bForce is set and the user's level reaches that rate's
		// unlockLevel. FriendRoom always opens the rate wheel. Example: Roulette with three rates,
		// iGameRate 2 and bForce false opens the rate wheel centred on index 1.
		if (iGameType != OnlineGame.Type.FriendRoom)
		{
			if(!isEvent && !m_gameSets.ContainsKey(iGameType) || isEvent && !m_eventSets.ContainsKey(iGameType)) 
			{
				return null;
			}
		}

		// The wheel is rebuilt with all types, so the item index matches the one ShowRateList
		// reads.
		ClearGameListItems();
		DrawGameList(OnlineGame.Type.None, isEvent);

		// The view index is stored, not the cache index, because a FriendRoom item may come first.
		int gameIndex = m_objGameListItemViews.FindIndex( x => x.Type == iGameType);
		if( gameIndex < 0 )
		{
			return null;
		}

		m_currentGameListIndex = gameIndex;

		OnlineGame og = m_objGameListItemViews[gameIndex].OnlineGame;

		bool enable = false;
		if (iGameType != OnlineGame.Type.FriendRoom)
		{
			if((!isEvent && m_gameSets[iGameType].Count != 1) 
			|| (isEvent && m_eventSets[iGameType].Count != 1)) 
			{
				// iGameRate must be between 1 and the set size, or the indexer throws.
				og = (!isEvent) ? m_gameSets[iGameType][iGameRate - 1] : m_eventSets[iGameType][iGameRate - 1];
				if (bForce && Singleton<ServerDataManager>.I.user.level >= og.unlockLevel)
				{
					enable = true;
				}
			} 
			else 
			{
				enable = true;
			}
		} 
		else 
		{
			enable = true;
		}

		// Only a non-friend game with enable set switches controllers. Everything else opens the
		// rate wheel centred on iGameRate - 1.
		if (iGameType != OnlineGame.Type.FriendRoom && enable)
		{
			SwitchOnlineGameController(og, 0, null);
			return null;
		}
		else
		{
			ShowRateList(isEvent, (iGameRate - 1));
			return SimpleSingleton<RateListTouchEventState>.I;
		}
	}
	
	private void ClearGameListItems()
	{
		// Destroys every wheel item object. DrawGameList only appends, so callers clear the wheel
		// first.
		foreach (OnlineGameListItemViewV2 item in m_objGameListItemViews)
		{
			Destroy(item.gameObject);
		}
		m_objGameListItemViews.Clear();
	}

	protected virtual void DrawGameList(OnlineGame.Type type = OnlineGame.Type.None, bool isEvent = false)
	{
		// Appends one item per cached type that matches type (None means all types) and the
		// current VIP kind, numbering items from 0 and setting m_gameCount.
		ControllerName controllerName = Singleton<CasinoApp>.I.currentControllerName;
		bool isVIPGame = controllerName == ControllerName.OnlineVipRoom;

		m_gameCount = 0;
		if (!isEvent) {
			var matches = m_games.Where(x => (type == OnlineGame.Type.None || type == x.type) && x.isVip == isVIPGame);
			if (matches != null) {
				// A FriendRoom item goes first only on the full list, after the tutorial, when the
				// user may enter friend rooms and some listed type has a friend game. It then
				// shifts every game item up by one.
				if ((type == OnlineGame.Type.None) && Singleton<TutorialManager>.I.IsEndTutorial() && Singleton<ServerDataManager>.I.CanEnterFriendRoom(null)) {
					if (matches.Any(x => m_friendGames.Any(y => y.type == x.type))) {
						OnlineGameListItemViewV2 fri = CreateOnlineGameListItemView(m_gameCount);
						fri.Init((int)m_gameCount, OnlineGame.Type.FriendRoom, m_camera2d, false, false);
						m_objGameListItemViews.Add(fri);
						m_gameCount++;
					}
				}
				foreach (OnlineGame onlineGameTemporary in matches) {
					// m_gameSets has an entry for every type in m_games, because
					// CacheOnlineGameMenu fills both together.
					List<OnlineGame> matchesSets = m_gameSets[onlineGameTemporary.type];
					OnlineGameListItemViewV2 onlineGameListItemView = CreateOnlineGameListItemView(m_gameCount);
					onlineGameListItemView.Init((int)m_gameCount, onlineGameTemporary, matchesSets, m_camera2d);
					m_objGameListItemViews.Add(onlineGameListItemView);
					m_gameCount++;
				}
			}
		} else {
			var matches = m_events.Where(x => (type == OnlineGame.Type.None || type == x.type) && x.isVip == isVIPGame);
			if (matches != null) {
				foreach (OnlineGame onlineGameTemporary in matches) {
					List<OnlineGame> matchesSets = m_eventSets[onlineGameTemporary.type];
					OnlineGameListItemViewV2 onlineGameListItemView = CreateOnlineGameListItemView(m_gameCount);
					onlineGameListItemView.Init((int)m_gameCount, onlineGameTemporary, matchesSets, m_camera2d);
					m_objGameListItemViews.Add(onlineGameListItemView);
					m_gameCount++;
				}
			}
		}
	}

	private OnlineGameListItemViewV2 CreateOnlineGameListItemView(int index)
	{
		// Item i is rotated by -i * m_rotOffset under the wheel root, so rotating the root by +i *
		// m_rotOffset brings item i to angle 0. Example: index 3 sits at -15 degrees.
		OnlineGameListItemViewV2 onlineGameListItemView = (OnlineGameListItemViewV2)Instantiate(m_prefabGameListItemView);
		onlineGameListItemView.transform.parent = m_transGameListItems;
		onlineGameListItemView.transform.localScale = Vector3.one;
		onlineGameListItemView.transform.localPosition = Vector3.zero;
		onlineGameListItemView.transform.localEulerAngles = new Vector3(0f, 0f, -(m_rotOffset * index));
		return onlineGameListItemView;
	}

	private void ShowGameList(OnlineGame.Type type = OnlineGame.Type.None, OnlineGame.Type selectType = OnlineGame.Type.None, bool isEvent = false)
	{
		// Stops a pending hide so its delayed deactivate cannot hide the list being shown.
		if (m_GameListCoroutine != null)
		{
			StopCoroutine(m_GameListCoroutine);
			m_GameListCoroutine = null;
		}

		ClearGameListItems();

		// With no events, an error popup shows and the state stays unchanged.
		if (isEvent && (m_events.Count <= 0)) {
			Singleton<CommonUIManager>.I.ShowPopup(Singleton<ServerDataManager>.I.OnlineGameMenuEventErrorMessage, null);
			return;
		}

		DrawGameList(type, isEvent);

		// The default centre is the middle of the cached list; for example, 5 games give index 2.
		// This counts m_games rather than the drawn items, so a FriendRoom item shifts which game
		// is centred. selectType, and then the most recent play history entry, override this
		// default when found on the wheel.
		int iIndex = (!isEvent) ? ((m_games.Count - 1) / 2) : ((m_events.Count - 1) / 2);

		int iNewIndex = -1;
		if (selectType != OnlineGame.Type.None)
		{
			iNewIndex = m_objGameListItemViews.FindIndex(x => x.Type == selectType);
		}
		if (iNewIndex == -1 && 0 < Singleton<LocalDataManager>.I.casinoPlayHistories.Count)
		{
			iNewIndex = m_objGameListItemViews.FindIndex(x => x.Type == Singleton<LocalDataManager>.I.casinoPlayHistories[0]);
		}
		if (0 <= iNewIndex)
		{
			iIndex = iNewIndex;
		}
		// Cancels inertia left over from an earlier wheel.
		m_slideSpeed = 0f;
		m_currentGameListIndex = iIndex;
		SetGameListItemAngles(iIndex);
		
		// ここでメニューを閉じないと表示してしまう
		menu.MenuClose();

		m_transOnlineGameListEffect.gameObject.SetActive(true);
		m_transGameList.gameObject.SetActive(true);

		m_animatorGameList.SetTrigger("GameListShow");

		m_gameListTipsText.renderCamera = m_camera2d; // UI表示.
		m_gameListTipsText.text = Util.GetString("GAME_LIST_TIPS1");

		ActiveDoF(true);
		casinoCamera.Stop();
		SetNextTouchEventState(SimpleSingleton<GameListTouchEventState>.I);
	}

	public int currentGameListIndex
	{
		get { return m_currentGameListIndex;}
	}
	public void SelectGame(int index)
	{
		m_targetGameListIndex = index;
	}

	private void StartSlideGameList(Vector3 screenPoint)
	{
		// Called on every press in the game list state. The touch angle around the wheel pivot is
		// Atan2 in radians times 57.29578 to give degrees, minus 90 so a point straight above the
		// pivot reads 0. The difference to the current rotation is stored so the wheel does not
		// jump.
		m_isSlidingGameList = true;

		float z = m_transGameListItems.localEulerAngles.z;

		Camera cam = m_camera2d; // UI表示.
		Vector3 worldPoint = cam.ScreenToWorldPoint(screenPoint);
		Vector3 v = worldPoint - m_transGameListItems.position;
		float z2 = Mathf.Atan2(v.y, v.x) * 57.29578f - 90f;
		m_diffRotateZ = z - z2;
	}

	private void MoveSlideGameList(Vector3 screenPoint)
	{
		// Sets the rotation to the finger's angle plus the stored offset, and enables the cursor
		// sound because this movement is user-driven.
		if (!m_isSlidingGameList)
		{
			return;
		}

		Camera cam = m_camera2d;
		Vector3 worldPoint = cam.ScreenToWorldPoint(screenPoint);
		Vector3 v = worldPoint - m_transGameListItems.position;
		float z = Mathf.Atan2(v.y, v.x) * 57.29578f - 90f;
		m_transGameListItems.localEulerAngles = Vector3.forward * (z + m_diffRotateZ);
		
		m_enableGameSelectSound = true;
		UpdateCurrentGameListIndex();
	}

	protected void UpdateCurrentGameListIndex()
	{
		// Maps the wheel rotation to the nearest item. Angles above 180 become negative, then the
		// angle is divided by m_rotOffset and rounded half up. Example: 12 degrees gives 2.4 +
		// 0.5, floored to 2. 357 becomes -3, which gives index -1; that is out of range and
		// ignored. A new index plays the cursor sound only during a drag, and clears
		// m_targetGameListIndex once reached.
		float z2 = m_transGameListItems.localEulerAngles.z;
		if (z2 > 180f)
		{
			z2 -= 360f;
		}

		int iIndex = Mathf.FloorToInt(z2 / m_rotOffset + 0.5f);
		if (iIndex < 0 || m_gameCount <= iIndex)
		{
			return;
		}
		if (iIndex == m_currentGameListIndex)
		{
			return;
		}

		if (m_enableGameSelectSound) {
			Singleton<SoundManager>.I.PlaySound(SoundId.CursorMove, false, false, 1f);
		}

		m_currentGameListIndex = iIndex;

		if (iIndex == m_targetGameListIndex)
		{
			m_targetGameListIndex = -1;
		}
	}

	protected virtual void DrawGameRates(OnlineGame.Type type, OnlineGame.RoomLevel roomLevel, bool isEvent)
	{
		// Rebuilds the rate wheel for one type. FriendRoom gets a join entry followed by every
		// friend game; other types use their event or normal set. An empty result leaves the wheel
		// empty with m_rateCount at 0.
		foreach (OnlineGameRateListItemView item in m_objRateListItemViews)
		{
			Destroy(item.gameObject);
		}
		m_objRateListItemViews.Clear();

		m_rateCount = 0;

		List<OnlineGame> games = new List<OnlineGame>();
		bool isFriendRoom = false;
		if (type == OnlineGame.Type.FriendRoom && 0 < m_friendGames.Count)
		{
			OnlineGame fri_bet = new OnlineGame();
			fri_bet.SetType(OnlineGame.Type.FriendRoomJoin);
			games.Add(fri_bet);
			games.AddRange(m_friendGames);
			isFriendRoom = true;
		}
		else if (isEvent && m_eventSets.ContainsKey(type))
		{
			// The cached set is used by reference; the Daifugo branch builds a new list instead of
			// changing it.
			games = m_eventSets[type];
		} 
		else if (!isEvent && m_gameSets.ContainsKey(type)) 
		{
			games = m_gameSets[type];
		}

		if (games.Count <= 0) 
		{
			return;
		}

		if (type == OnlineGame.Type.Daifugo)
		{
			// Bet額の重複を除く
			Dictionary<long, OnlineGame> dicBet = new Dictionary<long, OnlineGame>();
			// Keeps the first Daifugo game for each distinct bet and drops games without a bet.
			// Example: bets 100, 100 and 500 give two rows; the choice between games with equal
			// bets is made later in the rule select view.
			foreach (OnlineGame og in games)
			{
				object val;
				if (!og.parameters.TryGetValue("bet", out val))
				{
					continue;
				}
				
				long iBet = Util.ConvertLong(val);
				if (dicBet.ContainsKey(iBet))
				{
					continue;
				}
				dicBet[iBet] = og;
			}
			games = new List<OnlineGame>(dicBet.Values);
		}

		foreach (OnlineGame online_game_temporary in games)
		{
			OnlineGameRateListItemView onlineGameRateListItemView = CreateOnlineGameRateListItemView(this.m_rateCount);
			onlineGameRateListItemView.Init(online_game_temporary, m_rateCount, isFriendRoom);
			this.m_objRateListItemViews.Add(onlineGameRateListItemView);
			this.m_rateCount++;
		}
	}

	private OnlineGameRateListItemView CreateOnlineGameRateListItemView(int index)
	{
		// Placed and rotated on the same scheme as the game wheel items.
		OnlineGameRateListItemView onlineGameRateListItemView = (OnlineGameRateListItemView)Instantiate(m_prefabRateListItemView);
		onlineGameRateListItemView.SetCamera(m_camera2d);
		onlineGameRateListItemView.transform.parent = m_transRateListItems;
		onlineGameRateListItemView.transform.localPosition = Vector3.zero;
		onlineGameRateListItemView.transform.localScale = Vector3.one;
		onlineGameRateListItemView.transform.localEulerAngles = new Vector3(0f, 0f, -(m_rotOffset * index));
		return onlineGameRateListItemView;
	}

	private void ShowRateList(bool isEvent, int idx = 0)
	{
		// Opens the rate wheel for the centred game item. The starting rotation uses 5 degrees per
		// step, equal to m_rotOffset's initial value. Rates are drawn from the centred item's
		// type, or from the friend list for a FriendRoom item.
		if (m_RateListCoroutine != null)
		{
			StopCoroutine(m_RateListCoroutine);
			m_RateListCoroutine = null;
		}
		
		m_slideSpeed = 0f;
		this.m_currentRateListIndex = idx;
		this.m_transRateListItems.localEulerAngles = Vector3.forward * (idx * 5f);
		
		m_animatorGameList.SetTrigger("RateListShow");
		m_transOnlineGameListEffect.gameObject.SetActive(true);

		m_transRateList.gameObject.SetActive(true);
		m_animatorRateList.SetTrigger("GameListShow");

		m_gameListTipsText.text = Util.GetString("GAME_LIST_TIPS2");

		// Relies on m_currentGameListIndex pointing at a drawn item; callers set it or rebuild the
		// wheel first.
		OnlineGameListItemViewV2 curr_ogliv = m_objGameListItemViews[m_currentGameListIndex];
		if (curr_ogliv.Type == OnlineGame.Type.FriendRoom)
		{
			DrawGameRates(OnlineGame.Type.FriendRoom, OnlineGame.RoomLevel.None, isEvent);
		}
		else
		{
			OnlineGame og = curr_ogliv.OnlineGame;
			DrawGameRates(og.type, og.roomLevel, isEvent);
		}
		SetNextTouchEventState(SimpleSingleton<RateListTouchEventState>.I);
	}

	private void EndSlideGameList(Vector3 screenPoint)
	{
		m_isSlidingGameList = false;
	}

	protected void StartSlideRateList(Vector3 screenPoint)
	{
		// Same angle capture as StartSlideGameList, applied to the rate wheel.
		m_isSlidingRateList = true;

		float z = m_transRateListItems.localEulerAngles.z;

		Camera cam = m_camera2d; // UI表示.
		Vector3 worldPoint = cam.ScreenToWorldPoint(screenPoint);
		Vector3 v = worldPoint - m_transRateListItems.position;
		float z2 = Mathf.Atan2(v.y, v.x) * 57.29578f - 90f;
		m_diffRotateZ = z - z2;
	}

	private void MoveSlideRateList(Vector3 screenPoint)
	{
		// Same drag rotation as MoveSlideGameList, applied to the rate wheel.
		if (!m_isSlidingRateList)
		{
			return;
		}

		Camera cam = m_camera2d;
		Vector3 worldPoint = cam.ScreenToWorldPoint(screenPoint);
		Vector3 v = worldPoint - m_transRateListItems.position;
		float z = Mathf.Atan2(v.y, v.x) * 57.29578f - 90f;
		m_transRateListItems.localEulerAngles = Vector3.forward * (z + m_diffRotateZ);

		UpdateCurrentRateListIndex();
	}

	public int currentRateListIndex
	{
		get { return m_currentRateListIndex; }
	}

	public void SelectRate(int index)
	{
		m_targetRateListIndex = index;
	}

	protected void UpdateCurrentRateListIndex()
	{
		// Same rounding as the game wheel, bounded by m_rateCount. The cursor sound plays on every
		// index change, whether dragged or not.
		float z2 = m_transRateListItems.localEulerAngles.z;
		if (z2 > 180f)
		{
			z2 -= 360f;
		}

		int iIndex = Mathf.FloorToInt(z2 / m_rotOffset + 0.5f);
		if (iIndex < 0 || m_rateCount <= iIndex)
		{
			return;
		}
		if (iIndex == m_currentRateListIndex)
		{
			return;
		}

		Singleton<SoundManager>.I.PlaySound(SoundId.CursorMove, false, false, 1f);

		m_currentRateListIndex = iIndex;

		if (iIndex == m_targetRateListIndex)
		{
			m_targetRateListIndex = -1;
		}
	}

	private void HideRateList(bool activeGameList = true)
	{
		// With activeGameList false, the list effect is hidden at once as well, for when no game
		// wheel remains behind.
		m_RateListCoroutine = StartCoroutine(CoroutineHideRateList(activeGameList));
	}

	/// <summary>
	/// After 0.333 seconds the rate wheel root is deactivated, which lets MoveGameList's inertia
	/// run again.
	/// </summary>
	private IEnumerator CoroutineHideRateList(bool activeGameList)
	{
		m_slideSpeed = 0f;
		m_animatorGameList.speed = 0f;
		m_animatorGameList.SetTrigger("RateListClose");
		m_animatorGameList.speed = 1f;
		m_animatorRateList.speed = 0f;
		m_animatorRateList.SetTrigger("GameListClose");
		m_animatorRateList.speed = 1f;
		
		m_gameListTipsText.text = Util.GetString("GAME_LIST_TIPS1");

		if (!activeGameList)
		{
			m_transOnlineGameListEffect.gameObject.SetActive(false);
		}

		yield return new WaitForSeconds(0.333f);
		
		m_transRateList.gameObject.SetActive(false);
		m_RateListCoroutine = null;
		yield break;
	}

	private void HideGameList()
	{
		m_GameListCoroutine = StartCoroutine(CoroutineHideGameList());
	}

	private IEnumerator CoroutineHideGameList()
	{
		// Deactivates the game wheel after 0.333 seconds and closes the menu panel again.
		m_animatorGameList.speed = 0f;
		m_animatorGameList.SetTrigger("GameListClose");
		m_animatorGameList.speed = 1f;
		
		m_transOnlineGameListEffect.gameObject.SetActive(false);

		yield return new WaitForSeconds(0.333f);
		
		m_transGameList.gameObject.SetActive(false);
		menu.MenuClose();
		m_GameListCoroutine = null;
		yield break;
	}

	private void EndSlideRateList(Vector3 screenPoint)
	{
		m_isSlidingRateList = false;
	}


	#region カジノ内での操作
	public void GoResort(object param = null)
	{
		// Closes the socket before switching. param passes through to the resort controller, as
		// BtnGoToResort does with jump flag values.
		Singleton<WebSocketManager>.I.Close();
		m_saveCachedPlayerPos = false;
		Singleton<CasinoApp>.I.SwitchController(ControllerName.Resort, param);
	}

	public void GoCasino()
	{
		// Toggles between the normal casino and the VIP room, passing true to ReconnectWebSocket
		// only when heading to the VIP room.
		Singleton<WebSocketManager>.I.Close();
		m_saveCachedPlayerPos = false;
		if (controllerName == ControllerName.OnlineCasino) {
			ReconnectWebSocket(null, true);
			Singleton<CasinoApp>.I.SwitchController(ControllerName.OnlineVipRoom);
		} else {
			ReconnectWebSocket(null, false);
			Singleton<CasinoApp>.I.SwitchController(ControllerName.OnlineCasino);
		}
	}

	public void TapChara(int id)
	{
		showTapChara(id);
	}

	private void showTapChara(int id)
	{
		// Focus and camera stay held while the user status popup is open; FriendTouchEventState
		// restores them on exit.
		ActiveDoF(true);
		casinoCamera.Stop();
		
		SetNextTouchEventState(SimpleSingleton<FriendTouchEventState>.I);
		this.UserStatusPopupView.Show(UserStatusPopup.MODE.CASINO_LOBBY, id, false);
	}

	public void SetGameListItemAngles(int gameListIndex = DEFAULT_GAME_LIST_INDEX)
	{
		m_transGameListItems.localEulerAngles = Vector3.forward * (m_rotOffset * gameListIndex);
	}
	#endregion カジノ内での操作

	public static void SwitchOnlineGameController(int gameId, int roomId = 0, string roomCode = null)
	{
		// Looks the game up by id. An unknown id does nothing.
		OnlineGame online_game = Singleton<ServerDataManager>.I.onlineGameList.Find(x => x.id == gameId);
		if (online_game != null)
		{
			SwitchOnlineGameController(online_game, roomId, roomCode);
		}
	}

	public static bool SwitchOnlineGameController(OnlineGame onlineGame, int roomId = 0, string roomCode = null)
	{
		// Packs the game id, its open flag, an optional room id and code, then every entry of
		// onlineGame.parameters into the controller parameters. Dictionary.Add throws if
		// parameters repeats a key that was already added. Types without a mapped controller
		// return false and switch nothing.
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("gameId", onlineGame.id);
		param.Add("open", onlineGame.OpenEvent);
		if (0 < roomId)
		{
			param.Add("roomId", roomId);
		}
		if (!string.IsNullOrEmpty(roomCode))
		{
			param.Add("code", roomCode);
		}
		foreach (KeyValuePair<string, object> kv in onlineGame.parameters)
		{
			param.Add(kv.Key, kv.Value);
		}

		ControllerName name = ControllerName.OnlineCasino;
		switch (onlineGame.type)
		{
		case OnlineGame.Type.Roulette:
			name = ControllerName.OnlineRoulette;
			break;
		case OnlineGame.Type.DrawPoker:
			name = ControllerName.OnlineDrawPoker;
			break;
		case OnlineGame.Type.Slot:
			// Slot game id 302 has its own controller; every other slot uses OnlineSlot2.
			if( onlineGame.id == 302 )
			{
				name = ControllerName.OnlineSlot302;
			}
			else
			{
				name = ControllerName.OnlineSlot2;
			}
			break;
		case OnlineGame.Type.Baccarat:
			name = ControllerName.OnlineBaccarat;
			break;
		case OnlineGame.Type.Reversi:
			name = ControllerName.OnlineReversi;
			break;
		case OnlineGame.Type.PutterGolf:
			name = ControllerName.OnlinePutterGolf;
			break;
		case OnlineGame.Type.Blackjack:
			name = ControllerName.OnlineBlackjack;
			break;
		case OnlineGame.Type.FiveReels:
			name = ControllerName.OnlineFiveReels;
			break;
		case OnlineGame.Type.TexasHoldEm:
			name = ControllerName.OnlineTexasHoldEm;
			break;
		case OnlineGame.Type.Daifugo:
			name = ControllerName.OnlineDaifugo;
			break;
		case OnlineGame.Type.SicBo:
			name = ControllerName.OnlineSicBo;
			break;
		}

		if (name != ControllerName.OnlineCasino)
		{
			// If the type has a tutorial movie the user has not watched, the movie controller runs
			// first and is handed the real target with its parameters.
			if (MovieController.HasMovie(onlineGame.type) && !Singleton<LocalDataManager>.I.IsWatchedCasinoTutorialMovie(onlineGame.type))
			{
				CasinoApp.SwitchControllerParam movieNextC = new CasinoApp.SwitchControllerParam(name, param);
				
				// 再生ムービー情報.
				var movieParam = new Dictionary<string, object>();
				movieParam.Add("nextControllerParam", movieNextC);
				movieParam.Add("onlineGameType", (int)onlineGame.type);
				
				Singleton<CasinoApp>.I.SwitchController(ControllerName.Movie, movieParam);
				return true;
			}

			Singleton<CasinoApp>.I.SwitchController(name, param);
			return true;
		}
		return false;
	}

	public Reward ParseReward (Dictionary<string, object> dic, string paramName = "reward")
	{
		// Returns null and parses nothing when the key is missing. Otherwise the reward string is
		// parsed, and the user, items and all other server data are refreshed from the same
		// response.
		if (!dic.ContainsKey(paramName)) {
			return null;
		}
		Reward reward = Reward.ParseReward(dic[paramName] as string);
		UpdateUser(dic);
		Singleton<CasinoApp>.I.ParseUserItems(dic);
		Singleton<ServerDataManager>.I.ParseAll(dic);

		return reward;
	}
	
	public void UpdateUser (Dictionary<string, object> dic)
	{
		Singleton<ServerDataManager>.I.ParseUser(dic);
	}

	protected void EnqueueInterruptedOnlineGameResult()
	{
		// Asks the server for the result of a game the user left midway, identified by the locally
		// stored game id; id 0 means none. On success the local state is cleared whether or not a
		// result came back. Errors show no popup and keep the local state.
		OnlineGame.Type gameType = OnlineGame.Type.None;
		OnlineGame.RoomLevel roomLevel = OnlineGame.RoomLevel.None;
		int gameId = Singleton<LocalDataManager>.I.GetOnlineGameState(out gameType, out roomLevel);
		if(gameId == 0) {
			return;
		}

		var args = new string[] { "gameId", gameId.ToString() };

		Singleton<NetworkManager>.I.Get("/ajax/onlinegameapp/gameresult", args, null, (response) => {
			Singleton<LocalDataManager>.I.ClearOnlineGameState();

			var result = Util.ParseDictionary(response, "result");
			if (result != null) {
				StringBuilder sb = new StringBuilder();

				sb.Append(Util.GetStringFormat("INTERRUPTED_ONLINE_GAME_TITLE", OnlineGame.GetGameTypeToString(gameType, roomLevel)));

				// Bet and win lines are added only when the bet was positive, and the penalty line
				// only when the penalty is positive. Example: bet 1000, win 0 and penalty 0 give
				// the title, a bet line and a win line.
				long bet = Util.ParseLong(result, "bet");
				if (0 < bet) {
					sb.Append(Environment.NewLine);
					sb.Append(Util.GetStringFormat("INTERRUPTED_ONLINE_GAME_BET", Util.FormatNumber(bet)));

					long win = Util.ParseLong(result, "win");
					sb.Append(Environment.NewLine);
					sb.Append(Util.GetStringFormat("INTERRUPTED_ONLINE_GAME_WIN", Util.FormatNumber(win)));
				}

				int penalty = Util.ParseInt(result, "penalty", 0);
				if (0 < penalty) {
					sb.Append(Environment.NewLine);
					sb.Append(Util.GetStringFormat("INTERRUPTED_ONLINE_GAME_PENALTY", Util.FormatNumber(penalty)));
				}

				// Queued, not shown now. When the action runs, it shows the popup and waits for it
				// to close in InterruptedOnlineGameResultTouchEventState.
				m_popupQueue.Enqueue(() => {
					Singleton<CommonUIManager>.I.ShowPopup(sb.ToString(), null);
					SetNextTouchEventState(SimpleSingleton<InterruptedOnlineGameResultTouchEventState>.I);
				});
			}
		}, null, NetworkManager.RequestOptions.NO_ERROR_POPUP, 1f);
	}

	// 両替ボタンの表示. true文字列,false文字列
	public void ShowExchangeButton(string enable = "false")
	{
		// Visibility comes from a string: anything containing "false" hides the button, and
		// anything else shows it. The check is case-sensitive, so "False" shows it. The same rule
		// holds for the three methods below.
		m_exchangeButton.SetActive(!enable.Contains("false"));
	}
	
	// Resortボタンの表示. true文字列,false文字列
	public void ShowResortButton(string enable = "false")
	{
		m_objResort.SetActive(!enable.Contains("false"));
	}
	
	// 交換ボタンの表示. true文字列,false文字列
	public void ShowChangeButton(string enable = "false")
	{
		m_objChange.SetActive(!enable.Contains("false"));
	}
	
	// 下部メニューの表示. true文字列,false文字列
	public void ShowBottomMenu(string enable = "false")
	{
		m_bottomMenu.SetActive(!enable.Contains("false"));
	}

	/// <summary>
	/// These hooks return null, a zero offset or an empty string, and the player callbacks below do
	/// nothing.
	/// </summary>
	protected override OnlineChatPosition GetOnlineChatPosition(int number) {
		return null;
	}

	protected override OnlineChatPosition GetOnlineCommuPosition(int number) {
		return null;
	}

	public override Vector3 GetOnlineCommuChipOffset() {
		return new Vector3(0, 0, 0);
	}

	protected override ModelThumbnailView GetModelThumbnailView(int number) {
		return null;
	}

	protected override string GetCasinoHelpUrl() {
		return String.Empty;
	}

	public override void OnPlayers() {
	}

	public override void OnInPlayer(OnlinePlayer player) {
	}

	protected override BgmId GetMainBgmId() {
		return BgmId.None;
	}

	public void PlayBgm()
	{
		// Plays whatever GetMainBgmId returns, which is None at this level.
		Singleton<SoundManager>.I.PlayBgm(GetMainBgmId(), false, 1.8f);
	}

	public void OnShowPopup() {
	}

	public void OnHidePopup() {
	}

	public void OnShowMenu() {
	}

	public void OnHideMenu() {
	}

	public virtual void UpdateUserStatus() {

	}

	public Camera GetCam2dNGUI()
	{
		// Returns null; the NGUI camera and root are exposed through cam2dNGUI and trans2dNGUI.
		return null;
	}

	public Transform GetTrans2dNGUI()
	{
		return null;
	}

	public virtual UserStatusPopupView GetUserStatusPopupView()
	{
		return null;
	}

	public virtual void CloseExchangePopupView()
	{
	}

	public static void SwitchCasinoController(object param = null)
	{
		// Returns to the controller named by getBackControllerName, passing param on.
		Singleton<CasinoApp>.I.SwitchController(OnlineGameControllerAbstruct.getBackControllerName(), param);
	}

	protected void AddWatchingPlayer(WatchingPlayer watchingPlayer)
	{
		// Any existing entry for the user is first removed from the AI manager and the map, so a
		// repeat message replaces the character. The user's own id, user id 0 and non-positive
		// avatar ids are then dropped. Before the AI manager has created its characters, players
		// go to the stock map instead. Afterwards the character is added, and recorded only if
		// AddCharacter returns one.
		if (m_watchingPlayerMap.ContainsKey(watchingPlayer.userId))
		{
			m_aiManager.RemoveCharacter(watchingPlayer.userId);
			m_watchingPlayerMap.Remove(watchingPlayer.userId);
		}

		// 自分とバグを除外する
		if (watchingPlayer.userId == Singleton<ServerDataManager>.I.user.id || watchingPlayer.userId == 0 || watchingPlayer.avatarId <= 0)
		{
			return;
		}

		// 追加する
		if (m_aiManager.createdCharacters)
		{
			if (watchingPlayer.gameType == OnlineGame.Type.Baccarat && !m_daifugo)
			{
				watchingPlayer.gameType = OnlineGame.Type.Daifugo;
			}

			CasinoAIManagerAbstract.PlayerInfo playerInfo = new CasinoAIManagerAbstract.PlayerInfo(watchingPlayer.avatarId, watchingPlayer.name, watchingPlayer.gameType, watchingPlayer.userId, watchingPlayer.rank1, watchingPlayer.x, watchingPlayer.z);
			CasinoCharaView casinoCharaView = m_aiManager.AddCharacter(playerInfo);
			if (casinoCharaView != null)
			{
				watchingPlayer.casinoCharaView = casinoCharaView;
				m_watchingPlayerMap.Add(playerInfo.uid, watchingPlayer);
			}
		}
		else
		{
			m_stockWatchingPlayerMap.Add(watchingPlayer.userId, watchingPlayer);
		}
	}

	protected void RemoveWatchingPlayer(int userId)
	{
		// Removing an unknown id from the map does nothing. The stock map is left unchanged.
		m_aiManager.RemoveCharacter(userId);
		m_watchingPlayerMap.Remove(userId);
	}

	// ゲーム一覧移動
	protected void MoveGameList()
	{
		// Per-frame inertia and snapping for the game wheel. It is skipped while dragging or while
		// the rate wheel is shown, since both wheels share m_slideSpeed. With no speed, it aims at
		// the tap target, then pulls back past either end, then snaps to the current item if more
		// than 0.1 degrees off. Example: a target of 3 from 1 gives speed 60; the wheel turns by
		// speed times deltaTime, loses 5 per frame, and is clamped to ±50 only afterwards, so the
		// first frame moves at 60.
		if (m_isSlidingGameList)
		{
			return;
		}

		if (m_transRateList.gameObject.activeSelf)
		{
			return;
		}

		float z2 = m_transGameListItems.localEulerAngles.z;
		if (z2 > 180f)
		{
			z2 -= 360f;
		}
		float speedRate = 10f;
		if (m_slideSpeed == 0f)
		{
			if (0 <= m_targetGameListIndex && m_currentGameListIndex != m_targetGameListIndex)
			{
				m_slideSpeed = ((float)(this.m_targetGameListIndex - m_currentGameListIndex) * speedRate) * 3f;
			}
			else if (z2 < 0f)
			{
				// Example: a rotation of -3 degrees gives speed +30, back toward item 0.
				m_slideSpeed = -z2 * speedRate;
			}
			else if (z2 > ((float)m_gameCount - 1f) * m_rotOffset)
			{
				// Past the last item: with 4 items the limit is 15, so 18 degrees gives speed -30.
				m_slideSpeed = (-z2 + ((float)m_gameCount - 1f) * m_rotOffset) * speedRate;
			}
			else
			{
				// Example: item 1 sits at 5 degrees, so 7 gives an offset of 2 and speed -20.
				float offset = z2 - (float)m_currentGameListIndex * m_rotOffset;
				if (Mathf.Abs(offset) > 0.1f)
				{
					m_slideSpeed = -offset * speedRate;
				}
			}
		}
		if (m_slideSpeed == 0f)
		{
			return;
		}
		m_transGameListItems.localEulerAngles = Vector3.forward * (z2 + m_slideSpeed * Time.deltaTime);
		
		m_enableGameSelectSound = false;
		// Automatic movement updates the index without the cursor sound.
		UpdateCurrentGameListIndex();

		float globalSlideSpeedDown = 5f;
		if (m_slideSpeed > 0f) {
			m_slideSpeed -= globalSlideSpeedDown;
			if (m_slideSpeed < 0f) {
				m_slideSpeed = 0f;
			}
		} else {
			m_slideSpeed += globalSlideSpeedDown;
			if (m_slideSpeed > 0f) {
				m_slideSpeed = 0f;
			}
		}
		if (m_slideSpeed <= -50f)
		{
			m_slideSpeed = -50f;
		}
		else if (m_slideSpeed >= 50f)
		{
			m_slideSpeed = 50f;
		}
	}
	protected void MoveRateList()
	{
		// Same inertia as MoveGameList, for the rate wheel. It runs only while the rate wheel is
		// shown and not being dragged.
		if (m_isSlidingRateList)
		{
			return;
		}

		if (!m_transRateList.gameObject.activeSelf)
		{
			return;
		}

		float z2 = m_transRateListItems.localEulerAngles.z;
		if (z2 > 180f)
		{
			z2 -= 360f;
		}
		float speedRate = 10f;
		if (m_slideSpeed == 0f)
		{
			if (0 <= m_targetRateListIndex && m_currentRateListIndex != m_targetRateListIndex)
			{
				m_slideSpeed = (float)(this.m_targetRateListIndex - m_currentRateListIndex) * speedRate * 3f;
			}
			else if (z2 < 0f)
			{
				m_slideSpeed = -z2 * speedRate;
			}
			else if (z2 > ((float)this.m_rateCount - 1f) * m_rotOffset)
			{
				m_slideSpeed = (-z2 + ((float)m_rateCount - 1f) * m_rotOffset) * speedRate;
			}
			else
			{
				float offset = z2 - (float)m_currentRateListIndex * m_rotOffset;
				if (Mathf.Abs(offset) > 0.1f)
				{
					m_slideSpeed = -offset * speedRate;
				}
			}
		}
		if (m_slideSpeed == 0f)
		{
			return;
		}
		m_transRateListItems.localEulerAngles = Vector3.forward * (z2 + m_slideSpeed * Time.deltaTime);
		UpdateCurrentRateListIndex();

		float globalSlideSpeedDown = 5f;
		if (m_slideSpeed > 0f) {
			m_slideSpeed -= globalSlideSpeedDown;
			if (m_slideSpeed < 0f) {
				m_slideSpeed = 0f;
			}
		} else {
			m_slideSpeed += globalSlideSpeedDown;
			if (m_slideSpeed > 0f) {
				m_slideSpeed = 0f;
			}
		}
		if (m_slideSpeed <= -50f)
		{
			m_slideSpeed = -50f;
		}
		else if (m_slideSpeed >= 50f)
		{
			m_slideSpeed = 50f;
		}
	}

	public override void OnInit(object param)
	{
		base.OnInit(param);
		// The event and restore buttons start hidden; setBottomMenuPosition and
		// TokenExchangeTouchState show them when needed.
		if (m_bottomMenuEvent != null)
		{
			m_bottomMenuEvent.SetActive(false);
		}
		if (m_objRestoreButton != null)
		{
			m_objRestoreButton.SetActive(false);
		}
	}

	#region 抽選台関連
	// 指定した抽選台のフラグを立てる
	protected virtual void setCasinoBgAvailableButton(GameObject obj, int buttonType)
	{
		// なにもしない
	}

	private void completeFixedLimitedObject(GameObject obj, int buttonType)
	{
		// Runs when a limited object is ready. It shows the object, lets the virtual hook mark it,
		// and passes its transform to CasinoBgView.SetPlayerPosYTrigger.
		if (obj != null)
		{
			obj.SetActive(true);
			setCasinoBgAvailableButton(obj, buttonType);
			CasinoBgView.SetPlayerPosYTrigger(obj.transform);
		}
	}

	protected void loadFixedLimitedObject(int id, int buttonType, int texId, Transform limitedObjParent, Vector3 offset) {
		// Loads the limited prefab for id from its bundle and places it under limitedObjParent,
		// shifted by offset. Nothing happens if the parent is gone by the time the load finishes.
		// With texId 0 or less, the object shows at once.
		Singleton<ResourceManager>.I.LoadAsync<GameObject>(PartialAssetBundleLabel.CasinoModels__LimitedPrefab__.ToString() + id.ToString(), id.ToString() + "Prefab", (instantiateObject) => {
			if(limitedObjParent != null) {
				GameObject obj = (GameObject)Instantiate(instantiateObject);
				Util.RefreshShader(obj);
				obj.transform.parent = limitedObjParent;
				obj.transform.localPosition += offset;
				// With a texture set, the object stays hidden until every texture load finishes.
				if(0 < texId) {
					obj.SetActive(false);

					// 特定のidを持つテクスチャのセットが必要なオブジェクトの参照を保持しておくやつ
					List<Renderer> changeRenderers = new List<Renderer>();
					// Renderers whose material name contains "<id>_" take textures. The text after
					// the first underscore, minus "(Instance)", is parsed as the texture asset
					// name. Example: id 7 and material "7_12" load asset "12" from the bundle for
					// id 7 and texId. A name with no number in that place makes int.Parse throw.
					Renderer[] rens = obj.transform.GetComponentsInChildren<Renderer>(true);
					foreach(Renderer ren in rens) {
						if(ren.material.name.Contains(id.ToString() + "_")) {
							changeRenderers.Add(ren);
						}
					}

					// そのテクスチャをロードする処理やつ
					string loadTextureBundle = PartialAssetBundleLabel.CasinoModels__LimitedTexture__.ToString() + id.ToString() + "__" + texId.ToString();
					List<AssetBundleManager.LoadInfo> loadInfo = new List<AssetBundleManager.LoadInfo>();
					foreach(Renderer changeRenderer in changeRenderers) {
						string[] strs = changeRenderer.material.name.Split('_');
						int id3 = int.Parse(strs[1].Replace("(Instance)", string.Empty));
						AssetBundleManager.LoadInfo bundle = new AssetBundleManager.LoadInfo(loadTextureBundle, id3.ToString());
						loadInfo.Add(bundle);
					}
					// The first callback runs once all loads finish and shows the object. The
					// second runs per texture and assigns it to renderers whose number matches its
					// name, skipping renderers whose own active flag is off.
					Singleton<AssetBundleManager>.I.LoadAsync<Texture>(loadInfo, () => {
						completeFixedLimitedObject(obj, buttonType);
					}, (texture) => {
						foreach(Renderer changeRenderer in changeRenderers) {
							if(changeRenderer != null && changeRenderer.gameObject != null && changeRenderer.gameObject.activeSelf) {
								string[] strs = changeRenderer.material.name.Split('_');
								int id3 = int.Parse(strs[1].Replace("(Instance)", string.Empty));
								if(id3.ToString() == texture.name) {
									changeRenderer.material.mainTexture = texture;
								}
							}
						}
					}, null, null);
				} else {
					completeFixedLimitedObject(obj, buttonType);
				}
			}
		});
	}
	#endregion 抽選台関連

	#region カジノバグ取得関連
	/// <summary>
	/// One entry of the server's availables list: object id, button type, texture id and the rand
	/// flag.
	/// </summary>
	class CasinoBgAvailable {
		public int m_id;
		public int m_buttonType;
		public int m_texId;
		public int m_rand;
		public CasinoBgAvailable(int id, int buttonType, int texId, int rand) {
			m_id = id;
			m_buttonType = buttonType;
			m_texId = texId;
			m_rand = rand;
		}
	}

	private void sendCasioBgLimited()
	{
		// Sent from OnLoaded. It asks which limited objects and event talks apply to the VIP room
		// or the casino, then runs the handlers in a fixed order. Failures are silent and not
		// retried.
		string locate = (controllerName == ControllerName.OnlineVipRoom) ? "Vip" : "Casino";
		Singleton<NetworkManager>.I.Get("/ajax/casinobg/check", new string[] { "locate", locate }, null, res => {
			checkCasinoBgTexas(res);
			checkCasinoBgDaifugo(res);
			checkCasinoBgSicBo(res);
			checkCasinoBgEvent(res);
			checkCasinoBgAvailable(res);
		}, null, NetworkManager.RequestOptions.NO_ERROR_POPUP | NetworkManager.RequestOptions.NO_RETRY, 1f);
	}

	// 期間限定カジノの（抽選ではない方） //
	protected virtual void checkCasinoBgTexas(Dictionary<string, object> res)
	{
	}

	/// <summary>
	/// These hooks are empty here; at this level only the event talk and the available objects are
	/// handled.
	/// </summary>
	protected virtual void checkCasinoBgDaifugo(Dictionary<string, object> res)
	{
	}

	protected virtual void checkCasinoBgSicBo(Dictionary<string, object> res)
	{
	}

	private void checkCasinoBgEvent(Dictionary<string, object> res)
	{
		// Reads the event's talk list, appends each parsed skit to m_skitList, and queues an
		// action that plays all of them and hands input to EventTalkTouchEventState.
		if(res.ContainsKey("event")) {
			Dictionary<string, object> eventData = res["event"] as Dictionary<string, object>;
			int id = Util.ConvertInt(eventData["id"]);
			List<object> dicList = eventData["talks"] as List<object>;
			foreach (Dictionary<string, object> temp in dicList)
			{
				m_skitList.Add(WinRankingState.Skit.ParseSkit(temp));
			}

			m_popupQueue.Enqueue(() => {
				talkPlayer.Play(m_skitList, transform, userStatus, 0.75f);
				SetNextTouchEventState(SimpleSingleton<EventTalkTouchEventState>.I);
			});
		}
	}

	private void checkCasinoBgAvailable(Dictionary<string, object> res) {
		// Counts entries whose rand equals RANDOM_ENABLE and draws one of them with Random.Range,
		// whose upper bound is exclusive. That entry is skipped, and every other entry goes to
		// checkCasinoBgAvailableObject. Example: three random entries with randFlag 1 process the
		// first and third. With no random entries, nothing is skipped.
		if(res.ContainsKey("availables")) {
			List<CasinoBgAvailable> list = new List<CasinoBgAvailable>();
			int randTotal = 0;
			List<object> availables = res["availables"] as List<object>;
			foreach(object data in availables) {
				Dictionary<string, object> dic = data as Dictionary<string, object>;
				int id = Util.ConvertInt(dic["id"]);
				int buttonType = Util.ConvertInt(dic["buttonType"]);
				int texId = Util.ConvertInt(dic["texId"]);
				int rand = Util.ConvertInt(dic["rand"]);
				if(rand == RANDOM_ENABLE) {
					randTotal++;
				}
				CasinoBgAvailable available = new CasinoBgAvailable(id, buttonType, texId, rand);
				list.Add(available);
			}
			
			// ランダム抽選のやつで、一つを決める処理 //
			int randFlag = UnityEngine.Random.Range(0, randTotal);
			int randCalc = 0;
			foreach(CasinoBgAvailable cba in list) {
				int id = cba.m_id;
				int buttonType = cba.m_buttonType;
				int texId = cba.m_texId;
				int rand = cba.m_rand;

				// ランダム抽選のやつは？ //
				if(rand == RANDOM_ENABLE) {
					// 抽選で決まった一つは飛ばす //
					if(randCalc++ == randFlag) {
						continue;
					}
				}

				checkCasinoBgAvailableObject(id, buttonType, texId, rand);
			}
		}
	}

	protected virtual void checkCasinoBgAvailableObject(int id, int buttonType, int texId, int rand)
	{
	}

	protected override void OnUpdate()
	{
		// Both wheels get their inertia step every frame; each returns early unless its wheel is
		// the one showing.
		base.OnUpdate();

		// ゲーム一覧移動
		MoveGameList();

		// ゲームレート一覧移動
		MoveRateList();
	}

	protected override bool IsLoadRequestAnimationsCharacterOnlineGame() {
		return false;
	}

	protected override void OnExchangeChip(long exchangeChip)
	{
	}

	protected override void OnLoaded(object param)
	{
		// The limited-object request is sent before the base loading finishes.
		sendCasioBgLimited();
		base.OnLoaded(param);
	}
	#endregion カジノバグ取得関連

	protected override bool CommonHandleTouchEvent()
	{
		// When a user status popup opened from the friend list is showing, it takes the input, and
		// returning false tells DefaultTouchEventState to stop.
		if (IsOpenUserStatusPopupView() && menu.IsOpenFriendListView())
		{
			GetUserStatusPopupView().HandleTouchEvent(menu.friendListView);
			return false;
		}

		return base.CommonHandleTouchEvent();
	}

	protected override void setPinActionDisable() {
		m_pinActionDisable = true;
	}

	public override void HandleTouchEvent()
	{
		// Per-frame input dispatch. An open web view, then an open Daifugo rule view, take input
		// ahead of the state. Otherwise the state returns the next state and its LateUpdate runs;
		// only then is the swap made, with Terminate on the old state and Init on the new.
		if( m_touchEventState == null )
		{
			return;
		}

		// Webviewがいたら他は見ない
		if( true == WebViewPopup.isOpen )
		{
			Singleton<WebViewPopup>.I.HandleTouchEvent();
			return;
		}

		if( IsOpenDaifugoRuleSelectView() )
		{
			daifugoRuleSelectView.HandleTouchEvent();
			return;
		}

		// If the handler already switched states through SetNextTouchEventState, m_touchEventState
		// is the new state here, so it gets LateUpdate; a returned state then terminates it and
		// initialises the returned one.
		TouchEventState nextState = m_touchEventState.HandleTouchEvent(this);
		m_touchEventState.LateUpdate(this);
		if (nextState != null)
		{
			m_touchEventState.Terminate(this);
			m_touchEventState = nextState;
			m_touchEventState.Init(this);
		}
	}

	protected void SetNextTouchEventState(TouchEventState nextState)
	{
		// Swaps states outside the normal return path, for example from coroutines, network
		// callbacks and queued popups. nextState must not be null, since Init is called on it.
		if( m_touchEventState != null )
		{
			m_touchEventState.Terminate(this);
		}

		m_touchEventState = nextState;
		m_touchEventState.Init(this);
	}

    #region MenuViewListenerのメソッド実装
    bool MenuViewListener.IsOpenUserStatusPopupView()
	{
		return IsOpenUserStatusPopupView();
	}
	#endregion MenuViewListenerのメソッド実装

	/// <summary>
	/// Free-roam state: the player moves with the stick, the camera drags, and taps on menu buttons
	/// or 3D objects open the other states.
	/// </summary>
	protected class DefaultTouchEventState : SimpleSingleton<DefaultTouchEventState>, TouchEventState {
		bool m_gameInfomationViewActive = false;

		public void Init(OnlineCasinoControllerAbstract ctrl) {
			// Shows the menus unless the exchange popup is still open and clears the mask. After
			// the tutorial it re-enables the chip and gold buttons. On OnlineCasinoController it
			// also calls EnqueueUnlockReward and ShowSuggestAccountPopup.
			if(ctrl.m_virtualStick != null) {
				ctrl.m_virtualStick.SetVirtualStickDisp(false);
				ctrl.m_virtualStick.gameObject.SetActive(true);
			}

			if(!ctrl.IsOpenExchangePopup()) {
				ctrl.ShowMenu();
			}
			ctrl.m_mask.FadeOut();
			if (Singleton<ServerDataManager>.I.ExistUserTutorial((int)Singleton<TutorialManager>.I.GetEndTutorialId())) {
				ctrl.userStatus.chipButton.SetInteractable(true, false);
				ctrl.userStatus.goldButton.SetInteractable(true, false);
			}

			// ご褒美ポップアップを表示待ちであるなら.
			OnlineCasinoController c = ctrl as OnlineCasinoController;
			if (c != null) {
				c.EnqueueUnlockReward();
				c.ShowSuggestAccountPopup();
			}
		}

		public void Terminate(OnlineCasinoControllerAbstract ctrl) {
			// Hides the stick and the game information view. LateUpdate shows the view again only
			// once this state is back and handles free-roam input.
			if(ctrl.m_virtualStick != null) {
				ctrl.m_virtualStick.SetVirtualStickDisp(false);
				ctrl.m_virtualStick.gameObject.SetActive(false);
			}
			ctrl.m_btnMachineIconCollider.enabled = false;
			m_gameInfomationViewActive = false;
			ctrl.gameInformationView.gameObject.SetActive(false);
		}

		private TouchEventState OpenExchangePopup(OnlineCasinoControllerAbstract ctrl)
		{
			// Opens the exchange popup of whichever concrete controller this is; any other
			// controller type still moves to ExchangePopUpTouchEventState.
			ctrl.ActiveDoF(false);
			OnlineCasinoController c = ctrl as OnlineCasinoController;
			if(c != null) {
				c.exchangePopupView.Open();
			} else {
				OnlineVipRoomController v = ctrl as OnlineVipRoomController;
				if(v != null) {
					v.exchangePopupView.Open();
				}
			}

			return SimpleSingleton<ExchangePopUpTouchEventState>.I;
		}

		private TouchEventState OpenTokenExchange(OnlineCasinoControllerAbstract ctrl)
		{
			// Opens the token exchange view unfiltered, and opens the gift-open tutorial after its
			// delay if one is triggered.
			OnlineCasinoController c = ctrl as OnlineCasinoController;
			if(c != null) {
				c.tokenExchangeView.Open(ctrl, TokenExchangeViewAbstract.SearchType.All, String.Empty);
			} else {
				OnlineVipRoomController v = ctrl as OnlineVipRoomController;
				if(v != null) {
					v.tokenExchangeView.Open(ctrl, TokenExchangeViewAbstract.SearchType.All, String.Empty);
				}
			}

			float waitTime;
			TutorialId id = Singleton<TutorialManager>.I.IsTriggerGiftOpen(out waitTime);
			if(id != TutorialId.None) {
				Util.SetTimeOut(waitTime, () => {
					Singleton<TutorialManager>.I.Open(id);
				});
			}
			return SimpleSingleton<TokenExchangeTouchState>.I;
		}

		private TouchEventState OpenFreeChat(OnlineCasinoControllerAbstract ctrl)
		{
			// Opens the chat only after the age and community checks pass. With no stored answer,
			// the server's age record decides. No birthday opens the age dialog. A community value
			// that parses false shows a message and stores the refusal; true stores approval and
			// opens the chat. Always returns null, so the state does not change.
			if(Singleton<LocalDataManager>.I.IsAnswerdAgeCheck()) {
				if(Singleton<LocalDataManager>.I.IsPassedCommunityCheck()) {
					// Viewを出す
					OnlineCasinoController c = ctrl as OnlineCasinoController;
					if (c != null) {
						c.freeChatView.Open();
					} else {
						OnlineVipRoomController v = ctrl as OnlineVipRoomController;
						if (v != null) {
							v.freeChatView.Open();
						}
					}
				} else {
					// コミュニティ機能登録なし
					Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("FRIEND_MESSAGE_NOT_COMMUNITY"), null);
					return null;
				}
			} else {
				Singleton<NetworkManager>.I.Post("/ajax/userage/my", null, null, (dic) => {
					Dictionary<string, object> userAge = dic["userAge"] as Dictionary<string, object>;
					
					string birth = null;
					if(userAge["birthday"] != null) {
						birth = Convert.ToString(userAge["birthday"]);
					}
					
					//誕生日設定がない場合は年齢確認を出す
					if(birth == null) {
						ctrl.ageDialogView.Show(null);
						return;
					}
					
					Singleton<LocalDataManager>.I.SetAnswerdAgeCheckOKFlag();
					Dictionary<string, object> ageLimit = dic["ageLimit"] as Dictionary<string, object>;
					string community = null;
					community = Convert.ToString(ageLimit["community"]);

					if (!bool.Parse(community)) {
						// コミュニティ機能登録なし
						Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("FRIEND_MESSAGE_NOT_COMMUNITY"), null);
						Singleton<LocalDataManager>.I.SetPassedCommunityCheckNGFlag();
						return;
					}
					
					Singleton<LocalDataManager>.I.SetPassedCommunityCheckOKFlag();
					
					// Viewを出す
					OnlineCasinoController c = ctrl as OnlineCasinoController;
					if (c != null) {
						c.freeChatView.Open();
					} else {
						OnlineVipRoomController v = ctrl as OnlineVipRoomController;
						if (v != null) {
							v.freeChatView.Open();
						}
					}
				}, null, NetworkManager.RequestOptions.NONE, 1.0f);
			}
			return null;
		}

		public TouchEventState HandleTouchEvent(OnlineCasinoControllerAbstract ctrl) {
			// After the disable flag, the player-handler ready check and the common handler, each
			// handler below is tried in priority order, and the first that takes the input ends
			// the frame: menu, free chat, age dialog, talk, avatar popup, exchange popup and
			// account suggestion. Only when none does is the game information view marked visible
			// and free-roam input handled.
			m_gameInfomationViewActive = false;

			if( ctrl.m_defaultTouchDisable ) {
				return null;
			}

			ctrl.m_btnMachineIconCollider.enabled = false;

			if(!ctrl.m_playerHandleTouchEvent.ready) {
				return null;
			}

			if(!ctrl.CommonHandleTouchEvent()) {
				return null;
			}
			
			// A menu that takes the touch also hides the side menus; the next touch it does not
			// take shows them again.
			if(ctrl.menu.TouchHandleEvent(ctrl)) {
				ctrl.m_virtualStick.SetVirtualStickDisp(false);
				ctrl.HideMenu();
				return null;
			}

			ctrl.ShowMenu();

			if(ctrl.IsOpenFreeChatView()) {
				ctrl.m_virtualStick.SetVirtualStickDisp(false);
				OnlineCasinoController c = ctrl as OnlineCasinoController;
				if (c != null) {
					c.freeChatView.EnabledChatAlert(false);
					c.freeChatView.HandleTouchEvent();
				} else {
					OnlineVipRoomController v = ctrl as OnlineVipRoomController;
					if (v != null) {
						v.freeChatView.EnabledChatAlert(false);
						v.freeChatView.HandleTouchEvent();
					}
				}
				return null;
			}

			if(ctrl.ageDialogView.isOpen) {
				ctrl.ageDialogView.HandleTouchEvent();
				return null;
			}

			if(ctrl.IsPlayingTalkPlayer()) {
				ctrl.talkPlayer.HandleTouchEvent();
				return null;
			}

			if(ctrl.IsOpenAvatarGetPopup()) {
				ctrl.avatarGetPopup.HandleTouchEvent();
				return null;
			}
			
			if (ctrl.IsOpenExchangePopup())
			{
				return SimpleSingleton<ExchangePopUpTouchEventState>.I;
			}

			OnlineCasinoController casinoCtrl = ctrl as OnlineCasinoController;
			if (casinoCtrl != null && casinoCtrl.m_loginAndNewsHelper != null && casinoCtrl.m_loginAndNewsHelper.SuggestAccountPopupHandleTouchEvent()) {
				return null;
			}

			// 何も見てないならとりあえず押し処理を追加しておく
			ctrl.m_virtualStick.gameObject.SetActive(true);
			// The player moves only when no button was hit; otherwise the stick stays hidden.
			if(Singleton<ButtonManager>.I.hitButton == null) {
				ctrl.m_playerHandleTouchEvent.HandleTouchEvent();
			} else {
				ctrl.m_virtualStick.SetVirtualStickDisp(false);
			}
			
			m_gameInfomationViewActive = true;

			// On press, the NGUI, 2D and 3D UI cameras are tried in turn, and the world camera,
			// with its own mask, only if none of them hit a button.
			if(Input.GetMouseButtonDown(0)) {
				if(Singleton<ButtonManager>.I.Raycast(Input.mousePosition, ctrl.cam2dNGUI) == null
					&& Singleton<ButtonManager>.I.Raycast(Input.mousePosition, ctrl.cam2d) == null
					&& Singleton<ButtonManager>.I.Raycast(Input.mousePosition, ctrl.camera3dUI) == null) {
					Singleton<ButtonManager>.I.Raycast(Input.mousePosition, ctrl.m_casinoCamera.rayCamera, 5120);
				}
			}

			// On release, the button name is split on '_'. The first part picks the action, and
			// later parts carry arguments.
			if(Input.GetMouseButtonUp(0))	// Ended!
			{
				Button button = Singleton<ButtonManager>.I.hitButton;

				if(button != null)
				{
					string[] strs = button.btnName.Split('_');

					switch(strs[0])
					{
					case "OpenExchangePopup":
						return OpenExchangePopup(ctrl);
					case "BtnSecretary":
						return SimpleSingleton<AchievementPopupTouchEventState>.I;
					case "BtnNoticePresent":
						return SimpleSingleton<UserPresentListViewTouchEventState>.I;

					case "DivisionRanking": // リーグランキング.
						if( ctrl.m_userDivisionStatusView == null || !ctrl.m_userDivisionStatusView.isActiveLeagueRanking )
						{
							return null;
						}
						else if( Singleton<ServerDataManager>.I.user.rank1 == "G" )
						{
							Singleton<CommonUIManager>.I.ShowPopup( Util.GetString("LEAGUE_FIRST_RANK_INFO"), null );
							return null;
						}
				        return ctrl.ShowLeagueRankingView();

					case "OpenAvatarList":
						ctrl.ActiveDoF(false);
						ctrl.avatarSelectView.Open(false);
						return SimpleSingleton<AvatarSelectTouchEventState>.I;
							
					case "OpenFreeChat":
						return OpenFreeChat(ctrl);
					case "TokenExchange": 
						return OpenTokenExchange(ctrl);

					// ------
					// 共通のメニュー処理
					// ------
					case "BtnMenuLeft1": // Schedule.
					case "BtnMenuLeft1Event": // Schedule.
						// Both schedule buttons open the game wheel; the Event variant opens it as
						// an event list.
						ctrl.TapGameListButton(strs[0] == "BtnMenuLeft1Event");
						return null;
					case "BtnMenuLeft2":// Resort
						ctrl.GoResort(null);
						return null;
					case "BtnMenuLeft3": // Home.
						Singleton<CasinoApp>.I.SwitchController(ControllerName.Home);
						return null;
					case "BtnMenuLeft4":// カジノ
						ctrl.GoCasino();
						return null;

					case "DiaShop":// ダイヤショップ（カジノのみ使用）
						ctrl.menu.OpenDiaShop();
						return null;

					case "ChipExtensionShop":
						ctrl.menu.OpenChipExtensionShop();
						return null;

					case "BuilderExtensionShop":
						ctrl.menu.OpenBuilderExtensionShop(null);
						return null;

					case "BtnMachineVip":
						{
							OnlineCasinoController t = (ctrl as OnlineCasinoController);
							if (t != null) {
								t.BtnMachineVip();
							}
						}
						return null;
					case "BtnMachineStatueGold":
						{
							OnlineCasinoController t = (ctrl as OnlineCasinoController);
							if (t != null) {
								t.BtnMachineStatue(0);
							}
						}
						return null;
					case "BtnMachineStatueSilver":
						{
							OnlineCasinoController t = (ctrl as OnlineCasinoController);
							if (t != null) {
								t.BtnMachineStatue(1);
							}
						}
						return null;
					case "BtnMachineStatueBronze":
						{
							OnlineCasinoController t = (ctrl as OnlineCasinoController);
							if (t != null) {
								t.BtnMachineStatue(2);
							}
						}
						return null;

					case "BtnMachineRoulette":
					case "BtnMachinePoker":
					case "BtnMachineSlot":
					case "BtnMachineBakara":
					case "BtnMachineReversi":
					case "BtnMachineGolf":
					case "BtnMachineBlackjack":
					case "BtnMachineTexasHoldEm":
					case "BtnMachineFiveReels":
					case "BtnMachineFriendRoom":
					case "BtnMachineDaifugo":
					case "BtnMachineSicBo":
					{
						// Machine names take up to three numbers: 1-based rate, force flag and
						// event flag, defaulting to 1, false and false. Example:
						// "BtnMachineSlot_2_1_0" boots the slot's second rate directly if the
						// user's level allows.
						OnlineGame.Type type = CasinoBgViewAbstract.MachineNameToType(strs[0]);
						int index = (1 < strs.Length) ? (int.Parse(strs[1])) : 1;
						bool force = (2 < strs.Length) ? (int.Parse(strs[2]) != 0) : false;
						bool isEventGame = (3 < strs.Length) ? (int.Parse(strs[3]) != 0) : false;

						switch (Singleton<CasinoApp>.I.currentControllerName)
						{
						case ControllerName.OnlineCasino:
							// In the normal casino, FiveReels and SicBo skip the wheels and start
							// the first non-VIP game of that type.
							if (type == OnlineGame.Type.FiveReels ||
							    type == OnlineGame.Type.SicBo) {
								OnlineGame sicBoGame = Singleton<ServerDataManager>.I.onlineGameList.Find(x=>x.type == type && !x.isVip);
								if (sicBoGame != null) {
									OnlineCasinoControllerAbstract.SwitchOnlineGameController(sicBoGame);
								}
								return null;
							}
							break;
						case ControllerName.OnlineVipRoom:
							// In the VIP room, SicBo first plays the warp effect;
							// SicBoTouchEventState calls BootGame when the effect ends.
							if (type == OnlineGame.Type.SicBo) {
								return SimpleSingleton<SicBoTouchEventState>.I;
							}
							break;
						}
						return ctrl.BootGame(isEventGame, type, index, force);
					}


					// バグアイコン関連 //
					case "BtnMachineIcon":
						List<Casino3DObjectView> c = null;

						{
							OnlineCasinoController m = ctrl as OnlineCasinoController;
							if(m != null) {
								c = m.casinoBgView.casino3dObjectViews;
							} else {
								OnlineVipRoomController s = ctrl as OnlineVipRoomController;
								if(s != null) {
									c = s.vipRoomBgView.casino3dObjectViews;
								}
							}
						}
						if (c != null) {
							// Acts on the first 3D object whose icon is active; the others are
							// ignored.
							foreach (Casino3DObjectView v in c) {
								if (v.IsIconActive()) {
									switch(v.kind) {
										// カジノマシン //
									case Casino3DObjectView.Kind.Machine:
										var type = CasinoBgViewAbstract.MachineNameToType(v.GetBtnName());
										var casinoGame = ctrl.m_games.FindAll( x => x.type == type );

										// If m_games holds two or more games of the type, the
										// wheel opens filtered to that type.
										if (2 <= casinoGame.Count)
										{
											// タップってもらえる //
											Singleton<SoundManager>.I.PlaySound(SoundId.ClickGame, false, false, 1f);
											ctrl.ShowGameList(type, OnlineGame.Type.None, false);

											return SimpleSingleton<GameListTouchEventState>.I;
										}

										int casinoGameIndex = ctrl.m_games.FindIndex( x => x.type == type );
										if (casinoGameIndex < 0)
										{
											return null;
										}
										// タップってもらえる //
										Singleton<SoundManager>.I.PlaySound(SoundId.ClickGame, false, false, 1f);

										// Otherwise the full wheel is rebuilt and centred on the
										// machine's type. A single rate starts the game; more than
										// one opens the rate wheel at its first entry.
										ctrl.ClearGameListItems();
										ctrl.DrawGameList();

										casinoGameIndex = ctrl.m_objGameListItemViews.FindIndex( x => x.Type == type );
										if (casinoGameIndex < 0)
										{
											return null;
										}
										ctrl.m_currentGameListIndex = casinoGameIndex;

										ctrl.SetGameListItemAngles(casinoGameIndex);
	
										if (ctrl.m_objGameListItemViews.Count <= casinoGameIndex)
										{
											return null;
										}
										OnlineGame tmpGame = ctrl.m_objGameListItemViews[casinoGameIndex].OnlineGame;

										if( (!tmpGame.HasEventRoom() && ctrl.m_gameSets[tmpGame.type].Count == 1) || (tmpGame.HasEventRoom() && ctrl.m_eventSets[tmpGame.type].Count == 1))
										{
											OnlineCasinoControllerAbstract.SwitchOnlineGameController(tmpGame);
											return null;
										}

										ctrl.ShowRateList(tmpGame.HasEventRoom(), 0);
										
										return SimpleSingleton<RateListTouchEventState>.I;

									// キャッシャ//
									case Casino3DObjectView.Kind.Cash:
										// タップってもらえる //
										Singleton<SoundManager>.I.PlaySound(SoundId.ClickGame, false, false, 1f);
										return OpenExchangePopup(ctrl);

									// リゾート //
									case Casino3DObjectView.Kind.Resort:
										// タップってもらえる //
										Singleton<SoundManager>.I.PlaySound(SoundId.ClickGame, false, false, 1f);
										ctrl.GoResort();
										return null;

									// カジノ //
									case Casino3DObjectView.Kind.Casino:
										// タップってもらえる //
										Singleton<SoundManager>.I.PlaySound(SoundId.ClickGame, false, false, 1f);
										ctrl.GoCasino();
										return null;

									default:
										return null;
									}
								}
							}
						}
						return null;

					case "Btn3DObjectCach":
						{
							// タップってもらえる //
							Singleton<SoundManager>.I.PlaySound(SoundId.ClickGame, false, false, 1f);
							return OpenExchangePopup(ctrl);
						}
					case "Btn3DObjectResort":
						{
							// タップってもらえる //
							Singleton<SoundManager>.I.PlaySound(SoundId.ClickGame, false, false, 1f);
							ctrl.GoResort();
							return null;
						}
					case "Btn3DObjectCasino":
						{
							// タップってもらえる //
							Singleton<SoundManager>.I.PlaySound(SoundId.ClickGame, false, false, 1f);
							ctrl.GoCasino();
							return null;
						}
					case "Btn3DObjectTokenExchange":
						{
							Singleton<SoundManager>.I.PlaySound(SoundId.ClickGame, false, false, 1f);
							return OpenTokenExchange(ctrl);
						}


					// キャラ関連 //
					case "CharaQuest":
						// タップってもらえる //
						Singleton<SoundManager>.I.PlaySound(SoundId.ClickGame, false, false, 1f);
						// The second name part is the character's id, passed to the AI manager's
						// tap handling.
						ctrl.m_aiManager.TapEvent(ctrl, ctrl.talkPlayer, int.Parse(strs[1]));
						return null;

					// ユーザーステータスの友達一覧から開けるUIの表示に利用　//
					case "BtnFriend":
						// タップってもらえる //
						Singleton<SoundManager>.I.PlaySound(SoundId.ClickGame, false, false, 1f);
						// "BtnFriend_<user id>"; non-positive ids do nothing.
						int userId = int.Parse(strs[1]);
						if(userId > 0) {
							ctrl.TapChara(userId);
						}
						return null;

					case "Schedule":
						// 毎週のイベントスケジュールを確認します。（メニュー2行目.左） //
						return SimpleSingleton<EventScheduleListViewTouchEventState>.I;

					case "WinRanking":
					case "WinRankingResult":
						{
							OnlineCasinoController c1 = ctrl as OnlineCasinoController;
							if (c1 != null) {
								return c1.GetCasinoGrandPrixViewTouchEventState();
							}
							return null;
						}
					case "BtnGameList":
						// "BtnGameList_<type number>_<1 for event>" opens the wheel with that type
						// centred.
						var gameType = OnlineGame.Type.None;
						if (1 < strs.Length)
						{
							int iType = Util.ConvertInt(strs[1]);
							gameType = (OnlineGame.Type)iType;
						}
						bool isEvent = false;
						if (2 < strs.Length)
						{
							isEvent = strs[2].Equals("1") ? true : false;
						}
						ctrl.TapGameListButton(isEvent, gameType);
						return null;

					case "BtnGoToResort":
						// "BtnGoToResort_<jump flag>": the flag's casino parameters p2 and p3
						// become the resort's action and value. A missing or unknown flag does
						// nothing.
						if (strs.Length == 1)
						{
							return null;
						}
						JumpFlag jf = Singleton<JumpFlagManager>.I.GetJumpFlagModel(strs[1]);
						if (jf == null)
						{
							return null;
						}

						Dictionary<string, object> prm = new Dictionary<string, object>();
						
						if(jf.GetParamMap(JumpFlagManager.eSceneType.Casino).ContainsKey("p2")) {
							prm.Add("action", jf.GetParamMap(JumpFlagManager.eSceneType.Casino)["p2"]);
						}
						if(jf.GetParamMap(JumpFlagManager.eSceneType.Casino).ContainsKey("p3")) {
							prm.Add("value", jf.GetParamMap(JumpFlagManager.eSceneType.Casino)["p3"]);
						}

						ctrl.GoResort(prm);
						
						return null;
					}
				}
			}
			
			// カメラのドラッグ処理
			ctrl.casinoCamera.HandleEvent();
			
			return null;
		}
		
		public void LateUpdate(OnlineCasinoControllerAbstract ctrl) {
			// この処理が終わったと認識するために必要
			if(m_gameInfomationViewActive != ctrl.gameInformationView.gameObject.activeSelf) {
				ctrl.gameInformationView.gameObject.SetActive(m_gameInfomationViewActive);
			}
		}
	}

	/// <summary>
	/// First state on entry, left on its first frame. With no avatar, avatar selection opens in
	/// start mode. Otherwise the title plays when arriving from the resort, other resort, home,
	/// register or setup controllers; arriving from anywhere else, only the player is initialised.
	/// </summary>
	protected class StartTouchEventState : SimpleSingleton<StartTouchEventState>, TouchEventState
	{
		public void Init(OnlineCasinoControllerAbstract ctrl) {
		}

		public void Terminate(OnlineCasinoControllerAbstract ctrl) {
		}
		
		public TouchEventState HandleTouchEvent(OnlineCasinoControllerAbstract ctrl)
		{
			if(Singleton<ServerDataManager>.I.user.avatarId == 0) 
			{
				ctrl.avatarSelectView.Open(true);
				return SimpleSingleton<StartAvatarSelectTouchEventState>.I;
			}

			if (Singleton<CasinoApp>.I.oldControllerName == ControllerName.Resort ||
			    Singleton<CasinoApp>.I.oldControllerName == ControllerName.OtherResort ||
			    Singleton<CasinoApp>.I.oldControllerName == ControllerName.Home ||
			    Singleton<CasinoApp>.I.oldControllerName == ControllerName.Register ||
			    Singleton<CasinoApp>.I.oldControllerName == ControllerName.Setup) {
				ctrl.PlayTitle();
			} else {
				ctrl.InitPlayer();
			}
			return SimpleSingleton<DefaultTouchEventState>.I;
		}

		public void LateUpdate(OnlineCasinoControllerAbstract ctrl) {
		}
	}

	// ミニゲームの報酬などを受け取った時の情報を表示するステート.
	protected class ShowRewardInfoPopUpTouchEventState : SimpleSingleton<ShowRewardInfoPopUpTouchEventState>, TouchEventState
	{
		public void Init(OnlineCasinoControllerAbstract ctrl) {
			// リーグURLを開けない.
			ctrl.m_userDivisionStatusView.SetLeagueButtonMask( true );
		}

		public void Terminate(OnlineCasinoControllerAbstract ctrl) {
			// リーグURLを開けられる.
			ctrl.m_userDivisionStatusView.SetLeagueButtonMask( false );
		}

		
		public TouchEventState HandleTouchEvent(OnlineCasinoControllerAbstract ctrl)
		{
			// Only the NGUI layer is hit-tested. BtnClose closes every info popup and returns to
			// the token exchange screen, the only state that opens this one.
			if (Input.GetMouseButtonDown(0))
			{
				Singleton<ButtonManager>.I.Raycast(Input.mousePosition, ctrl.cam2dNGUI);
			}
			
			if (Input.GetMouseButtonUp(0))
			{
				Button button = Singleton<ButtonManager>.I.hitButton;
				if (button != null)
				{
					string[] strs = button.btnName.Split('_');
					
					switch(strs[0])
					{
					case "BtnClose": // 閉じる.
						ctrl.CloseRewardInfoPopupView();
				        return SimpleSingleton<TokenExchangeTouchState>.I;
					}
				}
			}
						
			return null;
		}

		public void LateUpdate(OnlineCasinoControllerAbstract ctrl) {
		}
	}

	/// <summary>
	/// Game wheel input: a press starts a drag, movement over the wheel rotates it, and a release
	/// that is still a tap acts on the button hit at the press.
	/// </summary>
	protected class GameListTouchEventState : SimpleSingleton<GameListTouchEventState>, TouchEventState
	{
		private Vector3 m_startScreenPoint;

		public void Init(OnlineCasinoControllerAbstract ctrl) {
			// Hides the menus and locks the chip and gold buttons while the wheel is open.
			ctrl.HideMenu();
			ctrl.userStatus.chipButton.SetInteractable(false, false);
			ctrl.userStatus.goldButton.SetInteractable(false, false);
		}

		public void Terminate(OnlineCasinoControllerAbstract ctrl) {
		}
		
		public TouchEventState HandleTouchEvent(OnlineCasinoControllerAbstract ctrl)
		{
			if (Input.GetMouseButtonDown(0))
			{
				m_startScreenPoint = Input.mousePosition;
				ctrl.StartSlideGameList(m_startScreenPoint);
				Singleton<ButtonManager>.I.Raycast(m_startScreenPoint, ctrl.cam2d);
			}

			if (Input.GetMouseButton(0))
			{
				Vector3 moveScreenPoint = Input.mousePosition;
				Vector3 diff = m_startScreenPoint - moveScreenPoint;
				// More than 5 pixels of movement (25 squared) cancels the pressed button, so a
				// drag never ends as a tap.
				if (diff.sqrMagnitude > 25f)
				{
					Singleton<ButtonManager>.I.ClearHitButton();
				}

				if (ctrl.m_isSlidingGameList)
				{
					Ray ray = ctrl.cam2d.ScreenPointToRay(moveScreenPoint);
					RaycastHit raycastHit;
					// Rotation follows the finger only while it is over a collider on layer 21.
					// Off that layer the wheel stays still, but the drag flag stays set until
					// release.
					if (Physics.Raycast(ray.origin, ray.direction, out raycastHit, float.PositiveInfinity, 1 << 21))
					{
						ctrl.MoveSlideGameList(Input.mousePosition);
						// Returning here skips the release handling for this frame.
						return null;
					}
				}
			}

			if (Input.GetMouseButtonUp(0))	// Ended!
			{
				Button button = Singleton<ButtonManager>.I.hitButton;

				if (button != null)
				{
					string[] strs = button.btnName.Split('_');

					switch(strs[0])
					{
					case "BtnCloseGameList":
						// Closes the wheel. OnShowMenu is empty; DefaultTouchEventState's Init
						// shows the menus.
						ctrl.HideGameList();
						ctrl.OnShowMenu();

						ctrl.DeactiveDoF();
						return SimpleSingleton<DefaultTouchEventState>.I;
					case "BtnGame":
						int iGameIdx = int.Parse(strs[1]);
						// Tapping an item off centre only scrolls to it; tapping the centred item
						// opens or starts it.
						if (iGameIdx != ctrl.currentGameListIndex)
						{
							ctrl.SelectGame(iGameIdx);
						}
						else
						{
							if (ctrl.m_objGameListItemViews.Count <= iGameIdx)
							{
								break;
							}
							OnlineGameListItemViewV2 curr_ogliv = ctrl.m_objGameListItemViews[iGameIdx];
							OnlineGame og = curr_ogliv.OnlineGame;
							if (curr_ogliv.Type != OnlineGame.Type.FriendRoom)
							{
								// A single rate starts the game at once. The break then falls
								// through to ending the drag, and the state stays until the
								// controller switches.
								if((!og.HasEventRoom() && ctrl.m_gameSets[og.type].Count == 1) || (og.HasEventRoom() && ctrl.m_eventSets[og.type].Count == 1))
								{
									OnlineCasinoControllerAbstract.SwitchOnlineGameController(og);
									break;
								}
							}
							// ゲームレート一覧を開く
							ctrl.ShowRateList((og != null && og.HasEventRoom()), 0);

							return SimpleSingleton<RateListTouchEventState>.I;
						}
						break;
					}
				}

				if(ctrl.m_isSlidingGameList)
				{
					ctrl.EndSlideGameList(Input.mousePosition);
				}
			}

			return null;
		}

		public void LateUpdate(OnlineCasinoControllerAbstract ctrl) {
		}
	}

	/// <summary>
	/// Rate wheel input, with the same drag and tap rules as the game wheel.
	/// </summary>
	protected class RateListTouchEventState : SimpleSingleton<RateListTouchEventState>, TouchEventState
	{
		private Vector3 m_startScreenPoint;
		
		public void Init(OnlineCasinoControllerAbstract ctrl) {
			ctrl.ActiveDoF(false);
			ctrl.HideMenu();
			ctrl.userStatus.chipButton.SetInteractable(false, false);
			ctrl.userStatus.goldButton.SetInteractable(false, false);
		}

		public void Terminate(OnlineCasinoControllerAbstract ctrl) {
		}
		
		public TouchEventState HandleTouchEvent(OnlineCasinoControllerAbstract ctrl)
		{
			if (Input.GetMouseButtonDown(0))
			{
				m_startScreenPoint = Input.mousePosition;
				ctrl.StartSlideRateList(m_startScreenPoint);
				Singleton<ButtonManager>.I.Raycast(m_startScreenPoint, ctrl.cam2d);
			}

			if (Input.GetMouseButton(0))
			{
				Vector3 moveScreenPoint = Input.mousePosition;
				Vector3 diff = m_startScreenPoint - moveScreenPoint;
				if (diff.sqrMagnitude > 25f)
				{
					Singleton<ButtonManager>.I.ClearHitButton();
				}

				if (ctrl.m_isSlidingRateList)
				{
					Ray ray = ctrl.cam2d.ScreenPointToRay(moveScreenPoint);
					RaycastHit raycastHit;
					if (Physics.Raycast(ray.origin, ray.direction, out raycastHit, float.PositiveInfinity, 1 << 21))
					{
						ctrl.MoveSlideRateList(Input.mousePosition);
						return null;
					}
				}
			}

			if (Input.GetMouseButtonUp(0))	// Ended!
			{
				Button button = Singleton<ButtonManager>.I.hitButton;
				if (button != null)
				{
					string[] strs = button.btnName.Split('_');
					switch(strs[0])
					{
					case "BtnCloseRateList":
						// Returns to the game wheel if it is still shown underneath; otherwise
						// returns to free roam with focus off.
						ctrl.HideRateList(ctrl.m_transGameList.gameObject.activeSelf);
						if (!ctrl.m_transGameList.gameObject.activeSelf)
						{
							ctrl.DeactiveDoF();
							return SimpleSingleton<DefaultTouchEventState>.I;
						}
						else
						{
							return SimpleSingleton<GameListTouchEventState>.I;
						}
					case "BtnPlayGame":
						int iRateIdx = int.Parse(strs[1]);
						// "BtnPlayGame_<index>": off-centre taps scroll, and the centred item
						// plays.
						if (iRateIdx != ctrl.currentRateListIndex)
						{
							ctrl.SelectRate(iRateIdx);
						}
						else
						{
							OnlineGameRateListItemView ogrliv = ctrl.m_objRateListItemViews[iRateIdx];
							if (ogrliv.type == OnlineGame.Type.FriendRoomJoin)
							{
								return SimpleSingleton<FriendRoomViewTouchEventState>.I;
							}
							// The entry price is the first of bet, cost and minBet found in the
							// game parameters; 0 skips the chip check. Example: bet 500 with 300
							// chips asks whether to go to the exchange.
							long iBet = 0L;
							OnlineGame og = ogrliv.OnlineGame;
							if (og.parameters.ContainsKey("bet"))
							{
								iBet = Util.ParseLong(og.parameters, "bet");
							}
							else if (og.parameters.ContainsKey("cost"))
							{
								iBet = Util.ParseLong(og.parameters, "cost");
							}
							else if (og.parameters.ContainsKey("minBet"))
							{
								iBet = Util.ParseLong(og.parameters, "minBet");
							}
							if (0L < iBet && Singleton<ServerDataManager>.I.user.chip < iBet)
							{
								string message = Util.GetString("SHORT_CHIP") + System.Environment.NewLine + Util.GetString("GO_TO_EXCHANGE");
								Singleton<CommonUIManager>.I.ShowPopupYesNo(message, false, () =>
								{
									// Accepting hides both wheels, opens the exchange popup and
									// switches state directly, because this runs in the popup
									// callback.
									ctrl.HideRateList(ctrl.m_transGameList.gameObject.activeSelf);
									ctrl.HideGameList();

									OnlineCasinoController c = ctrl as OnlineCasinoController;
									if(c != null) {
										c.exchangePopupView.Open();
									} else {
										OnlineVipRoomController v = ctrl as OnlineVipRoomController;
										if(v != null) {
											v.exchangePopupView.Open();
										}
									}

									ctrl.SetNextTouchEventState(SimpleSingleton<ExchangePopUpTouchEventState>.I);
								}, null, null);
								break;
							}
							if (ogrliv.isFriendRoom)
							{
								OnlineCasinoController c = ctrl as OnlineCasinoController;
								if (c != null)
								{
									c.CreateRoom(og.id);
								}
							}
							else 
							{
								OnlineCasinoController c = ctrl as OnlineCasinoController;
								// Daifugo collects every normal Daifugo game with the same bet and
								// lets the rule view choose among them; the controller gives that
								// view input while it is open.
								if (og.type == OnlineGame.Type.Daifugo)
								{
									long minBet = Util.ParseLong(og.parameters, "bet");
									List<OnlineGame> betEqualGameList = new List<OnlineGame>();
									foreach (var x in ctrl.m_gameSets[OnlineGame.Type.Daifugo])
									{
										long bet = Util.ParseLong(x.parameters, "bet");
										if (minBet == bet) {
											betEqualGameList.Add(x);
										}
									}
									c.daifugoRuleSelectView.Open(betEqualGameList);
								}
								else
								{
									OnlineCasinoControllerAbstract.SwitchOnlineGameController(og);
								}
							}
						}
						break;
					}
				}

				if(ctrl.m_isSlidingRateList)
				{
					ctrl.EndSlideRateList(Input.mousePosition);
				}
			}

			return null;
		}

		public void LateUpdate(OnlineCasinoControllerAbstract ctrl) {
		}
	}

	/// <summary>
	/// Chip exchange popup input. Init slides the menus off without clearing m_isMenuOpen, so
	/// closing slides the bottom menu, resort and change buttons back by hand.
	/// </summary>
	protected class ExchangePopUpTouchEventState : SimpleSingleton<ExchangePopUpTouchEventState>, TouchEventState
	{
		public void Init(OnlineCasinoControllerAbstract ctrl) {
			iTween.MoveTo(ctrl.m_leftMenu, iTween.Hash("x", -400f, "time", 0.3f, "easetype", iTween.EaseType.linear, "islocal", true));
			iTween.MoveTo(ctrl.m_bottomMenu, iTween.Hash("y", -200f, "time", 0.3f, "easetype", iTween.EaseType.linear, "islocal", true));
			iTween.MoveTo(ctrl.m_rightMenu, iTween.Hash("x", 700f, "time", 0.4f, "easetype", iTween.EaseType.linear, "islocal", true));
			iTween.MoveTo(ctrl.m_objChange, iTween.Hash("x", -400f, "time", 0.3f, "easetype", iTween.EaseType.linear, "islocal", true));
			ctrl.menu.ForceMenuOff();
			ctrl.userStatus.chipButton.SetInteractable(false, false);

			// リーグURLを開けない.
			ctrl.m_userDivisionStatusView.SetLeagueButtonMask( true );
		}

		public void Terminate(OnlineCasinoControllerAbstract ctrl) {
			// リーグURLを開けられる.
			ctrl.m_userDivisionStatusView.SetLeagueButtonMask( false );
		}

		public TouchEventState HandleTouchEvent(OnlineCasinoControllerAbstract ctrl)
		{
			// The menu panel gets input first.
			if(ctrl.menu.TouchHandleEvent(ctrl)) {
				return null;
			}

			Camera cam = ctrl.cam2d;
			
			if (Input.GetMouseButtonDown(0))	// Began
			{
				m_isSlidingExchangeTsumami = false;
				// The 2D exchange layer is tested first. A press on the knob starts dragging it; a
				// miss falls back to the NGUI layer.
				if (Singleton<ButtonManager>.I.Raycast(Input.mousePosition, cam) != null)
				{
					Button button = Singleton<ButtonManager>.I.hitButton;
					if (button != null)
					{
						string[] names = button.btnName.Split('_');
						switch (names[0])
						{
						case "BtnExchangeTsumami":
							m_isSlidingExchangeTsumami = true;
							return null;
						}
					}
				}
				else
				{
					Camera cam2 = ctrl.cam2dNGUI;
					Singleton<ButtonManager>.I.Raycast(Input.mousePosition, cam2);
				}
			}
			
			if (Input.GetMouseButton(0) && m_isSlidingExchangeTsumami)
			{
				ctrl.m_exchangePopupView.ChangeTsumamiPos();
			}
			
			if (Input.GetMouseButtonUp(0))	// Ended!
			{
				if (m_isSlidingExchangeTsumami)
				{
					m_isSlidingExchangeTsumami = false;
				}
				Button upButton = Singleton<ButtonManager>.I.hitButton;
				if (upButton != null)
				{
					string[] upNames = upButton.btnName.Split('_');

					switch(upNames[0])
					{
						case "CloseExchangePopup":
							ctrl.CloseExchangePopupView();
							iTween.MoveTo(ctrl.m_bottomMenu, iTween.Hash("y", 0f, "time", 0.3f, "easetype", iTween.EaseType.linear, "islocal", true));
							iTween.MoveTo(ctrl.m_objResort, iTween.Hash("x", 0f, "time", 0.3f, "easetype", iTween.EaseType.linear, "islocal", true));
							iTween.MoveTo(ctrl.m_objChange, iTween.Hash("x", 0f, "time", 0.3f, "easetype", iTween.EaseType.linear, "islocal", true));
							return SimpleSingleton<DefaultTouchEventState>.I;
						case "BtnExchange":   // 吹き出しをタップして OK のボタンに変わるやつ含む.
						case "BtnExchangeSubmit":
							// "BtnExchange_<amount>_<rate>": the request is sent only when both
							// amount and rate are positive, and SendAddChip restarts the animation
							// on success.
							int exchangeValue = int.Parse(upNames[1]);
							int rate = int.Parse(upNames[2]);
							if (0 < exchangeValue && 0 < rate)
							{
								ctrl.SendAddChip(exchangeValue, rate);
							}
							break;
						case "ChipExtensionShop":
							ctrl.menu.OpenChipExtensionShop();
							return null;
						case "ChipExtensionBreakThroughShop":
							ctrl.menu.OpenChipExtensionBreakThroughShop();
							return null;
						case "DiaShop":
							ctrl.menu.OpenDiaShop();
							return null;
						// 方向ボタン表示
						case "BtnExchangeMinus":
							// The step buttons move the knob by 10 in either direction.
							ctrl.m_exchangePopupView.ChangeTsumamiPosByBtn(-10f);
							return null;
						case "BtnExchangePlus":
							ctrl.m_exchangePopupView.ChangeTsumamiPosByBtn(10f);
							return null;
                        case "BtnMenuLeft2":// Resort
							ctrl.GoResort(null);
                            return null;
					}
				}
			}

			// If the exchange popup field is null, the menus slide back and free roam resumes.
			if(ctrl.m_exchangePopupView == null){
				iTween.MoveTo(ctrl.m_bottomMenu, iTween.Hash("y", 0f, "time", 0.3f, "easetype", iTween.EaseType.linear, "islocal", true));
				iTween.MoveTo(ctrl.m_objResort, iTween.Hash("x", 0f, "time", 0.3f, "easetype", iTween.EaseType.linear, "islocal", true));
				iTween.MoveTo(ctrl.m_objChange, iTween.Hash("x", 0f, "time", 0.3f, "easetype", iTween.EaseType.linear, "islocal", true));
				return SimpleSingleton<DefaultTouchEventState>.I;
			}
			return null;
		}

		public void LateUpdate(OnlineCasinoControllerAbstract ctrl) {
		}
	}
	
	// イベント会話の再生
	protected class EventTalkTouchEventState : SimpleSingleton<EventTalkTouchEventState>, TouchEventState
	{
		public void Init(OnlineCasinoControllerAbstract ctrl) {
		}
		
		public void Terminate(OnlineCasinoControllerAbstract ctrl)
		{
		}
		
		public TouchEventState HandleTouchEvent(OnlineCasinoControllerAbstract ctrl)
		{
			// Stays until the talk player stops, forwarding every touch to it.
			if (ctrl.IsPlayingTalkPlayer()) {
				ctrl.talkPlayer.HandleTouchEvent();
				return null;
			}
			return SimpleSingleton<DefaultTouchEventState>.I;
		}

		public void LateUpdate(OnlineCasinoControllerAbstract ctrl) {
		}
	}

	// 全てのポップアップが描画されるのを待つステート.
	protected class MultiPopupTouchEventState : SimpleSingleton<MultiPopupTouchEventState>, TouchEventState
	{
		private OnlineCasinoControllerAbstract m_ctrl;

		public void Init(OnlineCasinoControllerAbstract ctrl) {
			m_ctrl = ctrl;
		}

		public void Terminate(OnlineCasinoControllerAbstract ctrl) {
		}

		public bool IsMapEnabled() {
			return false;
		}

		public void LateUpdate(OnlineCasinoControllerAbstract ctrl) {
		}
		
		public TouchEventState HandleTouchEvent(OnlineCasinoControllerAbstract ctrl)
		{
			// Leaves for free roam once the common UI is inactive or its handler reports done.
			if(!Singleton<CommonUIManager>.I.IsActive() || Singleton<CommonUIManager>.I.HandleTouchEvent()) {
				return SimpleSingleton<DefaultTouchEventState>.I;
			}
			return null;
		}
	}

	// アチーブメント表示
	protected class AchievementPopupTouchEventState : SimpleSingleton<AchievementPopupTouchEventState>, TouchEventState
	{
		private NativeAchievementView m_nativeAchievementView;

		/// <summary>
		/// Focus and mask go on, and the native achievement view is created if the field is empty.
		/// After Terminate destroys it, Unity reports the field as null, so a new view is built
		/// next time.
		/// </summary>
		public void Init(OnlineCasinoControllerAbstract ctrl) {
			ctrl.HideMenu();
			ctrl.ActiveDoF();

			ctrl.m_mask.FadeIn();
			
			if(m_nativeAchievementView == null) {
				Util.GetResourceObject<NativeAchievementView>(ref m_nativeAchievementView, "prefabs/View/Common/NativeAchievement", ctrl.transform, Vector3.back * 50f);
				m_nativeAchievementView.transform.localScale = Vector3.one;
			}

			m_nativeAchievementView.Show(2, () => {ctrl.CheckClearAchievement();});
		}
		
		public void Terminate(OnlineCasinoControllerAbstract ctrl)
		{
			// Notifications held back while the view was open are sent now, then the view is
			// destroyed.
			ctrl.DeactiveDoF();

			foreach(Achievement achievement in m_nativeAchievementView.laterNotifyNativeAchievementList.Values)
			{
				ctrl.achievementNotification.SendNotifyAchievement(achievement.condition, achievement.value, ctrl.popupQueue, ctrl.GameInformationViewCallback);
			}

			if(m_nativeAchievementView != null)
			{
				Destroy(m_nativeAchievementView.gameObject);
			}
		}

		public void LateUpdate(OnlineCasinoControllerAbstract ctrl) {
		}

		public TouchEventState HandleTouchEvent(OnlineCasinoControllerAbstract ctrl)
		{
			if (!IsOpenNativeAchievementView())
			{
				return SimpleSingleton<DefaultTouchEventState>.I;
			}
			m_nativeAchievementView.HandleTouchEvent();

			return null;
		}
		
		// アチーブメント表示が開いているかどうか.
		public bool IsOpenNativeAchievementView()
		{
			if( m_nativeAchievementView == null )
			{
				return false;
			}

			return m_nativeAchievementView.isOpen;
		}
	}

	#region アバター表示切替関連
	/// <summary>
	/// Shared avatar-selection input. Because it is generic over the derived type, each subclass is
	/// its own singleton with its own m_sendWait.
	/// </summary>
	protected abstract class AvatarSelectTouchEventStateAbstract<T>
		: SimpleSingleton<T>, TouchEventState
		where T : class, new()
	{
		private bool m_sendWait = false;

		public virtual void Init(OnlineCasinoControllerAbstract ctrl) {
			// Mask, hidden menus and depth of field stay on for the whole selection; Terminate
			// reverses the mask and focus.
			ctrl.m_mask.FadeIn();

			ctrl.HideMenu();
			ctrl.ActiveDoF(false);
		}
		
		public virtual void Terminate(OnlineCasinoControllerAbstract ctrl)
		{
			ctrl.m_mask.FadeOut();

			ctrl.DeactiveDoF();
		}
		
		public virtual TouchEventState HandleTouchEvent(OnlineCasinoControllerAbstract ctrl)
		{
			// Blocks input while the chosen avatar is being sent. The flag is cleared when the
			// send reports back.
			if (m_sendWait)
			{
				return null;
			}

			if (Input.GetMouseButtonDown(0))
			{
				Singleton<ButtonManager>.I.Raycast(Input.mousePosition, ctrl.cam2dNGUI);
			}

			if (Input.GetMouseButtonUp(0))
			{
				Button button = Singleton<ButtonManager>.I.hitButton;
				if (button != null)
				{
					string[] names = button.btnName.Split('_');
					
					switch(names[0])
					{
					// Closing refreshes the new-avatar badge and destroys the view after 0.5
					// seconds; the lazy property then builds a new view on next use.
					case "PopupClose":
						ctrl.avatarSelectView.Close();
						ctrl.RefreshNewAvatarCount();
						Destroy(ctrl.avatarSelectView.gameObject, 0.5f);
						return SimpleSingleton<DefaultTouchEventState>.I;
					case "BtnEnter":
						// A successful send either opens the follow-up tutorial or plays the
						// title. It then closes the view and switches to free roam through
						// SetNextTouchEventState, because it runs in a callback. A failed send
						// only clears m_sendWait and leaves the view open.
						m_sendWait = true;
						AvatarSelectView avatarSelectView = ctrl.avatarSelectView;
						avatarSelectView.SendAvataraId((result) => {
							m_sendWait = false;
							if (result) {
								float waitTime;
								TutorialId id = Singleton<TutorialManager>.I.IsTriggerAvaterSelectAfter(out waitTime);
								if (id != TutorialId.None) {
									Util.SetTimeOut(waitTime, () => {
										Singleton<TutorialManager>.I.Open(id);
									});
								} else {
									ctrl.StartTitlePlay();
								}
								ctrl.avatarSelectView.Close();
								ctrl.RefreshNewAvatarCount();
								Destroy(avatarSelectView.gameObject, 0.5f);
								ctrl.SetNextTouchEventState(SimpleSingleton<DefaultTouchEventState>.I);
							}
						});
						return null;
					case "ObjectAvatarList":
						ctrl.avatarSelectView.SetCenterObject(button.gameObject, false);
						return null;
					case "AvatarListSort":
						ctrl.avatarSelectView.ChangeSort();
						return null;
					case "AvatarListOrder":
						ctrl.avatarSelectView.ChangeOrder();
						return null;
					case "BtnChara":
						ctrl.avatarSelectView.AnimChara();
						return null;
					}
				}
			}

			return null;
		}

		protected virtual void PlayTitle(OnlineCasinoControllerAbstract ctrl) {
		}

		public virtual void LateUpdate(OnlineCasinoControllerAbstract ctrl) {
		}
	}
	
	/// <summary>
	/// Used from the lobby's avatar button; it adds nothing to the base.
	/// </summary>
	protected class AvatarSelectTouchEventState : AvatarSelectTouchEventStateAbstract<AvatarSelectTouchEventState>
	{
		public override void Init(OnlineCasinoControllerAbstract ctrl) {
			base.Init(ctrl);
		}

		public override void Terminate(OnlineCasinoControllerAbstract ctrl)
		{
			base.Terminate(ctrl);
		}
		
		public override TouchEventState HandleTouchEvent(OnlineCasinoControllerAbstract ctrl)
		{
			return base.HandleTouchEvent(ctrl);
		}
	}

	// 初期登録後の最初の操作が行われるステート
	protected class StartAvatarSelectTouchEventState : AvatarSelectTouchEventStateAbstract<StartAvatarSelectTouchEventState>
	{
		public override void Init(OnlineCasinoControllerAbstract ctrl) {
			base.Init(ctrl);
		}
		
		public override void Terminate(OnlineCasinoControllerAbstract ctrl)
		{
			base.Terminate(ctrl);
		}

		public override TouchEventState HandleTouchEvent(OnlineCasinoControllerAbstract ctrl)
		{
			return base.HandleTouchEvent(ctrl);
		}

		protected override void PlayTitle(OnlineCasinoControllerAbstract ctrl) {
			ctrl.PlayTitle();
		}
	}

	#endregion アバター表示切替関連
	
	#region トークン交換画面表示関連
	/// <summary>
	/// Token exchange screen input. Init slides the menus off, shows the restore button when the
	/// restore data enables it, locks the chip button and masks the league link. Terminate undoes
	/// the chip and league parts.
	/// </summary>
	protected class TokenExchangeTouchState : SimpleSingleton<TokenExchangeTouchState>, TouchEventState
	{
		public void Init(OnlineCasinoControllerAbstract ctrl) {
			iTween.MoveTo(ctrl.m_leftMenu, iTween.Hash("x", -400f, "time", 0.3f, "easetype", iTween.EaseType.linear, "islocal", true));
			iTween.MoveTo(ctrl.m_bottomMenu, iTween.Hash("y", -200f, "time", 0.3f, "easetype", iTween.EaseType.linear, "islocal", true));
			iTween.MoveTo(ctrl.m_rightMenu, iTween.Hash("x", 700f, "time", 0.4f, "easetype", iTween.EaseType.linear, "islocal", true));
			iTween.MoveTo(ctrl.m_objChange, iTween.Hash("x", -400f, "time", 0.3f, "easetype", iTween.EaseType.linear, "islocal", true));
			if (ctrl.m_objRestoreButton != null) {
				ctrl.m_objRestoreButton.SetActive(SimpleSingleton<RestoreViewTouchEventState>.I.isUseRestore);
				if (SimpleSingleton<RestoreViewTouchEventState>.I.isUseRestore) {
					iTween.MoveTo(ctrl.m_objRestoreButton, iTween.Hash("x", 0f, "time", 0.3f, "easetype", iTween.EaseType.linear, "islocal", true));
				}
			}
			ctrl.menu.ForceMenuOff();
			ctrl.userStatus.chipButton.SetInteractable(false, false);

			// リーグURLを開けない.
			ctrl.m_userDivisionStatusView.SetLeagueButtonMask( true );
		}
		
		public void Terminate(OnlineCasinoControllerAbstract ctrl)
		{
			ctrl.userStatus.chipButton.SetInteractable(true, false);

			// リーグURLを開けられる.
			ctrl.m_userDivisionStatusView.SetLeagueButtonMask( false );
		}
		
		public TouchEventState HandleTouchEvent(OnlineCasinoControllerAbstract ctrl)
		{
			// Priority order: menu panel, purchase popup, the gift flag set after a purchase, open
			// info popups, talk, then this state's own buttons, and finally the exchange view's
			// handler, which may return the next state.
			if (ctrl.menu.TouchHandleEvent(ctrl)) {
				return null;
			}
			
			if(ctrl.IsOpenTokenExchangePopup()) {
				ctrl.tokenExchangePopup.HandleTouchEvent(ctrl);
				return null;
			}

			if(ctrl.IsGetTokenExchangePopup()) {
				return SimpleSingleton<GiftPopupTouchState>.I;
			}

			// 情報表示が出ていれば、閉じる処理を優先する.
			if( ctrl.IsOpenRewardInfoPopup() )
			{
				return SimpleSingleton<ShowRewardInfoPopUpTouchEventState>.I;
			}

			if (ctrl.IsPlayingTalkPlayer()) {
				ctrl.talkPlayer.HandleTouchEvent();
				return null;
			}
			
			if(Input.GetMouseButtonDown(0)) {
				Singleton<ButtonManager>.I.Raycast(Input.mousePosition, ctrl.cam2dNGUI);
			}
			
			if(Input.GetMouseButtonUp(0)) {
				Button button = Singleton<ButtonManager>.I.hitButton;
				if(button != null) {
					string[] names = button.btnName.Split('_');
					switch(names[0]) {
					case "ChipExtensionShop":
						ctrl.menu.OpenChipExtensionShop();
						return null;
					case "DiaShop":
						// Webview開く //
						ctrl.menu.OpenDiaShop();
						return null;
					case "Restore":
						return SimpleSingleton<RestoreViewTouchEventState>.I;
					}
				}
			}
			
			TouchEventState tokenState = null;
			{
				OnlineCasinoController c = ctrl as OnlineCasinoController;
				if(c != null) {
					tokenState = c.tokenExchangeView.HandleTouchEvent(ctrl);
				} else {
					OnlineVipRoomController v = ctrl as OnlineVipRoomController;
					if(v != null) {
						tokenState = v.tokenExchangeView.HandleTouchEvent(ctrl);
					}
				}
			}
			if(tokenState != null) {
				return tokenState;
			}
			
			// Once the exchange view closes, the menus and the restore button slide back and free
			// roam resumes.
			if(!ctrl.m_tokenExchangeView.isOpen) {
				iTween.MoveTo(ctrl.m_bottomMenu, iTween.Hash("y", 0f, "time", 0.3f, "easetype", iTween.EaseType.linear, "islocal", true));
				iTween.MoveTo(ctrl.m_objResort, iTween.Hash("x", 0f, "time", 0.3f, "easetype", iTween.EaseType.linear, "islocal", true));
				iTween.MoveTo(ctrl.m_objChange, iTween.Hash("x", 0f, "time", 0.3f, "easetype", iTween.EaseType.linear, "islocal", true));
				if (ctrl.m_objRestoreButton != null) {
					if (SimpleSingleton<RestoreViewTouchEventState>.I.isUseRestore) {
						iTween.MoveTo(ctrl.m_objRestoreButton, iTween.Hash("x", -400f, "time", 0.3f, "easetype", iTween.EaseType.linear, "islocal", true));
					}
				}
				return SimpleSingleton<DefaultTouchEventState>.I;
			}
			
			return null;
		}

		public void LateUpdate(OnlineCasinoControllerAbstract ctrl) {
			// Updates the new-token badge every frame: the casino count on OnlineCasinoController
			// and the VIP count on any other controller. The badge's parent is hidden at zero.
			int iNewTokenExchangeCount = -1;
			OnlineCasinoController c = ctrl as OnlineCasinoController;
			if(c != null) {
				iNewTokenExchangeCount = Singleton<LocalDataManager>.I.NewTokenExchangeCount();
			} else {
				iNewTokenExchangeCount = Singleton<LocalDataManager>.I.NewVipTokenExchangeCount();
			}

			if(0 < iNewTokenExchangeCount)
			{
				ctrl.m_NewTokenExchangeCountText.text = iNewTokenExchangeCount.ToString();
				ctrl.m_NewTokenExchangeCountText.transform.parent.gameObject.SetActive( true );
			}
			else
			{
				ctrl.m_NewTokenExchangeCountText.transform.parent.gameObject.SetActive( false );
			}
		}
	}
	
	/// <summary>
	/// Forwards input to the gift popup. On closing, the field is cleared so the coroutine starts
	/// only once; closeGiftGetPopup then changes the state, since this handler always returns null.
	/// </summary>
	protected class GiftPopupTouchState : SimpleSingleton<GiftPopupTouchState>, TouchEventState
	{
		public void Init(OnlineCasinoControllerAbstract ctrl) {
		}
		
		public void Terminate(OnlineCasinoControllerAbstract ctrl)
		{
		}
		
		public TouchEventState HandleTouchEvent(OnlineCasinoControllerAbstract ctrl)
		{
			if (ctrl.m_giftGetPopup != null) {
				ctrl.m_giftGetPopup.HandleTouchEvent(ctrl);
				if(!ctrl.m_giftGetPopup.isOpen) {
					ctrl.StartCoroutine(ctrl.closeGiftGetPopup());
					ctrl.m_giftGetPopup = null;
				}
			}
			
			return null;
		}

		public void LateUpdate(OnlineCasinoControllerAbstract ctrl) {
		}
	}

	#endregion トークン交換画面表示関連

	// フレンド一覧画面.
	protected class FriendTouchEventState : SimpleSingleton<FriendTouchEventState>, TouchEventState
	{
		public void Init(OnlineCasinoControllerAbstract ctrl) {
			ctrl.HideMenu();
		}
		
		public void Terminate(OnlineCasinoControllerAbstract ctrl)
		{
			ctrl.ShowMenu();
			ctrl.DeactiveDoF();
		}
		
		public TouchEventState HandleTouchEvent(OnlineCasinoControllerAbstract ctrl)
		{
			// The camera is held every frame while the popup is open. When the popup reports done,
			// input returns to free roam, and Terminate restores the menus and focus.
			ctrl.casinoCamera.Stop();
			if (ctrl.UserStatusPopupView.HandleTouchEventFromTouchState(null)) {
				return SimpleSingleton<DefaultTouchEventState>.I;
			}
			return null;
		}

		public void LateUpdate(OnlineCasinoControllerAbstract ctrl) {
		}
	}

	// リーグランキング表示.
	protected class LeagueRankingViewTouchEventState : SimpleSingleton<LeagueRankingViewTouchEventState>, TouchEventState
	{
		public void Init(OnlineCasinoControllerAbstract ctrl) {
			// The view is created by ShowLeagueRankingView before this state starts, and this
			// state destroys it once it reports closed.
			ctrl.HideMenu();
			ctrl.ActiveDoF(false);
		}
		
		public void Terminate(OnlineCasinoControllerAbstract ctrl)
		{
			ctrl.ShowMenu();
			ctrl.DeactiveDoF();
		}
		
		public TouchEventState HandleTouchEvent(OnlineCasinoControllerAbstract ctrl)
		{
			// リーグランキング消えてた.
			if( ctrl.m_leagueRankingView == null )
			{
				return SimpleSingleton<DefaultTouchEventState>.I;
			}

			// リーグランキングが閉じた.
			if(!ctrl.m_leagueRankingView.isOpen)
			{
				Destroy(ctrl.m_leagueRankingView.gameObject);
				ctrl.m_leagueRankingView = null;
				return SimpleSingleton<DefaultTouchEventState>.I;
			}

			ctrl.m_leagueRankingView.HandleTouchEvent();
			
			return null;
		}

		public void LateUpdate(OnlineCasinoControllerAbstract ctrl) {
		}
	}

	// イベントスケジュール.
	protected class EventScheduleListViewTouchEventState : SimpleSingleton<EventScheduleListViewTouchEventState>, TouchEventState
	{
		public void Init(OnlineCasinoControllerAbstract ctrl) {
			// Shows the schedule view on entry; its closing is detected by
			// IsOpenEventScheduleListView.
			ctrl.eventScheduleListView.Show();
			ctrl.HideMenu();
			ctrl.ActiveDoF(false);
		}
		
		public void Terminate(OnlineCasinoControllerAbstract ctrl)
		{
			ctrl.ShowMenu();
			ctrl.DeactiveDoF();
		}
		
		public TouchEventState HandleTouchEvent(OnlineCasinoControllerAbstract ctrl)
		{
			// イベントスケジュールを閉じた.
			if(!ctrl.IsOpenEventScheduleListView())
			{
				return SimpleSingleton<DefaultTouchEventState>.I;
			}
			
			ctrl.m_eventScheduleListView.HandleTouchEvent();
			
			return null;
		}

		public void LateUpdate(OnlineCasinoControllerAbstract ctrl) {
		}
	}
	
	// プレゼント一覧表示.
	protected class UserPresentListViewTouchEventState : SimpleSingleton<UserPresentListViewTouchEventState>, TouchEventState
	{
		public void Init(OnlineCasinoControllerAbstract ctrl) {
			// Opens the present list through the lazy property, which builds it if needed.
			ctrl.ActiveDoF(false);
			
			ctrl.HideMenu();
			ctrl.UserPresentListView.Open();
		}
		
		public void Terminate(OnlineCasinoControllerAbstract ctrl)
		{
			ctrl.ShowMenu();
			ctrl.DeactiveDoF();

			// アバターの数をチェック //
			ctrl.RefreshNewAvatarCount();
			// Counts acquired avatars after presents may have granted some, and sends the count
			// for achievement condition 7.
			int aCount = 0;
			foreach (var userAvatar in Singleton<ServerDataManager>.I.userAvatars)
			{
				if (userAvatar.isAcquired)
				{
					aCount++;
				}
			}
			ctrl.m_achievementNotification.SendNotifyAchievement(7, aCount, ctrl.m_popupQueue, ctrl.GameInformationViewCallback);

			// Destroyed on every exit; UserPresentListView builds a new one next time.
			if(ctrl.m_UserPresentListView != null)
			{
				Destroy(ctrl.m_UserPresentListView.gameObject);
			}
		}
		
		public TouchEventState HandleTouchEvent(OnlineCasinoControllerAbstract ctrl)
		{
			if(ctrl.m_UserPresentListView == null)
			{
				return SimpleSingleton<DefaultTouchEventState>.I;
			}
			
			if(!ctrl.UserPresentListView.isOpen)
			{
				return SimpleSingleton<DefaultTouchEventState>.I;
			}
			
			ctrl.UserPresentListView.HandleTouchEvent();

			return null;
		}

		public void LateUpdate(OnlineCasinoControllerAbstract ctrl) {
		}
	}

	// 中断したオンラインゲームの結果表示.
	protected class InterruptedOnlineGameResultTouchEventState : SimpleSingleton<InterruptedOnlineGameResultTouchEventState>, TouchEventState
	{
		
		public void Init(OnlineCasinoControllerAbstract ctrl) {
		}
		
		public void Terminate(OnlineCasinoControllerAbstract ctrl)
		{
		}
		
		public TouchEventState HandleTouchEvent(OnlineCasinoControllerAbstract ctrl)
		{
			// 閉じたら処理を進める.
			if(!Singleton<CommonUIManager>.I.IsActive())
			{
				return SimpleSingleton<DefaultTouchEventState>.I;
			}
			
			return null;
		}
		
		public void LateUpdate(OnlineCasinoControllerAbstract ctrl) {
		}
	}

	// フレンドルーム表示.
	private class FriendRoomViewTouchEventState : SimpleSingleton<FriendRoomViewTouchEventState>, TouchEventState
	{
		private FriendRoomView m_friendRoomView;
		
		public void Init(OnlineCasinoControllerAbstract ctrl) {
			// Hides the rate wheel while keeping the list effect, hides the game wheel, and shows
			// the friend room view, creating it only when the field is empty.
			ctrl.ActiveDoF(false);
			
			ctrl.HideRateList(true);
			ctrl.HideGameList();
			
			if(m_friendRoomView == null) {
				m_friendRoomView = FriendRoomView.CreateFriendRoomView(ctrl.trans2dNGUI, ctrl.cam2dNGUI);
			}
			m_friendRoomView.Show();
		}
		
		public void Terminate(OnlineCasinoControllerAbstract ctrl)
		{
			ctrl.DeactiveDoF();

			if(m_friendRoomView != null)
			{
				Destroy(m_friendRoomView.gameObject);
			}
		}
		
		public TouchEventState HandleTouchEvent(OnlineCasinoControllerAbstract ctrl)
		{
			if(m_friendRoomView == null)
			{
				return SimpleSingleton<DefaultTouchEventState>.I;
			}
			
			// 閉じたので終わる .
			if(!m_friendRoomView.isOpen)
			{
				return SimpleSingleton<DefaultTouchEventState>.I;
			}
			
			m_friendRoomView.HandleTouchEvent();
			
			return null;
		}
		
		public void LateUpdate(OnlineCasinoControllerAbstract ctrl) {
		}
	}

	// リストア
	public class RestoreViewTouchEventState : SimpleSingleton<RestoreViewTouchEventState>, TouchEventState
	{
		private RestoreView m_restoreView;

		/// <summary>
		/// Filled by Set from the controller parameters. TokenExchangeTouchState reads it to show
		/// the restore button.
		/// </summary>
		private bool m_isUseRestore = false;

		public bool isUseRestore {
			get {return m_isUseRestore;}
		}

		/// <summary>
		/// Restore types passed to the view when it is created; null when none are given.
		/// </summary>
		private int[] m_isRestoreTypes = null;
		
		public void Init(OnlineCasinoControllerAbstract ctrl) {
			// Hides gold and the division status and locks the chip button while the view is open.
			// onRestored sends restored user data to the status view.
			ctrl.userStatus.SetGoldActive(false);
			ctrl.userStatus.chipButton.SetInteractable(false, false);
			if (ctrl.m_userDivisionStatusView != null) {
				ctrl.m_userDivisionStatusView.gameObject.SetActive(false);
			}
			if (m_restoreView == null) {
				m_restoreView = RestoreView.CreateRestoreView(ctrl.trans2dNGUI, ctrl.cam2dNGUI, m_isRestoreTypes);
			}
			m_restoreView.onRestored = ctrl.userStatus.SetUser;
			m_restoreView.Open();
		}
		
		public void Terminate(OnlineCasinoControllerAbstract ctrl)
		{
			ctrl.userStatus.SetGoldActive(true);
			if (ctrl.m_userDivisionStatusView != null) {
				ctrl.m_userDivisionStatusView.gameObject.SetActive(true);
			}
			if(m_restoreView != null)
			{
				Destroy(m_restoreView.gameObject);
			}
		}

		// リストア用の情報をセットする
		public void Set(OnlineCasinoControllerAbstract ctrl, Dictionary<string, object> param)
		{
			// Resets both fields, then reads the "restore" dictionary: isUse as a boolean and
			// types as comma-separated integers. Example: "1,3" gives [1, 3]. An entry that is not
			// a number makes int.Parse throw.
			m_isUseRestore = false;
			m_isRestoreTypes = null;
			Dictionary<string, object> restoreParam = Util.ParseDictionary(param, "restore");
			if (restoreParam != null) {
				m_isUseRestore = Util.ParseBoolean(restoreParam, "isUse");
				string types = Util.ParseString(restoreParam, "types");
				if (!string.IsNullOrEmpty(types)) {
					string[] strValues = types.Split(',');
					m_isRestoreTypes = new int[strValues.Length];
					for (int i = 0; i < strValues.Length; i++) {
						m_isRestoreTypes[i] = int.Parse(strValues[i]);
					}
				}
			}
		}

		public TouchEventState HandleTouchEvent(OnlineCasinoControllerAbstract ctrl)
		{
			// When the view is closed, an updated restore refreshes the token list before
			// returning to the token exchange screen.
			if (m_restoreView == null || !m_restoreView.isOpen)
			{
				if (m_restoreView.isUpdated) {
					ctrl.m_tokenExchangeView.RefreshList(true);
				}

				return SimpleSingleton<TokenExchangeTouchState>.I;
			}
			
			m_restoreView.HandleTouchEvent();
			
			return null;
		}

		public void LateUpdate(OnlineCasinoControllerAbstract ctrl) {
		}
	}

	// シックボーの入口演出
	protected class SicBoTouchEventState : SimpleSingleton<SicBoTouchEventState>, TouchEventState
	{
		public void Init(OnlineCasinoControllerAbstract ctrl)
		{
			// Acts only on the VIP room controller. Every renderer of the player model switches to
			// the warp shader, keeping its old shader name, and starts at threshold -4. The menus,
			// the player's collider, its 2D display and the 3D UI camera are hidden, and the warp
			// effect spawns at the SicBo anchor with a sound.
			OnlineVipRoomController o = ctrl as OnlineVipRoomController;
			if (o != null) {
				m_renderers.Clear();
				m_shaderName.Clear();
				m_nowThreshold = THRESHOLD_START;
				m_end = false;
				m_time = 0f;

				Renderer[] ren = o.m_casinoPlayerView.model.root.transform.GetComponentsInChildren<Renderer>(true);
				foreach (var v in ren) {
					m_shaderName.Add(v.material.shader.name);
					v.material.shader = Resources.Load<Shader>("Shaders/VipRoom/Warp");
					v.material.SetColor("_Color", EFFECT_COLOR);
					v.material.SetFloat("_Threshold", m_nowThreshold);
					v.material.renderQueue = 3020;
					m_renderers.Add(v);
				}

				o.HideMenu();
				o.m_casinoPlayerView.collider.enabled = false;
				o.m_casinoPlayerView.Show2D(false);
				o.camera3dUI.gameObject.SetActive(false);

				m_refEffect = Singleton<AssetBundleManager>.I.Get<GameObject>(AssetBundleLabel.VipRoom__Bg, "waapu");
				m_outEffect = Util.GetInstantiateGameObject(m_refEffect, o.vipRoomBgView.m_warpEffectSicBo);
				m_outEffect.transform.localEulerAngles = new Vector3(-90f, 0f, 0f);
				Singleton<SoundManager>.I.PlaySound(SoundId.VipRoomStartChange, false, false, 1f);
			}
		}
		
		public void Terminate(OnlineCasinoControllerAbstract ctrl)
		{
			// Brings back the menus and the player's 2D display; the 3D model was hidden by
			// LateUpdate when the effect ended.
			ctrl.ShowMenu();
			OnlineVipRoomController o = ctrl as OnlineVipRoomController;
			if (o != null) {
				o.m_casinoPlayerView.Show2D(true);
			}
		}
		
		public TouchEventState HandleTouchEvent(OnlineCasinoControllerAbstract ctrl)
		{
			// Acts on m_end, which LateUpdate sets after HandleTouchEvent has already run for that
			// frame, so the boot happens on the next frame. The effect is removed and SicBo's
			// first normal rate boots.
			if (m_end) {
				if (m_outEffect != null) {
					Destroy(m_outEffect);
					m_outEffect = null;
				}
				m_refEffect = null;
				return ctrl.BootGame(false, OnlineGame.Type.SicBo);
			}
			return null;
		}

		private bool m_end = false;
		private float m_time = 0f;
		private GameObject m_refEffect;
		private GameObject m_outEffect;
		private List<Renderer> m_renderers = new List<Renderer>();
		private List<string> m_shaderName = new List<string>();
		
		/// <summary>
		/// Current dissolve threshold, reset to THRESHOLD_START on each VIP Init.
		/// </summary>
		private float m_nowThreshold = THRESHOLD_START;
		private Color EFFECT_COLOR = new Color(1f, 1f, 1f, 0.5f);
		/// <summary>
		/// The threshold rises from -4 at 4.5 per second for FADE_IN_TIME, so it reaches 0.5 as the
		/// second ends; halfway through it is -1.75.
		/// </summary>
		private const float THRESHOLD_START = -4f;
		private const float THRESHOLD_END = 0.5f;
		private const float THRESHOLD_SPEED = 4.5f;
		private const float FADE_IN_TIME = 1f;

		public void LateUpdate(OnlineCasinoControllerAbstract ctrl) {
			// Pushes the threshold to every swapped material while under one second. After that it
			// hides the 3D player, resets the timer and marks the effect done.
			m_time += Time.deltaTime;
			if (m_time < FADE_IN_TIME) {
				m_nowThreshold = THRESHOLD_START + THRESHOLD_SPEED * m_time;
				foreach (var v in m_renderers) {
					v.material.SetFloat("_Threshold", m_nowThreshold);
				}
			} else {
				OnlineVipRoomController o = ctrl as OnlineVipRoomController;
				if (o != null) {
					o.m_casinoPlayerView.Show3D(false);
				}
				m_time = 0f;
				m_end = true;
			}
		}
	}
}

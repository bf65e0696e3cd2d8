/*
 * Drives the client side of an online blackjack table: it turns websocket messages from the server
 * into table state, card, chip and effect views, and turns button touches into "bet", "hit",
 * "stand", "double" and "surrender" messages sent back. OnMessage parses each message's state,
 * active seat and timer with ParseState, then usually queues a Scene object. PlayScene runs one
 * scene coroutine at a time, and each scene calls EndScene when it finishes, which starts the next
 * queued scene. Per-seat views live in maps keyed by seat number, with DealerNumber as the
 * dealer's key, and Clear or RemovePlayer destroy them at the end of a round or when a seat
 * empties. My own chips and bet are tracked locally in m_myChip and my seat's BlackjackPlayer, and
 * UpdateBet reconciles them with the bet totals the server echoes back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class OnlineBlackjackController : OnlineGameControllerAbstruct {

	#region Const

	/// <summary>
	/// Kinds passed to the base GetBgmId; GetMainBgmId in this file asks only for BgmTypeMain.
	/// </summary>
	private const int BgmTypeMain = 0;
	private const int BgmTypeResult = 1;
	private const int BgmTypeBlackjack = 2;

	/// <summary>
	/// Key for the dealer's cards in m_trumpViewsMap, and the case in CalcTrumpPos that lays them
	/// out at the top of the table.
	/// </summary>
	private const int DealerNumber = -1;

	#endregion

	#region Field

	/// <summary>
	/// Built from m_effectPrefabs in OnInit. Every effect is instantiated through it, so it must
	/// exist before any scene runs.
	/// </summary>
	private GameObjectMapping<EffectType, EffectPrefab> m_effectMapping;
	[SerializeField] private List<EffectPrefab> m_effectPrefabs = null;

	/// <summary>
	/// Seat numbers whose players left during Deal, DealEnd or Result. SceneResult skips these
	/// seats, and AddBlackjackPlayer drops a number when a new player takes that seat.
	/// </summary>
	private HashSet<int> m_retiredNumbers = new HashSet<int>();

	/// <summary>
	/// Time.time when the last message carrying "ts" arrived, and that "ts" value in seconds.
	/// ShowUI subtracts the elapsed time from them to start the turn gauges.
	/// </summary>
	private float m_startTime;
	private float m_ts;
	/// <summary>
	/// Per-seat share of the bet that is returned on surrender. SceneSurrender falls back to 0.5
	/// for any seat without an entry.
	/// </summary>
	private Dictionary<int, float> m_surrenderRateMap = new Dictionary<int, float>();

	#endregion

	#region Serialize Field

	#region GameState
	/// <summary>
	/// Last state parsed from the server. BackToCasino relies on the numeric order Idle, Bet, Deal,
	/// DealEnd, Result.
	/// </summary>
	[SerializeField] private GameState m_gameState = GameState.Idle;
	/// <summary>
	/// Seat whose turn it is, read from "actNum". ParseState sets it to 0 when a message lacks that
	/// key.
	/// </summary>
	[SerializeField] private int m_activeNumber = 0;

	//----------

	[SerializeField] private long m_myChip = 0;
	/// <summary>
	/// Read by the dealer 21 cut-in in SceneResult and reset by Clear each round.
	/// </summary>
	[SerializeField] private bool m_myIsBlackjack = false;
	/// <summary>
	/// Bet total from the previous round. Rebet sends it again, and the Rebet button only turns on
	/// when this value is above zero and my chips can cover it.
	/// </summary>
	[SerializeField] private long m_beforeBet = 0;
	/// <summary>
	/// Set once the MyTurn effect has played, so later state messages during the same turn don't
	/// replay it; Clear resets it.
	/// </summary>
	[SerializeField] private bool m_endMyBetTurn = false;

	/// <summary>
	/// Holds the same objects as the values of m_blackjackPlayerMap, kept as a list so SceneStart
	/// can sort them and Clear can walk them.
	/// </summary>
	[SerializeField] private List<BlackjackPlayer> m_blackjackPlayers = new List<BlackjackPlayer>();
	private Dictionary<int, BlackjackPlayer> m_blackjackPlayerMap = new Dictionary<int, BlackjackPlayer>();

	#endregion

	#region Object

	[SerializeField] private Camera m_camera2d = null;
	[SerializeField] private Camera m_camera3d = null;

	[SerializeField] private Transform m_trans2dNGUI = null;

	[SerializeField] private Transform m_effectButtonParent = null;
	[SerializeField] private Transform m_effectChatParent = null;
	[SerializeField] private Transform m_effectCrapParent = null;
	[SerializeField] private Transform m_effectPresentParent = null;
	[SerializeField] private Transform m_effectHappyParent = null;

	#endregion

	#region LoseStreak

	[SerializeField] private int m_loseStreak = 0;

	#endregion

	#region GameHistory

	[SerializeField] private Transform m_gameHistoryParent = null;
	private NGUIGameHistory m_gameHistory = null;

	#endregion

	#region Skill

	[SerializeField] private Camera m_skillCamera = null;

	#endregion

	#region State

	[SerializeField] private UI2DSprite m_gameStateView = null;
	[SerializeField] private StateSpriteInfo[] m_stateSpriteInfos = null;
	private Dictionary<GameState, Sprite> m_stateSrptieMap = new Dictionary<GameState, Sprite>();

	#endregion

	#region BetUI

	[SerializeField] private Transform m_betImage = null;
	[SerializeField] private Transform m_betBalloon = null;

	[SerializeField] private Transform m_betCollider = null;

	/// <summary>
	/// Local positions the bet UI tweens between. The hide position moves it 1200 units to the
	/// right, off screen.
	/// </summary>
	private readonly Vector3 BetUIShowPos = new Vector3(0f, 0f, 0f);
	private readonly Vector3 BetUIHidePos = new Vector3(1200f, 0f, 0f);

	/// <summary>
	/// Tooltip for over-limit and empty-chip bets. Its isPlaying flag keeps the bet balloon from
	/// appearing on top of it.
	/// </summary>
	private ShortChipWarning m_shortChipWarning = null;

	#endregion

	#region DealUI

	[SerializeField] private DealUI m_dealUi = null;

	#endregion

	#region ScoreView

	[SerializeField] private BlackjackScoreView m_prefabBlackjackScoreView = null;

	private BlackjackScoreView m_myScoreView = null;
	private BlackjackScoreView m_dealerScoreView = null;

	#endregion

	#region BetMark

	[SerializeField] private NGUIOtherBetCount m_prefabOtherBetCount = null;

	#endregion

	#region Chip

	/// <summary>
	/// Chip stack objects per seat on the 3D table. Each bet increase adds one stack, and
	/// CreateWinChipView sizes the win pile from how many stacks there are.
	/// </summary>
	private Dictionary<int, List<Transform>> m_chipViewMap = new Dictionary<int, List<Transform>>();
	[SerializeField] private Transform[] m_prefabChipViews = null;

	#endregion

	#region Time

	private Transform m_objEndTime = null;

	#endregion

	#region MyGamePlayer

	[SerializeField] private Transform m_myGamePlayerParent = null;
	private NGUIBetGamePlayer m_myGamePlayer = null;

	#endregion

	#region TimeGauge

	[SerializeField] private Transform m_timeGaugeParent = null;
	private NGUITimeGauge m_myTimeGauge = null;

	#endregion

	#region BetUI

	[SerializeField] private Transform m_betUiParent = null;
	private NGUIBetUI m_betUI = null;

	#endregion

	#region BetLeftUi

	private NGUIBetLeftUI m_betLeftUi = null;

	#endregion

	#region GameWaiting
	
	private GameWaiting m_gameWaiting = null;

	#endregion

	/// <summary>
	/// Card design taken from the alter bundle "trump" entry and used for every TrumpView created.
	/// </summary>
	protected TrumpView.Design m_trumpViewDesign;

	#region UIEffect

	[SerializeField] private Transform m_parentWaiting = null;

	/// <summary>
	/// Round-wide effects, such as the start line and the dealer effects; Clear destroys them
	/// together.
	/// </summary>
	private List<Transform> m_effectObjects = new List<Transform>();
	/// <summary>
	/// Effects tied to one seat, destroyed by ClearPlayerEffect, RemovePlayer or Clear.
	/// </summary>
	private Dictionary<int, List<Transform>> m_playerEffectObjects = new Dictionary<int, List<Transform>>();

	#endregion

	#region OtherPlayerViewMap

	private Dictionary<int, OtherBlackjackPlayerView> m_otherPlayerViewMap = new Dictionary<int, OtherBlackjackPlayerView>();

	#endregion

	#region TrumpViewsMap

	/// <summary>
	/// Card views per seat in deal order: index i of a list is the i-th card. HitTrump and the
	/// dealer reveal in SceneResult rely on this order.
	/// </summary>
	private Dictionary<int, List<TrumpView>> m_trumpViewsMap = new Dictionary<int, List<TrumpView>>();

	#endregion

	#region Flag

	/// <summary>
	/// True while a queued scene coroutine runs. PlayScene starts nothing new until EndScene clears
	/// it.
	/// </summary>
	private bool m_isPlayingScene = false;

	/// <summary>
	/// Guards so that repeated show or hide calls don't restart the slide tweens.
	/// </summary>
	private bool m_isActivateBetUI = false;
	private bool m_isActivateDealUI = false;

	/// <summary>
	/// Set by ShowUI and cleared by HideUI. OnUpdate only checks the turn timer while it is set.
	/// </summary>
	private bool m_isShowUI = false;

	#endregion

	/// <summary>
	/// Local position, with z of -100, given to full-screen effects and to the end-time effect.
	/// </summary>
	private readonly Vector3 WholeEffectPos = Vector3.back * 100f;

	#region Transform Player

	/// <summary>
	/// Seat anchors indexed relative to my seat, so index 0 is always my own seat; see
	/// GetTransformPlayer2d.
	/// </summary>
	[SerializeField] private Transform[] m_transPlayer2ds = null;
	[SerializeField] private Transform[] m_transPlayer3ds = null;

	#endregion

	#region Scene(Animation)

	/// <summary>
	/// Scenes waiting to play, in the order their server messages arrived.
	/// </summary>
	private Queue<Scene> m_sceneQueue = new Queue<Scene>();

	#endregion

	#region Thinking

	/// <summary>
	/// Thinking marker, moved to the active seat during Deal.
	/// </summary>
	private Transform m_objEffectThinking = null;

	#endregion

	#endregion

	#region bgSprite

	[SerializeField] private SpriteRenderer m_bgRenderer = null;

	#endregion

	#region Resource Label

	/// <summary>
	/// Asset bundles requested while OnInit loads: card sprites and ranking sprites.
	/// </summary>
	private static readonly List<AssetBundleLabel> s_loadingAssetBundleLabels = new List<AssetBundleLabel>()
	{
		AssetBundleLabel.Sprites__OnlineGame__Trumps,
		AssetBundleLabel.Sprites__OnlineCasino__GameRanking,
	};

	#endregion

	#region Overrides

	protected override long CurrentChip {
		get {
			return m_myChip;
		}
	}

	protected override OnlineChatView.Param GetOnlineChatViewParam()
	{
		// Gives the chat view the 2D camera, the high-priority panel and the parent transform for
		// each kind of chat effect.
		return new OnlineChatView.Param(m_camera2d,
										GetDepthPriorityPanel(DepthPriority.High), 
										m_effectButtonParent, 
										m_effectChatParent,
										m_effectCrapParent, 
										m_effectPresentParent,
										m_effectHappyParent);
	}

	/// <summary>
	/// Adds to the base class bet total. The double-down scene passes my extra bet here.
	/// </summary>
	private void AddTotalBetChip(long chip)
	{
		m_TotalBetChip += chip;
	}

	/// <summary>
	/// Adds to the base class win total. SceneResult passes my own win chips here.
	/// </summary>
	private void AddTotalWinChip(long chip)
	{
		m_TotalWinChip += chip;
	}

	protected override NGUIGameResultPopup GetGameResultPopup()
	{
		// When the base returns a popup, gives it the 2D camera for touch handling.
		NGUIGameResultPopup popup = base.GetGameResultPopup();
		if (popup != null)
		{
			m_gameResultPopup.HandleTouchCamera = m_camera2d;
		}

		return popup;
	}

	protected override void OnExchangeChip(long exchangeChip)
	{
		// Adds the exchanged chips locally and animates the same amount onto my player view over
		// 0.7 seconds.
		m_myChip += exchangeChip;
		m_myGamePlayer.AddChip(exchangeChip, 0.7f);
	}

	#endregion

	#region Private

	/// <summary>
	/// Creates the seat's list on first use, so that effects can later be destroyed by seat.
	/// </summary>
	private void AddPlayerEffectObject(int number, Transform obj)
	{
		if (!m_playerEffectObjects.ContainsKey(number))
		{
			m_playerEffectObjects.Add(number, new List<Transform>());
		}
		m_playerEffectObjects[number].Add(obj);
	}

	protected override string GetCasinoHelpUrl()
	{
		return "/help/blackjack";
	}

	#endregion
	
	#region GameWaiting

	/// <summary>
	/// Fetches the waiting overlay into m_gameWaiting through Util.GetResourceObject, places it
	/// under m_parentWaiting and shows the given message. It also locks the skill camera, the bet
	/// UI and the shout button until HideWaiting runs.
	/// </summary>
	private void ShowWaiting(string messageKey)
	{
		Util.GetResourceObject(ref m_gameWaiting, "Prefabs/Casino/Waiting", null);
		m_gameWaiting.transform.Initialize(m_parentWaiting);
		m_gameWaiting.SetMessageKey(messageKey);
		m_gameWaiting.Show();
		m_skillCamera.gameObject.SetActive(false);
		m_betUI.Deactive();
		DeactivateShoutButton(true);
	}

	/// <summary>
	/// Reverses ShowWaiting. The null check lets it run even when no overlay was ever loaded.
	/// </summary>
	private void HideWaiting()
	{
		if (m_gameWaiting != null)
		{
			m_gameWaiting.gameObject.SetActive(false);
		}
		m_skillCamera.gameObject.SetActive(true);
		m_betUI.Active();
		ActivateShoutButton();
	}

	private bool IsActiveWaiting()
	{
		return m_gameWaiting != null && m_gameWaiting.gameObject.activeSelf;
	}
	
	#endregion

	#region Scene

	/// <summary>
	/// Enqueues the scene, if one is given, then starts the oldest queued scene unless a scene is
	/// already running. Returns true only when a scene starts. Example: a "hit" and a "stand"
	/// message arriving together queue two scenes, and the stand plays only after the hit scene
	/// calls EndScene.
	/// </summary>
	private bool PlayScene(Scene scene = null)
	{
		if (scene != null)
		{
			m_sceneQueue.Enqueue (scene);
		}

		if (m_isPlayingScene)
		{
			return false;
		}

		if (m_sceneQueue.Count <= 0)
		{
			return false;
		}

		m_isPlayingScene = true;
		Scene playScene = m_sceneQueue.Dequeue ();
		playScene.Play (this);
		return true;
	}

	/// <summary>
	/// Every scene calls this at the end of its coroutine. A scene that never calls it leaves
	/// m_isPlayingScene set and stalls all later scenes.
	/// </summary>
	private void EndScene()
	{
		m_isPlayingScene = false;
		if (PlayScene())
		{
			return;
		}
	}

	#endregion

	#region iTween

	/// <summary>
	/// Stops any tweens already running on the object first, so a hide started during a show tween
	/// doesn't fight it.
	/// </summary>
	private void iTweenMoveTo(GameObject obj, Vector3 pos, float time)
	{
		iTween.Stop (obj);
		iTween.MoveTo(obj, iTween.Hash("position", pos,
			"time", time,
			"isLocal", true,
			"easetype", iTween.EaseType.easeInOutQuint));
	}
	
	#endregion

	#region Show/Hide UI

	/// <summary>
	/// Shows the bet UI for the Bet state. The bet balloon is hidden now and shown again after two
	/// seconds, but only if no chip warning is playing, my bet is still zero and the bet UI is
	/// still active at that time. The timeout is scheduled on every call, before the early return
	/// for a bet UI that is already active.
	/// </summary>
	private void ActivateBetUI()
	{
		m_betBalloon.gameObject.SetActive(false);
		SetTimeOut(2, () =>
		{
			if (!m_shortChipWarning.isPlaying && m_blackjackPlayerMap[myNumber].bet == 0)
			{
				m_betBalloon.gameObject.SetActive(m_isActivateBetUI);
			}
		});
		
		if (m_isActivateBetUI)
		{
			return;
		}
		m_isActivateBetUI = true;
		
		// Rebet needs a previous bet that my current chips can still cover.
		m_betUI.SetRebetActive(m_beforeBet > 0 && m_myChip >= m_beforeBet);
		m_betUI.SetResetActive(false);
		
		m_betCollider.gameObject.SetActive(true);
		m_betImage.gameObject.SetActive(true);
		
		iTweenMoveTo(m_betUI.gameObject, BetUIShowPos, 1f);
	}
	
	private void DeactivateBetUI()
	{
		if (!m_isActivateBetUI)
		{
			return;
		}
		m_isActivateBetUI = false;
		
		m_betCollider.gameObject.SetActive(false);
		m_betImage.gameObject.SetActive(false);
		m_betBalloon.gameObject.SetActive(false);
		
		iTweenMoveTo(m_betUI.gameObject, BetUIHidePos, 1f);
	}

	/// <summary>
	/// With enable true, a button is disabled and masked when an action list is given and lacks its
	/// type. Double is also disabled when m_myChip is below my current bet, since doubling needs
	/// that much again. Every other button gets its collider on and its mask off. With enable
	/// false, all buttons are disabled and masked. A null action list enables every button, subject
	/// to the Double check.
	/// </summary>
	private void SetDealUIColliders(bool enable, List<ActionType> actions = null)
	{
		List<ActionButton> buttons = m_dealUi.actionButtons;
		foreach (ActionButton button in buttons)
		{
			if (enable)
			{
				if (actions != null && !actions.Contains(button.type))
				{
					button.collider.enabled = false;
					if (button.mask != null)
					{
						button.mask.SetActive(true);
					}
					continue;
				}
				if (button.type == ActionType.Double)
				{
					// Example: with a bet of 500 and 300 chips left, Double is disabled; with 500
					// chips left, it is enabled.
					long bet = m_blackjackPlayerMap[myNumber].bet;
					if (m_myChip < bet)
					{
						button.collider.enabled = false;
						if (button.mask != null)
						{
							button.mask.SetActive(true);
						}
						continue;
					}
				}
			}
			
			button.collider.enabled = enable;
			if (button.mask != null)
			{
				button.mask.SetActive(!enable);
			}
		}
	}

	/// <summary>
	/// Enables only the allowed actions and slides the deal panel in; does nothing if the panel is
	/// already shown.
	/// </summary>
	private void ActivateDealUI(List<ActionType> actions)
	{
		if (m_isActivateDealUI)
		{
			return;
		}
		m_isActivateDealUI = true;
		
		SetDealUIColliders(true, actions);
		
		iTweenMoveTo(m_dealUi.root.gameObject, m_dealUi.DealUIShowPos, 1f);
	}

	private void DeactivateDealUI()
	{
		if (!m_isActivateDealUI)
		{
			return;
		}
		m_isActivateDealUI = false;
		
		SetDealUIColliders (false);
		
		iTweenMoveTo(m_dealUi.root.gameObject, m_dealUi.DealUIHidePos, 1f);
	}

	/// <summary>
	/// Resets every turn indicator and hides the bet and deal panels. ShowUI calls it first, so
	/// only the current state's UI stays up.
	/// </summary>
	private void HideUI()
	{
		m_isShowUI = false;

		DeactivateBetUI();
		DeactivateDealUI();
		m_myTimeGauge.Reset();
		foreach (OtherBlackjackPlayerView view in m_otherPlayerViewMap.Values)
		{
			view.otherPlayer.HideTimeGauge();
			view.effectJyunban.gameObject.SetActive(false);
		}

		m_objEffectThinking.gameObject.SetActive(false);
	}

	/// <summary>
	/// Turns the message's "actions" int list into ActionType values by a direct cast. Returns null
	/// when the list is absent, which SetDealUIColliders treats as all actions allowed.
	/// </summary>
	private List<ActionType> ParseActions(Dictionary<string, object> dic)
	{
		List<int> actionTypes = Util.ParseListInt(dic, "actions");
		if (dic == null || actionTypes == null)
		{
			return null;
		}

		List<ActionType> actions = new List<ActionType>();
		foreach (int typeValue in actionTypes)
		{
			ActionType type = (ActionType)typeValue;
			actions.Add(type);
			
		}
		return actions;
	}

	/// <summary>
	/// Rebuilds the UI for m_gameState. In Bet it shows the bet panel and a gauge that drops the
	/// state to Idle and turns off Reset and Rebet when time runs out. In Deal on my turn it shows
	/// the allowed actions and, once per round, vibrates and queues the MyTurn effect. On another
	/// player's turn it shows that seat's gauge and turn marker. In other states the UI simply
	/// stays hidden.
	/// </summary>
	private void ShowUI(List<ActionType> actions = null)
	{
		HideUI();

		m_isShowUI = true;

		// Seconds left on the server timer, minus a 1.5 second margin. Example: "ts" of 15
		// received at Time.time 100, with ShowUI at 102, gives 100 + 15 - 102 - 1.5 = 11.5.
		float diff = m_startTime + m_ts - Time.time - 1.5f;

		switch (m_gameState)
		{
		case GameState.Bet:
			ActivateBetUI();
			m_myTimeGauge.StartTimer(diff, () =>
			{
				if (m_gameState == GameState.Bet)
				{
					m_gameState = GameState.Idle;
				}
				m_betUI.SetResetActive(false);
				m_betUI.SetRebetActive(false);
			});
			HideWaiting();
			// ready comes from the base class; the start sound plays only when it is set.
			if (ready)
			{
				Singleton<SoundManager>.I.PlaySound(SoundId.SE600, false, false, 1f);
			}
			DrawStateView();
			break;
		case GameState.Deal:
			if (m_activeNumber == myNumber)
			{
				ActivateDealUI(actions);
				m_myTimeGauge.StartTimer(diff, null);
				if (!m_endMyBetTurn)
				{
					Vibrate.Play();
					if (ready)
					{
						Singleton<SoundManager>.I.PlaySound(SoundId.SE600, false, false, 1f);
					}
					PlayScene(new SceneWholeEffect(EffectType.MyTurn, 2f));
					m_endMyBetTurn = true;
				}
			}
			else if (m_otherPlayerViewMap.ContainsKey(m_activeNumber))
			{
				m_otherPlayerViewMap[m_activeNumber].otherPlayer.ShowTimeGauge(diff);
				m_otherPlayerViewMap[m_activeNumber].effectJyunban.gameObject.SetActive(true);
			}

			// The thinking marker is placed only for active seat numbers above zero.
			if (m_activeNumber > 0)
			{
				m_objEffectThinking.localPosition = GetEffectPos(m_activeNumber);
				m_objEffectThinking.gameObject.SetActive(true);
			}

			DrawStateView();
			break;
		default:
			break;
		}

	}

	#endregion

	/// <summary>
	/// Maps a seat number to an anchor relative to my seat, wrapping negative results. Example:
	/// with five anchors, myNumber 2 and number 0, 0 - 2 = -2, plus 5 gives index 3. myNumber
	/// itself always maps to 0.
	/// </summary>
	private Transform GetTransformPlayer2d(int number)
	{
		int index = number - myNumber;
		if (index < 0)
		{
			index += m_transPlayer2ds.Length;
		}
		
		return m_transPlayer2ds [index];
	}

	/// <summary>
	/// Uses the same wrap as GetTransformPlayer2d, but with the length of the 3D anchor array.
	/// </summary>
	protected int GetPlayerIndex(int number)
	{
		int index = number - myNumber;
		if (index < 0)
		{
			index += m_transPlayer3ds.Length;
		}
		
		return index;
	}

	private Transform GetTransformPlayer3d(int number)
	{
		int index = GetPlayerIndex (number);
		
		return m_transPlayer3ds [index];
	}

	#region UnityMethods

	/// <summary>
	/// Creates my score view and the dealer's score view once. My view hangs under anchor 0, which
	/// is my seat because anchor indices are relative to myNumber. The dealer view hangs under the
	/// 2D root. Both stay hidden until scores arrive.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		m_alterBundleBgmIds = new List<BgmId>()
		{
			BgmId.M07,
			BgmId.M30,
			BgmId.M31,
		};

		#region ScoreView 

		m_myScoreView = (BlackjackScoreView)Instantiate(m_prefabBlackjackScoreView);
		m_myScoreView.Init(BlackjackScoreView.Type.Player);
		m_myScoreView.transform.parent = m_transPlayer2ds[0];
		m_myScoreView.transform.localScale = Vector3.one;
		m_myScoreView.transform.localPosition = new Vector3(50, -90, -100);
		m_myScoreView.gameObject.SetActive(false);

		m_dealerScoreView = (BlackjackScoreView)Instantiate(m_prefabBlackjackScoreView);
		m_dealerScoreView.Init(BlackjackScoreView.Type.Dealer);
		m_dealerScoreView.transform.parent = m_trans2dNGUI;
		m_dealerScoreView.transform.localScale = Vector3.one;
		m_dealerScoreView.transform.localPosition = new Vector3(50, 150, -100);
		m_dealerScoreView.gameObject.SetActive(false);

		#endregion
	}


	/// <summary>
	/// Runs only when the base touch handling and the skill controller both let the touch through.
	/// On press, it raycasts with the 3D camera first and with the 2D camera only if that misses.
	/// On release, it splits the hit button's name at '_' and dispatches on the first part.
	/// </summary>
	public override void HandleTouchEvent()
	{
		if (!CommonHandleTouchEvent()) return;

		if (!onlineCasinoSkill.HandleTouchEvent())
		{
			return;
		}

		if(Input.GetMouseButtonDown(0))
		{
			if (Singleton<ButtonManager>.I.Raycast(Input.mousePosition, m_camera3d) == null)
			{
				Singleton<ButtonManager>.I.Raycast(Input.mousePosition, m_camera2d);
			}
		}

		if(Input.GetMouseButtonUp(0))
		{
			Button hitButton = Singleton<ButtonManager>.I.hitButton;
			if (hitButton != null)
			{
				string[] btnNames = hitButton.btnName.Split('_');
				
				switch (btnNames[0])
				{
				case "GoToExchange":
					// The exchange popup is offered my chips plus the bet already on the table.
					long canBet = m_myChip;
					if (m_blackjackPlayerMap.ContainsKey(myNumber))
					{
						canBet += m_blackjackPlayerMap[myNumber].bet;
					}
					simpleExchangePopup.Open(canBet, true);
					break;
				case "BtnHit":
					// Action buttons only act in Deal on my own turn. The gauge resets and the
					// panel closes, which disables its colliders, before the request is sent.
					if (m_gameState != GameState.Deal || myNumber != m_activeNumber)
					{
						break;
					}
					
					m_myTimeGauge.Reset();
					DeactivateDealUI();
					Singleton<WebSocketManager>.I.Send("send", "hit");
					break;
				case "BtnStand":
					if (m_gameState != GameState.Deal || myNumber != m_activeNumber)
					{
						break;
					}
					
					m_myTimeGauge.Reset();
					DeactivateDealUI();
					Singleton<WebSocketManager>.I.Send("send", "stand");
					break;
				case "BtnDouble":
					if (m_gameState != GameState.Deal || myNumber != m_activeNumber)
					{
						break;
					}

					// Double is refused locally when my chips can't match the current bet, the
					// same check SetDealUIColliders makes.
					long bet = m_blackjackPlayerMap[myNumber].bet;
					if (m_myChip < bet)
					{
						return;
					}
					
					DeactivateDealUI();
					m_myTimeGauge.Reset();
					
					Singleton<WebSocketManager>.I.Send("send", "double");
					break;
				case "BtnSurrender":
					if (m_gameState != GameState.Deal || myNumber != m_activeNumber)
					{
						break;
					}

					DeactivateDealUI();
					m_myTimeGauge.Reset();

					Singleton<WebSocketManager>.I.Send("send", "surrender");
					break;
				case "Bet":
					// Betting stops once the bet gauge has run out, even while the state is still
					// Bet.
					if (m_gameState != GameState.Bet || m_myTimeGauge.CurrentTime <= 0)
					{
						break;
					}

					// selectBet is the chip denomination chosen in the bet UI; AddMyBet caps it at
					// my chips.
					long selectBet = m_betUI.selectBet;
					if (selectBet > 0)
					{
						AddMyBet(selectBet);
					}
					break;
				case "Reset":
					if (m_gameState != GameState.Bet || m_myTimeGauge.CurrentTime <= 0)
					{
						break;
					}

					ResetBet();
					break;
				case "Rebet":
					if (m_gameState != GameState.Bet)
					{
						break;
					}
					
					// Resets the bet to zero first, then sends the previous total with isRebet
					// true. My local chips and bet follow when the server echoes the bets back
					// through UpdateBet.
					if (m_beforeBet > 0)
					{
						ResetBet();

						SendBet(m_beforeBet, true);
						m_betBalloon.gameObject.SetActive(false);
						m_betUI.SetResetActive(false);
						m_betUI.SetRebetActive(false);
					}
					break;
				case "Shout":
					OnlineChatListView.OpenOrClose(m_onlineGameType);
					break;
				case "Player":
					// My own skill menu is not offered in friend rooms or while the waiting
					// overlay is up.
					if (IsActiveWaiting() || isFriendRoom)
					{
						break;
					}
					Singleton<SoundManager>.I.PlaySound(SoundId.SE001);
					onlineCasinoSkill.ShowMenu(m_myGamePlayer);
					break;
				case "BtnOtherPlayer":
					if (IsActiveWaiting())
					{
						break;
					}
					NGUIGamePlayerBase gamePlayer = hitButton.GetComponentInParent<NGUIGamePlayerBase>();
					if (gamePlayer != null && !gamePlayer.IsEmpty())
					{
						Singleton<SoundManager>.I.PlaySound(SoundId.SE001);
						ShowOnlineCommuView(gamePlayer.OnlinePlayer, gamePlayer.avatar);
					}
					break;
				case "left":
					m_betUI.SelectLeft();
					break;
				case "right":
					m_betUI.SelectRight();
					break;
				case "SelectBet":
					// The part after the underscore is parsed as the index; for example
					// "SelectBet_3" selects 3.
					m_betUI.Select(int.Parse(btnNames[1]), false);
					break;
				}
			}
		}
	}
	#endregion


	#region Chip

	/// <summary>
	/// Adds one chip stack on the seat's 3D anchor, lifted two units and laid flat, and records it
	/// under the seat. My own bets play the chip sound at full volume, other seats at half volume.
	/// </summary>
	private void CreateChipView(int number)
	{
		Transform trans = Instantiate(m_prefabChipViews[0]) as Transform;
		if (!m_chipViewMap.ContainsKey(number))
		{
			m_chipViewMap.Add(number, new List<Transform>());
		}
		trans.parent = GetTransformPlayer3d(number);
		trans.localPosition = Vector3.up * 2f;
		trans.localEulerAngles = new Vector3(90f, 0f, 0f);

		m_chipViewMap[number].Add(trans);

		if (myNumber == number)
		{
			Singleton<SoundManager>.I.PlaySound(SoundId.SE019);
		}
		else
		{
			Singleton<SoundManager>.I.PlaySound(SoundId.SE019, false, false, 0.5f);
		}
	}

	/// <summary>
	/// Chip width and thickness used to lay out the win pile. y is the thickness, applied along
	/// local z because the pile is rotated 90 degrees on x.
	/// </summary>
	private readonly Vector3 chipSize = new Vector3(0.4f, 0.02f, 0.4f);

	/// <summary>
	/// Replaces a seat's bet stacks with a win pile. For each old stack, it clones the prefab's
	/// first child twice, side by side at plus and minus half the chip width, with each pair one
	/// chip thickness further along. Example: three old stacks give six chips at x -0.2 and 0.2, at
	/// offsets 0, -0.02 and -0.04. The template child is hidden and the clones' colliders are off.
	/// Seats without stacks get nothing.
	/// </summary>
	private void CreateWinChipView(int number, long winChip)
	{
		if (!m_chipViewMap.ContainsKey(number))
		{
			return;
		}

		int viewCount = m_chipViewMap[number].Count;
		// The count is read before destroying, because DesotryAllChipView removes the seat's
		// entry.
		DesotryAllChipView(number);

		Transform trans = Instantiate(m_prefabChipViews[0]) as Transform;
		trans.parent = GetTransformPlayer3d(number);
		trans.localPosition = Vector3.up * 2f;
		trans.localEulerAngles = new Vector3(90f, 0f, 0f);

		Transform oldChip = trans.GetChild(0);

		for (int i = 0; i < viewCount; i++)
		{
			Transform newChip = Instantiate(oldChip) as Transform;
			newChip.parent = trans;
			newChip.localPosition = new Vector3(-(chipSize.x / 2), 0f, -(chipSize.y * i));
			newChip.localEulerAngles = Vector3.zero;
			newChip.collider.enabled = false;

			Transform newChip2 = Instantiate(oldChip) as Transform;
			newChip2.parent = trans;
			newChip2.localPosition = new Vector3(chipSize.x / 2, 0f, -(chipSize.y * i));
			newChip2.localEulerAngles = Vector3.zero;
			newChip2.collider.enabled = false;
		}

		oldChip.renderer.enabled = false;

		// The entry was removed above, so this recreates it for the new pile.
		if (!m_chipViewMap.ContainsKey(number))
		{
			m_chipViewMap.Add(number, new List<Transform>());
		}
		m_chipViewMap[number].Add(trans);

		m_myGamePlayer.InstantiateEffect(0, 0.6f, trans, Vector3.zero);
	}

	/// <summary>
	/// Destroys every stack of the seat and removes its key, which also makes a pending CollectChip
	/// skip its payout display.
	/// </summary>
	private void DesotryAllChipView(int number)
	{
		if (!m_chipViewMap.ContainsKey(number))
		{
			return;
		}

		foreach (Transform chipView in m_chipViewMap[number])
		{
			Destroy(chipView.gameObject);
		}
		m_chipViewMap.Remove(number);
	}

	/// <summary>
	/// Adds a chip denomination to my bet, capped at my chips. If the new total passes
	/// m_maxBetChip, a warning shows and nothing changes. With no chips left, a warning shows if a
	/// bet already exists; otherwise a popup offers an exchange. On success, chips drop locally, a
	/// stack is added and the new total, not the increment, is sent. Example: bet 100, selected 50,
	/// chips 30 gives plusBet 30 and sends 130.
	/// </summary>
	private void AddMyBet(long selectBet)
	{
		if (!m_blackjackPlayerMap.ContainsKey(myNumber))
		{
			return;
		}

		long plusBet = Util.Min(selectBet, m_myChip);

		if (m_myChip > 0)
		{
			long nextBet = m_blackjackPlayerMap[myNumber].bet + plusBet;
			if (nextBet > m_maxBetChip)
			{
				m_shortChipWarning.Play(
					Util.GetStringFormat(
					"OVER_BET_WARNING", 
					new object[]{ Util.FormatNumber(m_maxBetChip)}),
					new Vector3(0, 140, 0),
					new Vector3(0, 210, 0),
					3,
					null,
					true);
				return;
			}
		}
		else
		{
			if (m_blackjackPlayerMap[myNumber].bet > 0)
			{
				m_betBalloon.gameObject.SetActive(false);
				m_shortChipWarning.Play(
					Util.GetString("SHORT_CHIP_BET_WARNING"),
					new Vector3(0, 140, 0),
					new Vector3(0, 210, 0),
					3,
					() =>
					{
						if (m_blackjackPlayerMap[myNumber].bet == 0)
						{
							m_betBalloon.gameObject.SetActive(m_isActivateBetUI);
						}
					},
					true);
				return;
			}

			Singleton<CommonUIManager>.I.ShowPopupYesNo(Util.GetString("SHORT_CHIP") + System.Environment.NewLine + Util.GetString("GO_TO_EXCHANGE"), false, () =>
			{
				// チップが足りない場合はチップ交換をスタートさせます
				simpleExchangePopup.Open(m_myChip, true);
			});

			return;
		}

		Singleton<SoundManager>.I.PlaySound(SoundId.SE019);
		m_myChip -= plusBet;
		m_myGamePlayer.ReduceChip(plusBet, 0f);
		CreateChipView(myNumber);

		// Setting the bet here first makes the server's echo of the same total a no-op in
		// UpdateBet, so the chips are not taken twice.
		m_blackjackPlayerMap[myNumber].bet += plusBet;
		m_myGamePlayer.SetBet(m_blackjackPlayerMap[myNumber].bet);
		m_betBalloon.gameObject.SetActive(false);

		SendBet(m_blackjackPlayerMap[myNumber].bet);

		// Rebet is offered when my chips plus the bet on the table can cover the previous bet.
		long canReBet = m_myChip + m_blackjackPlayerMap[myNumber].bet;
		m_betUI.SetResetActive(true);
		m_betUI.SetRebetActive((0 < m_beforeBet) && (m_beforeBet <= canReBet));
	}

	/// <summary>
	/// Applies a server-confirmed total to my seat. The difference from the current bet moves
	/// chips: a raise removes chips and adds a stack, and a drop refunds them. Example: a bet of
	/// 300 and a server total of 0 give diff -300, so 300 chips come back and all stacks are
	/// destroyed. A total above my chips plus my bet is ignored.
	/// </summary>
	private void SetMyBet(long bet, bool isRebet)
	{
		if (!m_blackjackPlayerMap.ContainsKey(myNumber))
		{
			return;
		}

		BlackjackPlayer player = m_blackjackPlayerMap[myNumber];
		long canBet = m_myChip + player.bet;
		if (canBet < bet)
		{
			return;
		}

		long diff = bet - player.bet;
		m_myChip -= diff;

		if (diff > 0)
		{
			m_myGamePlayer.ReduceChip(diff, 0f);
			CreateChipView(myNumber);
		}
		else if (diff < 0)
		{
			m_myGamePlayer.AddChip(-diff, 0f);
		}

		player.bet += diff;
		m_myGamePlayer.SetBet(player.bet);

		if (player.bet == 0)
		{
			DesotryAllChipView(myNumber);
		}

		m_betUI.SetResetActive(0 < player.bet);
		m_betUI.SetRebetActive(!isRebet && (0 < m_beforeBet) && (m_beforeBet <= canBet));
	}

	/// <summary>
	/// Only asks the server for a zero bet. Chips and stacks come back when the zero is echoed and
	/// SetMyBet refunds the difference.
	/// </summary>
	private void ResetBet()
	{
		if (!m_blackjackPlayerMap.ContainsKey(myNumber))
		{
			return;
		}

		SendBet(0);

		if (!m_shortChipWarning.isPlaying)
		{
			m_betBalloon.gameObject.SetActive(true);
		}

		m_betUI.SetResetActive(false);
		m_betUI.SetRebetActive(false);
	}

	/// <summary>
	/// Always sends the whole bet total for my seat; isRebet marks a repeat of the previous bet.
	/// </summary>
	private void SendBet(long currentBet, bool isRebet = false)
	{
		Singleton<WebSocketManager>.I.Send("send", "bet", "value", currentBet, "isRebet", isRebet);
	}
	
	#endregion
	
	#region AddPlayer

	/// <summary>
	/// Registers a seat once; a second call for the same number returns the existing record. For
	/// other seats it builds the player view, a hidden score view, a bet counter and a hidden turn
	/// marker (a Jyunban effect in a wrapper at the seat's position). For my seat it only binds the
	/// player to my own view. It also removes the number from m_retiredNumbers, so a new occupant's
	/// results are shown.
	/// </summary>
	public BlackjackPlayer AddBlackjackPlayer(OnlinePlayer player, bool useEffect = false)
	{
		if (m_blackjackPlayerMap.ContainsKey(player.number))
		{
			return m_blackjackPlayerMap[player.number];
		}

		BlackjackPlayer blackjackPlayer = new BlackjackPlayer();
		m_blackjackPlayerMap.Add(player.number, blackjackPlayer);
		m_blackjackPlayers.Add(blackjackPlayer);
		m_retiredNumbers.Remove(player.number);

		if (player.number != myNumber)
		{
			OtherBlackjackPlayerView otherView = new OtherBlackjackPlayerView();

			Transform playerTrans = GetTransformPlayer2d(player.number);
		
			Util.GetResourceObject<NGUIOtherPlayer>(ref otherView.otherPlayer, "prefabs/casino/OtherPlayer", playerTrans, Vector3.zero);
			otherView.otherPlayer.transform.localPosition = new Vector3(0, -50, 0);
			otherView.otherPlayer.transform.localScale = Vector3.one * 0.8f;
			otherView.otherPlayer.SetUiCamera(m_camera2d);
			otherView.otherPlayer.SetPlayer(player);
			otherView.otherPlayer.ActiveCasinoGpPoint(IsCasinoGpNow());

			otherView.scoreView = (BlackjackScoreView)Instantiate(m_prefabBlackjackScoreView);
			otherView.scoreView.Init(BlackjackScoreView.Type.Player);
			otherView.scoreView.transform.parent = playerTrans;
			otherView.scoreView.transform.localScale = Vector3.one * 0.6f;
			otherView.scoreView.transform.localPosition = new Vector3(50, 40, -100);
			otherView.scoreView.gameObject.SetActive(false);

			otherView.betCount = (NGUIOtherBetCount)Instantiate(m_prefabOtherBetCount);
			otherView.betCount.SetBet(0);
			otherView.betCount.transform.parent = playerTrans;
			otherView.betCount.transform.localScale = Vector3.one * 0.8f;
			otherView.betCount.transform.localPosition = new Vector3(5, -140, 0);

			// The wrapper, not the effect itself, is what ShowUI and HideUI toggle and what
			// RemovePlayer destroys.
			GameObject wrapper = new GameObject("Wrapper");
			wrapper.transform.parent = GetDepthPriorityTrans(DepthPriority.Normal);
			wrapper.transform.localScale = Vector3.one * 0.8f;
			wrapper.transform.localPosition = GetTransformPlayer2d(player.number).localPosition + new Vector3(-56, 20, 0);
			Transform jyunban = m_effectMapping.Instantiate(EffectType.Jyunban, wrapper.transform).transform;
			Vector3 pos = jyunban.transform.localPosition;
			jyunban.transform.localPosition = pos;
			wrapper.SetActive(false);
			otherView.effectJyunban = wrapper.transform;

			m_otherPlayerViewMap.Add(player.number, otherView);
		}
		else
		{
			m_myGamePlayer.SetPlayer(player);
		}

		return blackjackPlayer;
	}

	/// <summary>
	/// Destroys everything tied to a seat: the record, the other-player views, the cards, the chip
	/// stacks and the seat effects. Each step checks its own map, so a seat missing from some maps
	/// is still handled.
	/// </summary>
	public void RemovePlayer(int number)
	{
		if (m_blackjackPlayerMap.ContainsKey(number))
		{
			BlackjackPlayer bpl = m_blackjackPlayerMap[number];
			m_blackjackPlayers.Remove(bpl);
			m_blackjackPlayerMap.Remove(number);
		}

		if (m_otherPlayerViewMap.ContainsKey(number))
		{
			OtherBlackjackPlayerView otherView = m_otherPlayerViewMap[number];
			Destroy(otherView.otherPlayer.gameObject);
			Destroy(otherView.scoreView.gameObject);
			Destroy(otherView.effectJyunban.gameObject);
			Destroy(otherView.betCount.gameObject);
			
			m_otherPlayerViewMap.Remove(number);
		}

		if (m_trumpViewsMap.ContainsKey(number))
		{
			foreach (TrumpView trumpView in m_trumpViewsMap[number])
			{
				Destroy(trumpView.gameObject);
				// Destroy only takes effect at the end of the frame; the flag is set on the view
				// right away.
				trumpView.SetDestroyed(true);
			}
			m_trumpViewsMap.Remove(number);
		}

		if (m_chipViewMap.ContainsKey(number))
		{
			foreach (Transform chipView in m_chipViewMap[number])
			{
				Destroy(chipView.gameObject);
			}
			m_chipViewMap.Remove(number);
		}

		if (m_playerEffectObjects.ContainsKey(number))
		{
			foreach (Transform eff in m_playerEffectObjects[number])
			{
				Destroy(eff.gameObject);
			}
			m_playerEffectObjects.Remove(number);
		}
	}

	#endregion
	
	#region Initialize

	protected override BgmId GetMainBgmId()
	{
		return GetBgmId(BgmTypeMain);
	}

	/// <summary>
	/// Besides the base parsing, reads the card design from the "trump" entry when it is present.
	/// </summary>
	protected override void _ParseAlterBundleInfo(Dictionary<string, object> dic) 
	{
		base._ParseAlterBundleInfo(dic);
		object value = null;
		if(dic.TryGetValue("trump", out value))
		{
			m_trumpViewDesign = (TrumpView.Design)Util.ConvertInt(value);
		}
	}

	/// <summary>
	/// Setup order matters: the effect mapping must exist before the end-time and thinking effects
	/// are created from it. Next come the state sprite map, my chips from the server user data, and
	/// the gauge, bet UI, bet left UI, my player view, the warning and the history prefabs. The bet
	/// UI starts off screen and the deal panel hidden. Card, ranking and skill bundles are queued
	/// for loading, and the background loads last.
	/// </summary>
	public override void OnInit(object param)
	{
		base.OnInit(param);

		InitEffectMapping(ref m_effectMapping, m_effectPrefabs);
		m_effectMapping.AddDepthPriorityPanels(m_depthPriorityPanels);

		m_objEndTime = m_effectMapping.Instantiate(EffectType.EndTime, GetDepthPriorityTrans(DepthPriority.High)).transform;
		m_objEndTime.transform.localPosition = WholeEffectPos;
		m_objEndTime.gameObject.SetActive(false);

		m_objEffectThinking = m_effectMapping.Instantiate(EffectType.Thinking, GetDepthPriorityTrans(DepthPriority.Normal)).transform;

		foreach (StateSpriteInfo info in m_stateSpriteInfos)
		{
			// A later entry for the same state overwrites an earlier one.
			m_stateSrptieMap[info.state] = info.sprite;
		}

		m_myChip = Singleton<ServerDataManager>.I.user.chip;
		m_loseStreak = 0;

		#region TimeGauge

		Util.GetResourceObject(ref m_myTimeGauge, "prefabs/casino/TimeGauge", m_timeGaugeParent, Vector3.zero);
		m_myTimeGauge.transform.Initialize();
		m_myTimeGauge.Init(m_uiType);

		#endregion

		#region BetUI

		Util.GetResourceObject(ref m_betUI, "prefabs/casino/BetUI", m_betUiParent, Vector3.zero);
		m_betUI.transform.Initialize();
		m_betUI.Init(m_selectBets.ToArray(), m_uiType);

		#endregion

		#region BetLeftUi

		Util.GetResourceObject(ref m_betLeftUi, "prefabs/casino/BetLeftUI", m_myGamePlayerParent);
		m_betLeftUi.transform.Initialize();
		m_betLeftUi.Init(m_uiType);
		SetMaskShoutObj(m_betLeftUi.shoutMaskObj, m_betLeftUi.buttonCollier);

		#endregion

		#region MyGamePlayer

		Util.GetResourceObject(ref m_myGamePlayer, "prefabs/casino/BetGamePlayer", m_myGamePlayerParent, Vector3.zero);
		m_myGamePlayer.transform.Initialize();
		m_myGamePlayer.SetUiCamera(m_camera2d);

		#endregion

		Util.GetResourceObject(ref m_shortChipWarning, "Prefabs/Casino/ToolTipWarning", GetDepthPriorityPanel(DepthPriority.Normal).cachedTransform);
		m_shortChipWarning.transform.Initialize();
		m_shortChipWarning.Hide();

		#region GameResult

		Util.GetResourceObject(ref m_gameHistory, "prefabs/casino/GameHistory", m_gameHistoryParent);
		m_gameHistory.transform.Initialize();
		m_gameHistory.Init(m_uiType);

		#endregion

		m_betCollider.gameObject.SetActive(false);
		m_betImage.gameObject.SetActive(false);
		m_betBalloon.gameObject.SetActive(false);

		m_betUI.transform.localPosition = BetUIHidePos;
		m_dealUi.root.localPosition = m_dealUi.DealUIHidePos;

		AddLoadingAssetBundleLabels(s_loadingAssetBundleLabels);
		AddLoadingAssetBundleLabels(OnlineCasinoSkillController.s_preLoadAssetBundles);

		SetBackground();
	}

	protected override void OnLoaded(object param)
	{
		base.OnLoaded(param);
	}

	/// <summary>
	/// Prefers a "bg" sprite from the alter bundle map, then the friend-room background, then the
	/// normal one. The sprite is assigned when the async load calls back.
	/// </summary>
	private void SetBackground()
	{
		AlterBundleSprite abSprite;
		if (m_alterBundleSpriteMap.TryGetValue("bg", out abSprite))
		{
			Singleton<ResourceManager>.I.LoadAsync<Sprite>(
				abSprite.label,
				abSprite.name,
				(sprite) => {m_bgRenderer.sprite = sprite;});
		}
		else if (isFriendRoom)
		{
			Singleton<ResourceManager>.I.LoadAsync<Sprite>(
				AssetBundleLabel.Sprites__OnlineBlackjackV41__Friend.ToString(),
				"blackjack_BG_friend",
				(sprite) => {m_bgRenderer.sprite = sprite;});
		}
		else
		{
			Singleton<ResourceManager>.I.LoadAsync<Sprite>(
				AssetBundleLabel.Sprites__OnlineBlackjackV41__Bg.ToString(),
				"blackjack_BG",
				(sprite) => {m_bgRenderer.sprite = sprite;});
		}
	}

	protected override void OnLoadedFadeInFinish()
	{
		base.OnLoadedFadeInFinish();

		// Restores the bet denomination that OnFinal saved.
		m_betUI.Select(Singleton<LocalDataManager>.I.GetBlackjackBet(), true);
	}

	/// <summary>
	/// Saves the chosen bet denomination for the next visit; skipped if the bet UI was never
	/// loaded.
	/// </summary>
	public override void OnFinal()
	{
		base.OnFinal();
		
		if (m_betUI != null)
		{
			Singleton<LocalDataManager>.I.SetBlackjackBet(m_betUI.selectBet);
		}
	}

	/// <summary>
	/// Disposes the effect mapping, drops sprite and view references and disposes the skill
	/// controller if it is implemented, then runs the base teardown last.
	/// </summary>
	protected override void OnDestroy()
	{
		if (m_effectMapping != null)
		{
			m_effectMapping.Dispose();
		}
		m_prefabOtherBetCount = null;

		if (m_stateSrptieMap != null)
		{
			m_stateSrptieMap.Clear();
		}
		if (m_stateSpriteInfos != null)
		{
			foreach (StateSpriteInfo info in m_stateSpriteInfos)
			{
				info.sprite = null;
			}
			m_stateSpriteInfos = null;
		}
		
		if (m_otherPlayerViewMap != null)
		{
			m_otherPlayerViewMap.Clear();
		}

		if (onlineCasinoSkill.IsImplimented)
		{
			onlineCasinoSkill.Dispose();
		}
		
		base.OnDestroy();
	}

	/// <summary>
	/// Closes my UI when my own turn gauge reaches zero while the UI is shown.
	/// </summary>
	protected override void OnUpdate()
	{
		base.OnUpdate();
		if (m_isShowUI)
		{
			if (m_activeNumber == myNumber)
			{
				if (m_myTimeGauge.CurrentTime <= 0)
				{
					HideUI();
				}
			}
		}
	}

	#endregion

	/// <summary>
	/// Updates m_gameState only when "state" is present, and redraws the state sprite if asked.
	/// Always overwrites m_activeNumber. Restarts the timer base only when "ts" is present. Most
	/// messages pass updateStateView false and let their scene draw the state later.
	/// </summary>
	private void ParseState(Dictionary<string, object> json, bool updateStateView = true)
	{
		if (json.ContainsKey("state"))
		{
			GameState gameState = (GameState)Util.ParseInt(json, "state", 0);
			if (m_gameState != gameState)
			{
				m_gameState = gameState;

				if (updateStateView)
				{
					DrawStateView();
				}
			}
		}
		m_activeNumber = Util.ParseInt(json, "actNum", 0);

		if (json.ContainsKey("ts"))
		{
			m_startTime = Time.time;
			m_ts = Util.ParseInt(json, "ts", 0);
		}
	}

	/// <summary>
	/// States with no sprite in m_stateSrptieMap leave the current sprite unchanged.
	/// </summary>
	private void DrawStateView()
	{
		if (!m_stateSrptieMap.ContainsKey(m_gameState))
		{
			return;
		}

		m_gameStateView.sprite2D = m_stateSrptieMap[m_gameState];
	}

	/// <summary>
	/// Reads "playerTrumps", a map from seat number strings to card strings, into a map from seat
	/// number to card list. Returns null when the key is missing.
	/// </summary>
	private Dictionary<int, List<Trump>> ParsePlayerTrumps(Dictionary<string, object> json)
	{
		if (!json.ContainsKey("playerTrumps"))
		{
			return null;
		}
		
		Dictionary<int, List<Trump>> playerTrumps = new Dictionary<int, List<Trump>>();
		Dictionary<string, object> dicPlayerTrumps = json["playerTrumps"] as Dictionary<string, object>;
		foreach (KeyValuePair<string, object> numberAndTrumps in dicPlayerTrumps)
		{
			int number = int.Parse(numberAndTrumps.Key);
			string trumpValues = numberAndTrumps.Value as string;
			playerTrumps.Add(number, Trump.ParseTrumps(trumpValues));
		}
		return playerTrumps;
	}

	/// <summary>
	/// Has the same shape as ParsePlayerTrumps, but for "playerScores"; each value is an int list
	/// of possible totals.
	/// </summary>
	private Dictionary<int, List<int>> ParsePlayerScores(Dictionary<string, object> dic)
	{
		if (!dic.ContainsKey("playerScores"))
		{
			return null;
		}

		Dictionary<int, List<int>> playerScores = new Dictionary<int, List<int>>();
		Dictionary<string, object> dicScores = dic["playerScores"] as Dictionary<string, object>;
		foreach (KeyValuePair<string, object> numberAndScores in dicScores)
		{
			int number = int.Parse (numberAndScores.Key);
			playerScores.Add (number, Util.ConvertListInt (numberAndScores.Value));
		}

		return playerScores;
	}

	private void ParseIn(Dictionary<string, object> json)
	{
		if (json.ContainsKey("history"))
		{
			List<object> history = json["history"] as List<object>;
			foreach (object obj in history)
			{
				m_gameHistory.SetBlackjackHistory(obj, false);
			}
		}
	}

	/// <summary>
	/// Unlike the other parsers, returns an empty map rather than null when "bets" is missing, so
	/// callers can loop without a check.
	/// </summary>
	private Dictionary<int, long> ParseBets(Dictionary<string, object> dic)
	{
		Dictionary<int, long> betMap = new Dictionary<int, long>();
		if (!dic.ContainsKey("bets"))
		{
			return betMap;
		}

		Dictionary<string, object> dicBets = dic["bets"] as Dictionary<string, object>;
		foreach (KeyValuePair<string, object> numberAndBet in dicBets)
		{
			int number = int.Parse (numberAndBet.Key);
			betMap.Add (number, Util.ConvertLong (numberAndBet.Value));
		}

		return betMap;
	}

	/// <summary>
	/// Ignores bets for seats that are not registered locally.
	/// </summary>
	private void OnMessageBet(Dictionary<string, object> json)
	{
		int number = Util.ParseInt (json, "num", 0);
		if (!m_blackjackPlayerMap.ContainsKey(number))
		{
			return;
		}

		long value = Util.ParseLong (json, "value");
		bool isRebet = Util.ParseBoolean(json, "isRebet");
		
		UpdateBet(number, value, isRebet);
	}

	/// <summary>
	/// Routes a bet total. An unchanged total returns at once, and my own seat goes through
	/// SetMyBet. Other seats update their view by the difference and gain a stack on a raise, or
	/// lose all stacks at zero.
	/// </summary>
	private void UpdateBet(int number, long bet, bool isRebet = false)
	{
		if (!m_blackjackPlayerMap.ContainsKey(number))
		{
			return;
		}

		BlackjackPlayer player = m_blackjackPlayerMap[number];
		
		if(player.bet == bet)
		{
			return;
		}

		if (number == myNumber)
		{
			SetMyBet(bet, isRebet);
			return;
		}

		player.bet = bet;
		
		UpdateOtherPlayerBet(number, bet);

		if (bet > 0)
		{
			CreateChipView(number);
		}
		else
		{
			DesotryAllChipView(number);			
		}
	}

	#region Overrides

	/// <summary>
	/// Only other players' views are updated here; my own chips are kept in m_myChip.
	/// </summary>
	public override void OnSyncChip(int userId, long chip)
	{
		var view = m_otherPlayerViewMap.Values.Where(x => x.otherPlayer.OnlinePlayer.UserId == userId).FirstOrDefault();
		if (view != null)
		{
			view.otherPlayer.SetChip(chip);
		}
	}

	/// <summary>
	/// Only handles messages the base accepted. "in" sets the mode and the history. "state"
	/// rebuilds the UI directly unless a scene is running, because each scene rebuilds the UI when
	/// it ends. The other messages queue a scene, and "stand", "double" and "surrender" also redraw
	/// the state sprite at once.
	/// </summary>
	public override bool OnMessage(BestHTTP.WebSocket.WebSocket web, Dictionary<string, object> json)
	{
		if (!base.OnMessage(web, json))
		{
			return false;
		}

		if (!json.ContainsKey("msg"))
		{
			return true;
		}

		string msg = json["msg"] as string;

		switch (msg)
		{
		case "in":
			m_dealUi.SetGameMode(Util.ParseInt(json, "mode", 0));
			ParseIn(json);
			ParseState(json, false);
			PlayScene(new SceneMessageIn(json));
			break;
		case "state":
			ParseState(json, false);
			if (!m_isPlayingScene)
			{	//シーン再生中は待機
				ShowUI(ParseActions(json));
			}
			break;
		case "bet":
			OnMessageBet(json);
			break;
		case "start":
			// Records the game id, game type and room level in local data when a round starts.
			Singleton<LocalDataManager>.I.SetOnlineGameState(gameId, m_onlineGameType, m_roomLevel);
			ParseState(json, false);
			PlayScene(new SceneStart(json));
			break;
		case "hit":
			ParseState(json, false);
			PlayScene(new SceneHit(json));
			break;
		case "stand":
			ParseState(json);
			PlayScene(new SceneStand(json));
			break;
		case "double":
			ParseState(json);
			PlayScene(new SceneDouble(json));
			break;
		case "surrender":
			ParseState(json);
			PlayScene(new SceneSurrender(json));
			break;
		case "result":
			ParseState(json, false);
			PlayScene(new SceneResult(json));
			break;
		}

		return true;
	}

	#endregion
	
	#region BetMark
	
	/// <summary>
	/// Moves the difference between the new total and the counter's shown bet from the player's
	/// shown chips to the counter. Example: counter at 200 and a new total of 500 give chips -300
	/// and counter +300. Only the views change; the BlackjackPlayer record is not touched here.
	/// </summary>
	private void UpdateOtherPlayerBet(int number, long bet)
	{
		if (!m_otherPlayerViewMap.ContainsKey(number))
		{
			return;
		}
		long diff = bet - m_otherPlayerViewMap[number].betCount.bet;
		m_otherPlayerViewMap[number].otherPlayer.ReduceChip(diff);
		m_otherPlayerViewMap[number].betCount.AddBet(diff);
	}
	
	#endregion

	#region TrumpView

	/// <summary>
	/// New card views start under the 2D root at x 900, scaled 0.6, and are recorded under the
	/// seat. Callers reparent them and move them into place.
	/// </summary>
	private TrumpView CreateTrumpView(int number)
	{
		TrumpView trumpView = TrumpView.InstantiateTrumpView(m_trumpViewDesign);
		trumpView.transform.parent = m_trans2dNGUI;
		trumpView.transform.localPosition = new Vector3(900, 0, 0);
		trumpView.transform.localScale = Vector3.one * 0.6f;
		if (!m_trumpViewsMap.ContainsKey(number))
		{
			m_trumpViewsMap.Add (number, new List<TrumpView>());
		}
		m_trumpViewsMap[number].Add(trumpView);
		return trumpView;
	}

	#endregion

	#region ScoreView

	/// <summary>
	/// Shows the given totals on the seat's score view; seats with no view are ignored.
	/// </summary>
	private void UpdatePlayerScore(int number, List<int> scores)
	{
		if (number == myNumber)
		{
			m_myScoreView.SetScores(scores);
			m_myScoreView.gameObject.SetActive(true);
			return;
		}

		if (m_otherPlayerViewMap.ContainsKey(number))
		{
			m_otherPlayerViewMap[number].scoreView.SetScores(scores);
			m_otherPlayerViewMap[number].scoreView.gameObject.SetActive(true);
		}
	}

	#endregion

	/// <summary>
	/// Ends a round. It resets the per-round flags, hides score views and turn markers, zeroes the
	/// shown bets and calls Clear on each BlackjackPlayer. It destroys all round, seat, card and
	/// chip objects and hides skills. Players stay registered.
	/// </summary>
	private void Clear()
	{
		m_endMyBetTurn = false;
		m_myIsBlackjack = false;

		#region ScoreView

		m_dealerScoreView.gameObject.SetActive(false);
		m_myScoreView.gameObject.SetActive(false);

		#endregion

		#region GamPlayer

		m_myGamePlayer.SetBet(0);
		m_myGamePlayer.EnableCharaMask(false);

		#endregion

		m_objEffectThinking.gameObject.SetActive(false);
		
		foreach (OtherBlackjackPlayerView view in m_otherPlayerViewMap.Values)
		{
			view.scoreView.gameObject.SetActive(false);
			view.effectJyunban.gameObject.SetActive(false);
			view.betCount.SetBet(0);
			view.otherPlayer.EnableCharaMask(false);
		}

		foreach (BlackjackPlayer bpl in m_blackjackPlayers)
		{
			bpl.Clear();
		}
		
		foreach (Transform eff in m_effectObjects)
		{
			Destroy(eff.gameObject);
		}
		m_effectObjects.Clear();
		
		foreach (List<Transform> effs in m_playerEffectObjects.Values)
		{
			foreach (Transform eff in effs)
			{
				Destroy(eff.gameObject);
			}
		}
		m_playerEffectObjects.Clear();
		
		foreach (List<TrumpView> views in m_trumpViewsMap.Values)
		{
			foreach (TrumpView view in views)
			{
				Destroy(view.gameObject);
				view.SetDestroyed(true);
			}
		}
		m_trumpViewsMap.Clear();
		
		foreach (List<Transform> chipViewts in m_chipViewMap.Values)
		{
			foreach (Transform chipViewt in chipViewts)
			{
				Destroy (chipViewt.gameObject);
			}
		}
		m_chipViewMap.Clear();

		#region Skill

		onlineCasinoSkill.Hide();

		#endregion
	}

	/// <summary>
	/// Drops only one seat's effects; SceneResult calls it before placing that seat's result
	/// effects.
	/// </summary>
	private void ClearPlayerEffect(int number)
	{
		if (!m_playerEffectObjects.ContainsKey(number))
		{
			return;
		}
			
		List<Transform> eff = m_playerEffectObjects[number];
		foreach (Transform eff1 in eff)
		{
			Destroy(eff1.gameObject);
		}
		m_playerEffectObjects.Remove(number);
	}

	/// <summary>
	/// Centers cards on zero: x = (index - (count - 1) / 2) * spacing, with a spacing of 50 for the
	/// dealer and me and 20 for other seats. z steps by -0.1 per card so later cards sit in front.
	/// Example: two dealer cards give x -25 and 25 at y 200.
	/// </summary>
	private Vector3 CalcTrumpPos(int number, int index, int trumpCount)
	{
		float xPos;
		if (number == DealerNumber)
		{	//ディーラー
			xPos = (index - (trumpCount - 1f) / 2f) * 50f;
			return new Vector3(xPos, 200, -index * 0.1f);
		}
		if (number == myNumber)
		{
			xPos = (index - (trumpCount - 1f) / 2f) * 50f;
			return new Vector3(xPos, -50, -index * 0.1f);
		}

		xPos = (index - (trumpCount - 1f) / 2f) * 20f;
		return new Vector3(xPos, 60, -index * 0.1f);
	}

	/// <summary>
	/// トランプ生成
	/// </summary>
	/// <param name="number">通信番号</param>
	/// <param name="trump">トランプ情報</param>
	/// <param name="index">何枚目か</param>
	/// <param name="trumpCount">全枚数</param>
	private TrumpView CreatePlayerTrump(int number, Trump trump, int index, int trumpCount, bool playAnime = true)
	{
		TrumpView trumpView = CreateTrumpView(number);
		trumpView.SetTrump(trump);
		trumpView.transform.parent = GetTransformPlayer2d(number);

		if (number == myNumber)
		{
			trumpView.transform.localScale = Vector3.one * 0.7f;
		}
		else
		{
			trumpView.transform.localScale = Vector3.one * 0.4f;
		}

		// Animated cards tween into place while rotated to their back. Cards placed without
		// animation always use the two-card layout, whatever trumpCount is.
		if (playAnime)
		{
			trumpView.iTweenValueTo(CalcTrumpPos(number, index, trumpCount), TrumpView.RotSideBack, 0.4f, 0);
		}
		else
		{
			trumpView.transform.localPosition = CalcTrumpPos(number, index, 2); //ここでは2枚目まで表
		}
		
		return trumpView;
	}

	/// <summary>
	/// My effects sit 30 above my player view; other seats' effects sit 130 above their anchor.
	/// </summary>
	private Vector3 GetEffectPos(int number)
	{
		if (number == myNumber)
		{
			return m_myGamePlayer.transform.localPosition + new Vector3(0, 30, 0);
		}
		return GetTransformPlayer2d (number).localPosition + Vector3.up * 130f;
	}

	private Vector3 GetBlackjackEffectPos(int number)
	{
		return GetEffectPos (number) + Vector3.down * 40f;
	}

	/// <summary>
	/// Sends every chip stack of the seat flying to its player view and empties the list, keeping
	/// the key. My winnings are added to m_myChip at once. The tooltip, chip animation and sound
	/// come after one second, and only if the seat's key still exists; Clear or RemovePlayer in the
	/// meantime would remove it.
	/// </summary>
	private IEnumerator CollectChip(int number, long winChip)
	{
		if (m_chipViewMap.ContainsKey(number))
		{
			NGUIGamePlayerBase gamePlayer = m_myGamePlayer;
			if (m_otherPlayerViewMap.ContainsKey(number))
			{
				gamePlayer = m_otherPlayerViewMap[number].otherPlayer;
			}

			List<Transform> chipViews = m_chipViewMap [number];
			foreach (Transform chipView in chipViews)
			{
				ChipCollecter chipCollecter = chipView.gameObject.AddComponent<ChipCollecter>();
				chipCollecter.Play(m_camera2d, m_camera3d, gamePlayer.transform, true);
			}
			chipViews.Clear();

			if (number == myNumber)
			{
				m_myChip += winChip;
			}

			yield return new WaitForSeconds(1f);

			if (m_chipViewMap.ContainsKey(number))
			{
				DrawToolTipWinChip(number, winChip);
				gamePlayer.AddChip(winChip, 0.7f);
				Singleton<SoundManager>.I.PlaySound(SoundId.SE061);
			}
		}
	}

	/// <summary>
	/// Shows the win amount under the seat, larger for me. It is tracked as a seat effect and
	/// hidden after two seconds.
	/// </summary>
	private void DrawWinChip(int number, long winChip, CasinoSkill casinoSkill)
	{
		NGUIWinChip objWinChip = m_effectMapping.Instantiate(EffectType.WinChip, GetDepthPriorityTrans(DepthPriority.Normal)).GetComponent<NGUIWinChip>();
		objWinChip.SetWinChip(winChip, casinoSkill);
		if (number == myNumber)
		{
			objWinChip.transform.localScale = Vector3.one * 0.6f;
			objWinChip.transform.localPosition = GetTransformPlayer2d(number).localPosition + new Vector3(0, -70f, -150f);
		}
		else
		{
			objWinChip.transform.localScale = Vector3.one * 0.4f;
			objWinChip.transform.localPosition = GetTransformPlayer2d(number).localPosition + new Vector3(0, -40f, -150f);
		}

		AddPlayerEffectObject(number, objWinChip.transform);
		
		SetTimeOut(2, () =>
		{
			if (objWinChip != null)
			{
				objWinChip.gameObject.SetActive(false);
			}
		} );
	}

	/// <summary>
	/// Places a chip tooltip at the player's screen position, fetched into a fresh local on each
	/// call. A seat without a view gets no tooltip.
	/// </summary>
	private void DrawToolTipWinChip(int number, long winChip)
	{
		NGUIGamePlayerBase gamePlayer = null;
		if (number == myNumber)
		{
			gamePlayer = m_myGamePlayer;
		}
		else if (m_otherPlayerViewMap.ContainsKey(number))
		{
			gamePlayer = m_otherPlayerViewMap[number].otherPlayer;
		}

		if (gamePlayer != null)
		{
			NGUIToolTip toolTip = null;
			Util.GetResourceObject(ref toolTip, "prefabs/casino/ToolTip");
			toolTip.transform.Initialize(GetDepthPriorityPanel(DepthPriority.Normal).cachedTransform);
			Vector3 screenPos = m_camera2d.WorldToScreenPoint(gamePlayer.transform.position);
			toolTip.ShowChips(m_camera2d, screenPos, winChip, () =>
			                  {
				toolTip.gameObject.SetActive(false);
			});

			AddPlayerEffectObject(number, toolTip.transform);
		}
	}

	/// <summary>
	/// Returns the possible hand totals, lowest first. Face-down cards (suit None) are skipped, and
	/// cards above ten count as ten. Each ace may add ten while the running total is below 12,
	/// adding one entry each time. A single ace with a sum of 11 returns only 21. Examples: A,K
	/// sums to 11 with one ace and returns [21]; A,5 returns [6, 16]; A,A returns [2, 12]; 9,8
	/// returns [17].
	/// </summary>
	private List<int> CalcScores(List<Trump> trumps)
	{
		List<int> scores = new List<int>();

		int sum = 0;
		int aceCount = 0;
		foreach (Trump trump in trumps)
		{
			if (trump.suit == Trump.Suit.None)
			{
				continue;
			}

			if (trump.number == (int)Trump.Number.ACE)
			{
				aceCount++;
			}

			if (trump.number > (int)Trump.Number.TEN)
			{
				sum += (int)Trump.Number.TEN;
			}
			else
			{
				sum += trump.number;
			}
		}
		
		if (sum == 11 && aceCount == 1)
		{
			scores.Add(21);
		}
		else
		{
			scores.Add(sum);
			for (int i = 0; i < aceCount; i++)
			{
				if (sum >= 12)
				{
					break;
				}

				sum += 10;
				scores.Add(sum);
			}
		}

		return scores;
	}

	/// <summary>
	/// Registers every player already at the table.
	/// </summary>
	public override void OnPlayers()
	{
		foreach (OnlinePlayer player in players)
		{
			AddBlackjackPlayer(player);
		}
	}

	public override void OnInPlayer(OnlinePlayer player)
	{
		AddBlackjackPlayer(player, true);
	}

	/// <summary>
	/// Players who leave mid-round are remembered until another player takes the seat, so the result
	/// scene skips their results and chip animations.
	/// </summary>
	public override void OnOutPlayer(OnlinePlayer player)
	{
		base.OnOutPlayer(player);

		RemovePlayer (player.number);

		// Leaving during Idle or Bet is not recorded.
		switch (m_gameState)
		{
		case GameState.Deal:
		case GameState.DealEnd:
		case GameState.Result:
			if (!m_retiredNumbers.Contains(player.number))
			{
				m_retiredNumbers.Add(player.number);
			}
			break;
		}
	}

	/// <summary>
	/// Refreshes the skill controller for the view of the given seat.
	/// </summary>
	public override void OnCasinoSkillPlayer(OnlinePlayer player)
	{
		if (player.number != myNumber)
		{
			if (m_otherPlayerViewMap.ContainsKey(player.number))
			{
				onlineCasinoSkill.UpdatePlayer(m_otherPlayerViewMap[player.number].otherPlayer, isFriendRoom);
			}
		}
		else if (m_myGamePlayer != null)
		{
			onlineCasinoSkill.UpdatePlayer(m_myGamePlayer, isFriendRoom);
		}
	}

	#region Chat/Commu Info

	/// <summary>
	/// My chat bubble anchors at my avatar and other bubbles at their seat; returns null for an
	/// unregistered seat.
	/// </summary>
	protected override OnlineChatPosition GetOnlineChatPosition(int number)
	{
		if (number == myNumber)
		{
			Vector3 pos = m_camera2d.WorldToScreenPoint(m_myGamePlayer.avatar.transform.position + Vector3.forward * 50f);
			return new OnlineChatPosition(pos, OnlineChatView.Pivot.BottomLeft);
		}
		
		if (!m_blackjackPlayerMap.ContainsKey(number))
		{
			return null;
		}

		Vector3 screenPos = m_camera2d.WorldToScreenPoint(GetTransformPlayer2d(number).position + new Vector3(0f, 0f, 50f));
		return new OnlineChatPosition(screenPos, OnlineChatView.Pivot.Bottom);
	}

	protected override OnlineChatPosition GetOnlineCommuPosition(int number)
	{
		if (number == myNumber)
		{
			Vector3 pos = m_camera2d.WorldToScreenPoint(m_myGamePlayer.avatar.transform.position + new Vector3(0f, 0f, 50f));
			return new OnlineChatPosition(pos, OnlineChatView.Pivot.Center);
		}
		
		Vector3 screenPos = m_camera2d.WorldToScreenPoint(GetTransformPlayer2d(number).position + new Vector3(0f, 0f, 50f));
		return new OnlineChatPosition(screenPos, OnlineChatView.Pivot.Center);
	}

	public override Vector3 GetOnlineCommuChipOffset()
	{
		return new Vector3(-40, -110f, 0);
	}

	public override Vector3 GetOnlineCommuClapStampOffset(int toNumber)
	{
		// Seat offset relative to me in a five-seat ring. Example: myNumber 3 and toNumber 1 give
		// (1 - 3 + 5) % 5 = 3, so the offset is zero; only offsets 0 and 2 get a nonzero offset.
		var playerIndex = (toNumber - myNumber + 5) % 5;
		
		if (playerIndex == 0)
		{
			return new Vector3(90, 10f, 0);
			
		}

		if (playerIndex == 2)
		{
			return new Vector3(90, 0f, 0);
		}
		return Vector3.zero;
	}

	/// <summary>
	/// Returns null for another seat that has no view.
	/// </summary>
	protected override ModelThumbnailView GetModelThumbnailView(int number)
	{
		if (number != myNumber)
		{
            OtherBlackjackPlayerView view;
            if (m_otherPlayerViewMap.TryGetValue(number, out view))
			{
				return view.otherPlayer.avatar;
			}
		}
		else
		{
			return m_myGamePlayer.avatar;
		}
		return null;
	}

	#endregion

	#region Effects

	protected override System.Collections.IEnumerator ShowGameStartEffect()
	{
		UIPanel panel = GetDepthPriorityPanel(DepthPriority.High);
		yield return StartCoroutine(PlayGameStartEffect(m_gameStartEffect, panel.cachedTransform, panel));
	}

	#endregion

	#region LiveRanking

	protected override void OnStartLiveRanking()
	{
		base.OnStartLiveRanking();
		UIPanel panel = GetDepthPriorityPanel(DepthPriority.High);
		ShowLiveRankingEffect(panel.cachedTransform, panel);
	}

	#endregion


	#region Cut In

	/// <summary>
	/// The 3D camera is off during a cut-in and turns back on when the cut-in completes.
	/// </summary>
	protected override void OnPlayCutin()
	{
		base.OnPlayCutin();
		m_camera3d.enabled = false;
	}

	protected override void OnPlayCutinComplete()
	{
		base.OnPlayCutinComplete();
		m_camera3d.enabled = true;
	}

	#endregion

	/// <summary>
	/// Leaving with a bet on the table during Deal or DealEnd (state values 2 and 3) forces the
	/// CONFIRM_LOSE exit and drops customMessage.
	/// </summary>
	protected override void BackToCasino(bool isShowResult = true, RoomOutType roomOutType = RoomOutType.NONE, string customMessage = null)
	{
		if (m_blackjackPlayerMap.ContainsKey(myNumber)
		    && m_blackjackPlayerMap[myNumber].bet > 0
		    && 1 < (int)m_gameState && (int)m_gameState < 4)
		{
			base.BackToCasino(isShowResult, RoomOutType.CONFIRM_LOSE);
		}
		else
		{
			base.BackToCasino(isShowResult, roomOutType, customMessage);
		}
	}

	/// <summary>
	/// Finds an occupied other-player view by user id; returns null if there is none.
	/// </summary>
	private OtherBlackjackPlayerView GetOtherBlackjackPlayerViewFromUserId(int userId)
	{
		return m_otherPlayerViewMap.Values.Where(x => x.otherPlayer != null && !x.otherPlayer.IsEmpty() && x.otherPlayer.OnlinePlayer.UserId == userId).FirstOrDefault();
	}

	#region EnumClass

	/// <summary>
	/// Server action ints are cast straight to these values, so Hit is 1 and Surrender is 5.
	/// </summary>
	public enum ActionType
	{
		Hit = 1,
		Stand,
		Split,
		Double,
		Surrender,
	}

	/// <summary>
	/// Keys into m_effectMapping.
	/// </summary>
	private enum EffectType
	{
		None = -1,
		BurstMy,
		BurstOther,
		Blackjack,
		Nice21,
		BetStart,
		Start,
		MyTurn,
		ChangeTrump,
		WinMy,
		WinOther,
		LoseMy,
		LoseOther,
		DrawMy,
		DrawOther,
		WinChip,
		Jyunban,
		Syoubu,
		EndTime,
		LiveRanking,
		Thinking,
		DealerBlackjack,
		DealerNice21,
		Surrender,
		DoubleDown,
		SyoubuRed,
		Dealer21,
		ReachBlackjack,
		BlackjackCutIn,
		LoseStreak,
		WinAfterLoseStreak,
		CutinAllInMy,
		CutinAllInOtherRight,
		CutinAllInOtherLeft,
		CutinWinWithAllInMy,
	}

	/// <summary>
	/// Cast from the server's "state" int; BackToCasino compares the raw numbers.
	/// </summary>
	public enum GameState
	{
		Idle = 0,
		Bet = 1,
		Deal,
		DealEnd,
		Result,
	}

	private enum TouchEventState
	{
		Default,
		Button,
	}

	#endregion

	#region private class

	/// <summary>
	/// Inspector entry that binds one EffectType to its prefab through its generic base.
	/// </summary>
	[System.Serializable]
	private class EffectPrefab : GameObjectPrefab<EffectType>
	{

	}

	/// <summary>
	/// Inspector pairing of a state with its sprite, copied into m_stateSrptieMap in OnInit.
	/// </summary>
	[System.Serializable]
	public class StateSpriteInfo
	{
		public GameState state;
		public Sprite sprite;
	}

	/// <summary>
	/// One deal panel button: its action, its collider, and the mask shown while it is disabled.
	/// </summary>
	[System.Serializable]
	private class ActionButton
	{
		public ActionType type;
		public Collider collider;
		public GameObject mask;
	}

	/// <summary>
	/// Deal panel layout. root is the background, which is what slides in and out.
	/// </summary>
	[System.Serializable]
	private class DealUI
	{
		public UI2DSprite background;
		public UIGrid grid;
		public List<ActionButton> actionButtons;

		public readonly Vector3 DealUIShowPos = Vector3.zero;
		public readonly Vector3 DealUIHidePos = new Vector3(600f, 0f, 0f);

		public Transform root
		{
			get
			{
				return background.transform;
			}
		}

		/// <summary>
		/// Mode 1 allows Double and Surrender as well as Hit and Stand; any other mode keeps only
		/// Hit and Stand. Each hidden button shrinks the background by one grid cell, and the grid
		/// then repositions. Example: with four buttons, mode 0 hides two, so the width drops by
		/// two cell widths.
		/// </summary>
		public void SetGameMode(int mode)
		{
			List<ActionType> activeActionTypes;
			
			List<ActionType> tempActionTypes = new List<ActionType>()
			{
				ActionType.Hit,
				ActionType.Stand
			};
			activeActionTypes = tempActionTypes;

			switch (mode)
			{
			case 1:
				activeActionTypes.Add(ActionType.Double);
				activeActionTypes.Add(ActionType.Surrender);
				break;
			}

			int deleteCount = 0;
			foreach (ActionButton button in actionButtons)
			{
				if (!activeActionTypes.Contains(button.type))
				{
					button.collider.gameObject.SetActive(false);
					deleteCount++;
				}
			}
			
			if(0 < deleteCount)
			{
				int width = background.width;
				background.SetDimensions(width - (deleteCount * (int)grid.cellWidth), background.height);
				grid.Reposition();
			}
		}
	}

	/// <summary>
	/// Views for one other seat, created in AddBlackjackPlayer and destroyed in RemovePlayer.
	/// </summary>
	private class OtherBlackjackPlayerView
	{
		public NGUIOtherPlayer otherPlayer;
		public BlackjackScoreView scoreView;
		public NGUIOtherBetCount betCount;
		public Transform effectJyunban;
	}

	/// <summary>
	/// A queued table animation. Play must start work that ends with ctrl.EndScene.
	/// </summary>
	interface Scene
	{
		void Play(OnlineBlackjackController ctrl);
	}

	/// <summary>
	/// SceneIn
	/// </summary>
	private class SceneMessageIn : Scene
	{
		private Dictionary<string, object> m_dic;
		
		public SceneMessageIn(Dictionary<string, object> dic)
		{
			m_dic = dic;
		}
		
		public void Play(OnlineBlackjackController ctrl)
		{
			ctrl.StartCoroutine (SceneMessageInCoroutine(ctrl));
		}

		/// <summary>
		/// Rebuilds the table for a player joining mid-round: state, the waiting overlay outside
		/// Bet, the other seats' bets, the dealt cards and scores, and the dealer's cards with
		/// their computed totals, then the UI.
		/// </summary>
		private IEnumerator SceneMessageInCoroutine(OnlineBlackjackController ctrl)
		{
			ctrl.ParseState(m_dic);
			ctrl.DrawStateView();

			if (ctrl.m_gameState != GameState.Bet)
			{
				ctrl.ShowWaiting("NEXT_GAME_WAITING_TEXT");
			}

			float waitTime = 0;

			#region Bet

			object obj = null;
			if (m_dic.TryGetValue("bets", out obj))
			{
				Dictionary<string, object> dicBets = obj as Dictionary<string, object>;
				foreach (KeyValuePair<string, object> numberAndBet in dicBets)
				{
					int number = int.Parse (numberAndBet.Key);
					int bet = Util.ConvertInt (numberAndBet.Value);
					
					// Only the views are updated here, not the BlackjackPlayer records.
					ctrl.UpdateOtherPlayerBet(number, bet);
				}
			}

			#endregion

			#region PlayerTrump

			Dictionary<int, List<Trump>> playerTrumps = ctrl.ParsePlayerTrumps(m_dic);
			if (playerTrumps != null)
			{
				foreach (KeyValuePair<int, List<Trump>> numTrumps in playerTrumps)
				{
					int number = numTrumps.Key;
					List<Trump> trumps = numTrumps.Value;
					for (int i = 0; i < trumps.Count; i++)
					{
						// Cards appear in place without animation.
						ctrl.CreatePlayerTrump(number, trumps[i], i, trumps.Count, false);
					}
				}

				#region PlayerScore

				Dictionary<int, List<int>> playerScores = ctrl.ParsePlayerScores(m_dic);
				if (playerScores != null)
				{
					foreach (KeyValuePair<int, List<int>> numScores in playerScores)
					{
						int number = numScores.Key;
						ctrl.UpdatePlayerScore(number, numScores.Value);

						EffectType effectType = EffectType.None;
						Transform prefabEffect = null;
						Vector3 effectPos = Vector3.zero;

						if (numScores.Value.Count > 0 && numScores.Value[0] == 21)
						{
							List<Trump> trumps = null;
							if (playerTrumps.TryGetValue(number, out trumps) && trumps.Count == 2)
							{
								effectType = EffectType.Blackjack;
								effectPos = ctrl.GetBlackjackEffectPos(number);
							}
							else
							{
								effectType = EffectType.Nice21;
								effectPos = ctrl.GetEffectPos(number);
							}
						}
						else if (numScores.Value.Count > 0 && numScores.Value[0] > 21)
						{
							effectType = (number == ctrl.myNumber) ? EffectType.BurstMy : EffectType.BurstOther ;
						}

						if (prefabEffect != null)
						{
							Transform effect = ctrl.m_effectMapping.Instantiate(effectType, ctrl.GetDepthPriorityTrans(DepthPriority.Normal)).transform;
							effect.localPosition = effectPos;
							ctrl.AddPlayerEffectObject(number, effect);
						}
					}
				}

				#endregion
			}

			#endregion

			#region DealerTrump + Score

			if (m_dic.TryGetValue("dealerTrumps", out obj))
			{
				List<Trump> dealerTrumps = Trump.ParseTrumps(obj as string);
				for (int i = 0; i < dealerTrumps.Count; i++)
				{
					TrumpView trumpView = ctrl.CreateTrumpView(DealerNumber);
					trumpView.SetTrump(dealerTrumps[i]);
					trumpView.transform.localPosition = ctrl.CalcTrumpPos(DealerNumber, i, dealerTrumps.Count);
					if (dealerTrumps[i].suit != Trump.Suit.None)
					{
						trumpView.transform.localPosition = ctrl.CalcTrumpPos(DealerNumber, i, dealerTrumps.Count);
					}
				}

				// The dealer totals are computed locally; CalcScores skips face-down cards, so a
				// hidden card doesn't count.
				ctrl.m_dealerScoreView.SetScores(ctrl.CalcScores(dealerTrumps));
				ctrl.m_dealerScoreView.gameObject.SetActive(true);
			}

			#endregion
			
			if (waitTime > 0)
			{
				yield return new WaitForSeconds(waitTime);
			}
			ctrl.ShowUI(ctrl.ParseActions(m_dic));
			ctrl.EndScene ();
		}
	}

	/// <summary>
	/// Shows a full-screen effect for a fixed time, then destroys it; ShowUI queues it for the
	/// MyTurn notice.
	/// </summary>
	private class SceneWholeEffect : Scene
	{
		private EffectType m_effectType;
		private float m_time;

		public SceneWholeEffect(EffectType effectType, float time)
		{
			m_effectType = effectType;
			m_time = time;
		}

		public void Play(OnlineBlackjackController ctrl)
		{
			ctrl.StartCoroutine(SceneWholeEffecttCoroutine(ctrl));
		}

		private IEnumerator SceneWholeEffecttCoroutine(OnlineBlackjackController ctrl)
		{
			Transform effect = ctrl.m_effectMapping.Instantiate(m_effectType, ctrl.GetDepthPriorityTrans(DepthPriority.High)).transform;
			effect.localPosition = ctrl.WholeEffectPos;
			yield return new WaitForSeconds(m_time);
			Destroy(effect.gameObject);
			
			ctrl.EndScene ();
		}

	}

	private class SceneStart : Scene
	{
		private Dictionary<string, object> m_dic;

		public SceneStart(Dictionary<string, object> dic)
		{
			m_dic = dic;
		}

		public void Play(OnlineBlackjackController ctrl)
		{
			ctrl.StartCoroutine (ShowStartCoroutine(ctrl));
		}

		/// <summary>
		/// Only sets the chip display when it differs from the given value.
		/// </summary>
		private void FixUserChip(NGUIGamePlayerBase gamePlayer, long chip)
		{
			if (gamePlayer.Chip == chip)
			{
				return;
			}

			gamePlayer.SetChip(chip);
		}

		/// <summary>
		/// Starts a round. It applies each seat's bet, shows the start line effect, lays out the
		/// first two cards of every hand and of the dealer, and records and shows the scores. It
		/// marks each 21, then rebuilds the UI.
		/// </summary>
		private IEnumerator ShowStartCoroutine(OnlineBlackjackController ctrl)
		{
			float waitTime = 0;

			#region BetReduce

			Dictionary<int, long> bets = ctrl.ParseBets(m_dic);
			foreach (KeyValuePair<int, long> numBet in bets)
			{
				int number = numBet.Key;
				long bet = numBet.Value;
				if (!ctrl.m_blackjackPlayerMap.ContainsKey(number))
				{
					continue;
				}

				if (number != ctrl.myNumber)
				{
					ctrl.UpdateBet(number, bet);
					continue;
				}

				// For my seat, when the player's chip count is below the bet, the shortfall is
				// taken from m_myChip and the display is set to match before the bet is applied.
				// Example: Chip 400 and bet 500 take 100 from m_myChip.
				OnlinePlayer player = ctrl.GetPlayer(number);
				if (player != null)
				{
					long change = player.Chip - bet;
					if (change < 0)
					{
						ctrl.m_myChip += change;
						FixUserChip(ctrl.m_myGamePlayer, ctrl.m_myChip);
					}
				}

				ctrl.UpdateBet(number, bet);
			}

			#endregion

			yield return new WaitForSeconds(waitTime);

			#region Line Effect

			Transform pobjEffect = ctrl.m_effectMapping.Instantiate(EffectType.Start, ctrl.GetDepthPriorityTrans(DepthPriority.Normal)).transform;
			ctrl.m_effectObjects.Add(pobjEffect);

			Singleton<SoundManager>.I.PlaySound(SoundId.SE351);

			#endregion

			if (m_dic.ContainsKey("hands"))
			{
				// The player list is sorted before cards are placed, using BlackjackPlayer's own
				// comparison.
				ctrl.m_blackjackPlayers.Sort ();

				Dictionary<string, object> dicTrumps = m_dic["hands"] as Dictionary<string, object>;
				foreach (KeyValuePair<string, object> numTrumps in dicTrumps)
				{
					int number = int.Parse(numTrumps.Key);
					List<Trump> trumps = Trump.ParseTrumps(numTrumps.Value as string);
					
					// The dealer's first one or two cards use the two-card layout; SceneResult
					// adds the later dealer cards.
					if ((number == DealerNumber) && (trumps.Count >= 1))
					{
						#region DealerTrumps

						TrumpView tv1 = ctrl.CreateTrumpView(DealerNumber);
						tv1.SetTrump(trumps[0]);
						tv1.transform.localPosition = ctrl.CalcTrumpPos(DealerNumber, 0, 2);
						
						if (trumps.Count == 2)
						{
							TrumpView tv2 = ctrl.CreateTrumpView(DealerNumber);
							tv2.SetTrump(trumps[1]);
							tv2.transform.localPosition = ctrl.CalcTrumpPos(DealerNumber, 1, 2);
						}
						
						#endregion
						
						continue;
					}

					#region PlayerTrumps

					if (trumps.Count >= 1 && ctrl.m_blackjackPlayerMap.ContainsKey(number))
					{
						TrumpView t1 = ctrl.CreatePlayerTrump(number, trumps[0], 0, 2, false);
						if (trumps.Count == 2)
						{
							TrumpView t2 = ctrl.CreatePlayerTrump(number, trumps[1], 1, 2, false);
						}
					}
					
					#endregion
				}
			}

			if (m_dic.ContainsKey("scores"))
			{
				Dictionary<string, object> dicScores = m_dic["scores"] as Dictionary<string, object>;
				foreach (KeyValuePair<string, object> numScores in dicScores)
				{
					int number = int.Parse (numScores.Key);
					if (!ctrl.m_blackjackPlayerMap.ContainsKey(number))
					{
						continue;
					}
						
					List<int> scores = Util.ConvertListInt(numScores.Value);
					// The scores are stored on the record as well as shown.
					ctrl.m_blackjackPlayerMap[number].scores = scores;

					if (scores.Count > 0)
					{
						ctrl.UpdatePlayerScore(number, scores);
						
						if (scores[0] == 21)
						{
							Transform objBlackjack = ctrl.m_effectMapping.Instantiate(EffectType.Nice21, ctrl.GetDepthPriorityTrans(DepthPriority.Normal)).transform;
							objBlackjack.localPosition = ctrl.GetEffectPos(number);
							ctrl.AddPlayerEffectObject(number, objBlackjack);
						}
					}
				}
			}

			yield return new WaitForSeconds(waitTime);
			
			ctrl.ShowUI(ctrl.ParseActions(m_dic));
			ctrl.EndScene ();
		}
	}

	/// <summary>
	/// Plays a hit. It hides the seat's turn markers, deals the new cards and updates the score
	/// effects. If the round has left Deal, it waits two seconds, then redraws the state and the
	/// UI. SceneDouble reuses its helpers.
	/// </summary>
	private class SceneHit : Scene
	{
		protected Dictionary<string, object> m_dic;
		protected EffectType m_scoreEffect = EffectType.None;

		public SceneHit(Dictionary<string, object> dic)
		{
			m_dic = dic;
		}

		public virtual void Play(OnlineBlackjackController ctrl)
		{
			ctrl.StartCoroutine (SceneHitCoroutine(ctrl));
		}

		protected IEnumerator SceneHitCoroutine(OnlineBlackjackController ctrl)
		{
			int number = Util.ParseInt (m_dic, "num", 0);

			Singleton<SoundManager>.I.PlaySound(SoundId.SE517);
			
			HideTurnUI(ctrl, number);
			
			yield return ctrl.StartCoroutine(HitTrump(ctrl, number));
			
			yield return ctrl.StartCoroutine(UpdateScore(ctrl, number));

			GameState gameState = (GameState)Util.ParseInt(m_dic, "state", 0);
			if (gameState != GameState.Deal)
			{
				yield return new WaitForSeconds(2f);
			}
			ctrl.DrawStateView();
			ctrl.ShowUI(ctrl.ParseActions(m_dic));
			
			ctrl.EndScene ();
		}

		/// <summary>
		/// Cards already shown are tweened to the layout for the new count and turned upright. Each
		/// new card is dealt with animation and flipped face up after 0.5 seconds. Example for my
		/// seat: with two cards shown and three in the message, the two shift to x -50 and 0 and
		/// the third lands at 50. Seats with no card views are skipped.
		/// </summary>
		protected IEnumerator HitTrump(OnlineBlackjackController ctrl, int number)
		{
			List<Trump> trumps = Trump.ParseTrumps(m_dic["trumps"] as string);
			
			if (ctrl.m_trumpViewsMap.ContainsKey(number))
			{
				List<TrumpView> trumpViews = ctrl.m_trumpViewsMap [number];
				for (int i = 0; i < trumps.Count; i++)
				{
					if (i < trumpViews.Count)
					{
						//すでにトランプが配られている
						trumpViews [i].iTweenValueTo(ctrl.CalcTrumpPos(number, i, trumps.Count), Quaternion.identity, 0.4f, 0);
					}
					else
					{//トランプが配られていない
						TrumpView trumpView = ctrl.CreatePlayerTrump(number, trumps[i], i, trumps.Count, true);
						yield return new WaitForSeconds(0.5f);
						trumpView.Turn(TrumpView.Side.Front, 0f);
					}
				}

				yield return new WaitForSeconds(1f);
			}
		}

		protected void HideTurnUI(OnlineBlackjackController ctrl, int number)
		{
			OtherBlackjackPlayerView otherView;
			if (ctrl.m_otherPlayerViewMap.TryGetValue(number, out otherView))
			{
				otherView.otherPlayer.HideTimeGauge();
				otherView.effectJyunban.gameObject.SetActive(false);
			}

			ctrl.m_objEffectThinking.gameObject.SetActive(false);
		}

		/// <summary>
		/// Totals are checked in order. The first one equal to 21 picks Nice21, scaled 0.6 for
		/// other seats; the first one above 21 picks the burst effect. Example: [7, 17] gives no
		/// effect and [22] gives a burst. The effect plays after 0.5 seconds for seats with a view.
		/// The chosen type is kept in m_scoreEffect so that SceneDouble can tell whether a score
		/// effect played.
		/// </summary>
		protected IEnumerator UpdateScore(OnlineBlackjackController ctrl, int number)
		{
			m_scoreEffect = EffectType.None;

			List<int> scores = Util.ParseListInt(m_dic, "scores");
			if (scores != null)
			{
				ctrl.UpdatePlayerScore(number, scores);
				
				int soundId = 0;
				Vector3 localPos = Vector3.zero;
				Vector3 effectScale = Vector3.one;
				EffectType effectType = EffectType.None;

				foreach (int score in scores)
				{
					if (score == 21)
					{
						effectType = EffectType.Nice21;
						if (number != ctrl.myNumber)
						{
							effectScale *= 0.6f;
						}
						soundId = SoundId.SE083;
						localPos = ctrl.GetEffectPos(number);
						break;
					}
					else if (score > 21)
					{
						effectType = (number == ctrl.myNumber) ? EffectType.BurstMy : EffectType.BurstOther ;
						soundId = SoundId.SE084;
						localPos = ctrl.GetTransformPlayer2d(number).localPosition;
						break;
					}
				}
				
				if (effectType != EffectType.None)
				{
					yield return new WaitForSeconds(0.5f);
					
					if (number == ctrl.myNumber || ctrl.m_otherPlayerViewMap.ContainsKey(number))
					{
						Transform effect = ctrl.m_effectMapping.Instantiate(effectType, ctrl.GetDepthPriorityTrans(DepthPriority.Normal)).transform;
						effect.gameObject.AddComponent<ParticleScaleHelper>();
						effect.localScale = effectScale;
						effect.localPosition = localPos;
						ctrl.AddPlayerEffectObject(number, effect);

						Singleton<SoundManager>.I.PlaySound(soundId);
					}
				}

				m_scoreEffect = effectType;
			}
		}
	}

	/// <summary>
	/// Double down: plays the effect, applies the doubled bet after two seconds, deals one card and
	/// shows the score. If no score effect played, it shows the red showdown effect. Seats with no
	/// view skip the whole animation.
	/// </summary>
	private class SceneDouble : SceneHit
	{
		public SceneDouble(Dictionary<string, object> dic) : base (dic)
		{ 

		}

		public override void Play(OnlineBlackjackController ctrl)
		{
			ctrl.StartCoroutine (PlayDoubleDown (ctrl));
		}
		
		/// <summary>
		/// ダブルダウン
		/// </summary>
		private IEnumerator PlayDoubleDown(OnlineBlackjackController ctrl)
		{
			int number = Util.ParseInt (m_dic, "num", 0);
			long bet = Util.ParseLong (m_dic, "bet");
			
			HideTurnUI(ctrl, number);
			
			if (number == ctrl.myNumber || ctrl.m_otherPlayerViewMap.ContainsKey(number))
			{
				Transform dobleEffect = ctrl.m_effectMapping.Instantiate(EffectType.DoubleDown, ctrl.GetDepthPriorityTrans(DepthPriority.Normal)).transform;
				dobleEffect.gameObject.AddComponent<ParticleScaleHelper>();
				dobleEffect.localPosition = ctrl.GetTransformPlayer2d(number).localPosition;
				dobleEffect.localScale = (number == ctrl.myNumber) ? Vector3.one : Vector3.one * 0.6f;
				ctrl.AddPlayerEffectObject(number, dobleEffect);

				Singleton<SoundManager>.I.PlaySound(SoundId.SE098);
				
				yield return new WaitForSeconds(2f);
				
				long currentBet = ctrl.m_blackjackPlayerMap[ctrl.myNumber].bet;
				ctrl.UpdateBet(number, bet);
				if (number == ctrl.myNumber)
				{
					// Only my own extra bet is added to the total of bet chips.
					ctrl.AddTotalBetChip(bet - currentBet);
				}

				dobleEffect.gameObject.SetActive(false);
				
				yield return new WaitForSeconds(1f);
				
				yield return ctrl.StartCoroutine(HitTrump(ctrl, number));
				
				yield return ctrl.StartCoroutine(UpdateScore(ctrl, number));
				
				yield return new WaitForSeconds(1.0f);

				if (m_scoreEffect == EffectType.None)
				{
					Transform syoubuEffect = ctrl.m_effectMapping.Instantiate(EffectType.SyoubuRed, ctrl.GetDepthPriorityTrans(DepthPriority.Normal)).transform;
					syoubuEffect.transform.localPosition = ctrl.GetEffectPos(number);
					ctrl.AddPlayerEffectObject(number, syoubuEffect);

					Singleton<SoundManager>.I.PlaySound(SoundId.SE087);
				}
			}
			
			GameState gameState = (GameState)Util.ParseInt(m_dic, "state", 0);
			if (gameState != GameState.Deal)
			{
				yield return new WaitForSeconds(2f);
			}
			ctrl.DrawStateView();

			ctrl.ShowUI(ctrl.ParseActions(m_dic));
			
			ctrl.EndScene ();
		}
	}

	private class SceneStand : Scene
	{
		private Dictionary<string, object> m_dic;
		
		public SceneStand(Dictionary<string, object> dic)
		{
			m_dic = dic;
		}

		public void Play(OnlineBlackjackController ctrl)
		{
			ctrl.StartCoroutine (SceneStandCoroutine(ctrl));
		}

		/// <summary>
		/// Clears the seat's turn markers and shows the showdown effect for one second before
		/// rebuilding the UI.
		/// </summary>
		private IEnumerator SceneStandCoroutine(OnlineBlackjackController ctrl)
		{
			int number = Util.ParseInt (m_dic, "num", 0);

			OtherBlackjackPlayerView otherView = null;
			if (ctrl.m_otherPlayerViewMap.TryGetValue(number, out otherView))
			{
				otherView.otherPlayer.HideTimeGauge();
				otherView.effectJyunban.gameObject.SetActive(false);
			}

			ctrl.m_objEffectThinking.gameObject.SetActive(false);

			Transform effect = ctrl.m_effectMapping.Instantiate(EffectType.Syoubu, ctrl.GetDepthPriorityTrans(DepthPriority.Normal)).transform;
			effect.transform.localPosition = ctrl.GetEffectPos(number);
			ctrl.AddPlayerEffectObject(number, effect);

			Singleton<SoundManager>.I.PlaySound(SoundId.SE087);
			
			yield return new WaitForSeconds(1.0f);

			ctrl.ShowUI(ctrl.ParseActions(m_dic));

			ctrl.EndScene ();
		}
	}

	private class SceneSurrender : Scene
	{
		private Dictionary<string, object> m_dic;

		public SceneSurrender(Dictionary<string, object> dic)
		{
			m_dic = dic;
		}

		public void Play(OnlineBlackjackController ctrl)
		{
			ctrl.StartCoroutine (SceneSurrenderCoroutine(ctrl));
		}

		/// <summary>
		/// Greys out the surrendering player, then returns part of the bet: backChip = floor(bet *
		/// rate), where rate is 0.5 unless m_surrenderRateMap holds one for the seat. Example: a
		/// bet of 1000 returns 500. Half the chip stacks, rounded down, are destroyed from the end
		/// of the list and the rest are collected. Example: with five stacks, two are destroyed and
		/// three fly back.
		/// </summary>
		private IEnumerator SceneSurrenderCoroutine(OnlineBlackjackController ctrl)
		{
			int number = Util.ParseInt (m_dic, "num", 0);
			if (number == ctrl.myNumber)
			{
				ctrl.m_myGamePlayer.EnableCharaMask(true);
			}
			else if (ctrl.m_otherPlayerViewMap.ContainsKey(number))
			{
				OtherBlackjackPlayerView otherView = ctrl.m_otherPlayerViewMap[number];
				otherView.otherPlayer.HideTimeGauge();
				otherView.otherPlayer.EnableCharaMask(true);
				otherView.effectJyunban.gameObject.SetActive(false);
			}

			ctrl.m_objEffectThinking.gameObject.SetActive(false);

			Transform effect = ctrl.m_effectMapping.Instantiate(EffectType.Surrender, ctrl.GetDepthPriorityTrans(DepthPriority.Normal)).transform;
			effect.transform.localPosition = ctrl.GetEffectPos(number);
			ctrl.AddPlayerEffectObject(number, effect);

			Singleton<SoundManager>.I.PlaySound(SoundId.SE004);

			yield return new WaitForSeconds(1f);
			
			if (ctrl.m_blackjackPlayerMap.ContainsKey(number))
			{
				float surrenderRate = 0.5f;
				if (ctrl.m_surrenderRateMap.ContainsKey(number))
				{
					surrenderRate = ctrl.m_surrenderRateMap[number];
				}

				BlackjackPlayer blackjackPlayer = ctrl.m_blackjackPlayerMap[number];
				long backChip = Util.FloorToLong((double)blackjackPlayer.bet * (double)surrenderRate);
				ctrl.DrawWinChip(number, backChip, null);

				yield return new WaitForSeconds(1f);
				
				// The 3D camera is raised above the 2D camera while chips fly, unless the waiting
				// overlay is up, and restored afterwards.
				float depth3D = ctrl.m_camera3d.depth;
				if (!ctrl.IsActiveWaiting())
				{
					ctrl.m_camera3d.depth = ctrl.m_camera2d.depth + 0.1f;
				}
				
				if (ctrl.m_chipViewMap.ContainsKey(number))
				{
					List<Transform> chipViews = ctrl.m_chipViewMap[number];
					int chipViewCount = chipViews.Count;
					int removeCount = Mathf.FloorToInt((float)chipViewCount / 2f);
					for (int i = 0; i < removeCount; i++)
					{
						int removeIndex = chipViews.Count - 1;
						Destroy(chipViews[removeIndex].gameObject);
						chipViews.RemoveAt(removeIndex);
					}

					ctrl.StartCoroutine(ctrl.CollectChip (number, backChip));

					yield return new WaitForSeconds(1f);
				}

				ctrl.m_camera3d.depth = depth3D;
			}

			if (number == ctrl.myNumber)
			{
				ctrl.m_myGamePlayer.SetBet(0);
			}
			else if (ctrl.m_otherPlayerViewMap.ContainsKey(number))
			{
				OtherBlackjackPlayerView otherView = ctrl.m_otherPlayerViewMap[number];
				otherView.betCount.SetBet(0);
			}
			
			ctrl.ShowUI(ctrl.ParseActions(m_dic));
			
			ctrl.EndScene ();
		}
	}

	/// <summary>
	/// Ends a round. It shows the end-time effect, reveals the dealer's cards and plays skill
	/// successes. It shows each seat's result and sound, plays at most one cut-in and pays out
	/// chips. Then it refreshes the rankings and clears the table.
	/// </summary>
	private class SceneResult : Scene
	{
		private Dictionary<string, object> m_dic;
		
		public SceneResult(Dictionary<string, object> dic)
		{
			m_dic = dic;
		}
		
		public void Play(OnlineBlackjackController ctrl)
		{
			ctrl.StartCoroutine (SceneResultCoroutine(ctrl));
			// Locks ranking list updates while the result plays.
			ctrl.gameRankingView.SetListViewUpdateLock(true);
		}

		private IEnumerator SceneResultCoroutine(OnlineBlackjackController ctrl)
		{
			ctrl.HideUI();

			ctrl.DrawStateView();

			// Without "results", the table is just cleared.
			Dictionary<string, object> dicResult = m_dic["results"] as Dictionary<string, object>;
			if(dicResult == null)
			{
				ctrl.Clear();
				ctrl.ShowUI(ctrl.ParseActions(m_dic));
				ctrl.EndScene();
				yield break;
			}

			bool draw21 = true;
			foreach (KeyValuePair<string, object> numResult in dicResult)
			{
				int number = int.Parse(numResult.Key);

				if (number == ctrl.myNumber)
				{
					if (!ctrl.m_retiredNumbers.Contains(number))
					{
						Dictionary<string, object> dicResult2 = numResult.Value as Dictionary<string, object>;
						ctrl.AddTotalWinChip(Util.ParseLong(dicResult2, "winChip"));
						if (ctrl.IsCasinoGpNow())
						{
							BlackjackResult resultType = (BlackjackResult)Util.ParseInt(dicResult2, "result", 0);
							switch (resultType)
							{
							case BlackjackResult.Win:
							case BlackjackResult.Blackjack:
								ctrl.m_casinoGrandPrixPoint++;
								break;
							default:
								draw21 = false;
								break;
							}
						}
					}
					break;
				}
			}

			Singleton<SoundManager>.I.NormalizePlaySound(SoundId.SE069, 0.2f, 1.8f);
			ctrl.m_objEndTime.gameObject.SetActive(true);
			yield return new WaitForSeconds(1f);

			Singleton<SoundManager>.I.PlaySound(SoundId.SE091);
			yield return new WaitForSeconds(2.75f);
					
			ctrl.m_objEndTime.gameObject.SetActive(false);
			
			#region DealerTrumps

			List<Trump> dealerTrumps = Trump.ParseTrumps(m_dic["dealerTrumps"] as string);
			// The reveal needs the two dealer cards placed by SceneStart. Card 0 is already face
			// up, and card 1 is turned. Each later card shifts the earlier ones to the new layout,
			// and a new view is added to the same list, so trumpViews[i] exists. Example: at i =
			// 2, cards 0 and 1 move to x -50 and 0, and card 2 goes to 50. After each card, the
			// running totals are redrawn.
			if (ctrl.m_trumpViewsMap.ContainsKey(DealerNumber))
			{
				List<TrumpView> trumpViews = ctrl.m_trumpViewsMap[DealerNumber];
				if (trumpViews.Count >= 2)
				{
					List<Trump> realDealerTrumps = new List<Trump>();
					List<int> dealerScores = null;
						
					bool playedAnimBlackjack = false;

					for (int i = 0; i < dealerTrumps.Count; i++)
					{
						realDealerTrumps.Add(dealerTrumps[i]);
						
						if (i == 0)
						{
							continue;
						}
						else if (i > 1)
						{
							for (int j = 0; j < i; j++)
							{
								trumpViews[j].iTweenValueTo(ctrl.CalcTrumpPos(DealerNumber, j, i + 1), Quaternion.identity, 0.4f, 0);
							}
							
							ctrl.CreateTrumpView(DealerNumber);
							trumpViews[i].iTweenValueTo(ctrl.CalcTrumpPos(DealerNumber, i, i + 1), TrumpView.RotSideBack, 0.5f, 0);

							yield return new WaitForSeconds(0.6f);
						}

						trumpViews[i].SetTrump(dealerTrumps[i]);
						trumpViews[i].Turn(TrumpView.Side.Front, 0f);
						
						yield return new WaitForSeconds(0.5f);
						
						dealerScores = ctrl.CalcScores(realDealerTrumps);
						ctrl.m_dealerScoreView.SetScores(dealerScores);
						
						#region Blackjack
						
						// 21 on exactly two cards is a dealer blackjack, 21 on more cards is
						// Nice21, and a total above 21 uses the burst effect.
						if (realDealerTrumps.Count == 2
						    && dealerScores.Count > 0
						    && dealerScores[0] == 21)
						{
							playedAnimBlackjack = true;
							yield return new WaitForSeconds(0.5f);

							Transform effect = ctrl.m_effectMapping.Instantiate(EffectType.DealerBlackjack, ctrl.GetDepthPriorityTrans(DepthPriority.Normal)).transform;
							effect.localPosition = new Vector3(0, 200, 0);
							ctrl.m_effectObjects.Add(effect);

							Singleton<SoundManager>.I.PlaySound(SoundId.SE082);
						}
						else if (dealerScores.Count > 0
						         && dealerScores[0] == 21)
						{//21
							yield return new WaitForSeconds(0.5f);

							Transform effect = ctrl.m_effectMapping.Instantiate(EffectType.DealerNice21, ctrl.GetDepthPriorityTrans(DepthPriority.Normal)).transform;
							effect.localPosition = new Vector3(0, 200, 0);
							ctrl.m_effectObjects.Add(effect);

							Singleton<SoundManager>.I.PlaySound(SoundId.SE083);
						}
						else if (dealerScores.Count > 0
						         && dealerScores[0] > 21)
						{//burst
							yield return new WaitForSeconds(0.5f);

							Transform effect = ctrl.m_effectMapping.Instantiate(EffectType.BurstMy, ctrl.GetDepthPriorityTrans(DepthPriority.Normal)).transform;
							effect.localPosition = new Vector3(0, 200, 0);
							ctrl.m_effectObjects.Add(effect);

							Singleton<SoundManager>.I.PlaySound(SoundId.SE084);
						}
						
						#endregion
						
						#region Cut In
						
						// Besides the condition below, the cut-in needs the matching alter bundle
						// prefab entry, and it waits for that prefab's seconds.
						if (dealerScores[0] == 21)
						{
							if (playedAnimBlackjack || !ctrl.m_myIsBlackjack)
							//引き分けの場合、プレイヤーがブラックジャックの場合は再生しない
							{
								AlterBundlePrefab prefab;
								if(ctrl.m_alterBundlePrefabMap.TryGetValue(25, out prefab))
								{
									ctrl.OnPlayCutin();
									
									Transform objCutIn = ctrl.m_effectMapping.Instantiate(EffectType.Dealer21, ctrl.GetDepthPriorityTrans(DepthPriority.Normal), null, Vector3.back * 200f).transform;
									ctrl.m_effectObjects.Add(objCutIn);

									Singleton<SoundManager>.I.PlaySound(prefab.soundId);

									yield return new WaitForSeconds(prefab.second);
									
									ctrl.OnPlayCutinComplete();
								}
							}
						}
						
						#endregion
						
						yield return new WaitForSeconds(1f);
					}
				}
			}
			#endregion

			yield return new WaitForSeconds(1f);
			
			#region Skill

			// Starts a success effect for each seat with a nonzero skill value, then waits 1.5
			// seconds if the map has any entries.
			Dictionary<int, int> numberSkillSuccessMap = OnlineCasinoSkillController.ParseResultCasinoSkills(m_dic);
			foreach (KeyValuePair<int, int> numberSkillSuccess in numberSkillSuccessMap)
			{
				if (numberSkillSuccess.Value == 0)
				{
					continue;
				}

				if (numberSkillSuccess.Key == ctrl.myNumber)
				{
					ctrl.StartCoroutine(ctrl.onlineCasinoSkill.SuccessSkillCoroutine(ctrl.m_myGamePlayer));
					continue;
				}

				if (ctrl.m_otherPlayerViewMap.ContainsKey(numberSkillSuccess.Key))
				{
					var view = ctrl.m_otherPlayerViewMap[numberSkillSuccess.Key];
					ctrl.StartCoroutine(ctrl.onlineCasinoSkill.SuccessSkillCoroutine(view.otherPlayer));
				}
			}

			if (0 < numberSkillSuccessMap.Count)
			{
				yield return new WaitForSeconds(1.5f);
			}
			#endregion

			// guitarSeSoundId collects one shared sound for other seats: an other-player win
			// (SE1018) beats a draw, which beats a loss. isPlaySe turns false once my own result
			// plays, and then the shared sound stays silent.
			int guitarSeSoundId = 0;
			bool isPlaySe = true;

			// Holds my lose streak from before this round, because the loop below updates
			// m_loseStreak.
			int winStreak = ctrl.m_loseStreak;
			bool isPlayWinCutIn = false;
			bool isPlayAllInCutIn = false;
			foreach (KeyValuePair<string, object> numResult in dicResult)
			{
				int number = int.Parse (numResult.Key);
				ctrl.ClearPlayerEffect(number);

				if(ctrl.m_retiredNumbers.Contains(number))
				{
					continue;
				}

				Dictionary<string, object> dicResult2 = numResult.Value as Dictionary<string, object>;
				BlackjackResult resultType = (BlackjackResult)Util.ParseInt(dicResult2, "result", 0);
				long winChip = Util.ParseLong(dicResult2, "winChip");
				int guitarSe = 0;
				Transform objResult = null;
				Vector3 diffPos = Vector3.back * ((number == ctrl.myNumber) ? 60f : 50f);
				Avatar avatar = null;
				CasinoSkill casinoSkill = null;

				// Win and Blackjack show a win-streak effect and win chips. Draw shows the draw
				// effect and the returned chips. Surrender shows nothing here. Any other value
				// counts as a loss and adds to my lose streak.
				switch (resultType)
				{
				case BlackjackResult.Win:
				case BlackjackResult.Blackjack:
					int sameResultCount = 0;
					if (m_dic.ContainsKey("winStreak"))
					{
						Dictionary<string, object> dicTemp = m_dic["winStreak"] as Dictionary<string, object>;
						sameResultCount = Util.ParseInt(dicTemp, numResult.Key, 0);
					}
					EffectType effectType = (number == ctrl.myNumber) ? EffectType.WinMy : EffectType.WinOther;
					WinStreakEffect effect = ctrl.m_effectMapping.Instantiate(effectType).GetComponent<WinStreakEffect>();
					if (number != ctrl.myNumber)
					{
						effect.TweenHitStar(new Vector2(-135, -90), new Vector2(135, -410), 1000f);
					}
					effect.Show(sameResultCount, number == ctrl.myNumber, number == ctrl.myNumber, false);

					objResult = effect.transform;

					if (number == ctrl.myNumber)
					{
						isPlayWinCutIn = true;
						isPlaySe = false;
						ctrl.m_loseStreak = 0;
						BlackjackPlayer player = ctrl.m_blackjackPlayerMap[ctrl.myNumber];
						// All in: no chips left while a bet is on the table.
						if (ctrl.m_myChip == 0
						    && player.bet > 0)
						{
							isPlayAllInCutIn = true;
						}

						avatar = Singleton<ServerDataManager>.I.GetAvatarByModelId(ctrl.m_myGamePlayer.OnlinePlayer.AvatarId);
					}
					else if (ctrl.m_otherPlayerViewMap.ContainsKey(number))
					{
						diffPos += Vector3.down * 40f + Vector3.back * 10;
						guitarSeSoundId = SoundId.SE1018;

						avatar = Singleton<ServerDataManager>.I.GetAvatarByModelId(ctrl.m_otherPlayerViewMap[number].otherPlayer.OnlinePlayer.AvatarId);
					}

					// The skill bonus is shown only when the seat's skill value is exactly 1.
					if (avatar != null
					    && numberSkillSuccessMap != null
					    && numberSkillSuccessMap.ContainsKey(number)
					    && numberSkillSuccessMap[number] == 1)
					{
						casinoSkill = Singleton<ServerDataManager>.I.GetCasinoSkill(avatar.casinoSkillId);
					}

					ctrl.DrawWinChip(number, winChip, casinoSkill);
					break;
				case BlackjackResult.Draw:
					EffectType drawEffectType = (number == ctrl.myNumber) ? EffectType.DrawMy : EffectType.DrawOther;
					objResult = ctrl.m_effectMapping.Instantiate(drawEffectType).transform;

					if (number == ctrl.myNumber)
					{
						avatar = Singleton<ServerDataManager>.I.GetAvatarByModelId(ctrl.m_myGamePlayer.OnlinePlayer.AvatarId);
					}
					else if (ctrl.m_otherPlayerViewMap.ContainsKey(number))
					{
						avatar = Singleton<ServerDataManager>.I.GetAvatarByModelId(ctrl.m_otherPlayerViewMap[number].otherPlayer.OnlinePlayer.AvatarId);
					}

					if (avatar != null
					    && numberSkillSuccessMap != null
					    && numberSkillSuccessMap.ContainsKey(number)
					    && numberSkillSuccessMap[number] == 1)
					{
						casinoSkill = Singleton<ServerDataManager>.I.GetCasinoSkill(avatar.casinoSkillId);
					}

					ctrl.DrawWinChip(number, winChip, casinoSkill);

					if (number == ctrl.myNumber)
					{
						guitarSe = SoundId.SE073;
						isPlaySe = false;
						ctrl.m_loseStreak = 0;
					}
					else
					{
						diffPos += Vector3.up * 30f;
						if (guitarSeSoundId != SoundId.SE1018)
						{
							guitarSeSoundId = SoundId.SE073;
						}
					}
					break;
				case BlackjackResult.Surrender:
					break;
				default:
					EffectType lostEffectType = (number == ctrl.myNumber) ? EffectType.LoseMy : EffectType.LoseOther;
					objResult = ctrl.m_effectMapping.Instantiate(lostEffectType).transform;

					if (number == ctrl.myNumber)
					{
						guitarSe = SoundId.SE521;
						isPlaySe = false;
						ctrl.m_loseStreak++;
					}
					else
					{
						if (guitarSeSoundId == 0)
						{
							guitarSeSoundId = SoundId.SE521;
						}
					}
					break;
				}

				if (objResult != null)
				{
					objResult.parent = ctrl.GetDepthPriorityTrans(DepthPriority.Normal);
					objResult.localScale = Vector3.one;
					objResult.localPosition = ctrl.GetTransformPlayer2d(number).localPosition + diffPos;
					objResult.gameObject.SetActive(true);
					ctrl.AddPlayerEffectObject(number, objResult);
				}

				if (guitarSe > 0)
				{
					Singleton<SoundManager>.I.PlaySound(guitarSe);
				}
			}

			#region CutIn

			if (winStreak == 4
			    && ctrl.m_loseStreak == 5)
			{
				AlterBundlePrefab prefab;
				if(ctrl.m_alterBundlePrefabMap.TryGetValue(28, out prefab))
				{
					ctrl.OnPlayCutin();

					Transform effect = ctrl.m_effectMapping.Instantiate(EffectType.LoseStreak, ctrl.GetDepthPriorityTrans(DepthPriority.High), null, Vector3.back * 200f).transform;
					ctrl.m_effectObjects.Add(effect);
					Singleton<SoundManager>.I.PlaySound(prefab.soundId);
					yield return new WaitForSeconds(prefab.second);

					ctrl.OnPlayCutinComplete();
				}
			}
			else if (winStreak >= 5
			         && isPlayWinCutIn)
			{
				AlterBundlePrefab prefab;
				if(ctrl.m_alterBundlePrefabMap.TryGetValue(29, out prefab))
				{
					ctrl.OnPlayCutin();

					Transform effect = ctrl.m_effectMapping.Instantiate(EffectType.WinAfterLoseStreak, ctrl.GetDepthPriorityTrans(DepthPriority.High), null, Vector3.back * 200f).transform;
					ctrl.m_effectObjects.Add(effect);
					Singleton<SoundManager>.I.PlaySound(prefab.soundId);
					yield return new WaitForSeconds(prefab.second);

					ctrl.OnPlayCutinComplete();
				}
			}
			else if (isPlayAllInCutIn)
			{
				AlterBundlePrefab prefab;
				if(ctrl.m_alterBundlePrefabMap.TryGetValue(33, out prefab))
				{
					ctrl.OnPlayCutin();

					Transform effect = ctrl.m_effectMapping.Instantiate(EffectType.CutinWinWithAllInMy, ctrl.GetDepthPriorityTrans(DepthPriority.High), null, Vector3.back * 200f).transform;
					ctrl.m_effectObjects.Add(effect);
					Singleton<SoundManager>.I.PlaySound(prefab.soundId);
					yield return new WaitForSeconds(prefab.second);

					ctrl.OnPlayCutinComplete();
				}
			}

			#endregion

			#region GameHistory

			// The history entry also flags whether the dealer's hand had exactly two cards.
			ctrl.m_gameHistory.SetBlackjackHistory(m_dic["dealerScore"], dealerTrumps.Count == 2);

			#endregion

			if (guitarSeSoundId > 0 && isPlaySe)
			{
				Singleton<SoundManager>.I.PlaySound(guitarSeSoundId);
			}

			yield return new WaitForSeconds(2f);

			#region WinChip

			// Win and Draw seats get chips collected: wins first get a new win pile, while draws
			// collect the stacks already on the table. Losses and surrenders add nothing to the
			// map.
			float depth3D = ctrl.m_camera3d.depth;
			ctrl.m_camera3d.depth = ctrl.m_camera2d.depth + 0.1f;

			Dictionary<int, long> winChipMap = new Dictionary<int, long>();
			foreach (KeyValuePair<string, object> numResult in dicResult)
			{
				int number = int.Parse(numResult.Key);
				Dictionary<string, object> dicResult2 = numResult.Value as Dictionary<string, object>;
				BlackjackResult resultType = (BlackjackResult)Util.ParseInt(dicResult2, "result", 0);
				if (ctrl.m_retiredNumbers.Contains(number))
				{
					continue;
				}

				long winChip = Util.ParseLong(dicResult2, "winChip");
				switch (resultType)
				{
				case BlackjackResult.Win:
				case BlackjackResult.Blackjack:
					ctrl.CreateWinChipView(number, winChip);
					ctrl.SetTimeOut(0.5f, () =>
					{
						Singleton<SoundManager>.I.PlaySound(338);
					});
					winChipMap.Add(number, winChip);
					break;
				case BlackjackResult.Draw:
					winChipMap.Add(number, winChip);
					break;
				}
			}

			// Collection starts 1.5 seconds after the piles appear, and the 3D camera stays raised
			// for two more seconds.
			yield return new WaitForSeconds(1.5f);

			foreach (KeyValuePair<int, long> numWinChip in winChipMap)
			{
				ctrl.StartCoroutine(ctrl.CollectChip(numWinChip.Key, numWinChip.Value));
			}

			yield return new WaitForSeconds(2f);

			ctrl.m_camera3d.depth = depth3D;

			#endregion

			Singleton<SoundManager>.I.PlayBgm(ctrl.GetMainBgmId(), false, 1.8f);

			UpdateCasinoGpPoints(ctrl);

			if (draw21)
			{
				ctrl.gameRankingView.RefleshPanelRanking();
			}
			ctrl.gameRankingView.RefleshListViewRankingAfterGame();

			ctrl.EnableExchange();
			
			// Read before Clear runs, which calls Clear on each BlackjackPlayer.
			bool hasBet = 0 < ctrl.m_blackjackPlayerMap[ctrl.myNumber].bet;
			
			ctrl.Clear();
			ctrl.ShowUI(ctrl.ParseActions(m_dic));
			ctrl.EndScene ();

			#region Analytics

			ctrl.OneGameEnd(hasBet, m_dic);
			
			#endregion
		}

		/// <summary>
		/// gpPoints keys are parsed as user ids and matched to other players' views. Ids with no
		/// matching view, including my own, are skipped.
		/// </summary>
		private void UpdateCasinoGpPoints(OnlineBlackjackController ctrl)
		{
			if (!m_dic.ContainsKey("gpPoints"))
			{
				return;
			}
			
			Dictionary<string, object> numberToGpPointMap = m_dic["gpPoints"] as Dictionary<string, object>;
			
			foreach (string numberOrUserId in numberToGpPointMap.Keys)
			{
				var userId = Util.ConvertInt(numberOrUserId);
				var view = ctrl.GetOtherBlackjackPlayerViewFromUserId(userId);
				
				if (view != null)
				{
					var point = Util.ConvertInt(numberToGpPointMap[numberOrUserId]);
					view.otherPlayer.SetCasinoGpPoint(point);
				}
			}
		}
	}

	#endregion
}

/*
 * Runs the client side of an online baccarat table. OnInit builds the seats, bet UI, time gauge,
 * history and tooltips from prefabs, and local taps on the bet table become WebSocket "bets" and
 * "cancel" sends. OnMessage handles "in" at once and queues the round messages with their arrival
 * time. OnLateUpdate then feeds that queue, one message per frame, through ExecuteMessage, which
 * waits while a start or result coroutine is playing unless the current TouchEventState lets that
 * message through. The result coroutine checks bets against the server, deals and turns the cards
 * (with an optional max-bettor reveal scene), pays out, then resets the table and shows the
 * waiting panel until the next "start". m_gamePlayersMap, keyed by seat number, is the shared
 * record of who sits where.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class OnlineBaccaratController : OnlineGameControllerAbstruct
{
	/// <summary>
	/// Type values handed to the base class's GetBgmId by GetMainBgmId and GetMainBgmIdSqueeze.
	/// </summary>
	private const int BgmTypeMain = 0;
	private const int BgmTypeSqueeze = 1;

	/// <summary>
	/// Bet point names. The same strings are the server's "win" values, the keys of "maxp", and the
	/// names CanSideBet and the result code compare against.
	/// </summary>
	public const string POINT_NAME_DRAW = "draw";
	public const string POINT_NAME_PLAYER = "player";
	public const string POINT_NAME_BANKER = "banker";

	[SerializeField] private Camera m_cam2dNGUI;

	[SerializeField] private Camera m_cameraChip3d;

	[SerializeField] private Transform m_effectButtonParent;
	[SerializeField] private Transform m_effectChatParent;
	[SerializeField] private Transform m_effectCrapParent;
	[SerializeField] private Transform m_effectPresentParent;
	[SerializeField] private Transform m_effectHappyParent;
	[SerializeField] private BaccaratBetTableController m_BetTableController;
	[SerializeField] private TouchEventState m_touchEventState;
	[SerializeField] private SceneObjects m_playerObjects;
	[SerializeField] private SceneObjects m_bankerObjects;
	[SerializeField] private Transform m_myGamePlayerParent;
	/// <summary>
	/// Created in OnInit. It is also entered into m_gamePlayersMap under myNumber once the local
	/// player arrives, so map-wide loops include it.
	/// </summary>
	private NGUIBetGamePlayer m_myGamePlayer;
	[SerializeField] private Transform m_timeGaugeParent;
	private NGUITimeGauge m_timeGauge;
	[SerializeField] private Transform m_betUiParent;
	private NGUIBetUI m_betUi;
	private NGUIBetLeftUI m_betLeftUi;
	[SerializeField] private Transform m_gameHistoryParent;
	private NGUIGameHistory m_gameHistory;
	[SerializeField] private UIGrid m_playersGrid;
	/// <summary>
	/// Whatever the inspector holds is replaced in OnInit by four freshly created seats.
	/// </summary>
	[SerializeField] private List<NGUIBetGamePlayer> m_otherGamePlayers;

	/// <summary>
	/// Seat number to seat view, the local seat included. Entries are added by AddPlayerObject and
	/// removed by RemovePlayerObject. Dictionary.Add throws if the same number is added twice.
	/// </summary>
	private Dictionary<int, NGUIBetGamePlayer> m_gamePlayersMap = new Dictionary<int, NGUIBetGamePlayer>();

	[SerializeField] private List<EffectPrefab> m_EffectPrefabs;

	/// <summary>
	/// Built in OnInit from m_EffectPrefabs; every result and cut-in effect is shown, hidden and
	/// destroyed through it.
	/// </summary>
	private GameObjectMapping<EffectType, EffectPrefab> m_effectMapping;

	public Camera cam2dNGUI
	{
		get { return this.m_cam2dNGUI; }
	}

	public Transform parent2dNGUI
	{
		get { return this.m_cam2dNGUI.transform.parent; }
	}

	public NGUITimeGauge timeGauge
	{
		get { return this.m_timeGauge; }
	}

	public GameObjectMapping<EffectType, EffectPrefab> effectMapping
	{
		get { return this.m_effectMapping; }
	}

	[SerializeField] private BaccaratTrumpEventController m_BaccaratEventController;
	private List<BaccaratTrump> m_PlayerTrumpViews = new List<BaccaratTrump>();
	private List<BaccaratTrump> m_BankerTrumpViews = new List<BaccaratTrump>();
	private NGUIToolTip m_ToolTipOdds;
	private GameWaiting m_gameWaiting;
	/// <summary>
	/// Seconds taken off the server's remaining bet time in PlayBetStart, so the local timer runs
	/// out before the server's does.
	/// </summary>
	[SerializeField] private float m_betTimeUpThreshold = 1f;
	[SerializeField] private UIPanel m_myPlayerShoutButtonPanel;
	private ShortChipWarning m_shortChipWarning;
	[SerializeField] private Camera m_skillCamera;

	/// <summary>
	/// Asset bundles registered for loading in OnInit, together with the card label below and the
	/// skill preloads.
	/// </summary>
	private static readonly List<AssetBundleLabel> s_loadingAssetBundleLabels = new List<AssetBundleLabel>
	{
		AssetBundleLabel.Textures__BakaraTrump__Clover,
		AssetBundleLabel.Textures__BakaraTrump__Heart,
		AssetBundleLabel.Textures__BakaraTrump__Spade,
		AssetBundleLabel.Textures__BakaraTrump__Diamond,
		AssetBundleLabel.Textures__BakaraTrump__Number,
		AssetBundleLabel.Sprites__OnlineBaccaratV41,
		AssetBundleLabel.Sprites__OnlineCasino__GameRanking,
		AssetBundleLabel.Effects__Casino__OnlineBaccarat,
	};

	/// <summary>
	/// Read when loads are registered in OnInit and again for every card created in InTrump.
	/// _ParseAlterBundleInfo may replace it.
	/// </summary>
	private string m_trumpOtherAssetBundleLabel = AssetBundleLabel.Textures__BakaraTrump__Other.ToString();

	[SerializeField] private UIPanel m_otherGamePlayerDepthPanel;
	[SerializeField] private UIPanel m_myGamePlayerDepthPanel;
	[SerializeField] private UIPanel m_gamePlayerDepthPanelInBaccaratEvent;

	[SerializeField] private SpriteRenderer m_bgRenderer;
	[SerializeField] private Transform m_parentWaiting;

	/// <summary>
	/// First in, first out. Filled by OnMessage and drained by ExecuteMessage.
	/// </summary>
	private Queue<MessageData> m_messageQueue = new Queue<MessageData>();
	/// <summary>
	/// Snapshot, taken at the start of PlayResult, of which OnlinePlayer sat in each seat.
	/// ExistsJoinPlayer compares against it.
	/// </summary>
	private Dictionary<int, OnlinePlayer> m_joinPlayerMap = new Dictionary<int, OnlinePlayer>();
	/// <summary>
	/// Set by PlayOnMessage and cleared only by EndOnMessage. While it is true, every queued
	/// message the current state does not let through stays in the queue.
	/// </summary>
	private bool m_isPlaying = false;
	/// <summary>
	/// Local stake for the round after FixBets has corrected it. PlayGameResult reads it to decide
	/// whether to play a win or miss effect.
	/// </summary>
	private long m_myBetAmount;

	protected override long CurrentChip
	{
		get
		{
			// Server balance minus the bets and plus the winnings this controller has counted. For
			// example, 1000 chips with 300 bet and 600 won gives 1300.
			return ServerDataManager.I.user.chip - this.m_TotalBetChip + this.m_TotalWinChip;
		}
	}

	protected override OnlineChatView.Param GetOnlineChatViewParam()
	{
		return new OnlineChatView.Param(
			this.m_cam2dNGUI,
			this.GetDepthPriorityPanel (DepthPriority.High),
			this.m_effectButtonParent,
			this.m_effectChatParent,
			this.m_effectCrapParent,
			this.m_effectPresentParent,
			this.m_effectHappyParent);
	}

	protected override string GetCasinoHelpUrl ()
	{
		return "/help/baccarat";
	}

	protected override NGUIGameResultPopup GetGameResultPopup()
	{
		var gameResultPopup = base.GetGameResultPopup ();
		if (gameResultPopup != null)
		{
			// Touches on the result popup are resolved with the 2D NGUI camera.
			this.m_gameResultPopup.HandleTouchCamera = this.m_cam2dNGUI;
		}
		return gameResultPopup;
	}

	private bool IsBaccaratEvent
	{
		get
		{
			// True only while the reveal scene controller exists and is open. HandleTouchEvent
			// routes input to it, and PlayEvent polls the controller's IsOpen directly.
			return this.m_BaccaratEventController != null && this.m_BaccaratEventController.IsOpen();
		}
	}

	public string trumpOtherAssetBundleLabel
	{
		get { return this.m_trumpOtherAssetBundleLabel; }
	}

	protected override void OnExchangeChip(long exchangeChip)
	{
		this.m_myGamePlayer.AddChip(exchangeChip, 0.7f);
	}

	/// <summary>
	/// Public route to the protected GetMainBgmId for callers outside the class hierarchy.
	/// </summary>
	public BgmId GetMainBgmIdPublic()
	{
		return this.GetMainBgmId();
	}

	protected override BgmId GetMainBgmId()
	{
		return this.GetBgmId(BgmTypeMain);
	}

	public BgmId GetMainBgmIdSqueeze()
	{
		return this.GetBgmId(BgmTypeSqueeze);
	}

	protected override void _ParseAlterBundleInfo(Dictionary<string, object> dic)
	{
		base._ParseAlterBundleInfo(dic);
		// An alter bundle may name a different card asset label. A value that is not a string
		// becomes null through the as-cast.
		if (dic.ContainsKey("trumpLabel"))
		{
			this.m_trumpOtherAssetBundleLabel = dic["trumpLabel"] as string;
		}
	}

	#region Initialize
	protected override void Awake()
	{
		// The base Awake runs first, then this list of BGM ids is assigned.
		base.Awake();

		// バックミュージック
		this.m_alterBundleBgmIds = new List<BgmId>()
		{
			BgmId.M06,
			BgmId.M34
		};
	}

	/// <summary>
	/// Builds the whole table UI in a fixed order. m_myPlayerShoutButtonPanel is taken from
	/// m_betLeftUi, so it exists only after that UI. SetEventBaccaratDepth touches both kinds of
	/// seat, the gauge and that panel, so it runs after all of them.
	/// </summary>
	public override void OnInit(object param)
	{
		base.OnInit(param);

		this.InitEffectMapping(ref this.m_effectMapping, m_EffectPrefabs);
		this.m_effectMapping.AddDepthPriorityPanels (this.m_depthPriorityPanels);

		Util.GetResourceObject(ref this.m_myGamePlayer, "prefabs/casino/BetGamePlayer", m_myGamePlayerParent);
		this.m_myGamePlayer.transform.Initialize(null);
		this.m_myGamePlayer.SetUiCamera(this.m_cam2dNGUI);
		// Seat index 0 is the local player; the remote seats get 1 to 4 below.
		this.m_myGamePlayer.SetBetParams(0, this.m_BetTableController.chipsRoot);

		this.m_otherGamePlayers = new List<NGUIBetGamePlayer>();
		// Exactly four remote seats. AddPlayerObject takes one of them for each remote arrival;
		// when all four are filled, GetEmptyPlayer returns null.
		for (var i = 0; i < 4; i++)
		{
			NGUIBetGamePlayer otherPlayer = null;
			Util.GetResourceObject(ref otherPlayer, "prefabs/casino/BetGamePlayer", null);
			otherPlayer.transform.Initialize(this.m_playersGrid.transform);
			otherPlayer.SetUiCamera(this.m_cam2dNGUI);
			otherPlayer.SetBetParams(i + 1, this.m_BetTableController.chipsRoot);
			this.m_otherGamePlayers.Add(otherPlayer);
		}
		// The grid lays the seats out only after all four have been parented to it.
		this.m_playersGrid.Reposition();

		Util.GetResourceObject(ref this.m_timeGauge, "prefabs/casino/TimeGauge", m_timeGaugeParent);
		this.m_timeGauge.transform.Initialize(null);
		this.m_timeGauge.Init(this.m_uiType);

		Util.GetResourceObject(ref this.m_betUi, "prefabs/casino/BetUI", m_betUiParent);
		this.m_betUi.transform.Initialize(null);
		// The selectable chip amounts come from m_selectBets.
		this.m_betUi.Init(this.m_selectBets.ToArray(), this.m_uiType, false);

		Util.GetResourceObject(ref this.m_betLeftUi, "prefabs/casino/BetLeftUI", m_myGamePlayerParent);
		this.m_betLeftUi.transform.Initialize(null);
		this.m_betLeftUi.Init(this.m_uiType);

		// GetOrAddComponent guarantees the shout button has its own UIPanel, whose depth
		// SetEventBaccaratDepth changes.
		m_myPlayerShoutButtonPanel = m_betLeftUi.shoutRootObj.GetOrAddComponent<UIPanel>();
		this.SetMaskShoutObj(m_betLeftUi.shoutMaskObj, m_betLeftUi.buttonCollier);

		Util.GetResourceObject(ref this.m_gameHistory, "prefabs/casino/GameHistory", m_gameHistoryParent);
		this.m_gameHistory.transform.Initialize(null);
		this.m_gameHistory.Init(this.m_uiType);

		Util.GetResourceObject(ref this.m_ToolTipOdds, "prefabs/casino/ToolTip", this.GetDepthPriorityPanel(DepthPriority.High).cachedTransform);
		this.m_ToolTipOdds.transform.Initialize(null);
		this.m_ToolTipOdds.Hide();

		Util.GetResourceObject(ref this.m_shortChipWarning, "Prefabs/Casino/ToolTipWarning", this.GetDepthPriorityPanel(DepthPriority.High).cachedTransform);
		this.m_shortChipWarning.transform.Initialize(null);
		this.m_shortChipWarning.Hide();

		this.m_BaccaratEventController.Init(this);
		// The reveal scene is initialized while active, then hidden. Seat depths start in the
		// normal layout.
		this.m_BaccaratEventController.gameObject.SetActive(false);
		this.SetEventBaccaratDepth (false);

		// トランプ表面の裏
		this.AddLoadingAssetBundleLabel(this.m_trumpOtherAssetBundleLabel);
		// The card label, the fixed table assets and the casino skill assets are all queued for
		// loading.
		this.AddLoadingAssetBundleLabels(s_loadingAssetBundleLabels);
		this.AddLoadingAssetBundleLabels(OnlineCasinoSkillController.s_preLoadAssetBundles);

		// 背景
		AlterBundleSprite alterBundleSprite;
		// The background comes from the alter bundle "bg" entry if there is one, else the
		// friend-room art, else the default. Each loads asynchronously and is assigned when it
		// arrives.
		if (this.m_alterBundleSpriteMap.TryGetValue("bg", out alterBundleSprite))
		{
			ResourceManager.I.LoadAsync<Sprite>(alterBundleSprite.label, alterBundleSprite.name, sprite =>
			{
				this.m_bgRenderer.sprite = sprite;
			}, null, null, true, PosType.TAIL, true);
		}
		else if (this.isFriendRoom)
		{
			ResourceManager.I.LoadAsync<Sprite>(AssetBundleLabel.Sprites__OnlineBaccaratV41__Friend.ToString(), "baccarat_BG_f", sprite =>
			{
				this.m_bgRenderer.sprite = sprite;
			}, null, null, true, PosType.TAIL, true);
		}
		else
		{
			ResourceManager.I.LoadAsync<Sprite>(AssetBundleLabel.Sprites__OnlineBaccaratV41__Bg.ToString(), "baccaratBG", sprite =>
			{
				this.m_bgRenderer.sprite = sprite;
			}, null, null, true, PosType.TAIL, true);
		}
	}

	protected override void OnLoaded(object param)
	{
		base.OnLoaded(param);
		// The table is reset only after loading completes; queued messages also wait for IsLoaded
		// in ExecuteMessage.
		this.InitGame();
	}

	protected override void OnLoadedFadeInFinish()
	{
		base.OnLoadedFadeInFinish();
		// Restores the chip amount that OnFinal saved in the previous session.
		this.m_betUi.Select(LocalDataManager.I.GetBaccaratBet(), true);
	}

	/// <summary>
	/// Returns the table to an empty round. It clears highlights, result effects and every mapped
	/// seat's bets, zeroes both totals, destroys the card views and hides the per-card scores. It
	/// runs after loading and at the end of every PlayResult.
	/// </summary>
	private void InitGame()
	{
		this.m_BetTableController.HideHighLight();
		this.m_effectMapping.Destroy(EffectType.Draw);
		this.m_effectMapping.Destroy(EffectType.WinPlayer);
		this.m_effectMapping.Destroy(EffectType.WinBanker);
		this.ClearAllPlayerBet();

		this.m_playerObjects.totalScore.ShowNumber(0);
		this.m_bankerObjects.totalScore.ShowNumber(0);

		foreach (var trumpView in this.m_PlayerTrumpViews)
		{
			Destroy(trumpView.gameObject);
		}
		this.m_PlayerTrumpViews.Clear();

		foreach (var trumpView in this.m_BankerTrumpViews)
		{
			Destroy(trumpView.gameObject);
		}
		this.m_BankerTrumpViews.Clear();

		foreach (var trumpScore in this.m_playerObjects.trumpScores)
		{
			// Each score text's parent is the object that gets hidden, and TurnTrump and PlayEvent
			// re-enable that same parent.
			trumpScore.transform.parent.gameObject.SetActive(false);
		}
		foreach (var trumpScore in this.m_bankerObjects.trumpScores)
		{
			trumpScore.transform.parent.gameObject.SetActive(false);
		}

		this.m_ToolTipOdds.Hide();
	}
	#endregion

	#region override
	public override void OnPlayers()
	{
		// Seats everyone already in the room when the list arrives.
		foreach (var player in players)
		{
			AddPlayerObject(player, false);
		}
	}

	public override void OnInPlayer(OnlinePlayer player)
	{
		AddPlayerObject(player);
	}

	public override void OnOutPlayer(OnlinePlayer player)
	{
		base.OnOutPlayer(player);

		// RemovePlayerObject returns quietly for a number with no filled seat.
		RemovePlayerObject(player.number);
	}

	public override void OnCasinoSkillPlayer(OnlinePlayer player)
	{
		// Skill updates are applied only to players who have a seat.
		if (this.m_gamePlayersMap.ContainsKey(player.number))
		{
			this.onlineCasinoSkill.UpdatePlayer(this.m_gamePlayersMap[player.number], this.isFriendRoom);
		}
	}

	public override void OnSyncChip(int userId, long chip)
	{
		// Sync for the local user is ignored. That seat's count is driven by local bets, exchanges
		// and the result correction in FixUserChips.
		if (this.m_myGamePlayer.OnlinePlayer.UserId == userId)
		{
			return;
		}

		// Linear search by user id, because the map is keyed by seat number.
		var gamePlayer = this.m_gamePlayersMap.Values.Where(x => x.OnlinePlayer.UserId == userId).FirstOrDefault();
		if (gamePlayer != null)
		{
			gamePlayer.SetChip(chip);
		}
	}
	#endregion

	private NGUIBetGamePlayer GetEmptyPlayer()
	{
		// First empty seat in list order, or null when all four are taken.
		return this.m_otherGamePlayers.Find(x => x.IsEmpty());
	}

	private void AddPlayerObject(OnlinePlayer onlinePlayer, bool useAnimation = true)
	{
		// The local player never takes a pooled seat. The Reset and Rebet buttons are refreshed
		// from whatever bets that seat already holds.
		if (onlinePlayer.number == this.myNumber)
		{
			this.m_myGamePlayer.SetPlayer(onlinePlayer, false);
			this.m_gamePlayersMap.Add(onlinePlayer.number, this.m_myGamePlayer);

			this.m_betUi.SetResetActive(this.m_myGamePlayer.IsAnyBet());
			this.m_betUi.SetRebetActive(this.m_myGamePlayer.CanBetFromBefore());
		}
		else
		{
			var gamePlayer = this.GetEmptyPlayer();
			gamePlayer.SetPlayer(onlinePlayer, false);
			this.m_gamePlayersMap.Add(onlinePlayer.number, gamePlayer);
		}
	}

	private void RemovePlayerObject(int number)
	{
		if (!this.ExistsGamePlayer(number))
		{
			return;
		}

		var gamePlayer = this.m_gamePlayersMap[number];

		// The reveal scene is told about the departure while the seat still holds the player,
		// before SetEmpty clears it.
		if (this.m_BaccaratEventController != null)
		{
			this.m_BaccaratEventController.OutPlayer(gamePlayer);
		}

		gamePlayer.SetEmpty();
		this.m_gamePlayersMap.Remove(number);
	}

	/// <summary>
	/// During a reveal, every seat, the shout panel and the gauge share the event panel's depth.
	/// Otherwise each seat uses its own reference panel's depth. The gauge always sits one above
	/// the local seat; for example, a local depth of 10 puts the gauge at 11.
	/// </summary>
	public void SetEventBaccaratDepth(bool eventBaccarat)
	{
		int depthMyPlayer = eventBaccarat ? this.m_gamePlayerDepthPanelInBaccaratEvent.depth : this.m_myGamePlayerDepthPanel.depth;
		int depthOtherPlayer = eventBaccarat ? this.m_gamePlayerDepthPanelInBaccaratEvent.depth : this.m_otherGamePlayerDepthPanel.depth;
		this.m_myGamePlayer.GetComponent<UIPanel> ().depth = depthMyPlayer;
		foreach (var gamePlayer in this.m_otherGamePlayers)
		{
			gamePlayer.GetComponent<UIPanel> ().depth = depthOtherPlayer;
		}
		this.m_myPlayerShoutButtonPanel.depth = depthMyPlayer;
		this.m_timeGauge.GetComponent<UIPanel> ().depth = depthMyPlayer + 1;
	}

	/// <summary>
	/// Slides a seat 1000 units along local x over 0.5 s with ease-in-out. Showing starts 1000
	/// units to the right and ends at the current spot; hiding starts at the current spot and ends
	/// 1000 units to the right.
	/// </summary>
	private void PlayerAnimation(NGUIGamePlayerBase gamePlayer, bool isHide = false, Action onComplete = null)
	{
		var toPosition = Vector3.zero;
		var fromPosition = Vector3.zero;
		var trans = gamePlayer.transform;
		if (!isHide)
		{
			toPosition = trans.localPosition;
			fromPosition = trans.localPosition + Vector3.right * 1000f;
		}
		else
		{
			toPosition = trans.localPosition + Vector3.right * 1000f;
			fromPosition = trans.localPosition;
		}
		// Jumps to the start point before the tween, so the first frame does not show the seat at
		// its old spot.
		trans.localPosition = fromPosition;

		var update = new Action<float>((value) =>
		{
			trans.localPosition = Vector3.Lerp(fromPosition, toPosition, value);
		});
		Util.TweenValueToWithParam(trans.gameObject, 0f, 1f, 0.5f, update, ()=>
		{
			if (onComplete != null)
			{
				onComplete();
			}
		}, iTween.Hash(
			"easetype", iTween.EaseType.easeInOutQuad
		));
	}

	/// <summary>
	/// Input passes through stages in order: casino skill, common chat and UI, reveal scene, then
	/// the bet table. Any stage returning false stops the ones after it.
	/// </summary>
	public override void HandleTouchEvent()
	{
		if (!this.onlineCasinoSkill.HandleTouchEvent())
		{
			return;
		}

		if (Input.GetMouseButtonUp(0))
		{
			// Hidden on release before the common handler can return early, so the odds tooltip
			// never outlives a touch.
			this.m_ToolTipOdds.Hide();
		}

		if (!this.CommonHandleTouchEvent())
		{
			return;
		}

		// While the reveal scene is open it takes the input the common UI leaves; the table's buttons wait.
		if (this.IsBaccaratEvent)
		{
			this.m_BaccaratEventController.HandleTouchEvent();
			return;
		}

		// ボタン判定
		if (Input.GetMouseButtonDown(0) && ButtonManager.I.Raycast(Input.mousePosition, this.m_cam2dNGUI))
		{
		}

		// ベット判定
		if (Input.GetMouseButton(0))
		{
			this.MouseMove();
		}
		
		if (Input.GetMouseButtonUp(0))
		{
			this.MouseUp();
		}
	}

	/// <summary>
	/// While betting, dragging over a bet point shows its odds 0.15 of the viewport height above
	/// the finger. For example, a touch at viewport y 0.40 places the tooltip at 0.55.
	/// </summary>
	private void MouseMove()
	{
		if (this.m_touchEventState != TouchEventState.Bet)
		{
			return;
		}

		BaccaratBetTableController.BaccaratBetPoint betPoint = this.m_BetTableController.GetBetPoint(Input.mousePosition);
		if (betPoint != null)
		{
			var viewPosition = m_cam2dNGUI.ScreenToViewportPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
			viewPosition.y += 0.15f;
			var overPosition = m_cam2dNGUI.ViewportToScreenPoint(viewPosition);
			overPosition.z = 0;
			this.m_ToolTipOdds.ShowOdds(m_cam2dNGUI, overPosition, betPoint.Odds);
		}
		else
		{
			this.m_ToolTipOdds.Hide();
		}
	}

	/// <summary>
	/// A released button's name is split on '_' and the first part picks the action. For
	/// "SelectBet_2", the 2 is parsed and passed to Select. With no button hit, a release on the
	/// table during betting places a bet instead.
	/// </summary>
	private void MouseUp()
	{
		var hitButton = ButtonManager.I.hitButton;
		if (hitButton != null)
		{
			var dataStrs = hitButton.btnName.Split('_');
			switch(dataStrs[0])
			{
			case "GoToExchange":
				// The exchange popup is given the chips in hand plus the chips on the table.
				this.simpleExchangePopup.Open(this.m_myGamePlayer.Chip + this.m_myGamePlayer.GetTotalBet(), true);
				break;

			case "Reset":
				if (this.m_myGamePlayer.IsAnyBet())
				{
					// Only the request is sent here. The seat's bets are cleared in ParseCancel
					// when the "cancel" message for this seat is processed.
					this.SendCancelBet();
					this.m_betUi.SetResetActive(false);
					this.m_betUi.SetRebetActive(false);
				}
				break;

			case "Rebet":
				// Any current bets are cancelled first, then the previous round's points are sent
				// with isRebet true. Both buttons stay off until the "bets" reply, and ParseBets
				// keeps Rebet off while isRebet is set.
				if (this.m_myGamePlayer.CanBetFromBefore())
				{
					if (this.m_myGamePlayer.IsAnyBet())
					{
						this.SendCancelBet();
					}
					this.SendBetChip(this.m_myGamePlayer.GetSendBeforeMapping(), true);
					this.m_betUi.SetResetActive(false);
					this.m_betUi.SetRebetActive(false);
				}
				break;

			case "Shout":
				// Shout and player taps do nothing while the waiting panel is shown.
				if (this.IsActiveWaiting())
				{
					break;
				}
				OnlineChatListView.OpenOrClose(this.m_onlineGameType);
				break;

			case "left":
				this.m_betUi.SelectLeft();
				break;

			case "right":
				this.m_betUi.SelectRight();
				break;

			case "Player":
				if (this.IsActiveWaiting())
				{
					break;
				}
				var player = hitButton.GetComponentInParent<NGUIGamePlayerBase>();
				if (player != null && !player.IsEmpty())
				{
					this.OnTouchPlayer(player);
				}
				break;

			case "SelectBet":
				this.m_betUi.Select(int.Parse(dataStrs[1]), false);
				break;
			}
		}
		else if (this.m_touchEventState == TouchEventState.Bet)
		{
			var betPoint = this.m_BetTableController.GetBetPoint(Input.mousePosition);
			if (betPoint != null)
			{
				// Player and banker exclude each other; see CanSideBet.
				if (!this.CanSideBet(betPoint))
				{
					this.ShowToolTipWarning(Util.GetString("BACCARAT_BET_WARNING"), betPoint);
					return;
				}
				
				if (0 < this.m_myGamePlayer.Chip)
				{
					// The stake is the smaller of the selected amount and the chips in hand. For
					// example, selecting 500 with 300 in hand bets 300. With 1200 already bet and
					// a 1400 maximum, 1200 + 300 = 1500 exceeds the limit, so only the warning
					// appears and nothing is sent.
					var bet = Util.Min(this.m_betUi.selectBet, this.m_myGamePlayer.Chip);
					var totalBetChip = this.m_myGamePlayer.GetTotalBet() + bet;
					if (this.m_maxBetChip < totalBetChip)
					{
						this.ShowToolTipWarning(Util.GetStringFormat("OVER_BET_WARNING", Util.FormatNumber(this.m_maxBetChip)), betPoint);
						return;
					}

					// Sent and shown locally at once. The later "bets" message goes through
					// UpdateBet, which adds only the amount beyond what the seat already shows, so
					// the bet is not drawn twice.
					this.SendBetChip(betPoint.Name, bet);
					this.m_myGamePlayer.Bet(betPoint, bet, true);
					this.m_betUi.SetResetActive(this.m_myGamePlayer.IsAnyBet());
				}
				else if (0 < this.m_myGamePlayer.GetTotalBet())
				{
					this.ShowToolTipWarning(Util.GetString("SHORT_CHIP_BET_WARNING"), betPoint);
				}
				else
				{
					Singleton<CommonUIManager>.I.ShowPopupYesNo(
						Util.GetString("SHORT_CHIP") + Environment.NewLine + Util.GetString("GO_TO_EXCHANGE"),
						false,
						() =>
						{
							var currentChip = this.m_myGamePlayer.Chip + this.m_myGamePlayer.GetTotalBet();
							this.simpleExchangePopup.Open(currentChip, true);
						});
				}
			}
		}
	}

	/// <summary>
	/// プレイヤー・バンカーにそれぞれ逆ベットを出来ない
	/// </summary>
	private bool CanSideBet(BetPoint betPoint)
	{
		switch (betPoint.Name)
		{
		case POINT_NAME_PLAYER:
			return !m_myGamePlayer.IsAnyBet(POINT_NAME_BANKER);
		case POINT_NAME_BANKER:
			return !m_myGamePlayer.IsAnyBet(POINT_NAME_PLAYER);
		default:
			return true;
		}
	}

	/// <summary>
	/// Projects the bet point through the table's 3D camera to screen space. It then converts that
	/// to NGUI world space, using the camera-to-point distance as depth. The warning starts 70
	/// units higher and drifts another 70 over 3 s.
	/// </summary>
	private void ShowToolTipWarning(string text, BaccaratBetTableController.BaccaratBetPoint betPoint)
	{
		var camera3d = m_BetTableController.Get3dCamera();
		var screenPoint = camera3d.WorldToScreenPoint(betPoint.GetPosition());
		float distance = (camera3d.transform.position - betPoint.GetPosition()).magnitude;
		var tempPoint = new Vector3(screenPoint.x, screenPoint.y, distance);
		screenPoint = m_cam2dNGUI.ScreenToWorldPoint(tempPoint);
		screenPoint.y += 70f;
		m_shortChipWarning.Play(text, screenPoint, screenPoint + new Vector3(0, 70, 0), 3f);
	}
	
	private void OnTouchPlayer(NGUIGamePlayerBase gamePlayer)
	{
		// The local seat opens the skill menu, except in friend rooms where the tap does nothing.
		// Other seats open the communication view.
		if (gamePlayer.OnlinePlayer.number == this.myNumber)
		{
			if (!this.isFriendRoom)
			{
				Singleton<SoundManager>.I.PlaySound(1);
				this.onlineCasinoSkill.ShowMenu(gamePlayer);
			}
		}
		else
		{
			Singleton<SoundManager>.I.PlaySound(1);
			this.ShowOnlineCommuView(gamePlayer.OnlinePlayer, gamePlayer.avatar);
		}
	}

	/// <summary>
	/// A single point is wrapped into the same "bets" payload, with isRebet false.
	/// </summary>
	private void SendBetChip(string point, long count)
	{
		var betPoints = new Dictionary<string, long>();
		betPoints.Add(point, count);
		SendBetChip(betPoints);
	}
	private void SendBetChip(IDictionary<string, long> betPoints, bool isRebet = false)
	{
		Singleton<WebSocketManager>.I.Send(new object[]{
			"send",
			"bets",
			"betPoints", betPoints,
			"isRebet", isRebet
		});
	}

	private void SendCancelBet()
	{
		Singleton<WebSocketManager>.I.Send(new object[]{
			"send",
			"cancel"
		});
	}

	/// <summary>
	/// Keys are seat numbers as strings, and int.Parse throws on anything else. Seats without a
	/// player are skipped.
	/// </summary>
	private void UpdateBet(BaccaratBetTableController.BaccaratBetPoint betPoint, Dictionary<string, object> playerChips)
	{
		foreach (var pair in playerChips)
		{
			var number = int.Parse(pair.Key);
			if (!this.ExistsGamePlayer(number))
			{
				continue;
			}
			var chips = Util.ConvertLong(pair.Value);
			this.UpdateBet(betPoint, number, chips);
		}
	}

	/// <summary>
	/// Raises a seat's shown bet on one point up to the server's total by adding only the
	/// difference. If the seat shows 200 and the server says 500, 300 is added; if the server says
	/// 100, nothing changes here. A lower total is corrected by FixBets at result time.
	/// </summary>
	private void UpdateBet(BaccaratBetTableController.BaccaratBetPoint betPoint, int number, long chips)
	{
		if (!this.ExistsGamePlayer(number))
		{
			return;
		}

		var gamePlayer = this.m_gamePlayersMap[number];
		var playerBet = gamePlayer.GetBet(betPoint);
		var addBet = chips - playerBet.chipCount;
		if (0 < addBet)
		{
			// The third argument is true only for the local seat, matching the local call in
			// MouseUp.
			gamePlayer.Bet(betPoint, addBet, number == this.myNumber);
		}
	}

	private void ClearAllPlayerBet()
	{
		foreach (var gamePlayer in this.m_gamePlayersMap.Values)
		{
			gamePlayer.ClearAllBet();
		}
	}

	/// <summary>
	/// Chat bubbles anchor at the avatar: bottom-left for the local player, top-left for others,
	/// and null when the seat has no player.
	/// </summary>
	protected override OnlineChatPosition GetOnlineChatPosition(int number)
	{
		if (!this.ExistsGamePlayer(number))
		{
			return null;
		}

		var camera = this.m_cam2dNGUI;
		if (number == this.myNumber)
		{
			var pos = camera.WorldToScreenPoint(this.m_myGamePlayer.avatar.transform.position);
			return new OnlineChatPosition(pos, OnlineChatView.Pivot.BottomLeft);
		}
		else
		{
			var gamePlayer = m_gamePlayersMap[number];
			var pos = camera.WorldToScreenPoint(gamePlayer.avatar.transform.position);
			return new OnlineChatPosition(pos, OnlineChatView.Pivot.TopLeft);
		}
	}

	/// <summary>
	/// Communication popups are centred on the avatar for every seat.
	/// </summary>
	protected override OnlineChatPosition GetOnlineCommuPosition(int number)
	{
		if (!this.ExistsGamePlayer(number))
		{
			return null;
		}

		var camera = this.m_cam2dNGUI;
		if (number == this.myNumber)
		{
			var pos = camera.WorldToScreenPoint(this.m_myGamePlayer.avatar.transform.position);
			return new OnlineChatPosition(pos, OnlineChatView.Pivot.Center);
		}
		else
		{
			var gamePlayer = m_gamePlayersMap[number];
			var pos = camera.WorldToScreenPoint(gamePlayer.avatar.transform.position);
			return new OnlineChatPosition(pos, OnlineChatView.Pivot.Center);
		}
	}

	public override Vector3 GetOnlineCommuChipOffset()
	{
		return new Vector3(50f, -20f, 0f);
	}

	public override Vector3 GetOnlineCommuClapStampOffset(int toNumber)
	{
		// The clap stamp offset differs for the local seat and for remote seats.
		if (toNumber == this.myNumber)
		{
			return new Vector3(80f, 0, 0);
		}
		else
		{
			return new Vector3(110f, -40f, 0);
		}
	}

	protected override ModelThumbnailView GetModelThumbnailView(int number)
	{
		NGUIBetGamePlayer player;
		if (this.m_gamePlayersMap.TryGetValue(number, out player))
		{
			return player.avatar;
		}
		return null;
	}

	/// <summary>
	/// Remote chats are drawn by OnlineChatListView at the seat position. The number must belong to
	/// a filled seat, because both the map indexer and the position lookup need one.
	/// </summary>
	protected override void ShowOnlineChat (int number, int id,  Action<bool> onComplete)
	{
		if (number == this.myNumber)
		{
			base.ShowOnlineChat (number, id, onComplete);
		}
		else
		{
			var gamePlayer = this.m_gamePlayersMap [number];
			var overPositon = this.GetOnlineChatPosition (number);
			OnlineChatListView.ShowOnlineChat (number, id, overPositon.pos, overPositon.pivot);
		}
	}

	public override void OnFinal()
	{
		base.OnFinal();
		// Saves the selected chip amount, which OnLoadedFadeInFinish restores next time.
		if (this.m_betUi != null)
		{
			LocalDataManager.I.SetBaccaratBet(this.m_betUi.selectBet);
		}
	}

	/// <summary>
	/// Disposes the effect mapping and drops the per-side scene references before the base
	/// teardown.
	/// </summary>
	protected override void OnDestroy()
	{
		if (this.m_effectMapping != null)
		{
			this.m_effectMapping.Dispose();
		}

		if (this.m_playerObjects != null)
		{
			this.m_playerObjects.Destroy();
		}
		this.m_playerObjects = null;

		if (this.m_bankerObjects != null)
		{
			this.m_bankerObjects.Destroy();
		}
		this.m_bankerObjects = null;

		base.OnDestroy();
	}

	/// <summary>
	/// Ends the bet phase. Menus close, both buttons switch off, and the state becomes Result. That
	/// stops table betting in MouseMove and MouseUp and changes which messages ExecuteMessage lets
	/// through. It is reached from the gauge timer, from PlayBetStart when no time is left, and
	/// just before a result is played.
	/// </summary>
	private void OnTimeUp()
	{
		if (this.m_onlineCasinoMenu != null)
		{
			this.onlineCasinoMenu.MenuClose();
		}
		this.m_betUi.SetResetActive(false);
		this.m_betUi.SetRebetActive(false);
		this.m_touchEventState = TouchEventState.Result;
	}

	/// <summary>
	/// "mbp" lists the point names the server kept for the local seat; local bets on any other
	/// point are cleared. A missing or empty list clears every local bet.
	/// </summary>
	private void FixMyBetPoints(Dictionary<string, object> json)
	{
		var betPoints = Util.ParseListString(json, "mbp");
		if (betPoints != null && 0 < betPoints.Count)
		{
			foreach (var playerBet in this.m_myGamePlayer.betMapping.Values)
			{
				if (!betPoints.Contains(playerBet.betPoint.Name))
				{
					this.m_myGamePlayer.ClearBet(playerBet.betPoint);
				}
			}
		}
		else
		{
			this.m_myGamePlayer.ClearAllBet();
		}
	}

	/// <summary>
	/// 自分のベットを正常化する
	/// </summary>
	private long FixBets(Dictionary<string, object> bets)
	{
		long myBetAmount = this.m_myGamePlayer.GetTotalBet();
		foreach (var number in this.m_gamePlayersMap.Keys)
		{
			var betAmount = 0L;
			var gamePlayer = this.m_gamePlayersMap[number];
			if (gamePlayer.IsEmpty())
			{
				continue;
			}
			
			var beforeChip = gamePlayer.GetTotalBet();
			var strNumber = number.ToString();
			if (bets != null && bets.ContainsKey(strNumber))
			{
				betAmount = Util.ParseLong(bets, strNumber);
			}
			
			// サーバのベット額よりもクライアントのベット額が大きかったらベットを修正する
			if (betAmount < beforeChip)
			{
				gamePlayer.SetBet(betAmount);
				gamePlayer.AddChip(beforeChip - betAmount, 0f);
				if (number == this.myNumber)
				{
					myBetAmount = betAmount;
				}
			}
		}

		return myBetAmount;
	}

	/// <summary>
	/// Overwrites a seat's chip count only when the user id is present and the value differs. A
	/// null map changes nothing. PlayResult calls it after the win animations.
	/// </summary>
	private void FixUserChips(Dictionary<string, object> userChips)
	{
		if (userChips != null)
		{
			foreach (var gamePlayer in this.m_gamePlayersMap.Values)
			{
				if (gamePlayer.IsEmpty())
				{
					continue;
				}

				var strUserId = gamePlayer.OnlinePlayer.UserId.ToString();
				if (!userChips.ContainsKey(strUserId))
				{
					continue;
				}

				var chip = Util.ParseLong(userChips, strUserId);
				if (gamePlayer.Chip != chip)
				{
					gamePlayer.SetChip(Util.ParseLong(userChips, strUserId));
				}
			}
		}
	}

	/// <summary>
	/// A number counts only when it is mapped and its seat is not empty.
	/// </summary>
	private bool ExistsGamePlayer(int number)
	{
		return this.m_gamePlayersMap.ContainsKey(number) && !this.m_gamePlayersMap[number].IsEmpty();
	}

	private bool IsActiveWaiting()
	{
		return this.m_gameWaiting != null && this.m_gameWaiting.gameObject.activeSelf;
	}

	/// <summary>
	/// Shown between rounds and when a start arrives outside the bet state. It turns off the skill
	/// camera, bet UI and shout button and closes an open chat. HideWaiting destroys the panel and
	/// turns those back on.
	/// </summary>
	private void ShowWaiting()
	{
		Util.GetResourceObject(ref this.m_gameWaiting, "Prefabs/Casino/Waiting", this.m_parentWaiting, Vector3.zero);
		this.m_gameWaiting.transform.Initialize(null);
		this.m_gameWaiting.SetMessageKey("BACCARAT_WAITING_TEXT");
		this.m_gameWaiting.Show();
		this.m_skillCamera.gameObject.SetActive(false);
		this.m_betUi.Deactive();
		this.DeactivateShoutButton(true);
		if (this.IsOpenOnlineChat())
		{
			OnlineChatListView.Close ();
		}
	}

	private void HideWaiting()
	{
		if (this.m_gameWaiting != null)
		{
			Destroy(this.m_gameWaiting.gameObject);
		}
		this.m_skillCamera.gameObject.SetActive(true);
		this.m_betUi.Active();
		this.ActivateShoutButton();
	}

	protected override IEnumerator ShowGameStartEffect()
	{
		yield return StartCoroutine(this.PlayGameStartEffect(this.m_gameStartEffect, this.parent2dNGUI, this.GetDepthPriorityPanel (DepthPriority.Normal)));
	}

	protected override void OnStartLiveRanking()
	{
		base.OnStartLiveRanking();
		this.ShowLiveRankingEffect (this.parent2dNGUI, this.GetDepthPriorityPanel (DepthPriority.Normal));
	}

	protected override void BackToCasino (bool isShowResult = true, RoomOutType roomOutType = RoomOutType.NONE, string customMessage = null)
	{
		base.BackToCasino (isShowResult, roomOutType, customMessage);
		this.m_effectMapping.HideAll ();
	}

	/// <summary>
	/// The queue is drained after the base late update, so at most one message is handled per
	/// frame.
	/// </summary>
	protected override void OnLateUpdate()
	{
		base.OnLateUpdate();

		this.ExecuteMessage();
	}

	#region OnMessage
	/// <summary>
	/// WebSocket受信メッセージ
	/// </summary>
	public override bool OnMessage(BestHTTP.WebSocket.WebSocket web, Dictionary<string, object> json)
	{
		if (!base.OnMessage(web, json))
		{
			return false;
		}

		// Messages without "msg" are accepted but not otherwise handled.
		if (!json.ContainsKey("msg"))
		{
			return true;
		}

		var msg = json["msg"] as string;
		switch (msg)
		{
		case "in":
			// "in" is handled at once instead of being queued; it only fills the history and the
			// event time.
			this.ParseIn(json);
			break;
		case "result":
			// クライアント落ちしていた時に、オンラインゲーム復帰のために必要
			LocalDataManager.I.SetOnlineGameState(this.gameId, this.m_onlineGameType, this.m_roomLevel);
			// The arrival time is stored so PlayBetStart can subtract the time the message spent
			// in the queue.
			this.m_messageQueue.Enqueue(new MessageData(){msg = msg, json = json, receiveTime = Util.launchElapsedTime});
			break;
		case "start":
		case "bets":
		case "play":
		case "cancel":
			this.m_messageQueue.Enqueue(new MessageData(){msg = msg, json = json, receiveTime = Util.launchElapsedTime});
			break;
		}
		return true;
	}

	private void ExecuteMessage()
	{
		// Nothing is handled before loading completes; messages keep queueing meanwhile.
		if (!this.IsLoaded() || this.m_messageQueue.Count == 0)
		{
			return;
		}

		var ignoreMessage = false;
		var nextMessageName = this.m_messageQueue.Peek().msg;
		// Decides which message may run while a coroutine is playing. In Bet, "bets" and "cancel"
		// pass, so other players' chips appear during the 3 s start effect. In Result, "play"
		// passes, so reveal animations reach the event controller while PlayResult runs. Every
		// other combination waits for m_isPlaying to clear.
		switch (m_touchEventState)
		{
		case TouchEventState.Bet:
			switch (nextMessageName)
			{
			case "bets":
			case "cancel":
				ignoreMessage = true;
				break;
			}
			break;

		case TouchEventState.Result:
			switch (nextMessageName)
			{
			case "play":
				ignoreMessage = true;
				break;
			}
			break;
		}
		
		if (!ignoreMessage && this.m_isPlaying)
		{
			// 再生中は無視できないメッセージの処理を待つ
			return;
		}

		var messageData = m_messageQueue.Dequeue();
		switch (messageData.msg)
		{
		case "start":
			this.PlayOnMessage(this.PlayBetStart(messageData));
			break;
		case "bets":
			this.ParseBets(messageData);
			break;
		case "cancel":
			this.ParseCancel(messageData);
			break;
		case "result":
			// Switches to Result before the coroutine starts. This closes betting, and it is what
			// lets "play" messages through during the result.
			this.OnTimeUp();
			this.PlayOnMessage(this.PlayResult(messageData));
			break;
		case "play":
			// Added to the reveal controller's own queue; PlayResult clears that queue when it
			// starts.
			this.m_BaccaratEventController.AddAnimationQueue(messageData.json);
			break;
		}
	}

	/// <summary>
	/// The flag is set before StartCoroutine because a Unity coroutine runs synchronously until its
	/// first yield. PlayBetStart's waiting branch calls EndOnMessage in that first step, so setting
	/// the flag afterwards would leave it stuck on.
	/// </summary>
	private void PlayOnMessage(IEnumerator coroutine)
	{
		this.m_isPlaying = true;
		StartCoroutine(coroutine);
	}

	private void EndOnMessage()
	{
		this.m_isPlaying = false;
	}

	private void ParseIn(Dictionary<string, object> json)
	{
		if (json.ContainsKey("history"))
		{
			var history = json["history"] as List<object>;
			// Every history entry is cast to string; any other type throws.
			foreach (string result in history)
			{
				this.m_gameHistory.SetBaccaratHistory(result);
			}
		}
		
		if (json.ContainsKey("eventTs"))
		{
			// The event time arrives as an int and is passed on as a float.
			float eventTime = Util.ParseInt(json, "eventTs", 0);
			this.m_BaccaratEventController.SetEventTime(eventTime);
		}
	}

	/// <summary>
	/// "betPoints" maps point name to a map of seat number and that seat's total on the point. Each
	/// entry goes through UpdateBet.
	/// </summary>
	private void ParseBets(MessageData messageData)
	{
		var betPointsDic = messageData.json["betPoints"] as Dictionary<string, object>;
		foreach (var point in betPointsDic.Keys)
		{
			var betPoint = this.m_BetTableController.GetBetPoint(point);
			var playerChips = betPointsDic[point] as Dictionary<string, object>;
			this.UpdateBet(betPoint, playerChips);
		}

		var number = Util.ParseInt(messageData.json, "num", 0);
		// A "num" of 0, or the local seat number, refreshes the local buttons. Rebet stays off
		// after a rebet so it cannot be sent twice in one round.
		if (number == this.myNumber || number == 0)
		{
			var isRebet = Util.ParseBoolean(messageData.json, "isRebet");
			this.m_betUi.SetResetActive(this.m_myGamePlayer.IsAnyBet());
			this.m_betUi.SetRebetActive(!isRebet && this.m_myGamePlayer.CanBetFromBefore());
		}
	}

	private void ParseCancel(MessageData messageData)
	{
		var number = Util.ParseInt(messageData.json, "num", 0);
		if (!this.ExistsGamePlayer(number))
		{
			return;
		}
		this.m_gamePlayersMap[number].CancelBet();
		if (number == this.myNumber)
		{
			this.m_betUi.SetResetActive(this.m_myGamePlayer.IsAnyBet());
			this.m_betUi.SetRebetActive(this.m_myGamePlayer.CanBetFromBefore());
		}
	}

	/// <summary>
	/// Opens the bet phase. A server state other than Bet only shows the waiting panel and ends at
	/// once.
	/// </summary>
	private IEnumerator PlayBetStart(MessageData messageData)
	{
		var state = (TouchEventState)Util.ParseInt(messageData.json, "state", 0);
		if (state != TouchEventState.Bet)
		{
			ShowWaiting();
			this.EndOnMessage();
			yield break;
		}
		
		this.HideWaiting();
		this.m_touchEventState = state;
		// Restores bets already on the table, for a client arriving during the bet phase.
		if (messageData.json.ContainsKey("bets"))
		{
			var betsDic = messageData.json["bets"] as Dictionary<string, object>;
			foreach (var point in betsDic.Keys)
			{
				var betPoint = this.m_BetTableController.GetBetPoint(point);
				var playerChips = betsDic[point] as Dictionary<string, object>;
				this.UpdateBet(betPoint, playerChips);
			}
		}
		this.m_betUi.SetResetActive(this.m_myGamePlayer.IsAnyBet());
		this.m_betUi.SetRebetActive(this.m_myGamePlayer.CanBetFromBefore());

		if (messageData.json.ContainsKey("odds"))
		{
			var odds = messageData.json["odds"] as Dictionary<string, object>;
			this.m_BetTableController.ResetOdds(odds);
		}

		// Remaining time is arrival time plus the server's "ts", minus the current time and the
		// threshold, with "ts" taken in the same seconds as Util.launchElapsedTime. For example,
		// arrival 100.0, ts 15, processed at 100.4 and threshold 1 gives a 13.6 s gauge. A result
		// of zero or less closes betting at once.
		var ramainTime = messageData.receiveTime + Util.ParseInt(messageData.json, "ts", 0) - Util.launchElapsedTime
			- this.m_betTimeUpThreshold;
		if (0 < ramainTime)
		{
			this.m_timeGauge.StartTimer(ramainTime, this.OnTimeUp);
			Singleton<SoundManager>.I.PlaySound(600);
			this.m_effectMapping.Show(EffectType.StartBet, this.m_effectMapping.GetDefaultParent(EffectType.StartBet));

			// The coroutine holds m_isPlaying for the 3 s effect; only "bets" and "cancel" are
			// handled in the meantime.
			yield return new WaitForSeconds(3);
			this.m_effectMapping.Hide(EffectType.StartBet);
		}
		else
		{
			this.OnTimeUp();
		}
		this.EndOnMessage();
	}

	/// <summary>
	/// Plays a whole round result. It snapshots the seats, settles the chip totals, then runs the
	/// all-in cut-in, deal, winner effects, skills and payouts in sequence. Finally it resets the
	/// table and releases the message queue.
	/// </summary>
	private IEnumerator PlayResult(MessageData messageData)
	{
		this.m_myBetAmount = 0;
		// The snapshot lets later steps skip seats that were vacated or refilled while the
		// animations ran.
		this.m_joinPlayerMap.Clear();
		this.m_BaccaratEventController.ClearAnimationQueue();
		foreach (var gamePlayer in this.m_gamePlayersMap.Values)
		{
			if (gamePlayer.IsEmpty())
			{
				continue;
			}
			var onlinePlayer = gamePlayer.OnlinePlayer;
			this.m_joinPlayerMap[onlinePlayer.number] = onlinePlayer;
		}

		var bets = Util.ParseDictionary(messageData.json, "bets");
		var userChips = Util.ParseDictionary(messageData.json, "userChips");
		var winningPlayers = Util.ParseDictionary(messageData.json, "winPlayers");
		var backChips = Util.ParseDictionary(messageData.json, "backChips");

		this.gameRankingView.SetListViewUpdateLock(true);
		// Chip exchange stays disabled until EnableExchange near the end of this coroutine.
		this.DisableExchange();
		this.m_myBetAmount = this.FixBets(bets);
		// These running totals feed CurrentChip. Winnings are the local seat's entries in
		// "winPlayers" and "backChips".
		this.m_TotalBetChip += m_myBetAmount;
		if (winningPlayers != null)
		{
			this.m_TotalWinChip += Util.ParseLong(winningPlayers, this.myNumber.ToString());
		}
		if (backChips != null)
		{
			this.m_TotalWinChip += Util.ParseLong(backChips, this.myNumber.ToString());
		}
		
		// Only a round with a stake is backed up. The same flag is passed to OneGameEnd.
		var isBet = 0 < this.m_myBetAmount;
		if (isBet)
		{
			this.m_myGamePlayer.BackupBet();
		}

		// Runs after BackupBet, so the backup holds the seat's bets from before the points missing
		// from "mbp" are cleared.
		this.FixMyBetPoints(messageData.json);

		Dictionary<string, object> odds = null;
		if (messageData.json.ContainsKey("odds"))
		{
			odds = Util.ParseDictionary(messageData.json, "odds");
			this.m_BetTableController.ResetOdds(odds);
		}

		yield return StartCoroutine(PlayAllinCutin());

		Singleton<SoundManager>.I.NormalizePlaySound(69, 0.2f, 1.8f);
		this.m_effectMapping.Show(EffectType.StartPlay, this.m_effectMapping.GetDefaultParent(EffectType.StartPlay));
		yield return new WaitForSeconds(1f);
		Singleton<SoundManager>.I.PlaySound(91);
		yield return new WaitForSeconds(1.8f);
		this.m_effectMapping.Destroy(EffectType.StartPlay);

		yield return StartCoroutine(this.PlayTrumpResult(messageData));

		yield return StartCoroutine(this.PlayGameResult(messageData, winningPlayers, backChips));

		// Maps seat number to skill result; zero entries are skipped. The others start their
		// success animations in parallel. The 1.5 s pause happens whenever the map has any
		// entries, even if all of them were zero.
		var resultCasinoSkills = OnlineCasinoSkillController.ParseResultCasinoSkills(messageData.json);
		foreach (var resultCasinoSkillPair in resultCasinoSkills)
		{
			if (resultCasinoSkillPair.Value == 0)
			{
				continue;
			}
			
			if (resultCasinoSkillPair.Key == this.myNumber)
			{
				StartCoroutine(this.onlineCasinoSkill.SuccessSkillCoroutine(this.m_myGamePlayer));
			}
			else if (this.m_gamePlayersMap.ContainsKey(resultCasinoSkillPair.Key))
			{
				var gamePlayer = this.m_gamePlayersMap[resultCasinoSkillPair.Key];
				StartCoroutine(this.onlineCasinoSkill.SuccessSkillCoroutine(gamePlayer));
			}
		}
		if (0 < resultCasinoSkills.Count)
		{
			yield return new WaitForSeconds(1.5f);
		}

		yield return StartCoroutine(this.ShowWinPointOdds(messageData, winningPlayers, backChips, resultCasinoSkills));

		// The table is cleared and the waiting panel stays up until the next "start" hides it.
		this.InitGame();
		this.ShowWaiting();

		this.gameRankingView.RefleshPanelRanking();
		this.gameRankingView.RefleshListViewRankingAfterGame();

		OneGameEnd(isBet, messageData.json);
		
		// Chip counts are corrected from "userChips" only after the payout animations and a
		// further second.
		yield return new WaitForSeconds(1f);
		
		this.FixUserChips(userChips);
		
		this.EnableExchange();
		this.EndOnMessage();
	}

	/// <summary>
	/// Both hands are parsed from card strings. Index 0 deals and turns the player card and then
	/// the banker card directly; later indices deal each side that has a card there and turn it
	/// through PlayEvent. With 3 player and 2 banker cards, index 2 deals only the player. Both
	/// hands need at least one card, and each side needs a parent and score slot per card.
	/// </summary>
	private IEnumerator PlayTrumpResult(MessageData messageData)
	{
		// プレイヤートランプ
		var playerTrumps = new List<Trump>();
		if (messageData.json.ContainsKey("playerTrumps"))
		{
			var strTrumps = Util.ParseString(messageData.json, "playerTrumps");
			playerTrumps = Trump.ParseTrumps(strTrumps);
		}
		
		// バンカートランプ
		var bankerTrumps = new List<Trump>();
		if (messageData.json.ContainsKey("bankerTrumps"))
		{
			var strTrumps = messageData.json["bankerTrumps"] as string;
			bankerTrumps = Trump.ParseTrumps(strTrumps);
		}

		// Fresh lists for this round; InitGame destroys these views at the end of the round.
		this.m_PlayerTrumpViews = new List<BaccaratTrump>();
		this.m_BankerTrumpViews = new List<BaccaratTrump>();

		var count = Mathf.Max(playerTrumps.Count, bankerTrumps.Count);

		for (var i = 0; i < count; i++)
		{
			// NOTE 1枚目のトランプ
			if (i == 0)
			{
				// プレイヤー
				yield return StartCoroutine(this.InTrump(this.m_PlayerTrumpViews, playerTrumps[i], this.m_playerObjects.trumpParents[i]));
				yield return StartCoroutine(this.TurnTrump(i, this.m_PlayerTrumpViews, this.m_playerObjects));
				
				// バンカー
				yield return StartCoroutine(this.InTrump(this.m_BankerTrumpViews, bankerTrumps[i], this.m_bankerObjects.trumpParents[i]));
				yield return StartCoroutine(this.TurnTrump(i, this.m_BankerTrumpViews, this.m_bankerObjects));

				yield return new WaitForSeconds(0.5f);
			}
			else
			{
				// プレイヤー
				if (i < playerTrumps.Count)
				{
					yield return StartCoroutine(this.InTrump(this.m_PlayerTrumpViews, playerTrumps[i], this.m_playerObjects.trumpParents[i]));
					yield return StartCoroutine(this.PlayEvent(messageData, POINT_NAME_PLAYER, i));
				}

				// バンカー
				if (i < bankerTrumps.Count)
				{
					yield return StartCoroutine(this.InTrump(this.m_BankerTrumpViews, bankerTrumps[i], this.m_bankerObjects.trumpParents[i]));
					yield return StartCoroutine(this.PlayEvent(messageData, POINT_NAME_BANKER, i));
				}
			}
		}
	}

	/// <summary>
	/// Creates a face-down card under its slot and adds it to the side's list, so TurnTrump and
	/// PlayEvent can find it by index. The position is set to float.MaxValue on all axes before the
	/// view's own InTrump call runs for 0.5 s, and this coroutine waits the same 0.5 s.
	/// </summary>
	private IEnumerator InTrump(List<BaccaratTrump> trumpViews, Trump trump, Transform parent)
	{
		var trumpView = BaccaratTrump.CreateTrump(trump, this.m_trumpOtherAssetBundleLabel);
		trumpView.SetSide(TrumpViewBase.Side.Back);
		var trans = trumpView.transform;
		trans.parent = parent;
		trans.localScale = Vector3.one;
		trans.localPosition = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		trumpView.InTrump(0.5f, false);
		trumpViews.Add(trumpView);

		yield return new WaitForSeconds(0.5f);
	}

	/// <summary>
	/// Flips the card face up, then adds its baccarat value to the side's total modulo 10. For
	/// example, a total of 7 plus a 6 shows 3. The per-card score label shows the card's own value.
	/// With wait false, both pauses are skipped.
	/// </summary>
	private IEnumerator TurnTrump(int index, List<BaccaratTrump> trumpViews, SceneObjects objects, bool wait = true)
	{
		var trumpView = trumpViews[index];
		trumpView.TurnTrump(TrumpViewBase.Side.Front, false);

		if (wait)
		{
			yield return new WaitForSeconds(0.5f);
		}

		objects.totalScore.ShowNumber((objects.totalScore.currentNumber + trumpView.Trump.BaccaratNumber) % 10);

		objects.trumpScores[index].text = trumpView.Trump.BaccaratNumber.ToString();
		objects.trumpScores[index].transform.parent.gameObject.SetActive(true);

		// NOTE トランプが出現してから次のトランプが出現するまでのウエイト時間
		if (wait)
		{
			yield return new WaitForSeconds(0.8f);
		}
	}

	/// <summary>
	/// True only if the seat is filled now and holds the same OnlinePlayer object as in the
	/// PlayResult snapshot. A new player who took the same seat number fails the check.
	/// </summary>
	private bool ExistsJoinPlayer(int number)
	{
		if (this.ExistsGamePlayer(number))
		{
			var myGamePlayer = this.m_gamePlayersMap[number];
			var joinPlayer = myGamePlayer.OnlinePlayer;
			if (this.m_joinPlayerMap.ContainsKey(number))
			{
				return joinPlayer == this.m_joinPlayerMap[number];
			}
		}
		return false;
	}

	/// <summary>
	/// "maxp" maps a point name to the seat number of that side's biggest bettor. With no map, no
	/// entry or no longer-present player, the card is simply turned. Otherwise the player is
	/// rechecked after 0.8 s, since they may leave during the pause. The card's slot is lifted 1000
	/// units and rotated while the reveal scene runs; it comes back face up and the score is added
	/// as in TurnTrump.
	/// </summary>
	private IEnumerator PlayEvent(MessageData messageData, string point, int index)
	{
		var trumpViews = point == POINT_NAME_PLAYER ? this.m_PlayerTrumpViews : this.m_BankerTrumpViews;
		var sceneObjects = point == POINT_NAME_PLAYER ? this.m_playerObjects : this.m_bankerObjects;
				
		var maxBetPlayers = Util.ParseDictionary(messageData.json, "maxp");
		if (maxBetPlayers == null)
		{
			yield return StartCoroutine(this.TurnTrump(index, trumpViews, sceneObjects));
			yield break;
		}

		// ParseInt gives 0 for a missing key, and the ContainsKey check below sends that case to
		// the plain turn.
		var number = Util.ParseInt(maxBetPlayers, point, 0);
		if (!maxBetPlayers.ContainsKey(point) || !this.ExistsJoinPlayer(number))
		{
			yield return StartCoroutine(this.TurnTrump(index, trumpViews, sceneObjects));
			yield break;
		}

		// NOTE 演出でアバターを表示するので、カードを捲るのを遅らせる
		yield return new WaitForSeconds(0.8f);

		if (!this.ExistsJoinPlayer(number))
		{
			yield return StartCoroutine(this.TurnTrump(index, trumpViews, sceneObjects));
			yield break;
		}

		// バカラのスコアを加算表示する前にイベント演出を発生させる演出
		var mekuriTrumpView = trumpViews[index];
		var fromPosition = mekuriTrumpView.transform.localPosition;
		// The card's parent slot moves, not the card itself.
		yield return StartCoroutine(this.MoveToTrumpView(mekuriTrumpView.transform.parent.gameObject, fromPosition.y + 1000f, iTween.EaseType.easeInQuad, point));
		
		// 最大ベットプレイヤーのバカラ演出を実行
		this.m_betUi.Deactive();
		// The bet UI is off and all seats share the event depth until the scene closes.
		this.SetEventBaccaratDepth (true);
		NGUIBetGamePlayer betGamePlayer;
		this.m_gamePlayersMap.TryGetValue(number, out betGamePlayer);
		// The scene receives both totals as they stand before this card is added, along with the
		// card index.
		this.m_BaccaratEventController.Show(mekuriTrumpView.Trump, betGamePlayer, point, this.m_playerObjects.totalScore.currentNumber, this.m_bankerObjects.totalScore.currentNumber, index);
		while (this.m_BaccaratEventController.IsOpen())
		{
			yield return null;
		}
		this.m_betUi.Active();
		this.SetEventBaccaratDepth (false);
		
		mekuriTrumpView.TurnTrump(TrumpViewBase.Side.Front, true);
		yield return StartCoroutine(this.MoveToTrumpView(mekuriTrumpView.transform.parent.gameObject, fromPosition.y, iTween.EaseType.easeOutQuad, point));
		
		// Same modulo-10 running total as TurnTrump.
		sceneObjects.totalScore.ShowNumber((sceneObjects.totalScore.currentNumber + mekuriTrumpView.Trump.BaccaratNumber) % 10);
		
		sceneObjects.trumpScores[index].text = mekuriTrumpView.Trump.BaccaratNumber.ToString();
		sceneObjects.trumpScores[index].transform.parent.gameObject.SetActive(true);
	}

	/// <summary>
	/// Tweens the object's local y and turns it 180 degrees about z, clockwise for player and
	/// counter-clockwise for banker, over 0.5 s. On completion the starting angles are restored, so
	/// each call leaves the rotation where it began.
	/// </summary>
	private IEnumerator MoveToTrumpView(GameObject go, float toY, iTween.EaseType easeType, string point)
	{
		var time = 0.5f;
		iTween.MoveTo(go.gameObject, iTween.Hash(
			"y", toY,
			"time", time,
			"easetype", easeType,
			"islocal", true
		));
		
		var fromAngles = go.transform.localEulerAngles;
		var toAngles = fromAngles + (point == POINT_NAME_PLAYER ? new Vector3 (0, 0, -180) : new Vector3 (0, 0, 180));
		// NOTE 逆さまを戻そうとすると回転が逆に回るので補正もかける
		iTween.RotateTo(go, iTween.Hash(
			"z", toAngles.z,
			"time", time,
			"easetype", easeType,
			"islocal", true,
			"oncomplete", (Action)(() =>
			{
				go.transform.localEulerAngles = fromAngles;
			})
		));
		yield return new WaitForSeconds(time);
	}
	
	/// <summary>
	/// Any "win" value other than player or banker, a missing one included, shows the Draw effect
	/// at the screen centre. For a local stake: winners get the all-in cut-in or the success
	/// effects, and players absent from both "winPlayers" and "backChips" get the miss effect. A
	/// player found only in "backChips" just waits. Every path waits at least 2 s after the 2 s
	/// highlight.
	/// </summary>
	private IEnumerator PlayGameResult(MessageData messageData, Dictionary<string, object> winningPlayers, Dictionary<string, object> backChips)
	{
		var winPoint = Util.ParseString(messageData.json, "win");
		switch (winPoint)
		{
		case POINT_NAME_PLAYER:
			this.m_effectMapping.Show(EffectType.WinPlayer, this.m_playerObjects.root, offsetPos: Vector3.back * 100f);
			break;
		case POINT_NAME_BANKER:
			this.m_effectMapping.Show(EffectType.WinBanker, this.m_bankerObjects.root, offsetPos: Vector3.back * 100f);
			break;
		default:
			this.m_effectMapping.Show(EffectType.Draw, this.parent2dNGUI, offsetPos: new Vector3(0f, 150f, -100f));
			break;
		}
		
		Singleton<SoundManager>.I.PlaySound(33);
		
		this.m_gameHistory.SetBaccaratHistory(winPoint);
		this.m_BetTableController.ShowHighLight(winPoint);
		yield return new WaitForSeconds(2f);

		var effectTime = 2f;
		var strMyNumber = this.myNumber.ToString();
		if (0 < this.m_myBetAmount)
		{
			var isSuccess = false;
			
			if (winningPlayers != null && winningPlayers.ContainsKey(strMyNumber))
			{
				isSuccess = true;
			}
			if (isSuccess)
			{
				AlterBundlePrefab alterBundlePrefab;
				// The key 28 equals EffectType.CutinWinAllIn, the effect shown in this branch, and
				// the seat must be all in.
				if (this.m_alterBundlePrefabMap.TryGetValue(28, out alterBundlePrefab) && this.m_myGamePlayer.IsAllin())
				{
					OnPlayCutin();
					
					this.m_effectMapping.Show(EffectType.CutinWinAllIn, this.m_effectMapping.GetDefaultParent(EffectType.CutinWinAllIn), offsetPos: Vector3.back * 200f);
					alterBundlePrefab.PlaySound();
					yield return StartCoroutine(alterBundlePrefab.Wait());
					this.m_effectMapping.Destroy(EffectType.CutinWinAllIn);
					
					OnPlayCutinComplete();
				}
				else
				{
					Singleton<SoundManager>.I.NormalizePlaySound(1018, 0.2f, 1.8f);
					this.m_effectMapping.Show(EffectType.ResultSuccess, this.m_effectMapping.GetDefaultParent(EffectType.ResultSuccess), offsetPos: Vector3.back * 300f);
					this.m_effectMapping.Show(EffectType.KamiFubuki, this.m_effectMapping.GetDefaultParent(EffectType.KamiFubuki), offsetPos: Vector3.back * 300f);
					
					yield return new WaitForSeconds(effectTime);
					this.m_effectMapping.Destroy(EffectType.ResultSuccess);
					this.m_effectMapping.Destroy(EffectType.KamiFubuki);
				}
			}
			else if (backChips == null || !backChips.ContainsKey(strMyNumber))
			{
				Singleton<SoundManager>.I.NormalizePlaySound(521, 0.2f, 1.8f);
				this.m_effectMapping.Show(EffectType.ResultMiss, this.m_effectMapping.GetDefaultParent(EffectType.ResultMiss), offsetPos: Vector3.back * 300f);
				
				yield return new WaitForSeconds(effectTime);
				this.m_effectMapping.Destroy(EffectType.ResultMiss);
			}
			else
			{
				yield return new WaitForSeconds(effectTime);
			}
		}
		else
		{
			yield return new WaitForSeconds(effectTime);
		}
	}

	/// <summary>
	/// The local player's all-in cut-in comes first; otherwise the first other player all in gets
	/// theirs, on the side of the screen where they sit.
	/// </summary>
	private IEnumerator PlayAllinCutin()
	{
		AlterBundlePrefab alterBundlePrefab = null;
		// The local cut-in plays only when its prefab is in the alter bundle map and the local
		// seat is all in; it then skips all other players.
		if (this.m_alterBundlePrefabMap.TryGetValue((int)EffectType.CutinAllInMy, out alterBundlePrefab) && this.m_myGamePlayer.IsAllin())
		{
			this.OnPlayCutin();
			this.m_effectMapping.Show(EffectType.CutinAllInMy, this.m_effectMapping.GetDefaultParent(EffectType.CutinAllInMy));
			alterBundlePrefab.PlaySound();
			yield return StartCoroutine(alterBundlePrefab.Wait());
			this.m_effectMapping.Destroy(EffectType.CutinAllInMy);
			this.OnPlayCutinComplete();
			yield break;
		}
		foreach (var gamePlayer in this.m_gamePlayersMap.Values)
		{
			if (gamePlayer.IsEmpty() || gamePlayer.OnlinePlayer.number == this.myNumber || !gamePlayer.IsAllin())
			{
				continue;
			}
			// The screen side picks the effect. For example, a seat at viewport x 0.7 gets the
			// right-hand cut-in. Only the first all-in player whose side prefab exists gets one,
			// then the loop breaks.
			var viewPortPoint = m_cam2dNGUI.WorldToViewportPoint(gamePlayer.transform.position);
			var effectType = 0.5f < viewPortPoint.x ? EffectType.CutinAllInOtherRight : EffectType.CutinAllInOtherLeft;
			if (this.m_alterBundlePrefabMap.TryGetValue((int)effectType, out alterBundlePrefab))
			{
				var go = this.m_effectMapping.Get(effectType, this.m_effectMapping.GetDefaultParent(effectType));
				Util.RandomActivateObject(go);
				alterBundlePrefab.PlaySound();
				yield return StartCoroutine(alterBundlePrefab.Wait());
				this.m_effectMapping.Destroy(effectType);
				break;
			}
		}
	}

	/// <summary>
	/// Runs the collect effect, then CreateWinChips for banker, draw and player with short gaps.
	/// While ShowWinChips animates the payouts, the 3D chip camera is drawn above the NGUI camera
	/// for 2 s, then its old depth is restored.
	/// </summary>
	private IEnumerator ShowWinPointOdds(MessageData messageData, Dictionary<string, object> winningPlayers, Dictionary<string, object> backChips, Dictionary<int, int> resultCasinoSkills)
	{
		var winPoint = Util.ParseString(messageData.json, "win");
		Singleton<SoundManager>.I.PlaySound(317);
		this.m_BetTableController.ShowCollectEffect();
		yield return new WaitForSeconds(0.1f);
		this.CreateWinChips(POINT_NAME_BANKER, winPoint, winningPlayers, backChips, resultCasinoSkills);
		
		yield return new WaitForSeconds(0.2f);
		this.CreateWinChips(POINT_NAME_DRAW, winPoint, winningPlayers, backChips, resultCasinoSkills);
		
		yield return new WaitForSeconds(0.2f);
		this.CreateWinChips(POINT_NAME_PLAYER, winPoint, winningPlayers, backChips, resultCasinoSkills);
		
		yield return new WaitForSeconds(1.5f);
		this.m_BetTableController.HideCollectEffect();
		
		var depth = this.m_cameraChip3d.depth;
		this.m_cameraChip3d.depth = this.m_cam2dNGUI.depth + 1;
		this.ShowWinChips(new[]{winningPlayers, backChips});
		yield return new WaitForSeconds(2.0f);
		this.m_cameraChip3d.depth = depth;
	}

	/// <summary>
	/// Clears each snapshot player's chips on targetPoint. Players listed in backChips keep theirs
	/// on player and banker but not on draw. When targetPoint is the winning point, each present
	/// winner gets win chips and a sound 0.3 s later. The odds tooltip then shows for 1.5 s.
	/// </summary>
	private void CreateWinChips(string targetPoint, string winPoint, Dictionary<string, object> winningPlayers, Dictionary<string, object> backChips, Dictionary<int, int> resultCasinoSkills)
	{
		foreach (var number in this.m_joinPlayerMap.Keys)
		{
			if (!this.ExistsJoinPlayer(number))
			{
				continue;
			}
			if (targetPoint != POINT_NAME_DRAW && backChips != null && backChips.ContainsKey(number.ToString()))
			{
				continue;
			}
			var gamePlayer = this.m_gamePlayersMap[number];
			gamePlayer.ClearAllChipObjects(targetPoint);
		}

		if (targetPoint == winPoint && winningPlayers != null && 0 < winningPlayers.Count)
		{
			var depthPriorityPanel = this.GetDepthPriorityPanel (DepthPriority.High).cachedTransform;
			var winBetPoint = this.m_BetTableController.GetBetPoint(winPoint);
			CasinoSkill highRaritySkill = null;
			foreach (var strNumber in winningPlayers.Keys)
			{
				var number = int.Parse (strNumber);
				if (!this.ExistsJoinPlayer(number))
				{
					continue;
				}
				
				var gamePlayer = this.m_gamePlayersMap[number];
				var winChip = Util.ParseLong(winningPlayers, strNumber);
				gamePlayer.CreateWinChips(winBetPoint, winChip);
				this.SetTimeOut(0.3f, () =>
				{
					Singleton<SoundManager>.I.PlaySound(338);
				});
				
				// 宝箱スキルの発動条件
				if (resultCasinoSkills != null && resultCasinoSkills.ContainsKey(number) && resultCasinoSkills[number] == 1)
				{
					if (winningPlayers.ContainsKey(this.myNumber.ToString()))
					{
						if (number == this.myNumber)
						{
							var avatar = ServerDataManager.I.GetAvatarByModelId(gamePlayer.OnlinePlayer.AvatarId);
							highRaritySkill = ServerDataManager.I.GetCasinoSkill(avatar.casinoSkillId);
						}
					}
					else
					{
						if (number != this.myNumber)
						{
							var avatar = ServerDataManager.I.GetAvatarByModelId(gamePlayer.OnlinePlayer.AvatarId);
							var casinoSkill = ServerDataManager.I.GetCasinoSkill(avatar.casinoSkillId);
							if (casinoSkill != null)
							{
								if (highRaritySkill == null || casinoSkill.rarity > highRaritySkill.rarity)
								{
									highRaritySkill = casinoSkill;
								}
							}
						}
					}
				}
			}
			
			var toolTip = this.CreateToolTip(depthPriorityPanel);
			var screenPos = this.m_BetTableController.WorldToScreenPoint(winBetPoint.GetPosition());
			toolTip.ShowWinOdds(m_cam2dNGUI, screenPos, winBetPoint.Odds, highRaritySkill);

			this.SetTimeOut(1.5f, () =>
			{
				Destroy(toolTip.gameObject);
			});
		}
	}

	/// <summary>
	/// Sums each present seat's amounts across the given maps. For example, 1000 won plus 200
	/// returned gives 1200. Each seat animates the win, shows the sum after 1 s, and one second
	/// later the tooltip is destroyed and that seat's bets are cleared.
	/// </summary>
	private void ShowWinChips(params Dictionary<string, object>[] numberChipMaps)
	{
		var chipMapping = new Dictionary<int, long>();

		// ごく稀に経過ターンのベット欄にチップが残ってしまう問題への対策
		foreach (var numberChipMap in numberChipMaps)
		{
			if (numberChipMap == null)
			{
				continue;
			}

			foreach (var key in numberChipMap.Keys)
			{
				var number = Util.ConvertInt(key);
				if (!ExistsJoinPlayer(number))
				{
					continue;
				}

				if (!chipMapping.ContainsKey(number))
				{
					chipMapping.Add(number, 0);
				}
				chipMapping[number] += Util.ParseLong(numberChipMap, key);
			}
		}
		
		if (0 < chipMapping.Count)
		{
			foreach (var number in chipMapping.Keys)
			{
				var gamePlayer = this.m_gamePlayersMap[number];
				gamePlayer.Win(chipMapping[number], m_cam2dNGUI, m_BetTableController.Get3dCamera());
				// gamePlayer and tmp are captured per seat for the delayed callbacks.
				var tmp = number;
				this.SetTimeOut(1, () =>
				{
					var toolTip = this.CreateToolTip(GetDepthPriorityPanel (DepthPriority.High).cachedTransform);
					var screenPos = this.m_cam2dNGUI.WorldToScreenPoint(gamePlayer.transform.position);
					toolTip.ShowChips(this.m_cam2dNGUI, screenPos, chipMapping[tmp]);
					
					this.SetTimeOut(1f, () =>
					{
						Destroy(toolTip.gameObject);
						gamePlayer.ClearAllBet();
					});
				});
			}
		}
	}

	/// <summary>
	/// Makes a new tooltip each call; callers destroy it themselves.
	/// </summary>
	private NGUIToolTip CreateToolTip(Transform parent)
	{
		NGUIToolTip toolTip = null;
		Util.GetResourceObject(ref toolTip, "prefabs/casino/ToolTip", null);
		toolTip.transform.Initialize(parent);
		return toolTip;
	}

	#endregion

	protected override void OnPlayCutin()
	{
		base.OnPlayCutin();

		// The 3D chip camera is off while a cut-in plays and back on in OnPlayCutinComplete.
		this.m_cameraChip3d.enabled = false;
	}

	protected override void OnPlayCutinComplete()
	{
		base.OnPlayCutinComplete();

		this.m_cameraChip3d.enabled = true;
	}

	[Serializable]
	public class EffectPrefab : GameObjectPrefab<EffectType>
	{
	}

	/// <summary>
	/// One queued server message with its arrival time from Util.launchElapsedTime.
	/// </summary>
	private class MessageData
	{
		public string msg;
		public Dictionary<string, object> json;
		public float receiveTime;
	}

	[Serializable]
	private class SceneObjects
	{
		public Transform root;
		public List<Transform> trumpParents = new List<Transform>();
		public List<TextMesh> trumpScores = new List<TextMesh>();
		public BaccaratScoreNumber totalScore;
		public void Destroy()
		{
			this.root = null;
			this.trumpParents.Clear();
			this.trumpScores.Clear();
			this.totalScore = null;
		}
	}

	/// <summary>
	/// PlayBetStart casts the server's integer "state" to this enum, so the member order must keep
	/// matching the server's numbering.
	/// </summary>
	private enum TouchEventState
	{
		Idle,
		Bet,
		Result
	}

	/// <summary>
	/// The numeric values also serve as int keys into m_alterBundlePrefabMap for the cut-ins, so
	/// they must not be renumbered.
	/// </summary>
	public enum EffectType
	{
    	StartPlay = 0,
    	ResultSuccess = 1,
    	ResultMiss = 2,
    	CharaView = 3,
    	ResultPopup = 4,
    	WinPlayer = 5,
    	WinBanker = 6,
    	Draw = 9,
    	StartBet = 10,
    	KamiFubuki = 11,
		CutinAllInMy = 24,
		CutinAllInOtherRight = 25,
		CutinAllInOtherLeft = 26,
		CutinWinAllIn = 28,
    	Ase = 100,
    	Syutyu = 101,
    	DokiDoki = 102,
    	MaxBetPlayer = 103,
    	MaxBetBanker = 104,
	}
}

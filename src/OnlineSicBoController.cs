/*
 * Runs the client side of an online sic bo table: it builds the seat, bet, timer, history and
 * tooltip UI, queues WebSocket messages from the game server and plays them one at a time, and
 * turns taps, drags and pinches into bets and camera moves over the 3D bet board. OnMessage only
 * enqueues, and ExecuteMessage, called from OnLateUpdate, dequeues one message only when loading
 * is done and no handler is running. Each handler clears m_isPlaying when it finishes. A "result"
 * message runs the whole Spin sequence before the next message is read. Seats are looked up by
 * server player number through m_gamePlayersMap.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BestHTTP.WebSocket;
using UnityEngine;

public partial class OnlineSicBoController : OnlineGameControllerAbstruct
{
	#region Variables
	/// <summary>
	/// Index passed to GetBgmId when the base class asks for the table's main background music.
	/// </summary>
	private const int BgmTypeMain = 0;

	// エフェクト種類
	private enum EffectType
	{
		/// <summary>
		/// Values are used as keys of m_effectMapping and, cast to int, as keys of
		/// m_alterBundlePrefabMap. The numbers are not contiguous, so existing values must keep
		/// their numbers or those lookups change.
		/// </summary>
		StartSpin = 0,
		ResultSuccess = 1,
		ResultMiss = 2,
		StartBet = 3,
		KamiFubukiLarge = 4,
		CharaView = 5,
		KamiFubukiMiddle = 6,
		KamiFubukiSmall = 8,
		CutinAllInMy = 24,
		CutinAllInOtherRight = 25,
		CutinAllInOtherLeft = 26,
		CutinWinAllIn = 28,
	}

	/// <summary>
	/// ParseIn and ParseStart cast the server's integer "state" straight into this enum, so the
	/// member values 0 to 3 must match the server's numbering; the state gates which buttons, taps,
	/// drags and pinches are honoured.
	/// </summary>
	private enum TouchEventState
	{
		Idle = 0,
		Bet,
		Spin,
		Result
	}

	/// <summary>
	/// A concrete, non-generic subclass so the inspector can serialize m_EffectPrefabs, which
	/// InitEffectMapping turns into m_effectMapping in OnInit.
	/// </summary>
	[Serializable]
	private class EffectPrefab : GameObjectPrefab<EffectType>
	{
	}

	/// <summary>
	/// Maps a server player number to the seat widget showing that player. AddPlayerObject fills it
	/// and RemovePlayerObject empties it. Code reads entries through ExistsGamePlayer, which also
	/// rejects slots already marked empty.
	/// </summary>
	private Dictionary<int, NGUIBetGamePlayer> m_gamePlayersMap = new Dictionary<int, NGUIBetGamePlayer>();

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

	[SerializeField]
	private SicBoBetTableController m_BetTableController;

	[SerializeField]
	private TouchEventState m_touchEventState;

	/// <summary>
	/// Seconds taken off the server's betting time in ParseStart, so the local gauge runs out this
	/// much earlier; if no more than this remains, betting is skipped and OnTimeUp runs at once.
	/// </summary>
	[SerializeField]
	private float m_betTimeUpThreshold = 1.0f;

	[SerializeField]
	private List<EffectPrefab> m_EffectPrefabs;

	/// <summary>
	/// Created in OnLoaded and driven by PlaySicBo, which plays the dice and hides the view
	/// afterwards.
	/// </summary>
	private SicBoView m_sicBoView;

	private Animator m_rouletteCameraAnimator;
	#endregion
	#region Unity inspector
	[SerializeField]
	private Transform m_anchorTopRightParent;

	[SerializeField]
	private Transform m_overviewAnchorBottomRightParent;

	[SerializeField]
	private Transform m_myGamePlayerParent;
	/// <summary>
	/// Seat for the local player, spawned under m_myGamePlayerParent in OnInit and registered in
	/// m_gamePlayersMap under myNumber once the server lists this player.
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
	private NGUIGameHistorySicBo m_gameHistory;

	[SerializeField]
	private UIGrid m_playersGrid;
	/// <summary>
	/// Whatever the inspector holds here is replaced in OnInit by four freshly spawned slots laid
	/// out by m_playersGrid.
	/// </summary>
	[SerializeField]
	private List<NGUIBetGamePlayer> m_otherGamePlayers;
	#endregion

	private NGUIToolTip m_ToolTipOdds;
	private GameObjectMapping<EffectType, EffectPrefab> m_effectMapping;
	private GameWaiting m_gameWaiting;
	/// <summary>
	/// Set in Spin for the current round; ShowSicBoResult compares the win to multiples of the bet
	/// to choose the confetti size.
	/// </summary>
	private long m_myBetAmount;
	private long m_myWinAmount;
	[SerializeField]
	private Transform m_parentWaiting;

	/// <summary>
	/// True while a message coroutine runs; ExecuteMessage dequeues nothing until EndOnMessage
	/// clears it, so queued messages are handled strictly in arrival order, one at a time.
	/// </summary>
	private bool m_isPlaying;
	private Queue<MessageData> m_messageQueue = new Queue<MessageData>();

	#region BetCollect
	/// <summary>
	/// Hidden by PlaySicBo while the dice play and shown again after the reverse wipe; null entries
	/// are skipped.
	/// </summary>
	[SerializeField]
	private List<GameObject> m_deactiveObjectsInRouletteView;
	[SerializeField]
	private Animator m_betCollector;

	[SerializeField]
	private Camera m_camera3d;
	[SerializeField]
	private Camera m_betCollectCamera;

	/// <summary>
	/// Zoom state cached by CacheTouchEventParameter: m_currentZoomRate runs from 1 (no zoom) to
	/// m_maxZoomRate, while the 3D camera moves between m_defaultCameraPosition and
	/// m_maxZoomPosition.
	/// </summary>
	private float m_maxZoomMagnitude;
	[SerializeField]
	private float m_maxZoomRate = 1.5f;
	private float m_currentZoomRate = 1.0f;
	private Vector3 m_maxZoomPosition = Vector3.zero;
	private Vector3 m_backgroundScaleBase = Vector3.one;
	private Vector3 m_defaultCameraPosition = Vector3.zero;

	/// <summary>
	/// Viewport-space corners of the allowed board area, read from the two marker transforms.
	/// MoveCamera clamps against them, and the Rate state scrolls when the pointer passes them.
	/// </summary>
	private Vector3 m_viewportTopLeft;
	[SerializeField]
	private Transform m_viewportTopLeftTrans;
	private Vector3 m_viewportBottomRight;
	[SerializeField]
	private Transform m_viewportBottomRightTrans;

	[SerializeField]
	private Camera m_skillCamera;

	/// <summary>
	/// Seconds a press must last before MouseMove leaves Stay. After the first one, a drag of
	/// enough distance becomes Move. After the second one, a held press becomes Rate.
	/// </summary>
	[SerializeField]
	private float m_beginMoveStateVilidTime = 0.1f;
	[SerializeField]
	private float m_beginRateStateVilidTime = 0.5f;

	private enum MouseMoveState
	{
		Stay,
		Move,
		Rate,
        Pinch
	}
	/// <summary>
	/// ClearMouseEvent resets this to Stay and sets m_touchBeginStateTime to float.MaxValue, so the
	/// timed checks in MouseMove cannot pass until a new press records Time.time.
	/// </summary>
	private MouseMoveState m_mouseMoveState = MouseMoveState.Stay;
	private Vector3 m_touchBeginPosition = Vector3.zero;
	private Vector3 m_currentMousePosition = Vector3.zero;
	private float m_touchBeginStateTime = float.MaxValue;
    #endregion

	[SerializeField]
	private Transform m_chipViewSwitchParent;
	private ChipViewSwitch m_chipViewSwitch;

	private ShortChipWarning m_shortChipWarning;

	[SerializeField]
	private SicBoRuleView m_sicBoRuleView;

	// 背景
	[SerializeField]
	private SpriteRenderer m_bgRenderer;

	/// <summary>
	/// Bundles queued for loading in OnInit, alongside the sound bundles below and the skill effect
	/// bundles.
	/// </summary>
	private static readonly List<AssetBundleLabel> s_loadingAssetBundleLabels =
		new List<AssetBundleLabel>
		{
			AssetBundleLabel.CasinoModels__SicBo,
			AssetBundleLabel.Sprites__OnlineSicBo,
			AssetBundleLabel.Sprites__OnlineCasino__GameRanking,
			AssetBundleLabel.Effects__Casino__OnlineSicBo,
			AssetBundleLabel.Fonts__RouletteNumber,
		};

	// SE&JG
	private static readonly List<AssetBundleLabel> s_loadingSeAndJingleAssetBundleLabels =
		new List<AssetBundleLabel>
		{
			AssetBundleLabel.Sounds__Se__OnlineSicBo,
			AssetBundleLabel.Sounds__Jingle__OnlineRoulette,
		};

	/// <summary>
	/// Widgets faded together with the background by Wipe3D; OnInit appends the left bet UI's fade
	/// widgets to whatever the inspector lists.
	/// </summary>
	[SerializeField]
	private List<UIRect> m_fadeRects = new List<UIRect>();

	/// <summary>
	/// User's choice between all chips and own chips only; Spin reads it to hide other seats' chips
	/// during the dice and to show them again at the end.
	/// </summary>
	private bool m_IsAllChipView = true;
	/// <summary>
	/// Captured in CacheTouchEventParameter; Wipe3D tweens the camera back to these when the dice
	/// view closes.
	/// </summary>
	private Vector3 m_cameraDefaultLocalPosition = Vector3.zero;
	private Vector3 m_cameraDefaultLocalEulerAngle = Vector3.zero;

	#region Properties
	private Transform parent2dNGUI
	{
		get { return m_cam2dNGUI.transform.parent; }
	}

	private bool IsRouletteView
	{
		get
		{
			return m_rouletteCameraAnimator != null && m_rouletteCameraAnimator.gameObject.activeSelf;
		}
	}

	/// <summary>
	/// m_TotalBetChip and m_TotalWinChip grow in Spin each round. For example, a server chip count
	/// of 1,000 with 300 bet and 450 won this session gives 1,150.
	/// </summary>
	protected override long CurrentChip
	{
		get
		{
			// ベットていた分は引いてるのでここで足す (bug #25116)
			return ServerDataManager.I.user.chip - m_TotalBetChip + m_TotalWinChip;
		}
	}
	#endregion

	#region OnlineGameControllerAbstruct のコールバック

	protected override string GetCasinoHelpUrl()
	{
		return "/help/sicbo";
	}

	protected override NGUIGameResultPopup GetGameResultPopup()
	{
		NGUIGameResultPopup popup = base.GetGameResultPopup();
		if(popup != null)
		{
			// Writes the camera through the inherited m_gameResultPopup field, not through the
			// returned local.
			m_gameResultPopup.HandleTouchCamera = m_cam2dNGUI;
		}
		return popup;
	}

	protected override void OnExchangeChip (long exchangeChip)
	{
		m_myGamePlayer.AddChip (exchangeChip, 0.7f);
	}

	protected override OnlineChatView.Param GetOnlineChatViewParam ()
	{
		return new OnlineChatView.Param (m_cam2dNGUI, GetDepthPriorityPanel (DepthPriority.Normal), m_effectButtonParent, m_effectChatParent, m_effectCrapParent, m_effectPresentParent, m_effectHappyParent);
	}

	protected override BgmId GetMainBgmId()
	{
		return GetBgmId(BgmTypeMain);
	}
	#endregion

	protected override void Awake()
	{
		base.Awake();
		// Replaces any list set by the base Awake with a single entry.
		m_alterBundleBgmIds = new List<BgmId>
		{
			BgmId.M36,
		};
	}

	#region UIViewBase のコールバック
	public override void WillInit(object param, PostEffectManager.LoadingKind loadingKind)
	{
		base.WillInit(param, loadingKind);

		Dictionary<string, object> dicParam = param as Dictionary<string, object>;
		// Only a dictionary parameter with a "vip" key changes the UI type; any other parameter
		// leaves m_uiType as the base class set it.
		if(dicParam != null && dicParam.ContainsKey("vip"))
		{
			m_uiType = (UiType)Util.ConvertInt(dicParam["vip"]);
		}
	}

	public override void OnInit(object param)
	{
		base.OnInit(param);

		// The depth panels are added after the mapping is built, so the effects can be parented
		// under them.
		InitEffectMapping(ref m_effectMapping, m_EffectPrefabs);
		m_effectMapping.AddDepthPriorityPanels(m_depthPriorityPanels);

		// The bet point map is built before any input or message handler calls GetBetPoint or
		// GetNearestBetPoint.
		m_BetTableController.CreateBetPointMap();

		// 自プレイヤー
		Util.GetResourceObject(ref m_myGamePlayer, "prefabs/casino/BetGamePlayer", m_myGamePlayerParent);
		m_myGamePlayer.transform.Initialize();
		m_myGamePlayer.SetUiCamera(m_cam2dNGUI);
		// Index 0 is the local seat; the four other seats below take indexes 1 to 4.
		m_myGamePlayer.SetBetParams(0, m_BetTableController.chipsRoot);

		// 他プレイヤー
		m_otherGamePlayers = new List<NGUIBetGamePlayer>();
		// Exactly four other slots exist, so GetEmptyPlayer can hand out at most four other
		// players at once.
		for(int i = 0; i < 4; i++)
		{
			NGUIBetGamePlayer gamePlayer = null;
			Util.GetResourceObject(ref gamePlayer, "prefabs/casino/BetGamePlayer", null);
			gamePlayer.transform.Initialize(m_playersGrid.transform);
			gamePlayer.SetUiCamera(m_cam2dNGUI);
			gamePlayer.SetBetParams(i + 1, m_BetTableController.chipsRoot);

			m_otherGamePlayers.Add(gamePlayer);
		}

		// Lays the newly parented slots out in the grid.
		m_playersGrid.Reposition();

		// タイマー
		Util.GetResourceObject(ref m_timeGauge, "prefabs/casino/TimeGauge", m_timeGaugeParent);
		m_timeGauge.transform.Initialize();
		m_timeGauge.Init(m_uiType);

		// ベット系のUI
		Util.GetResourceObject(ref m_betUi, "prefabs/casino/BetUI", m_betUiParent);
		m_betUi.transform.Initialize();
		m_betUi.Init(m_selectBets.ToArray(), m_uiType, true);

		Util.GetResourceObject(ref m_betLeftUi, "prefabs/casino/BetLeftUI", m_myGamePlayerParent);
		m_betLeftUi.transform.Initialize();
		m_betLeftUi.Init(m_uiType);
		SetMaskShoutObj(m_betLeftUi.shoutMaskObj, m_betLeftUi.buttonCollier);
		// Lets the left bet UI fade with the background during Wipe3D.
		m_fadeRects.AddRange(m_betLeftUi.GetSicBoFadeUIs());

		// ゲームの実績
		Util.GetResourceObject(ref m_gameHistory, "Prefabs/Casino/GameHistorySicBo", m_gameHistoryParent);
		m_gameHistory.transform.Initialize();
		// The history panel always uses UiType.Vip, whatever m_uiType is.
		m_gameHistory.Init(UiType.Vip);

		// ToolTip
		Util.GetResourceObject(ref m_ToolTipOdds, "prefabs/casino/ToolTip", GetDepthPriorityPanel(DepthPriority.Normal).cachedTransform);
		m_ToolTipOdds.transform.Initialize();
		m_ToolTipOdds.Hide();

		Util.GetResourceObject(ref m_shortChipWarning, "Prefabs/Casino/ToolTipWarning", GetDepthPriorityPanel(DepthPriority.Normal).cachedTransform);
		m_shortChipWarning.transform.Initialize();
		m_shortChipWarning.Hide();

		// All⇔MyChipViewSwitch
		Util.GetResourceObject(ref m_chipViewSwitch, "Prefabs/Casino/ChipViewSwitch", m_chipViewSwitchParent);
		m_chipViewSwitch.transform.Initialize();
		m_chipViewSwitch.Init(m_uiType, true);

		// リソースロード
		AddLoadingAssetBundleLabels(s_loadingAssetBundleLabels);
		AddLoadingSeAndJingleAssetBundleLabels(s_loadingSeAndJingleAssetBundleLabels);

		// アニメーションスキルエフェクトのロード
		AddLoadingAssetBundleLabels(OnlineCasinoSkillController.s_preLoadAssetBundles);

		// 背景画像
		string bundleName = string.Empty;
		string spriteName = string.Empty;
		AlterBundleSprite bgSprite;
		// An alternate "bg" sprite takes priority, then the friend room background, then the
		// default SicBo background.
		if(m_alterBundleSpriteMap.TryGetValue("bg", out bgSprite))
		{
			bundleName = bgSprite.label;
			spriteName = bgSprite.name;
		}
		else if(isFriendRoom)
		{
			bundleName = "Sprites__OnlineSicBo__Friend";
			spriteName = "SicBo_BG_friend";
		}
		else
		{
			bundleName = AssetBundleLabel.Sprites__OnlineSicBo__Bg.ToString();
			spriteName = "SicBo_BG";
		}
		// Stays false until EnablePinch runs. The success and error callbacks both start it, so a
		// failed background load still completes loading, only without the sprite.
		m_IsLoaded = false;
		Singleton<ResourceManager>.I.LoadAsync<Sprite>(bundleName, spriteName, sprite =>
		{
			m_bgRenderer.sprite = sprite;

			StartCoroutine(EnablePinch());
		},
		errorCode =>
		{
			StartCoroutine(EnablePinch());
		});
	}

	private IEnumerator EnablePinch()
	{
		// CacheTouchEventParameter runs one frame later, and OnPinch is subscribed only once the
		// default camera and background values have been read.
		yield return null;//フレーム遅らせる
		CacheTouchEventParameter();

		Gesture.onPinchE += OnPinch;
		m_IsLoaded = true;
	}

	protected override void OnLoaded(object param)
	{
		base.OnLoaded(param);

		// 3Dバトルシーン
		m_sicBoView = SicBoView.CreateSicBoView(m_Transform3d);
	}
	#endregion
	#region UIView のコールバック

	protected override void OnLoadedFadeInFinish()
	{
		base.OnLoadedFadeInFinish();
		// Restores the bet size that OnFinal saved through LocalDataManager.
		m_betUi.Select(LocalDataManager.I.GetSicBoBet(), true);
	}
	#endregion
	/// <summary>
	///   全プレイヤーのスロットを登録する。
	/// </summary>
	public override void OnPlayers()
	{
		// Players already in the room are seated at once, with no animation.
		foreach(OnlinePlayer player in this.players)
		{
			AddPlayerObject(player, false);
		}
	}

	/// <summary>
	///   プレイヤー入室データ受信
	/// </summary>
	public override void OnInPlayer(OnlinePlayer player)
	{
		// プレイヤーのスロットを登録する
		AddPlayerObject(player);
	}

	/// <summary>
	///   プレイヤー退出データ受信
	/// </summary>
	public override void OnOutPlayer(OnlinePlayer player)
	{
		base.OnOutPlayer(player);
		RemovePlayerObject(player.number);
	}

	/// <summary>
	///   空のスロットを返す。
	/// </summary>
	private NGUIBetGamePlayer GetEmptyPlayer()
	{
		return m_otherGamePlayers.Find(x => x.IsEmpty());
	}

	/// <summary>
	///   プレイヤーのスロットを登録する
	/// </summary>
	private void AddPlayerObject(OnlinePlayer onlinePlayer, bool useAnimation = true)
	{
		// Dictionary.Add throws if the number is already mapped, so each number can be added only
		// once between removals.
		if(onlinePlayer.number == myNumber)
		{
			m_myGamePlayer.SetPlayer(onlinePlayer, false);
			m_gamePlayersMap.Add(onlinePlayer.number, m_myGamePlayer);
			// A player joining mid-round may already have bets, so the Reset and Rebet buttons
			// follow the seat's current state.
			m_betUi.SetResetActive(m_myGamePlayer.IsAnyBet());
			m_betUi.SetRebetActive(m_myGamePlayer.CanBetFromBefore());
		}
		else
		{
			// List.Find returns the first of the four slots whose IsEmpty is true.
			NGUIBetGamePlayer gamePlayer = GetEmptyPlayer();
			gamePlayer.SetPlayer(onlinePlayer, false);
			m_gamePlayersMap.Add(onlinePlayer.number, gamePlayer);
		}
	}

	/// <summary>
	///   プレイヤーのスロットを削除する
	/// </summary>
	private void RemovePlayerObject(int number)
	{
		// Unknown numbers and slots already emptied are ignored.
		if(!ExistsGamePlayer(number))
		{
			return;
		}

		NGUIBetGamePlayer gamePlayer = m_gamePlayersMap[number];
		// The slot is marked empty before its key is removed, so GetEmptyPlayer can hand it to the
		// next arrival.
		gamePlayer.SetEmpty();
		m_gamePlayersMap.Remove(number);
	}
	public override void OnCasinoSkillPlayer(OnlinePlayer player)
	{
		// Skill updates for players without a seat in the map are dropped.
		if(m_gamePlayersMap.ContainsKey(player.number)) onlineCasinoSkill.UpdatePlayer(m_gamePlayersMap[player.number], isFriendRoom);
	}

	/// <summary>
	/// Slides a seat 1,000 local units along x over 0.5 seconds with easeInOutQuad. Showing starts
	/// 1,000 to the right and returns to the current position. Hiding moves from the current
	/// position to 1,000 to the right and leaves the seat there.
	/// </summary>
	private void PlayerAnimation(NGUIGamePlayerBase gamePlayer, bool isHide = false, System.Action onComplete = null)
	{
		Vector3 toPosition = Vector3.zero, fromPosition = Vector3.zero;
		Transform trans = gamePlayer.transform;
		if(!isHide)
		{
			toPosition = trans.localPosition;
			fromPosition = trans.localPosition + Vector3.right * 1000.0f;
		}
		else
		{
			toPosition = trans.localPosition + Vector3.right * 1000.0f;
			fromPosition = trans.localPosition;
		}
		trans.localPosition = fromPosition;

		System.Action<float> tweenEventHandler = (value) => {
			trans.localPosition = Vector3.Lerp(fromPosition, toPosition, value);
		};

		Util.TweenValueToWithParam(trans.gameObject, 0.0f, 1.0f, 0.5f,
			tweenEventHandler,
			() => {
				if(onComplete != null)
				{
					onComplete();
				}
			},
			iTween.Hash("easetype", iTween.EaseType.easeInOutQuad)
		);
	}
	#region inputs
    /// <summary>
    ///   タッチした時のイベントハンドル
    /// </summary>
    public override void HandleTouchEvent()
    {
		// When the common handler rejects the touch, any highlight and drag state are dropped, so
		// a half-finished gesture cannot resume later.
		if(!CommonHandleTouchEvent())
		{
			ClearHighlight();
			ClearMouseEvent();
			return;
		}

		// A false result from the skill controller means it consumed the touch, so the table sees
		// nothing.
		if(!onlineCasinoSkill.HandleTouchEvent())
		{
			return;
		}

		// Pinch中には処理通さない
		if(m_mouseMoveState == MouseMoveState.Pinch)
		{
			ClearHighlight();
			// Stays in Pinch until the button is released, so a pinch never ends in a bet or a
			// drag.
			if(Input.GetMouseButtonUp(0))
			{
				ClearMouseEvent();
			}
			return;
		}

		if(Input.GetMouseButtonDown(0))
		{
			// Press start: the time and position are what MouseMove measures against to decide
			// between a drag and a hold.
			m_touchBeginStateTime = Time.time;
			m_currentMousePosition = Input.mousePosition;

            if (2 <= Input.touchCount)
            {
                // ピンチ
                Touch t0 = Input.GetTouch(0);
                Touch t1 = Input.GetTouch(1);
                // With two touches the midpoint is tracked and no button raycast runs; a single
                // touch raycasts the NGUI buttons so MouseUp can read ButtonManager.hitButton.
                m_touchBeginPosition = (t0.position + t1.position) / 2;
            }
            else
            {
                // タップ
                m_touchBeginPosition = Input.mousePosition;
                Singleton<ButtonManager>.I.Raycast(Input.mousePosition, m_cam2dNGUI);
            }
		}
		// Down, held and up can all happen in one frame, so a quick tap runs MouseMove once before
		// MouseUp.
		if(Input.GetMouseButton(0))
		{
			MouseMove();
		}
		if(Input.GetMouseButtonUp(0))
		{
			MouseUp();
		}
    }
	#endregion

	#region button event
	private void MouseUp()
	{
		// Comes from the raycast made on press; when it is null, the release is treated as a tap
		// on the bet board.
		Button hitButton = Singleton<ButtonManager>.I.hitButton;
		if(hitButton != null) {
			// The first part picks the action and SelectBet reads the second part as an index, so
			// "SelectBet_2" selects index 2. int.Parse throws if that second part is missing or
			// not numeric.
			string[] btnNames = hitButton.btnName.Split('_'); // horse_xx
			//  トグル選択できないボタン押下時の処理
			switch(btnNames[0])
			{
			// 交換
			case "GoToExchange":
				// The exchange popup is given the chips on hand plus the chips currently bet.
				long playerChip = m_myGamePlayer.Chip + m_myGamePlayer.GetTotalBet();
				simpleExchangePopup.Open(playerChip, true);
				break;

			// 遊び方
			case "Rule":
				if(!m_sicBoRuleView.isOpen)
				{
					m_sicBoRuleView.Show();
				}
				else
				{
					m_sicBoRuleView.Hide();
				}
				break;
			}

			// While the waiting overlay is up, only GoToExchange and Rule above still react.
			if(!IsActiveWaiting())
			{
				// Bet中
				if(m_touchEventState == TouchEventState.Bet)
				{
					switch(btnNames[0])
					{
					case "Reset":
						if(m_myGamePlayer.IsAnyBet())
						{
							// Only the cancel request is sent here; the seat's chips are removed
							// when the server's "cancel" message reaches ParseCancel.
							SendCancelBet();
							m_betUi.SetResetActive(false);
	                        m_betUi.SetRebetActive(false);
						}
						break;
					case "Rebet":
						// Any current bets are cancelled first, then the previous mapping is sent
						// with isRebet true; the echoed "bets" message keeps Rebet disabled.
						if(m_myGamePlayer.CanBetFromBefore())
						{
							if(m_myGamePlayer.IsAnyBet())
							{
								SendCancelBet();
							}
							SendBetChip(m_myGamePlayer.GetSendBeforeMapping(),true);
							m_betUi.SetResetActive(false);
							m_betUi.SetRebetActive(false);
						}
						break;
					case "left":
						m_betUi.SelectLeft();
						break;
					case "right":
						m_betUi.SelectRight();
						break;
					case "SelectBet":
						m_betUi.Select(int.Parse(btnNames[1]));
						break;
					case "MyChipView":
						SwitchChipView(false);
						break;
					case "AllChipView":
						SwitchChipView(true);
						break;
					}
				}

				// Result時も変わらず
				if(m_touchEventState != TouchEventState.Spin)
				{
					// Shout and Player react in the Idle, Bet and Result states but not during
					// Spin.
					switch(btnNames[0])
					{
					case "Shout":
						OnlineChatListView.OpenOrClose(m_onlineGameType);
						break;
					case "Player":
						Singleton<SoundManager>.I.PlaySound(1, false, false, 1f);
						NGUIGamePlayerBase gamePlayer = hitButton.GetComponentInParent<NGUIGamePlayerBase>();
						if(gamePlayer != null && !gamePlayer.IsEmpty())
						{
							// Another player's seat opens the communication view; the own seat
							// opens the skill menu, and only outside friend rooms.
							if(gamePlayer.OnlinePlayer.number != myNumber)
							{
								ShowOnlineCommuView(gamePlayer.OnlinePlayer, gamePlayer.avatar);
							}
							else if(!isFriendRoom)
							{
								onlineCasinoSkill.ShowMenu(m_myGamePlayer);
							}
						}
						break;
					}
				}
			}

		}
		else if(m_touchEventState == TouchEventState.Bet && m_mouseMoveState != MouseMoveState.Move)
		{
			// Reached only on a release with no button hit, in Bet state, when the press did not
			// become a drag; a release from the Rate state still places a bet.
			SicBoBetTableController.SicBoBetPoint betPoint = m_BetTableController.GetNearestBetPoint(Input.mousePosition);
			if(betPoint != null) {
				if(0L < m_myGamePlayer.Chip)
				{
					// The bet is capped by the chips left: selected 1,000 with 400 on hand bets
					// 400. If 4,800 is already bet and m_maxBetChip is 5,000, the total of 5,200
					// shows the warning and nothing is sent.
					long betAmount = Util.Min(m_betUi.selectBet, m_myGamePlayer.Chip);
					long totalBetAmount = m_myGamePlayer.GetTotalBet() + betAmount;
					if(m_maxBetChip < totalBetAmount)
					{
						ShowToolTipWarning(Util.GetStringFormat("OVER_BET_WARNING", Util.FormatNumber(m_maxBetChip)), betPoint);
						ClearHighlight();
						ClearMouseEvent();
						return;
					}

					// The bet is shown locally at once. When the server later echoes it, UpdateBet
					// adds only the positive difference, so an echoed total of 400 on a point that
					// already shows 400 adds nothing.
					SendBetChip(betPoint.Name, betAmount);
					m_myGamePlayer.Bet(betPoint, betAmount, true);
					m_betUi.SetResetActive(m_myGamePlayer.IsAnyBet());
				}
				else if(0L < m_myGamePlayer.GetTotalBet())
				{
					// No chips left but chips on the table gives a tooltip; no chips and no bet
					// offers the exchange popup instead.
					ShowToolTipWarning(Util.GetString("SHORT_CHIP_BET_WARNING"), betPoint);
				}
				else
				{
					Singleton<CommonUIManager>.I.ShowPopupYesNo(Util.GetString("SHORT_CHIP") + Environment.NewLine + Util.GetString("GO_TO_EXCHANGE"), false,
						() => {
							long playerChip = m_myGamePlayer.Chip + m_myGamePlayer.GetTotalBet();
							simpleExchangePopup.Open(playerChip, true);
						});
				}
			}
		}
		// Every release ends here, so highlight and drag state never carry over to the next press.
		ClearHighlight();
		ClearMouseEvent();
	}
	#endregion

	private void ShowToolTipWarning(string text, BetPoint betPoint)
	{
		// Projects the bet point through the 3D camera, uses its distance from that camera as
		// depth for the NGUI camera's ScreenToWorldPoint, lifts the result 70 units, and plays the
		// warning from there to 70 units higher.
		Camera cam = m_BetTableController.Get3dCamera();
		Vector3 origin = cam.WorldToScreenPoint(betPoint.GetPosition(0));
		float depth = (cam.transform.position - betPoint.GetPosition(0)).magnitude;
		Vector3 pos = new Vector3(origin.x, origin.y, depth);
		origin = m_cam2dNGUI.ScreenToWorldPoint(pos);
		origin.y += 70.0f;
		m_shortChipWarning.Play(text, origin, origin + new Vector3(0f, 70f, 0f), 3.0f, null, false);
	}

	private void SendBetChip(string point, long count)
	{
		// Single-point form of the request below, always sent with isRebet false.
		Dictionary<string, long> betPoints = new Dictionary<string, long>();
		betPoints.Add(point, count);
		SendBetChip(betPoints);
	}

	private void SendBetChip(IDictionary<string, long> betPoints, bool isRebet = false)
	{
		// Sends a "bets" command with a point-name-to-chips dictionary and the rebet flag.
		WebSocketManager.I.Send("send", "bets", "betPoints", betPoints, "isRebet", isRebet);
	}

	private void SendCancelBet()
	{
		WebSocketManager.I.Send("send", "cancel");
	}

	/// <summary>
	///   ベットする
	/// </summary>
	private void UpdateBet(BetPoint betPoint, Dictionary<string, object> playerChips)
	{
		// Keys are player numbers as strings, values the player's total chips on this point.
		// int.Parse throws on a non-numeric key, and numbers without a filled seat are skipped.
		foreach(KeyValuePair<string, object> playerChip in playerChips)
		{
			int number = int.Parse(playerChip.Key);
			if(!ExistsGamePlayer(number))
			{
				continue;
			}
			int chip = Util.ConvertInt(playerChip.Value);

			UpdateBet(betPoint, number, chip);
		}
	}

	private void UpdateBet(BetPoint betPoint, int number, int chips)
	{
		if(!ExistsGamePlayer(number))
		{
			return;
		}

		NGUIBetGamePlayer gamePlayer = m_gamePlayersMap[number];
		NGUIBetGamePlayer.PlayerBet playerBet = gamePlayer.GetBet(betPoint);
		// Only increases are applied: 200 shown and 500 reported bets 300 more, while 500 shown
		// and 200 reported changes nothing, since removals arrive through ParseCancel. The last
		// argument is true only for the own seat.
		long betAmount = chips - playerBet.chipCount;
		if(0L < betAmount)
		{
			gamePlayer.Bet(betPoint, betAmount, (number == myNumber));
		}
	}

	private void ClearAllPlayerBet()
	{
		// Every mapped seat is cleared, the own seat included.
		foreach(NGUIBetGamePlayer gamePlayer in m_gamePlayersMap.Values)
		{
			gamePlayer.ClearAllBet();
		}
	}

	#region OnlineGameControllerAbstruct のコールバック

	protected override OnlineChatPosition GetOnlineChatPosition(int number)
	{
		// No position is given for a number without a filled seat.
		if(!ExistsGamePlayer(number))
		{
			return null;
		}
		NGUIBetGamePlayer gamePlayer = m_gamePlayersMap[number];
		Vector3 posAvatar = gamePlayer.avatar.transform.position;

		Camera cam = !IsRouletteView ? m_cam2dNGUI : m_cam2dNGUI;
		Vector3 posPlayerGUI = cam.WorldToScreenPoint(posAvatar);

		// The own seat's bubble is anchored bottom-left, every other seat's top-left.
		return new OnlineChatPosition(
			posPlayerGUI,
			number == myNumber ? OnlineChatView.Pivot.BottomLeft : OnlineChatView.Pivot.TopLeft
			);
	}

	protected override OnlineChatPosition GetOnlineCommuPosition(int number)
	{
		if(!ExistsGamePlayer(number))
		{
			return null;
		}
		NGUIBetGamePlayer gamePlayer = m_gamePlayersMap[number];
		Vector3 posAvatar = gamePlayer.avatar.transform.position;

		Camera cam = !IsRouletteView ? m_cam2dNGUI : m_cam2dNGUI;
		Vector3 posPlayerGUI = cam.WorldToScreenPoint(posAvatar);

		return new OnlineChatPosition(
			posPlayerGUI,
			number == myNumber ? OnlineChatView.Pivot.Center : OnlineChatView.Pivot.Center
			);
	}

	public override Vector3 GetOnlineCommuChipOffset()
	{
		return new Vector3(50.0f, -20.0f, 0.0f);
	}

	public override Vector3 GetOnlineCommuClapStampOffset(int toNumber)
	{
		// The own seat gets a smaller x offset and no vertical shift.
		if(toNumber == myNumber)
		{
			return new Vector3(80.0f, 0.0f, 0.0f);
		}
		else
		{
			return new Vector3(110.0f, -40.0f, 0.0f);
		}
	}

	protected override ModelThumbnailView GetModelThumbnailView(int number)
	{
		NGUIBetGamePlayer gamePlayer;
		if(m_gamePlayersMap.TryGetValue(number, out gamePlayer))
		{
			return gamePlayer.avatar;
		}
		return null;
	}
	#endregion

	public override void OnSyncChip(int userId, long chip)
	{
		// Chip syncs for the local user are ignored here; the own seat's chips are set from
		// userChips at the end of Spin.
		if(m_myGamePlayer.OnlinePlayer.UserId == userId) return;

		// Matched by user id rather than seat number; an id with no seat changes nothing.
		NGUIBetGamePlayer player = m_gamePlayersMap.Values.Where(x => x.OnlinePlayer.UserId == userId).FirstOrDefault();
		if(player != null)
		{
			player.SetChip(chip);
		}
	}

	public override void OnFinal()
	{
		base.OnFinal();
		// Saves the selected bet so that OnLoadedFadeInFinish can restore it next time.
		if(m_betUi != null)
		{
			LocalDataManager.I.SetSicBoBet(m_betUi.selectBet);
		}

		// Matches the subscription made in EnablePinch.
		Gesture.onPinchE -= OnPinch;
	}

	protected override void OnDestroy()
	{
		if(m_effectMapping != null)
		{
			m_effectMapping.Dispose();
		}

		if(onlineCasinoSkill.IsImplimented)
		{
			onlineCasinoSkill.Dispose();
		}

		base.OnDestroy();
	}

	private void ClearHighlight()
	{
		m_ToolTipOdds.Hide();
		m_BetTableController.HideEffect();
	}

	#region Process
	/// <summary>
	///     Spin
	/// </summary>
	private IEnumerator Spin(Dictionary<string, object> json)
	{
		// スキル用チャットオープン対策
		DeactivateShoutButton(false);
		// Closes chat and the communication view before the round plays out.
		OnlineChatListView.Close();
		OnlineChatListView.HideCommuView();

        // Any of these may be null when the key is missing. winPlayers maps a player number string
        // to the amount won, and winPoints maps a point name to such a map.
        List<int> diceNums = Util.ParseListInt(json, "diceNums");
		List<string> winSymbols = Util.ParseListString(json, "winSymbols");
		Dictionary<string, object> bets = Util.ParseDictionary(json, "bets");
		Dictionary<string, object> userChips = Util.ParseDictionary(json, "userChips");
		Dictionary<string, object> winPoints = Util.ParseDictionary(json, "winPoints");
		Dictionary<string, object> winningPlayers = Util.ParseDictionary(json, "winPlayers");

		// my bet amount
		m_myBetAmount = 0;
		// FixBets corrects every seat to the server's bet totals before the own total is added to
		// the session sum used by CurrentChip.
		m_myBetAmount = FixBets(bets);
		m_TotalBetChip += m_myBetAmount;

		m_myWinAmount = 0L;
		if(winningPlayers != null)
		{
			// Takes the own winnings from the winPlayers entry for myNumber.
			m_myWinAmount = Util.ParseLong(winningPlayers, myNumber.ToString());
			m_TotalWinChip += m_myWinAmount;
		}

		// ゲームサーバで所持チップが引かれたので、BetPointに保持してるチップ数を揃える
		FixMyBetPoints(json);

		// Only rounds with a nonzero own bet call BackupBet; other rounds leave the earlier backup
		// untouched.
		if(0L < m_myBetAmount)
		{
			m_myGamePlayer.BackupBet();
		}

		// New odds and odds texts from the result replace those on the bet table.
		if(json.ContainsKey("odds"))
		{
			Dictionary<string, object> odds = json["odds"] as Dictionary<string, object>;
			Dictionary<string, object> oddsTextMap = null;
			if(json.ContainsKey("oddsText"))
			{
				oddsTextMap = json["oddsText"] as Dictionary<string, object>;
			}
			m_BetTableController.ResetOdds(odds, oddsTextMap);
		}

		// オールイン
		yield return StartCoroutine(PlayAllinCutin());

		// start
		yield return StartCoroutine(PlaySpinStart());

		// Captured before other seats' chips are hidden. The chip view switch stays disabled from
		// OnTimeUp until the end of Spin, so the value cannot change in between.
		bool isAllChipView = m_IsAllChipView;

		// 他プレイヤーのチップを非表示にする
		if(!isAllChipView)
		{
			SwitchOtherPlayerChip(true);
		}

        // 現在スキルとエフェクト再生時間が足りないので、シックボーだけスキル実行タイミングを変更

		// geme play
		yield return StartCoroutine(PlaySicBo(diceNums));

		// Re-enabled here and set to Result, so Shout and Player taps work again while the result
		// plays.
		ActivateShoutButton();
		m_touchEventState = TouchEventState.Result;

		// 1・スキル
		// 2・シックボー
		yield return StartCoroutine(ShowSicBoResult(diceNums, winSymbols, winningPlayers));

		// Entries with value 0 are skipped, and the skill coroutines for every seat start
		// together. The 1.5 second wait runs whenever the parsed map has any entry, even if all
		// are 0.
		Dictionary<int, int> resultCasinoSkills = OnlineCasinoSkillController.ParseResultCasinoSkills(json);
		foreach(KeyValuePair<int, int> resultCasinoSkill in resultCasinoSkills)
		{
			if(resultCasinoSkill.Value == 0)
			{
				continue;
			}
			if(resultCasinoSkill.Key == myNumber)
			{
				StartCoroutine(onlineCasinoSkill.SuccessSkillCoroutine(m_myGamePlayer));
			}
			else if(ExistsGamePlayer(resultCasinoSkill.Key))
			{
				NGUIBetGamePlayer skillPlayer = m_gamePlayersMap[resultCasinoSkill.Key];
				StartCoroutine(onlineCasinoSkill.SuccessSkillCoroutine(skillPlayer));
			}
		}
		if(0 < resultCasinoSkills.Count)
		{
			yield return new WaitForSeconds(1.5f);
		}

		// The odds tooltips and win chips appear before the collect animation moves the winnings
		// to the seats.
		yield return StartCoroutine(ShowWinPointOdds(winPoints, resultCasinoSkills));

		// 3・the result
		if(winningPlayers != null)
		{
			// 取ったチップを鍵に献上する演出
			float betCollectCameraDepth = m_betCollectCamera.depth;
			// Raised just above the NGUI camera for the collect animation, then restored to its
			// saved depth.
			m_betCollectCamera.depth = m_cam2dNGUI.depth + 0.1f;
			yield return StartCoroutine(ShowChipCollect(winningPlayers));
			m_betCollectCamera.depth = betCollectCameraDepth;
		}

		// Win Point
		List<NGUIToolTip> toolTips = new List<NGUIToolTip>();
		// One tooltip per winner with a filled seat, shown at the seat's screen position and
		// destroyed after one second.
		if(winningPlayers != null)
		{
			Transform depth = GetDepthPriorityPanel(DepthPriority.Normal).cachedTransform;
			foreach(string strNum in winningPlayers.Keys) {
				int number = Util.ConvertInt(strNum);
				if(!ExistsGamePlayer(number))
				{
					continue;
				}
				NGUIBetGamePlayer gamePlayer = m_gamePlayersMap[number];

				long winAmount = Util.ParseLong(winningPlayers, strNum);
				NGUIToolTip toolTip = null;
				Util.GetResourceObject(ref toolTip, "prefabs/casino/ToolTip");
				toolTip.transform.Initialize(depth);
				Vector3 pos = m_cam2dNGUI.WorldToScreenPoint(gamePlayer.transform.position);
				toolTip.ShowChips(m_cam2dNGUI, pos, winAmount);
				toolTips.Add(toolTip);
			}
		}

		yield return new WaitForSeconds(1.0f);

		foreach(NGUIToolTip toolTip in toolTips)
		{
			Destroy(toolTip.gameObject);
		}
		toolTips.Clear();

		// The waiting overlay stays until the next "start" message with time left calls
		// HideWaiting.
		ShowWaiting();
		ClearHighlight();
		ClearAllPlayerBet();
		gameRankingView.RefleshPanelRanking();
		gameRankingView.RefleshListViewRankingAfterGame();

		// ベットしていたか？
		bool isResult = (m_myBetAmount > 0);
		OneGameEnd(isResult, json);

		// After a second the seat chip counts are overwritten with the server's userChips,
		// replacing the animated amounts.
		yield return new WaitForSeconds(1.0f);

		// 直接書き換える
		FixUserChips(userChips);

		EnableExchange();
		// Other seats' chips are shown again only if they were hidden at the start of Spin.
		if(!isAllChipView)
		{
			SwitchOtherPlayerChip(false);
		}
		m_chipViewSwitch.Enable();
	}

	private IEnumerator PlayAllinCutin()
	{
		// The own all-in cutin takes priority. Otherwise only the first other all-in seat that has
		// a cutin prefab plays one, and the loop then stops.
		AlterBundlePrefab alterBundlePrefab = null;

		// 自分のオールイン
		if(m_alterBundlePrefabMap.TryGetValue((int)EffectType.CutinAllInMy, out alterBundlePrefab)
			&& m_myGamePlayer.IsAllin())
		{
			OnPlayCutin();
			m_effectMapping.Show(EffectType.CutinAllInMy, m_effectMapping.GetDefaultParent(EffectType.CutinAllInMy));
			alterBundlePrefab.PlaySound();
			yield return StartCoroutine(alterBundlePrefab.Wait());
			m_effectMapping.Destroy(EffectType.CutinAllInMy);
			OnPlayCutinComplete();
		}
		// 他プレイヤー
		else
		{
			foreach(NGUIBetGamePlayer gamePlayer in m_gamePlayersMap.Values)
			{
				if(gamePlayer.IsEmpty() || gamePlayer.OnlinePlayer.number == myNumber ||
				   !gamePlayer.IsAllin())
				{
					continue;
				}

				Vector3 viewPortPoint = m_cam2dNGUI.WorldToViewportPoint(gamePlayer.transform.position);
				// A seat on the right half of the NGUI viewport (x above 0.5) gets the right-side
				// cutin, any other seat the left-side one.
				EffectType effectType = (viewPortPoint.x > 0.5f)
					? EffectType.CutinAllInOtherRight
					: EffectType.CutinAllInOtherLeft;
				if(!m_alterBundlePrefabMap.TryGetValue((int)effectType, out alterBundlePrefab))
				{
					continue;
				}

				GameObject go = m_effectMapping.Get(effectType, m_effectMapping.GetDefaultParent(effectType));
				Util.RandomActivateObject(go);
				alterBundlePrefab.PlaySound();
				yield return StartCoroutine(alterBundlePrefab.Wait());
				m_effectMapping.Destroy(effectType);
				break;
			}
		}
	}

	/// <summary>
	/// 念のため自分のベット情報を再セットする。
	/// </summary>
	/// <param name="json">JSON.</param>
	private void FixMyBetPoints(Dictionary<string, object> json)
	{
		// "mbp" lists the point names that still hold own bets on the server. Local bets on any
		// other point are cleared, and a missing or empty list clears them all.
		List<string> myBetpoints = Util.ParseListString(json, "mbp");
		if(myBetpoints != null && 0 < myBetpoints.Count)
		{
			// ベットポイントのリスト
			foreach(NGUIBetGamePlayer.PlayerBet betPoint in m_myGamePlayer.betMapping.Values)
			{
				if(!myBetpoints.Contains(betPoint.betPoint.Name))
				{
					m_myGamePlayer.ClearBet(betPoint.betPoint);
				}
			}
		}
		else
		{
			m_myGamePlayer.ClearAllBet();
		}
	}

	/// <summary>
	/// 念のためベットチップ情報を更新する。
	/// </summary>
	/// <param name="bets">Bets.</param>
	private long FixBets(Dictionary<string, object> bets)
	{
		// For example, 500 shown on a seat with 300 reported calls SetBet(300) and returns 200 to
		// the seat's chips. For the own seat, 300 becomes the returned total. Seats reporting as
		// much as or more than shown are left as they are.
		var myBetChip = m_myGamePlayer.GetTotalBet();
		foreach(int num in m_gamePlayersMap.Keys)
		{
			long betChip = 0;
			NGUIBetGamePlayer gamePlayer = m_gamePlayersMap[num];
			long betSum = gamePlayer.GetTotalBet();
			string key = num.ToString();
			if(bets != null && bets.ContainsKey(key))
			{
				betChip = Convert.ToInt32(bets[key]);
			}

			if(betChip < betSum)
			{
				gamePlayer.SetBet(betChip);
				gamePlayer.AddChip(betSum - betChip, 0f);
				if(num == myNumber)
				{
					myBetChip = betChip;
				}
			}
		}

		return myBetChip;
	}

	private void FixUserChips(Dictionary<string, object> userChips)
	{
		// Keyed by user id, not seat number. Empty slots and ids missing from the map keep their
		// chips, and a seat is only rewritten when its count differs.
		if(userChips != null)
		{
			// 全員分
			foreach(NGUIBetGamePlayer gamePlayer in m_gamePlayersMap.Values)
			{
				if(gamePlayer.IsEmpty())
				{
					continue;
				}
				string userId = gamePlayer.OnlinePlayer.UserId.ToString();
				if(!userChips.ContainsKey(userId))
				{
					continue;
				}
				long uc = Util.ParseLong(userChips, userId);
				if(gamePlayer.Chip != uc)
				{
					gamePlayer.SetChip(Util.ParseLong(userChips, userId));
				}
			}
		}
	}

	private void ShowWinOdds(BetPoint betPoint, CasinoSkill casinoSkill)
	{
		NGUIToolTip toolTip = null;
		Util.GetResourceObject(ref toolTip, "prefabs/casino/ToolTip");
		toolTip.transform.Initialize(GetDepthPriorityPanel(DepthPriority.Normal).cachedTransform);
		// The tooltip is placed over the point's screen position, moved, and destroyed when
		// MoveToolTip finishes.
		Vector3 pos = m_BetTableController.WorldToScreenPoint(betPoint.GetPosition(0));
		toolTip.ShowWinOdds(m_cam2dNGUI, pos, betPoint.Odds, casinoSkill);
		NGUIToolTip.MoveToolTip(toolTip.gameObject, () => {
				Destroy(toolTip.gameObject);
			});
	}

	/// <summary>
	/// winPoints holds, for each winning point, the chips each seat won on it. The win chips are
	/// laid on the point and its odds shown, with the rarest treasure skill that fired among its
	/// winners.
	/// </summary>
	private IEnumerator ShowWinPointOdds(Dictionary<string, object> winPoints, Dictionary<int, int> resultCasinoSkills)
	{
		// Without winPoints there are no odds tooltips and no one-second wait.
		if(winPoints == null)
		{
			yield break;
		}
		foreach(KeyValuePair<string, object> winPoint in winPoints)
		{
			SicBoBetTableController.SicBoBetPoint betPoint = m_BetTableController.GetBetPoint(winPoint.Key);
			Dictionary<string, object> winningPlayers = winPoint.Value as Dictionary<string, object>;
			if(betPoint == null || winningPlayers == null)
			{
				continue;
			}
			CasinoSkill highRaritySkill = null;
			foreach(string strNum in winningPlayers.Keys)
			{
				int number = Util.ConvertInt(strNum);
				if(!ExistsGamePlayer(number))
				{
					continue;
				}
				NGUIBetGamePlayer gamePlayer = m_gamePlayersMap[number];
				gamePlayer.CreateWinChips(betPoint, Util.ParseLong(winningPlayers, strNum));
				// Only seats whose skill result is 1 compete, and a later skill replaces the
				// current one only if its rarity is strictly higher.
				if(resultCasinoSkills.ContainsKey(number) && resultCasinoSkills[number] == 1)
				{
					var avatar = ServerDataManager.I.GetAvatarByModelId(gamePlayer.OnlinePlayer.AvatarId);
					CasinoSkill casinoSkill = ServerDataManager.I.GetCasinoSkill(avatar.casinoSkillId);
					if(casinoSkill != null && (highRaritySkill == null || highRaritySkill.rarity < casinoSkill.rarity))
					{
						highRaritySkill = casinoSkill;
					}
				}
			}
			// One sound and one tooltip per winning point, with a single one-second wait after the
			// last point.
			Singleton<SoundManager>.I.PlaySound(338);
			ShowWinOdds(betPoint, highRaritySkill);
		}
		yield return new WaitForSeconds(1.0f);
	}

	private IEnumerator ShowChipCollect(Dictionary<string, object> winningPlayers)
	{
		// All win animations start together, followed by one shared one-second wait.
		foreach(string strNum in winningPlayers.Keys) {
			int number = Convert.ToInt32(strNum);
			if(!ExistsGamePlayer(number))
			{
				continue;
			}
			NGUIBetGamePlayer gamePlayer = m_gamePlayersMap[number];
			long winAmount = Util.ParseLong(winningPlayers, strNum);
			gamePlayer.Win(winAmount, m_cam2dNGUI, m_BetTableController.Get3dCamera(), true);
		}

		yield return new WaitForSeconds(1.0f);
	}

	private IEnumerator PlayResultPopup(int betAmount, int winAmount, int winCount)
	{
		// With no bet, the method only waits three seconds and shows no popup.
		if(betAmount <= 0)
		{
			yield return new WaitForSeconds(3.0f);
			yield break;
		}

		NGUIGameResultPopup gameResultPopup = GetGameResultPopup();
		gameResultPopup.ResetPosition();
		// The hide callback destroys all three confetti sizes whichever one was shown.
		yield return gameResultPopup.Show(
			betAmount,
			winAmount,
			0.5f,
			true,
			true,
			() => {
				gameResultPopup.Hide();
				m_effectMapping.Destroy(EffectType.KamiFubukiLarge);
				m_effectMapping.Destroy(EffectType.KamiFubukiMiddle);
				m_effectMapping.Destroy(EffectType.KamiFubukiSmall);
			},
			false,
			winCount
		);
	}

	protected override void OnPlayCutin()
	{
		base.OnPlayCutin();
		// The collect camera is turned off for the length of a cutin; OnPlayCutinComplete turns it
		// back on.
		m_betCollectCamera.enabled = false;
	}

	protected override void OnPlayCutinComplete()
	{
		base.OnPlayCutinComplete();
		m_betCollectCamera.enabled = true;
	}

	private IEnumerator PlaySpinStart()
	{
		ClearHighlight();
		// The spin start effect plays for a fixed three seconds before it is destroyed.
		Singleton<SoundManager>.I.NormalizePlaySound(193, 0.2f, 1.8f);
		m_effectMapping.Show(EffectType.StartSpin, m_effectMapping.GetDefaultParent(EffectType.StartSpin));
		yield return new WaitForSeconds(3.0f);
		m_effectMapping.Destroy(EffectType.StartSpin);
	}

	private IEnumerator PlaySicBo(List<int> diceNumbers)
	{
		// ルーレットエフェクト非表示
		m_effectPresentParent.gameObject.SetActive(false);

		foreach(GameObject go in m_deactiveObjectsInRouletteView)
		{
			if(go != null)
			{
				go.SetActive(false);
			}
		}

		float wipeDuration = 1.0f;
		// Passing true leaves the 3D camera position alone, because Wipe3D moves the camera from
		// where it is and the reverse wipe returns it to its cached default.
		ClearPinch(true);//拡大解除
		Wipe3D(wipeDuration);
		yield return new WaitForSeconds(wipeDuration / 2);
		float playTime, waitTime;
		// Play reports the total play time and when the dice settle. The number panel appears
		// after waitTime and stays for the remaining playTime - waitTime.
		m_sicBoView.Play(diceNumbers, out playTime, out waitTime);
		yield return new WaitForSeconds(waitTime);

		GameObject numberResultObject = null;
		// The number result panel is optional and is skipped when the prefab is not in the loaded
		// bundle.
		GameObject numberResultPrefab = AssetBundleManager.I.Get<GameObject>(AssetBundleLabel.Sprites__OnlineSicBo, "SicBoNumberResult");
		if(numberResultPrefab != null)
		{
			numberResultObject = Util.GetInstantiateGameObject(numberResultPrefab, null);
			numberResultObject.transform.Initialize(m_overviewAnchorBottomRightParent);
			SicBoNumberResult numberResult = numberResultObject.GetOrAddComponent<SicBoNumberResult>();
			numberResult.Show(diceNumbers);
		}

		yield return new WaitForSeconds(playTime - waitTime);

		Wipe3D(wipeDuration, reverse:true);
		yield return new WaitForSeconds(wipeDuration);
		Destroy(numberResultObject);

		// ルーレットエフェクト表示
		m_effectPresentParent.gameObject.SetActive(true);

		foreach(GameObject go in m_deactiveObjectsInRouletteView)
		{
			if(go != null)
			{
				go.SetActive(true);
			}
		}

		m_sicBoView.Hide();
		m_BetTableController.HideEffect();

		yield return new WaitForSeconds(0.5f);
	}

	private IEnumerator ShowSicBoResult(List<int> diceNumbers, List<string> winSymbols, Dictionary<string, object> winningPlayers)
	{
		// The history and winning points update first, and the win or miss effect follows 1.3
		// seconds later.
		m_gameHistory.SetSicBoHistory(diceNumbers);
		m_BetTableController.ShowWiningPoint(winSymbols);
		yield return new WaitForSeconds(1.3f);
		if(m_myGamePlayer.IsAnyBet())
		{
			bool isSuccess = false;
			if(winningPlayers != null)
			{
				// A win means winPlayers has a key equal to myNumber; int.Parse throws on
				// non-numeric keys.
				isSuccess = winningPlayers.Keys.Any(x => int.Parse(x) == myNumber);
			}

			if(isSuccess)
			{
				AlterBundlePrefab alterBundlePrefab = null;
				if(m_alterBundlePrefabMap.TryGetValue((int)EffectType.CutinWinAllIn, out alterBundlePrefab)
					&& m_myGamePlayer.IsAllin())
				{
					OnPlayCutin();
					m_effectMapping.Show(EffectType.CutinWinAllIn, m_effectMapping.GetDefaultParent(EffectType.CutinWinAllIn));
					alterBundlePrefab.PlaySound();
					yield return StartCoroutine(alterBundlePrefab.Wait());
					m_effectMapping.Destroy(EffectType.CutinWinAllIn);
					OnPlayCutinComplete();
				}
				else
				{
					Singleton<SoundManager>.I.NormalizePlaySound(204, 0.2f, 1.8f);

					// The confetti size follows the win-to-bet ratio: bet 100 and win 300 gives
					// small, win 500 gives middle, win 1,300 gives large.
					if (m_myWinAmount <= m_myBetAmount * 3)
					{
						m_effectMapping.Show(EffectType.KamiFubukiSmall, m_effectMapping.GetDefaultParent(EffectType.KamiFubukiSmall), null, Vector3.zero);
					}
					else if (m_myWinAmount <= m_myBetAmount * 12)
					{
						m_effectMapping.Show(EffectType.KamiFubukiMiddle, m_effectMapping.GetDefaultParent(EffectType.KamiFubukiMiddle), null, Vector3.zero);
					}
					else
					{
						m_effectMapping.Show(EffectType.KamiFubukiLarge, m_effectMapping.GetDefaultParent(EffectType.KamiFubukiLarge), null, Vector3.zero);
					}

					m_effectMapping.Show(EffectType.ResultSuccess,m_effectMapping.GetDefaultParent(EffectType.ResultSuccess), null, Vector3.zero);
					yield return new WaitForSeconds(2.0f);
					m_effectMapping.Destroy(EffectType.ResultSuccess);
				}
			}
			else
			{
				Singleton<SoundManager>.I.NormalizePlaySound(205, 0.2f, 1.8f);
				m_effectMapping.Show(EffectType.ResultMiss, m_effectMapping.GetDefaultParent(EffectType.ResultMiss), null, Vector3.zero);
				yield return new WaitForSeconds(2.0f);
				m_effectMapping.Destroy(EffectType.ResultMiss);
			}
			yield return new WaitForSeconds(0.2f);
		}
		// Skill displays are hidden whether or not the local player had bet.
		onlineCasinoSkill.Hide();
	}


	private IEnumerator PlayBetStart()
	{
		// Waits for ready, then checks the state again, because it may have left Bet in the
		// meantime.
		while(!ready)
		{
			yield return null;
		}

		if(m_touchEventState == TouchEventState.Bet)
		{
			Singleton<SoundManager>.I.PlaySound(600, false, false, 1f);
			m_effectMapping.Show(EffectType.StartBet, m_effectMapping.GetDefaultParent(EffectType.StartBet));
			yield return new WaitForSeconds(3f);
			m_effectMapping.Destroy(EffectType.StartBet);
		}
	}

	private void OnTimeUp()
	{
		if (m_onlineCasinoMenu != null) {
			onlineCasinoMenu.MenuClose ();
		}
		if(m_sicBoRuleView != null)
		{
			m_sicBoRuleView.Hide();
		}
		m_timeGauge.Reset();
		m_chipViewSwitch.Disable();
		m_betUi.SetResetActive(false);
		m_betUi.SetRebetActive(false);
		// Spin blocks bets, drags and pinches, and closes the Bet-only buttons in MouseUp.
		m_touchEventState = TouchEventState.Spin;
	}

	private bool ExistsGamePlayer(int number)
	{
		// A mapped number whose slot has been emptied still counts as absent.
		return m_gamePlayersMap.ContainsKey(number) && !m_gamePlayersMap[number].IsEmpty();
	}

	private bool IsActiveWaiting()
	{
		return m_gameWaiting != null && m_gameWaiting.gameObject.activeSelf;
	}

	private void ShowWaiting()
	{
		// HideWaiting undoes this when a "start" message with betting time left arrives.
		Util.GetResourceObject(ref m_gameWaiting, "Prefabs/Casino/Waiting", m_parentWaiting, Vector3.zero);
		m_gameWaiting.transform.Initialize();
		m_gameWaiting.SetMessageKey("ROULETTE_WAITING_TEXT");
		m_gameWaiting.Show();
		m_skillCamera.gameObject.SetActive(false);
		m_betUi.Deactive();
		DeactivateShoutButton(true);
		m_chipViewSwitch.Disable();

		if (IsOpenOnlineChat()) {
			OnlineChatListView.Close();
		}
	}

	private void HideWaiting()
	{
		if(m_gameWaiting != null)
		{
			// Destroying the object makes IsActiveWaiting false again.
			GameObject.Destroy(m_gameWaiting.gameObject);
		}
		m_skillCamera.gameObject.SetActive(true);
		m_betUi.Active();
		ActivateShoutButton();
		m_chipViewSwitch.Enable();
	}

	protected override IEnumerator ShowGameStartEffect()
	{
		yield return StartCoroutine(PlayGameStartEffect(m_gameStartEffect, parent2dNGUI, GetDepthPriorityPanel(DepthPriority.Normal)));
	}

	protected override void OnStartLiveRanking()
	{
		base.OnStartLiveRanking();
		ShowLiveRankingEffect(parent2dNGUI, GetDepthPriorityPanel(DepthPriority.Normal));
	}

	protected override void BackToCasino(bool isShowResult = true, RoomOutType roomOutType = RoomOutType.NONE, string customMessage = null)
	{
		base.BackToCasino(isShowResult, roomOutType, customMessage);

		m_effectMapping.HideAll();
	}

	protected override void OnLateUpdate()
	{
		base.OnLateUpdate();
		ExecuteMessage();
	}

	public override bool OnMessage(WebSocket web, Dictionary<string, object> json)
	{
		// A false result from the base class rejects the message. Messages without "msg" are
		// accepted but never queued.
		if(!base.OnMessage(web, json))
		{
			return false;
		}

		if(!json.ContainsKey("msg"))
		{
			return true;
		}
		string msg = json["msg"] as string;

		switch (msg) {
		case "result":
			// The game state is saved as soon as a result arrives, before the queue reaches it.
			LocalDataManager.I.SetOnlineGameState(gameId, m_onlineGameType, m_roomLevel);
			break;
		}


		// Every message with "msg" is queued, including types ExecuteMessage does not handle;
		// receiveTime is what ParseStart measures the betting time from.
		m_messageQueue.Enqueue(new MessageData() {
			msg = msg,
			json = json,
			receiveTime = Util.launchElapsedTime,
		});

		return true;
	}

	private void ExecuteMessage()
	{
		// At most one message starts per LateUpdate, and none while a handler still runs.
		if(!IsLoaded() || m_isPlaying || m_messageQueue.Count == 0)
		{
			return;
		}

		MessageData messageData = m_messageQueue.Dequeue();
		// Message types other than these five are dequeued and dropped.
		switch(messageData.msg)
		{
		case "in":
			PlayOnMessage(ParseIn(messageData));
			break;
		case "start":
			PlayOnMessage(ParseStart(messageData));
			break;
		case "bets":
			PlayOnMessage(ParseBets(messageData));
			break;
		case "result":
			PlayOnMessage(ParseResult(messageData));
			break;
		case "cancel":
			PlayOnMessage(ParseCancel(messageData));
			break;
		}
	}

	private class MessageData
	{
		public string msg;
		public Dictionary<string, object> json;
		public float receiveTime;
	}

	private void PlayOnMessage(IEnumerator coroutine)
	{
		// Set before the coroutine starts; a handler that never calls EndOnMessage would stop the
		// queue.
		m_isPlaying = true;
		StartCoroutine(coroutine);
	}

	private void EndOnMessage()
	{
		m_isPlaying = false;
	}

	private IEnumerator ParseIn(MessageData messageData)
	{
		// Each history entry is one round's dice list, added to the history panel in array order.
		if(messageData.json.ContainsKey("history"))
		{
			List<object> histories = messageData.json["history"] as List<object>;
			foreach(object history in histories)
			{
				List<int> diceNums = Util.ConvertListInt(history);
				m_gameHistory.SetSicBoHistory(diceNums);
			}
		}

		// A missing "state" counts as 0 (Idle); any state other than Bet shows the waiting
		// overlay.
		m_touchEventState = (TouchEventState)Util.ParseInt(messageData.json, "state", 0);

		if(m_touchEventState != TouchEventState.Bet)
		{
			ShowWaiting();
		}

		// EndOnMessage runs before the first yield, so this handler finishes in the frame
		// StartCoroutine starts it.
		EndOnMessage();

		yield return null;
	}

	private IEnumerator ParseStart(MessageData messageData)
	{
		m_touchEventState = (TouchEventState)Util.ParseInt(messageData.json, "state", 0);

		if(m_touchEventState == TouchEventState.Bet)
		{
			// Example: received at 100.7 (truncated to 100), "ts" 15, now 101.2 and a threshold of
			// 1 leave 100 + 15 - 101.2 - 1 = 12.8 seconds on the gauge.
			float remainTime = (int)messageData.receiveTime + Util.ParseInt(messageData.json, "ts", 0) - Util.launchElapsedTime - m_betTimeUpThreshold;
			if(0.0f < remainTime)
			{
				HideWaiting();
				ClearHighlight();
				ClearAllPlayerBet();
				StartCoroutine(PlayBetStart());

				m_timeGauge.StartTimer(remainTime, OnTimeUp);

				// Uses the indexer, so a Bet "start" with time left must carry a "bets" key; a
				// value that is not a dictionary is skipped.
				Dictionary<string,object> bets = messageData.json["bets"] as Dictionary<string,object>;
				if(bets != null)
				{
					UpdateBets(bets);

					m_betUi.SetResetActive(m_myGamePlayer.IsAnyBet());
					m_betUi.SetRebetActive(m_myGamePlayer.CanBetFromBefore());
				}
			}
			else
			{
				// With no time left the phase is closed at once, with no bet start effect.
				OnTimeUp();
			}
		}

		if(messageData.json.ContainsKey("odds"))
		{
			Dictionary<string, object> odds = messageData.json["odds"] as Dictionary<string, object>;
			Dictionary<string, object> oddsTextMap = null;
			if(messageData.json.ContainsKey("oddsText"))
			{
				oddsTextMap = messageData.json["oddsText"] as Dictionary<string, object>;
			}
			m_BetTableController.ResetOdds(odds, oddsTextMap);
		}

		EndOnMessage();

		yield return null;
	}

	private IEnumerator ParseBets(MessageData messageData)
	{
		// Bet echoes arriving outside the Bet state are dropped.
		if(m_touchEventState == TouchEventState.Bet)
		{
			Dictionary<string,object> bets = messageData.json["betPoints"] as Dictionary<string,object>;
			if(bets != null)
			{
				UpdateBets(bets);
				int number = Util.ParseInt(messageData.json, "num", 0);
				// 自分
				if(number == myNumber || number == 0)
				{
					// Number 0 (a missing "num") also refreshes the own buttons, and a rebet echo
					// keeps Rebet disabled.
					bool isRebet = Util.ParseBoolean(messageData.json, "isRebet");
					m_betUi.SetResetActive(m_myGamePlayer.IsAnyBet());
					m_betUi.SetRebetActive(!isRebet && m_myGamePlayer.CanBetFromBefore());
				}
			}
		}

		EndOnMessage();

		yield return null;
	}

	private void UpdateBets(Dictionary<string,object> bets)
	{
		foreach(string name in bets.Keys)
		{
			// Keys are point names, each mapping player numbers to that player's total on the
			// point.
			BetPoint betPoint = m_BetTableController.GetBetPoint(name);
			Dictionary<string, object> users = bets[name] as Dictionary<string, object>;
			UpdateBet(betPoint, users);
		}
	}

	private IEnumerator ParseCancel(MessageData messageData)
	{
		// Cancels outside Bet, or for numbers without a filled seat, change nothing.
		if(m_touchEventState == TouchEventState.Bet)
		{
			int number = Util.ParseInt(messageData.json, "num", 0);
			if(ExistsGamePlayer(number))
			{
				NGUIBetGamePlayer gamePlayer = m_gamePlayersMap[number];
				gamePlayer.CancelBet();
				if(number == myNumber)
				{
					m_betUi.SetResetActive(m_myGamePlayer.IsAnyBet());
					m_betUi.SetRebetActive(m_myGamePlayer.CanBetFromBefore());
				}
			}
		}

		EndOnMessage();

		yield return null;
	}

	private IEnumerator ParseResult(MessageData messageData)
	{
		// タイムゲージをリセットする
		OnTimeUp();

		// Exchange is disabled and the ranking list locked before Spin; EndOnMessage waits for the
		// whole Spin sequence, so no later message runs mid-result.
		DisableExchange();
		gameRankingView.SetListViewUpdateLock(true);
		yield return StartCoroutine(Spin(messageData.json));

		EndOnMessage();
	}
	#endregion

    #region Pinch
	private void CacheTouchEventParameter()
	{
		// m_maxZoomPosition lies along the camera-to-table line. With m_maxZoomRate 1.5 the camera
		// can move half of the way from its default position toward the bet table.
		m_defaultCameraPosition = m_camera3d.transform.position;
		Vector3 cameraDir = m_BetTableController.transform.position - m_defaultCameraPosition;
		m_maxZoomPosition = m_defaultCameraPosition + cameraDir * (m_maxZoomRate - 1.0f);

		m_maxZoomMagnitude = (m_maxZoomPosition - m_defaultCameraPosition).magnitude;

		// 背景のスケール値計算(倍数がm_maxZoomRateなので、もともとのスケールから(m_maxZoomRate - 1)倍)
		m_backgroundScaleBase = m_bgRenderer.transform.localScale;

		// カメラの移動制御に必要
		m_viewportTopLeft = m_cam2dNGUI.WorldToViewportPoint(m_viewportTopLeftTrans.position);
		m_viewportBottomRight = m_cam2dNGUI.WorldToViewportPoint(m_viewportBottomRightTrans.position);

		// カメラを戻す時に使う
		m_cameraDefaultLocalPosition = m_camera3d.transform.localPosition;
		m_cameraDefaultLocalEulerAngle = m_camera3d.transform.localEulerAngles;
	}

	private void OnPinch(PinchInfo pinchInfo)
    {
		// Pinches only zoom during Bet, and are ignored while the background base scale is zero.
		if(m_touchEventState != TouchEventState.Bet)
		{
			return;
		}

		if(m_backgroundScaleBase == Vector3.zero) return;

		Transform cameraTrans = m_camera3d.transform;

		// カメラをズームしていく
		Vector3 newCameraPosition = Vector3.zero;
		// A negative pinchInfo.magnitude gives a positive pinchMagnitude and zooms in. On a
		// 1,080-pixel screen, a magnitude of -54 gives 0.1, one tenth of m_maxZoomMagnitude.
		float pinchMagnitude = -pinchInfo.magnitude / (Screen.height / 2f);
		float cameraMagnitude = m_maxZoomMagnitude * pinchMagnitude;
		Transform bgTrans = m_bgRenderer.transform;
		Vector3 newBgAddPosition = Vector3.zero;
		if(pinchMagnitude < 0)
		{
			// ズームアウト
			Vector3 dirCamera = m_defaultCameraPosition - cameraTrans.position;
			// Zooming out moves the camera back toward its default by |cameraMagnitude|. The same
			// fraction of the remaining distance pulls the background's local x and y toward zero,
			// with the camera's z fraction used for the background's y.
			Vector3 addMagnitudeCamera = dirCamera.normalized * cameraMagnitude;
			newCameraPosition = cameraTrans.position - addMagnitudeCamera;

			float scaleX = -addMagnitudeCamera.x / dirCamera.x;
			float scaleZ = -addMagnitudeCamera.z / dirCamera.z;
			newBgAddPosition = new Vector3(-bgTrans.localPosition.x * scaleX, -bgTrans.localPosition.y * scaleZ, 0.0f);
		}
		else
		{
			// ズームイン
			Vector3 dirCamera = m_maxZoomPosition - m_defaultCameraPosition;
			// Zooming in moves along the fixed default-to-maximum direction, not from the current
			// offset.
			Vector3 addMagnitudeCamera = dirCamera.normalized * cameraMagnitude;
			newCameraPosition = cameraTrans.position + addMagnitudeCamera;
		}


		if(m_defaultCameraPosition.y < newCameraPosition.y) // ズームアウトしすぎ
		{
			// A zoom-out that would lift the camera above its default height resets the zoom,
			// position and background completely.
			ClearPinch();
		}
		else if(newCameraPosition.y <= m_defaultCameraPosition.y && m_maxZoomPosition.y <= newCameraPosition.y)
		{
			// Only moves that stay between the two heights are applied. With a rate of 1.2 and a
			// maximum of 1.5, pinchMagnitude 0.1 gives 1.25, clamped to [1, m_maxZoomRate].
			float newZoomRate = m_currentZoomRate + pinchMagnitude * (m_maxZoomRate - 1.0f);
			m_currentZoomRate = Mathf.Clamp(newZoomRate, 1.0f, m_maxZoomRate);

			cameraTrans.position = newCameraPosition;
			m_betCollectCamera.transform.position = newCameraPosition;

			bgTrans.localScale = m_backgroundScaleBase * m_currentZoomRate;
			bgTrans.localPosition += Util.ToConvertNan(newBgAddPosition);
		}

		// Set even when the move was out of range, so every tap is ignored until the finger lifts.
		m_mouseMoveState = MouseMoveState.Pinch;
    }

	private void ClearPinch(bool withWipe = false)
    {
		ClearMouseEvent();

		m_currentZoomRate = 1.0f;

		Transform bgTrans = m_bgRenderer.transform;
		Transform colTrans = m_betCollectCamera.transform;

		if(!withWipe)
		{
			// Skipped for the wipe so Wipe3D can animate the camera from wherever it is; the
			// background and collect camera still reset at once.
			m_camera3d.transform.position = m_defaultCameraPosition;
		}
		bgTrans.localScale = m_backgroundScaleBase;
		bgTrans.localPosition = Vector3.zero;
		colTrans.position = m_defaultCameraPosition;
    }
	#endregion

    #region カメラを動かす処理(ピンチ中は動かない)
    private void MouseMove()
	{
		// Drags, holds and edge scrolling only work in the Bet state.
		if(m_touchEventState != TouchEventState.Bet)
		{
			return;
		}

		switch(m_mouseMoveState)
		{
		// Two touches start Move at once. Without zoom, Move is never chosen and the press goes to
		// Rate. Otherwise a press becomes Move after m_beginMoveStateVilidTime if it has moved at
		// least sqrt(10), about 3.2 pixels, or Rate after m_beginRateStateVilidTime.
		case MouseMoveState.Stay:
			// 2点タッチはカメラ移動
			if(2 <= Input.touchCount) {
				m_mouseMoveState = MouseMoveState.Move;
			}
			// 最小のスケールまでズームインしている場合、MouseMoveは行わない
			else if(IsDefaultScale())
			{
				m_mouseMoveState = MouseMoveState.Rate;
			}
			else
			{
				// ドラッグ操作
				if(m_touchBeginStateTime + m_beginMoveStateVilidTime <= Time.time
					&& 10.0f <= (Input.mousePosition - m_touchBeginPosition).sqrMagnitude)
				{
					m_mouseMoveState = MouseMoveState.Move;
				}
				else if(m_touchBeginStateTime + m_beginRateStateVilidTime <= Time.time)
				{
					m_mouseMoveState = MouseMoveState.Rate;
				}
			}
			m_currentMousePosition = Input.mousePosition;
			if(m_mouseMoveState != MouseMoveState.Stay)
			{
				ClearHighlight();
			}
			break;
		case MouseMoveState.Move:
			Vector3 currentInputPosition = Vector3.zero;
			if(2 <= Input.touchCount)
			{
				Touch t0 = Input.GetTouch(0);
				Touch t1 = Input.GetTouch(1);
				currentInputPosition = (t0.position + t1.position) / 2;
			}
			else
			{
				currentInputPosition = Input.mousePosition;
			}
			// Moves by the change since the last frame, and renews the start time so the press
			// keeps counting as active.
			Vector3 deltaPosition = currentInputPosition - m_currentMousePosition;

			MoveCamera(deltaPosition);

			m_touchBeginStateTime = Time.time;
			m_currentMousePosition = currentInputPosition;
			break;
		case MouseMoveState.Rate:
			// While zoomed in, a pointer outside the viewport limits scrolls the board 5 units per
			// frame toward that edge.
			if(!IsDefaultScale())
			{
				Vector3 touch = m_cam2dNGUI.ScreenToViewportPoint(Input.mousePosition);
				if(touch.x < m_viewportTopLeft.x)
				{
					MoveCamera(Vector3.right * 5.0f);
				}
				else if(m_viewportBottomRight.x < touch.x)
				{
					MoveCamera(Vector3.left * 5.0f);
				}

				if(m_viewportTopLeft.y < touch.y)
				{
					MoveCamera(Vector3.down * 5.0f);
				}
				else if(touch.y < m_viewportBottomRight.y)
				{
					MoveCamera(Vector3.up * 5.0f);
				}
			}

			// Highlights the nearest bet point and shows its odds text 0.15 of the viewport height
			// above the pointer.
			SicBoBetTableController.SicBoBetPoint currentBetPoint = m_BetTableController.GetNearestBetPoint(Input.mousePosition);
			if(currentBetPoint != null)
			{
				Vector3 posViewport = m_cam2dNGUI.ScreenToViewportPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0f));
				posViewport.y += 0.15f;
				Vector3 guiPos = m_cam2dNGUI.ViewportToScreenPoint(posViewport);
				guiPos.z = 0;
				m_BetTableController.ShowHighlight(currentBetPoint);
				m_ToolTipOdds.ShowOdds(m_cam2dNGUI, guiPos, currentBetPoint.OddsText);
			}
			m_currentMousePosition = Input.mousePosition;
			break;
		}
	}

	private void MoveCamera(Vector3 delta)
	{
		#region カメラの移動可能範囲
		// Screen deltas are scaled by the board scale. Screen x moves the camera along world x and
		// screen y along world z, both opposite to the finger, while the background moves with it.
		Vector3 ratio = m_BetTableController.mainBoardScale;

		Vector3 deltaMagnitude = new Vector3(delta.x * ratio.x, delta.y * ratio.y, delta.z * ratio.z);

		Transform camera3dTrans = m_camera3d.transform;
		Vector3 currentCameraPosition = camera3dTrans.position;
		Vector3 newCameraPosition = currentCameraPosition - new Vector3(deltaMagnitude.x, 0.0f, deltaMagnitude.y);

		Transform bgTrans = m_bgRenderer.transform;
		Vector3 currentBackPosition = bgTrans.position;
		Vector3 newBackPosition = currentBackPosition + delta;

		// Board corners before the tentative move; the corners measured after it decide whether
		// the move passes a limit.
		Vector3 lastTopLeft = m_camera3d.WorldToViewportPoint(m_BetTableController.globalTopLeft.position);
		Vector3 lastBottomRight = m_camera3d.WorldToViewportPoint(m_BetTableController.globalBottomRight.position);

		camera3dTrans.position = newCameraPosition;

		Vector3 newTopLeft = m_camera3d.WorldToViewportPoint(m_BetTableController.globalTopLeft.position);
		Vector3 newBottomRight = m_camera3d.WorldToViewportPoint(m_BetTableController.globalBottomRight.position);
		#endregion

		// ズームアウトして広がったベット盤が動いて戻らなくならないように範囲を区切る

		// 外枠調整して、カメラを動かせるようにする
		// X
		if(0.0f < delta.x && m_viewportTopLeft.x < newTopLeft.x)
		{
			// If a move past the left limit started outside it, only a part scaled by the viewport
			// gap is applied; if the board was already inside, x does not move. The right edge
			// below works the same way.
			if(lastTopLeft.x < m_viewportTopLeft.x)
			{
				float rate = m_viewportTopLeft.x - lastTopLeft.x;
				newCameraPosition.x = currentCameraPosition.x - deltaMagnitude.x * rate;
				newBackPosition.x = currentBackPosition.x + delta.x * rate;
			}
			else
			{
				newCameraPosition.x = currentCameraPosition.x;
				newBackPosition.x = currentBackPosition.x;
			}
		}
		else if(delta.x < 0.0f && newBottomRight.x < m_viewportBottomRight.x)
		{
			if(m_viewportBottomRight.x < lastBottomRight.x)
			{
				float rate = m_viewportBottomRight.x - lastBottomRight.x;
				newCameraPosition.x = currentCameraPosition.x - deltaMagnitude.x * rate;
				newBackPosition.x = currentBackPosition.x + delta.x * rate;
			}
			else
			{
				newCameraPosition.x = currentCameraPosition.x;
				newBackPosition.x = currentBackPosition.x;
			}
		}

		// Z
		if(0.0f < delta.y && m_viewportBottomRight.y < newBottomRight.y)
		{
			// Vertical drags are limited the same way against the bottom and top limits, using
			// camera z and background y.
			if(lastBottomRight.y < m_viewportBottomRight.y)
			{
				float rate = m_viewportBottomRight.y - lastBottomRight.y;
				newCameraPosition.z = currentCameraPosition.z - deltaMagnitude.y * rate;
				newBackPosition.y = currentBackPosition.y + delta.y * rate;
			}
			else
			{
				newCameraPosition.z = currentCameraPosition.z;
				newBackPosition.y = currentBackPosition.y;
			}
		}
		else if(delta.y < 0.0f && newTopLeft.y < m_viewportTopLeft.y)
		{
			if(m_viewportTopLeft.y < lastTopLeft.y)
			{
				float rate = m_viewportTopLeft.y - lastTopLeft.y;
				newCameraPosition.z = currentCameraPosition.z - deltaMagnitude.y * rate;
				newBackPosition.y = currentBackPosition.y + delta.y * rate;
			}
			else
			{
				newCameraPosition.z = currentCameraPosition.z;
				newBackPosition.y = currentBackPosition.y;
			}
		}

		// The collect camera follows the 3D camera so both keep the same view.
		camera3dTrans.position = newCameraPosition;
		m_betCollectCamera.transform.position = newCameraPosition;
		bgTrans.position = newBackPosition;
	}

	private void ClearMouseEvent()
	{
		// float.MaxValue for the start time keeps the time-based checks in MouseMove from passing
		// until the next press.
		m_touchBeginPosition = Vector3.zero;
		m_touchBeginStateTime = float.MaxValue;
		m_currentMousePosition = Vector3.zero;
		m_mouseMoveState = MouseMoveState.Stay;
	}

	private bool IsDefaultScale()
	{
		// Exact comparison is enough, because ClearPinch sets exactly 1.0 and the clamp's lower
		// bound returns exactly 1.0.
		return (m_currentZoomRate == 1.0f);
	}
	#endregion

	#region ChipViewSwitchから呼ばれる処理

	/// <summary>
	/// 全員ビューとMyのみビューの切替
	/// </summary>
	/// <param name="isAllChipView">If set to <c>true</c> is all chip view.</param>
	public void SwitchChipView(bool isAllChipView)
	{
		// The button state and the chips are switched together, and the choice is remembered for
		// Spin.
		m_IsAllChipView = isAllChipView;
		m_chipViewSwitch.SwitchChipView(isAllChipView);

		SwitchOtherPlayerChip(isAllChipView);
	}

	// チップ表示非表示
	private void SwitchOtherPlayerChip(bool isAllChipView)
	{
		// Only the four other slots are visited, and when hiding, every one of them is hidden;
		// chips are then repositioned on the table.
		foreach(NGUIBetGamePlayer gamePlayer in m_otherGamePlayers)
		{
			if(isAllChipView)
			{
				gamePlayer.ShowChips();
			}
			else if(gamePlayer.IsEmpty() || gamePlayer.OnlinePlayer.number != myNumber)
			{
				gamePlayer.HideChips();
			}
		}
		m_BetTableController.RepositionChips();
	}

	#endregion

	#region Wipe演出

	// 3Dの画面拡大演出
	private void Wipe3D(float duration, bool reverse = false)
	{
		// The forward wipe shrinks the 3D view toward the top-left corner and turns the camera
		// straight down. The reverse wipe restores the full-screen view and the cached default
		// pose.
		Transform cameraTrans = m_camera3d.transform;
		Rect fromViewPort = m_camera3d.rect;
		Vector3 fromLocalPosition = cameraTrans.localPosition;
		Vector3 fromLocalEulerAngle = cameraTrans.localEulerAngles;

		Color bgColor = m_bgRenderer.color;

		Rect toViewPort;
		Vector3 toLocalPosition, toLocalEulerAngle;
		if(reverse)
		{
			toViewPort = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
			toLocalPosition = m_cameraDefaultLocalPosition;
			toLocalEulerAngle = m_cameraDefaultLocalEulerAngle;
			m_betUi.gameObject.SetActive(true);
		}
		else
		{
			// The forward target is the top-left 35 percent square of the screen, tilted to 90
			// degrees on x.
			toViewPort = new Rect(0.0f, 0.65f, 0.35f, 0.35f);
			toLocalPosition = new Vector3(m_cameraDefaultLocalPosition.x, m_cameraDefaultLocalPosition.y, 0.0f);
			toLocalEulerAngle = new Vector3(90.0f, m_cameraDefaultLocalEulerAngle.y, m_cameraDefaultLocalEulerAngle.z);

			// Other seats' skill effects are hidden on the way in; the reverse completion
			// refreshes them through UpdatePlayer.
			foreach(NGUIBetGamePlayer gamePlayer in m_gamePlayersMap.Values)
			{
				if(gamePlayer != m_myGamePlayer)
				{
					gamePlayer.HideActiveSkillEffect();
					gamePlayer.HideDeactiveSkillEffect();
				}
			}
		}

		Util.TweenValueToWithParam(m_camera3d.gameObject, 0.0f, 1.0f, duration,
			elapsedTime =>
			{
				// Only y is tweened and width and height are 1 - y: halfway from 0 to 0.65 gives y
				// 0.325 and size 0.675.
				float y = fromViewPort.y + (toViewPort.y - fromViewPort.y) * elapsedTime;
				m_camera3d.rect = new Rect(0.0f, y, 1.0f - y, 1.0f - y);
				cameraTrans.localPosition = Vector3.Lerp(fromLocalPosition, toLocalPosition, elapsedTime);
				cameraTrans.localEulerAngles = Vector3.Lerp(fromLocalEulerAngle, toLocalEulerAngle, elapsedTime);

				// The background and fade widgets fade out on the forward wipe and back in on the
				// reverse one.
				float rate = (reverse) ? elapsedTime : (1.0f - elapsedTime);
				m_bgRenderer.color = new Color(bgColor.r, bgColor.g, bgColor.b, rate);
				for(int i = 0; i < m_fadeRects.Count; i++)
				{
					m_fadeRects[i].alpha = rate;
				}
			},
			() =>
			{
				// When the forward wipe ends, the own valid bets are highlighted and the bet UI
				// hidden; the reverse wipe shows the bet UI again at its start.
				IEnumerable<NGUIBetGamePlayer.PlayerBet> betMapping = m_myGamePlayer.GetValidBets();
				if(reverse)
				{
					foreach(NGUIBetGamePlayer gamePlayer in m_gamePlayersMap.Values)
					{
						if(gamePlayer != m_myGamePlayer)
						{
							onlineCasinoSkill.UpdatePlayer(gamePlayer, isFriendRoom);
						}
					}
				}
				else
				{
					if(0 < betMapping.Count())
					{
						m_BetTableController.ShowSicBoHighlight(betMapping.Select(x => x.betPoint as SicBoBetTableController.SicBoBetPoint).ToArray());
					}
					m_betUi.gameObject.SetActive(false);
				}
			},
			iTween.Hash("easetype", iTween.EaseType.easeInQuart)
		);
	}

	#endregion
}

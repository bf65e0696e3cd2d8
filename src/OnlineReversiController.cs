/*
 * Runs a two-seat online reversi table on top of the shared online game controller. Server
 * websocket messages are dispatched by their "msg" value to parsers that drive the board
 * controller, the per-seat time gauges, the stone counts and the effect prefabs, and the local
 * player's taps are turned into "put" messages sent back to the server. Seat 0 of m_reversiPlayers
 * is the local player and seat 1 the opponent; server player numbers are mapped onto those seats
 * by comparing them with myNumber. Stone colour comes from m_startPlayerNum, which the "start"
 * message sets, and the starting player is black. After a finish, the stones are counted up, a
 * result effect plays, chips fly to the winners, and the player is offered another round. A new
 * round reloads this controller and carries the running totals in the init parameters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BestHTTP.WebSocket;
using UnityEngine;

using Object = UnityEngine.Object;

/// <summary>
/// オンラインリバーシコントローラ
/// </summary>
public class OnlineReversiController : OnlineGameControllerAbstruct
{
	/// <summary>
	/// UI for one seat, wired in the inspector. gamePlayer and timeGauge are created from prefabs
	/// in OnInit, so they are null before it runs.
	/// </summary>
	[Serializable]
	public class ReversiPlayer
	{
		[SerializeField]
		private GameObject m_root = null;
		public GameObject root
		{
			get { return m_root; }
		}

		/// <summary>
		/// Filled in OnInit with root's starting local position.
		/// </summary>
		public Vector3 cachedLocalPosition { get; set; }

		public NGUIGamePlayerBase gamePlayer { get; set; }
		public NGUITimeGauge timeGauge { get; set; }

		[SerializeField]
		private Transform m_parentGamePlayer;
		public Transform parentGamePlayer
		{
			get { return m_parentGamePlayer; }
		}

		[SerializeField]
		private Transform m_parentTimeGauge;
		public Transform parentTimeGauge
		{
			get { return m_parentTimeGauge; }
		}

		[SerializeField]
		private int m_count;

		/// <summary>
		/// 石数
		/// </summary>
		public int count { get; set; }

		/// <summary>
		/// 石数ラベル
		/// </summary>
		[SerializeField]
		private CasinoUILabel m_countLabel;
		public CasinoUILabel countLabel
		{
			get { return m_countLabel; }
		}

		/// <summary>
		/// 石数ラベル背景
		/// </summary>
		[SerializeField]
		private CasinoUI2DSprite m_countBg;
		public CasinoUI2DSprite countBg
		{
			get { return m_countBg; }
		}

		/// <summary>
		/// シンキング表示位置（このオブジェクトからローカルで移動して表示させる）
		/// </summary>
		[SerializeField]
		private Transform m_parentThinking;
		public Transform parentThinking
		{
			get { return m_parentThinking; }
		}

		[SerializeField]
		private CasinoUI2DSprite m_playerBg;
		public CasinoUI2DSprite playerBg
		{
			get { return m_playerBg; }
		}

		[SerializeField]
		private CasinoUI2DSprite m_resultBg;
		public CasinoUI2DSprite resultBg
		{
			get { return m_resultBg; }
		}

		[SerializeField]
		private CasinoUI2DSprite m_resultText;
		public CasinoUI2DSprite resultText
		{
			get { return m_resultText; }
		}
	}

	/// <summary>
	/// Per-colour styling looked up by GetUiSetting. SettingPlayer applies countTextColor and
	/// thinkingOffset from it.
	/// </summary>
	[Serializable]
	class PlayerUISetting
	{
		public ReversiBoardController.CellType type = ReversiBoardController.CellType.Black;
		public Vector3 countLabelOffset = Vector3.zero;
		public Vector3 thinkingOffset = Vector3.zero;
		public Color32 countTextColor = Color.black;
	}

	/// <summary>
	/// Play is set when an opponent seat is filled in AddPlayer, and Finish when the "finish"
	/// message arrives. BackToCasino treats Play as leaving in the middle of a game.
	/// </summary>
	public enum GameState
	{
		Idle,
		Play,
		Finish,
	}

	/// <summary>
	/// Keys into m_effectMapping. Win is pinned to 4, so the members after it take 5, 6, 7 and
	/// onward, while the first three take 0 to 2.
	/// </summary>
	private enum EffectType
	{
		PassBlack,
		PassWhite,
		TurnPlayer,

		Win = 4,
		Lose,
		Draw,

		KamiFubuki,   // 紙吹雪エフェクト
		Start,  // ゲーム開始演出
		Yakuwari, // 役割演出
		LiveRanking,
		Thinking,     // thinking
		TimeUp,       // タイムアップ表示

		Perfect,
	}

	[Serializable]
	class EffectPrefab : GameObjectPrefab<EffectType>
	{
	}

	/// <summary>
	/// Parsed from the integer "wintype" of the finish message, with None as the default when the
	/// key is absent.
	/// </summary>
	private enum WinType
	{
		None = 0,
		Disconnect = 1,
		Timeup = 2,
	}

	[SerializeField] private GameState m_gameState = GameState.Idle;

	[SerializeField] private Camera m_camera2dNGUI;

	[SerializeField] private Transform m_effectButtonParent = null;
	[SerializeField] private Transform m_effectChatParent = null;
	[SerializeField] private Transform m_effectCrapParent = null;
	[SerializeField] private Transform m_effectPresentParent = null;
	[SerializeField] private Transform m_effectHappyParent = null;

	/// <summary>
	/// Full-screen effects and markers are parented here so they share the 2D NGUI camera's space.
	/// </summary>
	Transform parent2dNGUI
	{
		get { return m_camera2dNGUI.transform.parent; }
	}

	[SerializeField] List<ReversiPlayer> m_reversiPlayers = new List<ReversiPlayer>();
	[SerializeField] List<PlayerUISetting> m_playerUISettings = new List<PlayerUISetting>();
	/// <summary>
	/// Returns the first setting whose type matches, or null. SettingPlayer dereferences the
	/// result, so each colour that can be assigned needs an entry.
	/// </summary>
	PlayerUISetting GetUiSetting(ReversiBoardController.CellType type)
	{
		return m_playerUISettings.Find(x => x.type == type);
	}

	[SerializeField] ReversiBoardController m_ReversiBoardController = null;

	[SerializeField] private CasinoUILabel m_rewardLabel;
	[SerializeField] private CasinoUI2DSprite m_rewardChipIcon;

	[SerializeField] private List<EffectPrefab> m_EffectPrefabs = new List<EffectPrefab>();

	/// <summary>
	/// 掛け金
	/// </summary>
	[SerializeField] private long m_betAmount;

	GameObjectMapping<EffectType, EffectPrefab> m_effectMapping;

	/// <summary>
	/// Stays 1 until a "start" message supplies "num". GetCellType compares player numbers against
	/// it to pick black or white.
	/// </summary>
	int m_startPlayerNum = 1;                                       // 先行者

	/// <summary>
	/// Updated by each "next" message. MouseUp only lets the board accept a put when this equals
	/// myNumber.
	/// </summary>
	int m_currentPlayerNum = 0;                                   // 今順番でプレイしているプレイヤー


	/// <summary>
	/// 自分自身のプレイヤー
	/// </summary>
	ReversiPlayer MyReversiPlayer
	{
		// Seat 0 is always the local player. The list therefore needs at least two entries, since
		// the opponent uses index 1.
		get { return m_reversiPlayers[0]; }
	}

	/// <summary>
	/// 相手のプレイヤー
	/// </summary>
	ReversiPlayer OtherReversiPlayer
	{
		get { return m_reversiPlayers[1]; }
	}

	#region 本体用のコート

	/// <summary>
	/// The chip amount shown on the local player's panel, which ParseStart has already reduced by
	/// the bet.
	/// </summary>
	protected override long CurrentChip
	{
		get
		{
			return MyReversiPlayer.gamePlayer.Chip;
		}
	}
	protected override OnlineChatView.Param GetOnlineChatViewParam()
	{
		return new OnlineChatView.Param(
			m_camera2dNGUI, GetDepthPriorityPanel(DepthPriority.Normal),
			m_effectButtonParent, m_effectChatParent, m_effectCrapParent, m_effectPresentParent, m_effectHappyParent);
	}

	protected override string GetCasinoHelpUrl()
	{
		return "/help/reversi";
	}


	/// <summary>
	/// The touch camera is set on the m_gameResultPopup field only when the base call produced a
	/// popup.
	/// </summary>
	protected override NGUIGameResultPopup GetGameResultPopup()
	{
		NGUIGameResultPopup gameResultPopup = base.GetGameResultPopup();

		if (gameResultPopup != null)
		{
			m_gameResultPopup.HandleTouchCamera = m_camera2dNGUI;
		}

		return gameResultPopup;
	}

	/// <summary>
	/// Animates the exchanged chips into the local panel over 0.7 seconds.
	/// </summary>
	protected override void OnExchangeChip(long exchangeChip)
	{
		MyReversiPlayer.gamePlayer.AddChip(exchangeChip, 0.7f);
	}

	/// <summary>
	/// If the player had chosen to continue, affordability is checked again after the exchange
	/// closes. For example, with a bet of 1000 and 800 chips the continue prompt returns; with 1200
	/// chips the next round starts.
	/// </summary>
	protected override void OnExchangeClose()
	{
		base.OnExchangeClose();
		if (m_isGameContinue)
		{
			long nowChip = MyReversiPlayer.gamePlayer.Chip;
			if (nowChip < m_betAmount)
			{
				ConfirmContinue();
			}
			else
			{
				Continue();
			}
		}
	}
	/// <summary>
	/// 数値からプレイヤーを取得する
	/// </summary>
	ReversiPlayer GetPlayerFromNum(int number)
	{
		// Any number other than myNumber, including an unknown one, maps to seat 1. The result is
		// therefore never picked by a range check.
		return number == myNumber ? m_reversiPlayers[0] : m_reversiPlayers[1];
	}

	ReversiPlayer GetPlayerFromUid(int uid)
	{
		// Skips empty seats before reading OnlinePlayer, and returns null when no seat has the
		// user id.
		return m_reversiPlayers.Find(x => x.gamePlayer.IsEmpty() == false && x.gamePlayer.OnlinePlayer.UserId == uid);
	}

	protected override BgmId GetMainBgmId()
	{
		return BgmId.M07;
	}

	/// <summary>
	/// Base init runs first so dicInitParam and the depth panels exist. After that, the effect
	/// mapping is built, totals carried over from the previous round are restored, and the per-seat
	/// prefabs are created.
	/// </summary>
	public override void OnInit(object param)
	{
		base.OnInit(param);
		m_gameState = GameState.Idle;

		m_effectMapping = new GameObjectMapping<EffectType, EffectPrefab>(m_EffectPrefabs);

		m_effectMapping.AddDepthPriorityPanels(m_depthPriorityPanels);

		// 残りと合計を取得
		var param_dic = dicInitParam as Dictionary<string, object>;
		// Continue writes these three keys back into the same dictionary before reloading the
		// controller, so the totals keep growing across rounds.
		if (param_dic != null)
		{
			m_TotalBetChip = Util.ParseLong(param_dic, "totalBetChip");
			m_TotalWinChip = Util.ParseLong(param_dic, "totalWinChip");

			ongoingPlayCount = Util.ParseInt(param_dic, "ongoingPlayCount");
		}
		// GamePlayerPrefab生成
		foreach (var player in m_reversiPlayers)
		{
			player.cachedLocalPosition = player.root.transform.localPosition;
			var gamePlayer = player.gamePlayer;
			player.gamePlayer = Util.GetResourceObject(ref gamePlayer, "prefabs/casino/GamePlayer", player.parentGamePlayer);
			player.gamePlayer.transform.Initialize();

			player.gamePlayer.SetUiCamera(m_camera2dNGUI);
			var timeGauge = player.timeGauge;
			player.timeGauge = Util.GetResourceObject(ref timeGauge, "prefabs/casino/TimeGaugeReversi", player.parentTimeGauge);
			player.timeGauge.transform.Initialize();

			// The seat's background stays hidden until SettingPlayer assigns a colour sprite at
			// game start.
			player.playerBg.enabled = false;
		}

		// Both result panels start hidden and are slid in only for a normal finish in ParseFinish.
		m_objResultLeft.SetActive(false);
		m_objResultRight.SetActive(false);

		AddLoadingAssetBundleLabels(loadingAssetBundleLabels);
	}


	/// <summary>
	/// Friend rooms load their own background and board sprites from a separate bundle label. Each
	/// sprite is applied in its async callback, whenever the load completes.
	/// </summary>
	protected override void OnLoaded(object param)
	{
		base.OnLoaded(param);
		if (isFriendRoom)
		{
			Singleton<ResourceManager>.I.LoadAsync<Sprite>(AssetBundleLabel.Sprites__OnlineReversiV41__Friend.ToString(), "reversi_BG_friend", (Sprite sprite) =>
			{
				m_bgSpriteRendererHelper.SetSprite(sprite);
			});
			Singleton<ResourceManager>.I.LoadAsync<Sprite>(AssetBundleLabel.Sprites__OnlineReversiV41__Friend.ToString(), "reversi_board_friend", (Sprite sprite) =>
			{
				m_boardSpriteRendererHelper.SetSprite(sprite);
			});
		}
		else
		{
			Singleton<ResourceManager>.I.LoadAsync<Sprite>(AssetBundleLabel.Sprites__OnlineReversiV41__Bg.ToString(), "reversi_BG", (Sprite sprite) =>
			{
				m_bgSpriteRendererHelper.SetSprite(sprite);
			});
			Singleton<ResourceManager>.I.LoadAsync<Sprite>(AssetBundleLabel.Sprites__OnlineReversiV41__Bg.ToString(), "reversi_board", (Sprite sprite) =>
			{
				m_boardSpriteRendererHelper.SetSprite(sprite);
			});
		}
	}

	/// <summary>
	/// The press raycasts for a button and the release acts on whatever was hit. Both are skipped
	/// when the shared touch handling returns false.
	/// </summary>
	public override void HandleTouchEvent()
	{
		if (CommonHandleTouchEvent() == false) return;

		if (Input.GetMouseButtonDown(0))
		{
			MouseDown();
		}
		if (Input.GetMouseButtonUp(0))
		{
			MouseUp();
		}
	}
	private void MouseDown()
	{
		Singleton<ButtonManager>.I.Raycast(Input.mousePosition, m_camera2dNGUI);
	}

	/// <summary>
	/// A hit button always ends handling, even one whose name matches no case. A board put is
	/// attempted only when no button was hit.
	/// </summary>
	private void MouseUp()
	{
		var hitButton = Singleton<ButtonManager>.I.hitButton;
		if (hitButton != null)
		{
			switch (hitButton.btnName)
			{
				// 交換ボタン
				case "GoToExchange":
					long currentChip = GetPlayerFromNum(myNumber).gamePlayer.Chip;
					// Adds the bet back to the displayed chips, because ParseStart deducted it
					// from the panel at game start.
					simpleExchangePopup.Open(currentChip + m_betAmount, true);
					break;
				// チャットボタン
				case "Shout":
					if (IsActiveWaiting() == false)
					{
						OnlineChatListView.OpenOrClose(m_onlineGameType);
					}
					break;
				// 「○○○さんと話す」画面起動ボタン
				case "Player":
					if (IsActiveWaiting() == false)
					{
						Singleton<SoundManager>.I.PlaySound(1);

						var gamePlayer = hitButton.GetComponentInParent<NGUIGamePlayerBase>();
						// Only a filled seat belonging to another player opens the talk view, so
						// tapping your own panel does nothing.
						if (gamePlayer != null && gamePlayer.IsEmpty() == false && gamePlayer.OnlinePlayer.number != myNumber)
						{
							ShowOnlineCommuView(gamePlayer.OnlinePlayer, gamePlayer.avatar);
						}
					}
					break;
			}
			return;
		}

		// Puts are accepted only on the local player's turn and in the local colour. A null cell
		// means the tap hit no allowed square. After sending, the highlights are cleared, and they
		// return only when the next "next" message for this player lists new blanks.
		if (m_currentPlayerNum == myNumber)
		{
			var cell = m_ReversiBoardController.PutWithRaycast(Input.mousePosition, GetCellType(myNumber));
			if (cell != null)
			{
				SendPut(cell.RowIndex, cell.ColumnIndex);
				m_ReversiBoardController.ClearPutableBlanks();
			}
		}
	}

	/// <summary>
	/// A false from the base handler stops processing and is passed on. A message without a "msg"
	/// string is treated as handled.
	/// </summary>
	public override bool OnMessage(WebSocket web, Dictionary<string, object> json)
	{
		if (base.OnMessage(web, json) == false) return false;

		string msg = json.ContainsKey("msg") ? json["msg"] as string : null;
		if (msg == null) return true;

		switch (msg)
		{
			case "in":
				ParseInPlayer(json);
				break;
			case "start":
				StartCoroutine(ParseStart(json));
				// The in-game flag is stored as soon as "start" arrives, while ParseStart is still
				// waiting for asset bundles.
				Singleton<LocalDataManager>.I.SetOnlineGameState(gameId, m_onlineGameType, m_roomLevel);  // ゲーム中フラグを立てる
				break;
			case "put":
				ParsePut(json);
				break;
			case "next":
				ParseNext(json);
				break;
			case "pass":
				// A pass arriving while the previous pass effect is still running stops that
				// coroutine, so its delayed hide cannot switch off the new effect.
				if (m_passCoroutine != null) StopCoroutine(m_passCoroutine);
				m_passCoroutine = StartCoroutine(ParsePass(json));
				break;
			case "finish":
				StartCoroutine(ParseFinish(json));
				break;
		}
		return true;
	}

	/// <summary>
	/// プレイヤー位置取得
	/// </summary>
	/// <param name="number">プレイヤー番号</param>
	protected override OnlineChatPosition GetOnlineChatPosition(int number)
	{
		ReversiPlayer player = GetPlayerFromNum(number);
		if (player == null)
		{
			return null;
		}

		Vector3 worldPoint = player.gamePlayer.avatar.transform.position;
		Vector3 screenPoint = m_camera2dNGUI.WorldToScreenPoint(worldPoint);

		return new OnlineChatPosition(screenPoint, number == myNumber ? OnlineChatView.Pivot.Left : OnlineChatView.Pivot.Right);
	}


	/// <summary>
	/// Same projection as the chat position, but the pivot is TopLeft for both seats.
	/// </summary>
	protected override OnlineChatPosition GetOnlineCommuPosition(int number)
	{
		ReversiPlayer player = GetPlayerFromNum(number);
		if (player == null)
		{
			return null;
		}

		Vector3 worldPoint = player.gamePlayer.avatar.transform.position;
		Vector3 screenPoint = m_camera2dNGUI.WorldToScreenPoint(worldPoint);

		return new OnlineChatPosition(screenPoint, number == myNumber ? OnlineChatView.Pivot.TopLeft : OnlineChatView.Pivot.TopLeft);
	}

	public override Vector3 GetOnlineCommuChipOffset()
	{
		return new Vector3(50, -20, 0);
	}

	protected override ModelThumbnailView GetModelThumbnailView(int number)
	{
		ReversiPlayer player = GetPlayerFromNum(number);
		if (player == null)
		{
			return null;
		}
		return player.gamePlayer.avatar;
	}
	#endregion

	#region 通信関連

	/// <summary>
	/// Server times are in milliseconds; for example, 30000 becomes 30.0 seconds.
	/// </summary>
	float MsToSeconds(int time)
	{
		return time / 1000.0f;
	}

	/// <summary>
	/// "board" is a list of rows, each a list of numbers, converted into a jagged int array. The
	/// board controller is reset with Init before the board is rebuilt. "reward" sets the amount
	/// shown on the reward label.
	/// </summary>
	void ParseInPlayer(Dictionary<string, object> json)
	{
		if (json.ContainsKey("board"))
		{
			var boardData = json["board"] as List<object>;
			int length = boardData.Count;
			int[][] board = new int[length][];
			for (var i = 0; i < length; i++)
			{
				List<object> rowData = boardData[i] as List<object>;
				board[i] = rowData.ConvertAll(data => Convert.ToInt32(data)).ToArray();
			}
			m_ReversiBoardController.Init();
			m_ReversiBoardController.CreateBoard(board, isFriendRoom);
		}

		if (json.ContainsKey("reward"))
		{
			m_rewards = Util.ParseLong(json, "reward");
			m_rewardLabel.text = Util.FormatNumber(m_rewards);
		}
	}

	// Cell状態を返す
	ReversiBoardController.CellType GetCellType(int number)
	{
		// For example, if "start" sent num 2, then player 2 is black and player 1 is white.
		return m_startPlayerNum == number ? ReversiBoardController.CellType.Black : ReversiBoardController.CellType.White;
	}

	/// <summary>
	/// Waits for asset bundles first, because SettingPlayer reads seat sprites from
	/// AssetBundleManager. After that, the bet is deducted and the gauges fill over 3 seconds. Two
	/// seconds later the start effect shows for 1.9 seconds, then the role effect naming the local
	/// colour shows for 2.3 seconds.
	/// </summary>
	IEnumerator ParseStart(Dictionary<string, object> json)
	{
		while (IsAssetBundleLoaded() == false)
		{
			yield return null;
		}


		HideWaiting();

		DisableExchange();

		// ベット額
		m_betAmount = Util.ParseLong(json, "bet");
		// Every started round adds its bet to the total carried across rounds.
		m_TotalBetChip += m_betAmount;

		// 先行
		m_startPlayerNum = Util.ParseInt(json, "num", 1);

		// Both seats start with the same remaining time, taken from "rt".
		float remainTime = MsToSeconds(Util.ParseInt(json, "rt"));

		// プレイヤー毎に設定
		foreach (var reversiPlayer in m_reversiPlayers)
		{
			// Empty seats get no colour, timer or bet deduction.
			if (reversiPlayer.gamePlayer.IsEmpty()) continue;
			SettingPlayer(reversiPlayer, GetCellType(reversiPlayer.gamePlayer.OnlinePlayer.number));

			// ゲーム開始時に設定されているTimeを反映させる
			reversiPlayer.timeGauge.InitWithAnimation(remainTime, 3.0f);

			// 掛け金を持ち出し
			reversiPlayer.gamePlayer.ReduceChip(m_betAmount, 3.0f);
		}

		yield return new WaitForSeconds(2f);

		Singleton<SoundManager>.I.NormalizePlaySound(520, 0.2f, 1.8f);
		m_effectMapping.Show(EffectType.Start, parent2dNGUI, Vector3.one, Vector3.zero, Quaternion.identity);

		yield return new WaitForSeconds(1.9f);

		m_effectMapping.Destroy(EffectType.Start);

		var yakuwariGo = m_effectMapping.Get(EffectType.Yakuwari, parent2dNGUI, Vector3.one, Vector3.zero, Quaternion.identity);
		var yakuwari = yakuwariGo.GetComponent<Yakuwari>();

		var selfType = GetCellType(myNumber);

		switch (selfType)
		{
			case ReversiBoardController.CellType.Black:
				yakuwari.SetMessage(Util.GetString("REVERSI_FIRST_TURN_TEXT"));
				yakuwari.ShowBlackImage();
				break;
			case ReversiBoardController.CellType.White:
				yakuwari.SetMessage(Util.GetString("REVERSI_SECOND_TURN_TEXT"));
				yakuwari.ShowWhiteImage();
				break;
		}

		Singleton<SoundManager>.I.PlaySound(600); // イベント

		yield return new WaitForSeconds(2.3f);

		m_effectMapping.Destroy(EffectType.Yakuwari);
	}

	/// <summary>
	/// Keys are player numbers as strings. For example, {"1":34,"2":30} sets count 34 on player 1's
	/// seat and 30 on player 2's. Labels are not updated here; ParseFinish counts up to these
	/// values.
	/// </summary>
	void ParseCounts(Dictionary<string, object> json)
	{
		if (json.ContainsKey("counts"))
		{
			var countsData = json["counts"] as Dictionary<string, object>;
			foreach (var key in countsData.Keys)
			{
				int number = Convert.ToInt32(key);
				int count = Util.ParseInt(countsData, key);
				GetPlayerFromNum(number).count = count;
			}
		}
	}

	/// <summary>
	/// Converts world to screen to world through the same camera, reparents the object under
	/// parent2dNGUI, then zeroes the local z so the marker sits on the UI plane.
	/// </summary>
	void ShowOverviewFrom2DNGUI(EffectType effectType, Vector3 worldPoint)
	{
		var go = m_effectMapping.Get(effectType);

		Vector3 screenPoint = m_camera2dNGUI.WorldToScreenPoint(worldPoint);
		Vector3 position = m_camera2dNGUI.ScreenToWorldPoint(screenPoint);

		Transform t = go.transform;
		t.Initialize(parent2dNGUI);
		t.position = position;
		t.localPosition = new Vector3(t.localPosition.x, t.localPosition.y, 0.0f);
	}

	/// <summary>
	/// Marks whose turn it is: updates that seat's gauge from "rt" and moves the turn and thinking
	/// markers to that seat. For the local player only, it highlights the squares listed in
	/// "blanks", each given as a list of integers.
	/// </summary>
	void ParseNext(Dictionary<string, object> json)
	{
		m_currentPlayerNum = Util.ParseInt(json, "num");
		var player = GetPlayerFromNum(m_currentPlayerNum);

		float sec = MsToSeconds(Util.ParseInt(json, "rt"));

		player.timeGauge.UpdateTimer(sec);

		// Destroying before showing keeps a single marker of each kind on screen.
		m_effectMapping.Destroy(EffectType.TurnPlayer);
		ShowOverviewFrom2DNGUI(EffectType.TurnPlayer, player.root.transform.position);

		m_effectMapping.Destroy(EffectType.Thinking);
		ShowOverviewFrom2DNGUI(EffectType.Thinking, player.parentThinking.position);

		// 自分が「次」の場合
		if (m_currentPlayerNum == myNumber)
		{
			// 次操作可能なマスを取得
			bool hasBlank = false;
			if (json.ContainsKey("blanks"))
			{
				var blanksData = json["blanks"] as List<object>;
				int length = blanksData.Count;
				hasBlank = (0 < length);

				// An empty or missing "blanks" list leaves no highlights, and no pass is sent from
				// here.
				if (hasBlank)
				{
					int[][] blanks = new int[length][];
					for (var i = 0; i < length; i++)
					{
						List<object> rowData = blanksData[i] as List<object>;
						blanks[i] = rowData.ConvertAll(data => Convert.ToInt32(data)).ToArray();
					}

					m_ReversiBoardController.SetPutableBlanks(blanks);
				}
			}

		}
	}

	/// <summary>
	/// Stops the mover's gauge, places a stone if "x" and "y" are present, then flips every cell
	/// listed in "reverse" to the mover's colour. SendPut sends the cell's row index as x and its
	/// column index as y.
	/// </summary>
	void ParsePut(Dictionary<string, object> json)
	{
		// 数を取得
		var num = Util.ParseInt(json, "num");
		var player = GetPlayerFromNum(num);

		player.timeGauge.Stop();

		// 色を取得
		var type = GetCellType(num);

		// 置くとき
		if (json.ContainsKey("x") && json.ContainsKey("y"))
		{
			var x = Util.ParseInt(json, "x");
			var y = Util.ParseInt(json, "y");
			m_ReversiBoardController.Put(type, x, y);
		}

		if (json.ContainsKey("reverse"))
		{
			var reverseData = json["reverse"] as List<object>;
			int[][] reverses = new int[reverseData.Count][];
			for (var i = 0; i < reverses.Length; i++)
			{
				List<object> rowData = reverseData[i] as List<object>;
				reverses[i] = rowData.ConvertAll(x => Convert.ToInt32(x)).ToArray();
			}
			m_ReversiBoardController.ReverseStone(type, reverses);
		}
	}

	/// <summary>
	/// Shows the pass banner for the passing player's colour for 2 seconds and stops that player's
	/// gauge.
	/// </summary>
	IEnumerator ParsePass(Dictionary<string, object> json)
	{
		var number = Util.ParseInt(json, "num");
		var player = GetPlayerFromNum(number);

		player.timeGauge.Stop();

		var type = GetCellType(number);

		Singleton<SoundManager>.I.PlaySound(600); // イベント
		EffectType effectType = type == ReversiBoardController.CellType.Black ? EffectType.PassBlack : EffectType.PassWhite;

		var effectGo = m_effectMapping.Get(effectType, parent2dNGUI, Vector3.one, Vector3.zero, Quaternion.identity);
		// Turning an already active effect off before on restarts it.
		if (effectGo.activeSelf)
		{
			effectGo.SetActive(false);
		}

		effectGo.SetActive(true);

		yield return new WaitForSeconds(2.0f);
		effectGo.SetActive(false);
	}

	/// <summary>
	/// Decides the outcome, plays the finish sequence, pays winners, then offers a continue.
	/// </summary>
	IEnumerator ParseFinish(Dictionary<string, object> json)
	{
		m_gameState = GameState.Finish;

		bool isDraw = false;
		// The outcome stays Draw when "winPlayers" is missing, even if "isDraw" is false.
		EffectType effectType = EffectType.Draw;

		if (json.ContainsKey("isDraw"))
		{
			isDraw = Convert.ToBoolean(json["isDraw"]);
		}

		var winPlayers = new Dictionary<string, object>();

		if (json.ContainsKey("winPlayers"))
		{
			winPlayers = json["winPlayers"] as Dictionary<string, object>;
			if (!isDraw)
			{
				string myNumberStr = myNumber.ToString();
				// The local player wins when their number appears among the winPlayers keys.
				// Otherwise the result is Lose.
				effectType = winPlayers.Keys.Any(x => x == myNumberStr) ?
					EffectType.Win : EffectType.Lose;
			}
		}

		long reward = Util.ParseLong(json, "reward");
		// The reward is added to the carried winnings only for Win or Draw.
		switch (effectType)
		{
			case EffectType.Win:
			case EffectType.Draw:
				m_TotalWinChip += reward;
				break;
		}

		ParseCounts(json);

		m_effectMapping.Destroy(EffectType.Thinking);
		m_effectMapping.Destroy(EffectType.TurnPlayer);
		m_ReversiBoardController.ClearPutableBlanks();

		var currentPlayer = GetPlayerFromNum(m_currentPlayerNum);
		currentPlayer.timeGauge.Stop();

		// The following sequence depends on the finish type.
		var winType = (WinType)Util.ParseInt(json, "wintype", (int)WinType.None);
		switch (winType)
		{
			case WinType.None:
				break;
			case WinType.Timeup:
				Singleton<SoundManager>.I.NormalizePlaySound(326, 0.2f, 1.8f);
				m_effectMapping.Show(EffectType.TimeUp, parent2dNGUI, Vector3.one, Vector3.zero);

				yield return new WaitForSeconds(2.5f);

				m_effectMapping.Destroy(EffectType.TimeUp);
				break;
			case WinType.Disconnect:
				// For a disconnect, the continue decision runs in the popup's callback, which is
				// why the final check at the end skips Disconnect.
				Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("REVERSI_TEXT_DISSCONNECT"), delegate
				{
					if (!OneGameEnd(true, json))
					{
						ConfirmContinue();
					}
				});
				break;
		}

		m_winChipLabel.text = Util.FormatNumber(reward);

		// 切断以外はリザルト演出を出す
		if (winType != WinType.Disconnect)
		{
			// The left and right result panels slide in from 700 units off-screen over 0.4
			// seconds.
			if (winType == WinType.None) // 通常終了時は石数を数え上げる
			{
				// 白・黒リザルトのイン
				m_objResultLeft.transform.localPosition = Vector3.left * 700.0f;
				m_objResultLeft.SetActive(true);
				Singleton<SoundManager>.I.PlaySound(62);
				iTween.MoveTo(m_objResultLeft, iTween.Hash("x", 0.0f
					, "time", 0.4f
					, "easetype", iTween.EaseType.easeOutCubic
					, "islocal", true
				));

				m_objResultRight.transform.localPosition = Vector3.right * 700.0f;
				m_objResultRight.SetActive(true);
				Singleton<SoundManager>.I.PlaySound(62);
				iTween.MoveTo(m_objResultRight, iTween.Hash("x", 0.0f
					, "time", 0.4f
					, "easetype", iTween.EaseType.easeOutCubic
					, "islocal", true
				));

				yield return new WaitForSeconds(1.5f);

				int myCount = 0;
				int otherCount = 0;

				// Both labels count up together, one step every 0.05 seconds, and each stops at
				// its own total. For example, with 34 and 30 the loop runs 34 times and the second
				// label holds at 30 for the last four steps.
				while (myCount < m_reversiPlayers[0].count || otherCount < m_reversiPlayers[1].count)
				{
					if (myCount < m_reversiPlayers[0].count)
					{
						myCount++;
						m_reversiPlayers[0].countLabel.text = myCount.ToString();
					}

					if (otherCount < m_reversiPlayers[1].count)
					{
						otherCount++;
						m_reversiPlayers[1].countLabel.text = otherCount.ToString();
					}

					Singleton<SoundManager>.I.PlaySound(509);

					yield return new WaitForSeconds(0.05f);
				}

				yield return new WaitForSeconds(0.5f);
			}

			// WIN LOSE DRAW! の表示と効果音
			if (effectType == EffectType.Win)
			{
				// WinStreak表示
				int winStreakCount = 0;
				if (json.ContainsKey("winStreak"))
				{
					var winStreakDic = json["winStreak"] as Dictionary<string, object>;
					winStreakCount = Util.ParseInt(winStreakDic, myNumber.ToString());
				}

				// The perfect effect only checks that the key exists, and it plays for 2.5 seconds
				// before the win streak.
				if (json.ContainsKey("isPerfect"))
				{
					var perfectEffect = m_effectMapping.Get(EffectType.Perfect, parent2dNGUI, Vector3.one, Vector3.back * 200.0f);

					perfectEffect.SetActive(true);

					Singleton<SoundManager>.I.NormalizePlaySound(1025, 0.2f, 1.8f);

					yield return new WaitForSeconds(2.5f);

					perfectEffect.SetActive(false);
				}

				// The Win effect carries a WinStreakEffect that is given the local player's streak
				// from "winStreak", or 0 when it is absent.
				var winStreakEffect = m_effectMapping.Get(effectType, parent2dNGUI, Vector3.one, Vector3.back * 200.0f).GetComponent<WinStreakEffect>();

				winStreakEffect.Show(winStreakCount, isInitActive: true, isFirstCount: true);

				SetTimeOut(0.5f, () =>
				{
					m_winChipLabel.gameObject.SetActive(true);
					Util.PlayAnimation(m_winChipLabel.animation);

					SetTimeOut(1.5f, () =>
					{
						m_winChipLabel.gameObject.SetActive(false);
					});
				});
			}
			else
			{
				// Lose and Draw use the plain effect. Only Draw also flashes the chip label, for
				// 0.95 seconds.
				m_effectMapping.Show(effectType, parent2dNGUI, Vector3.one, Vector3.back * 100.0f);

				if (effectType == EffectType.Lose)
				{
					Singleton<SoundManager>.I.NormalizePlaySound(521, 0.2f, 1.8f);
				}
				else
				{
					Singleton<SoundManager>.I.NormalizePlaySound(73, 0.2f, 1.8f);

					SetTimeOut(0.5f, () =>
					{
						m_winChipLabel.gameObject.SetActive(true);
						Util.PlayAnimation(m_winChipLabel.animation);

						SetTimeOut(0.95f, () =>
						{
							m_winChipLabel.gameObject.SetActive(false);
						});
					});
				}
			}

			yield return new WaitForSeconds(2.5f);

			m_effectMapping.HideAll();

			m_objResultLeft.SetActive(false);
			m_objResultRight.SetActive(false);
		}

		// Each winner key receives the same reward amount, shown by a flying chip animation.
		foreach (var strNumber in winPlayers.Keys)
		{
			int number = Convert.ToInt32(strNumber);
			PlayerWinChip(number, reward);
		}

		EnableExchange();

		gameRankingView.RefleshPanelRanking();
		gameRankingView.RefleshListViewRankingAfterGame();

		yield return new WaitForSeconds(1.5f);

		if (IsOpenOnlineChat())
		{
			OnlineChatListView.Close();
		}

		// When OneGameEnd returns false, the player is asked whether to continue.
		if (winType != WinType.Disconnect && !OneGameEnd(true, json))
		{
			ConfirmContinue();
		}
	}

	/// <summary>
	/// Clears the continue flag. OK tries Continue and cancel leaves for the casino.
	/// </summary>
	void ConfirmContinue()
	{
		m_isGameContinue = false;
		System.Action okAction = delegate
		{
			Continue();
		};
		Singleton<CommonUIManager>.I.ShowPopupUserButtonText(
			Util.GetString("REVERSI_CONTINUE"),
			Util.GetString("CONTINUE_OK_TEXT"),
			Util.GetString("CONTINUE_CANCEL_TEXT"),
			false,
			okAction,
			() =>
			{
				BackToCasino();
			},
			null
		);
	}

	/// <summary>
	/// Sets the continue flag so OnExchangeClose can retry after an exchange. If chips are below
	/// the bet, the exchange popup opens instead. Otherwise the carried totals are written into
	/// dicInitParam, and the same dictionary object is passed to the reloaded controller.
	/// </summary>
	void Continue()
	{
		m_isGameContinue = true;
		long currentChip = MyReversiPlayer.gamePlayer.Chip;
		if (currentChip < m_betAmount)
		{
			Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("SHORT_CHIP"),
				() => { simpleExchangePopup.Open(currentChip, true); });
		}
		else
		{
			var param = dicInitParam;
			param["totalBetChip"] = m_TotalBetChip;
			param["totalWinChip"] = m_TotalWinChip;
			param["ongoingPlayCount"] = ongoingPlayCount;
			// Outside friend rooms, any room id is removed before reloading the controller.
			if (!isFriendRoom)
			{
				if (param.ContainsKey("roomId"))
				{
					param.Remove("roomId");
				}
				Singleton<CasinoApp>.I.SwitchController(ControllerName.OnlineReversi, param, null, 0.6f);
			}
			else
			{
				// Friend rooms tell the server to continue and keep the room id and code. The
				// controller reloads after a 1-second delay.
				Singleton<WebSocketManager>.I.Send("send", "continue");
				param["roomId"] = m_roomId;
				param["code"] = friendRoomCode.roomCode;
				// 少し待ってからゲーム開始
				SetTimeOut(1.0f, () =>
				{
					Singleton<CasinoApp>.I.SwitchController(ControllerName.OnlineReversi, param, null, 0.6f);
				});
			}
		}
	}

	/// <summary>
	/// Leaving while in Play always uses CONFIRM_LOSE and drops any custom message. Effects are
	/// hidden in either case.
	/// </summary>
	protected override void BackToCasino(bool isShowResult = true, RoomOutType roomOutType = RoomOutType.NONE, string customMessage = null)
	{
		if (m_gameState != GameState.Play)
			base.BackToCasino(isShowResult, roomOutType, customMessage);
		else
			base.BackToCasino(isShowResult, RoomOutType.CONFIRM_LOSE);
		m_effectMapping.HideAll();
	}

	private GameWaiting m_gameWaiting;
	[SerializeField]
	private UILabel m_winChipLabel = null;
	[SerializeField]
	private UnityEngine.GameObject m_objResultLeft = null;
	[SerializeField]
	private UnityEngine.GameObject m_objResultRight = null;
	[SerializeField]
	private CasinoUI2DSprite m_resultLeftRenderer = null;
	[SerializeField]
	private CasinoUI2DSprite m_resultRightRenderer = null;
	[SerializeField]
	private SpriteRendererHelper m_bgSpriteRendererHelper = null;
	[SerializeField]
	private SpriteRendererHelper m_boardSpriteRendererHelper = null;

	/// <summary>
	/// Bundles requested at init. IsAssetBundleLoaded gates ParseStart on these.
	/// </summary>
	private static readonly List<AssetBundleLabel> loadingAssetBundleLabels = new List<AssetBundleLabel>() {
		AssetBundleLabel.Sprites__OnlineReversiV41,
		AssetBundleLabel.Sprites__OnlineCasino__GameRanking,
		AssetBundleLabel.Effects__Casino__OnlineReversi,
		AssetBundleLabel.Fonts__RouletteNumber};

	/// <summary>
	/// クリアしたチップ数
	/// </summary>
	long m_rewards = 0;

	private Coroutine m_passCoroutine;

	/// <summary>
	/// ゲーム継続の意志
	/// </summary>
	bool m_isGameContinue = false;

	/// <summary>
	/// The waiting overlay blocks the chat and player buttons while it is active.
	/// </summary>
	bool IsActiveWaiting()
	{
		return m_gameWaiting != null && m_gameWaiting.gameObject.activeSelf;
	}

	/// <summary>
	/// The m_parent waiting.
	/// </summary>
	[SerializeField]
	private Transform m_parentWaiting;

	// ゲーム開始までの待ち
	void ShowWaiting()
	{
		// The overlay is created under m_parentWaiting, and the shout button is disabled until
		// HideWaiting re-enables it.
		Util.GetResourceObject(ref m_gameWaiting, "Prefabs/Casino/Waiting");
		m_gameWaiting.transform.Initialize(m_parentWaiting);

		m_gameWaiting.SetMessageKey("REVERSI_WAITING_GAME");
		m_gameWaiting.Show();
		DeactivateShoutButton();
	}

	// ゲーム開始後の待ちの削除
	void HideWaiting()
	{
		// Destroys the overlay if one exists and always re-enables the shout button.
		if (m_gameWaiting != null)
		{
			Destroy(m_gameWaiting.gameObject);
		}
		ActivateShoutButton();
	}

	/// <summary>
	/// Seats every player already in the room.
	/// </summary>
	public override void OnPlayers()
	{
		foreach (var player in players)
		{
			AddPlayer(player, false);
		}
	}

	public override void OnInPlayer(OnlinePlayer onlinePlayer)
	{
		AddPlayer(onlinePlayer);
	}

	/// <summary>
	/// Seating yourself shows the waiting overlay and leaves the state unchanged. Seating anyone
	/// else closes an open web view and switches the state to Play.
	/// </summary>
	void AddPlayer(OnlinePlayer onlinePlayer, bool useAnimation = true)
	{
		var player = GetPlayerFromNum(onlinePlayer.number);
		player.gamePlayer.SetPlayer(onlinePlayer);

		// 自分ならば
		if (onlinePlayer.number == myNumber)
		{
			ShowWaiting();
			return;
		}
		else
		{
			if (WebViewPopup.isOpen)
			{
				Singleton<WebViewPopup>.I.Close();
			}
		}

		m_gameState = GameState.Play;
	}

	void SettingPlayer(ReversiPlayer reversiPlayer, ReversiBoardController.CellType type)
	{
		// The setting's colour selects the sprites. The stone count then resets to 0 and the
		// thinking marker moves to the colour's offset.
		var uiSetting = GetUiSetting(type);

		switch (uiSetting.type)
		{
			case ReversiBoardController.CellType.Black:
				reversiPlayer.playerBg.sprite2D = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineReversiV41, "window_BlackPlayer");
				reversiPlayer.countBg.sprite2D = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineReversiV41, "bar_BlackPlayer");
				reversiPlayer.resultBg.sprite2D = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineReversiV41, "reversi_result2");
				reversiPlayer.resultText.sprite2D = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineReversiV41, "reversi_result2_word");

				break;
			case ReversiBoardController.CellType.White:
				reversiPlayer.playerBg.sprite2D = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineReversiV41, "window_whitePlayer");
				reversiPlayer.countBg.sprite2D = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineReversiV41, "bar_WhitePlayer");
				reversiPlayer.resultBg.sprite2D = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineReversiV41, "reversi_result1");
				reversiPlayer.resultText.sprite2D = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineReversiV41, "reversi_result1_word");
				break;
		}

		reversiPlayer.playerBg.enabled = true;

		reversiPlayer.count = 0;
		reversiPlayer.countLabel.text = reversiPlayer.count.ToString();
		reversiPlayer.countLabel.color = uiSetting.countTextColor;

		reversiPlayer.parentThinking.localPosition = uiSetting.thinkingOffset;
	}

	/// <summary>
	/// Clears the departing seat and resets its gauge. The seat's colour sprites are left as they
	/// were.
	/// </summary>
	public override void OnOutPlayer(OnlinePlayer player)
	{
		base.OnOutPlayer(player);
		var reversiPlayer = GetPlayerFromNum(player.number);
		reversiPlayer.gamePlayer.SetEmpty();
		reversiPlayer.timeGauge.Reset();
	}

	/// <summary>
	/// Closes the board controller if it was assigned, before the base cleanup.
	/// </summary>
	public override void OnFinal()
	{
		if (m_ReversiBoardController != null)
		{
			m_ReversiBoardController.Close();
		}
		base.OnFinal();
	}

	/// <summary>
	/// Disposes the effect mapping only when OnInit created it.
	/// </summary>
	protected override void OnDestroy()
	{
		if (m_effectMapping != null)
		{
			m_effectMapping.Dispose();
		}

		if (m_playerUISettings != null)
		{
			m_playerUISettings.Clear();
		}

		base.OnDestroy();
	}

	#region サーバーとの通信
	/// <summary>
	/// Sends coordinates as "x" and "y". The server's reply arrives as a "put" message handled by
	/// ParsePut.
	/// </summary>
	void SendPut(int putX, int putY)
	{
		Singleton<WebSocketManager>.I.Send("send", "put", "x", putX, "y", putY);
	}
	void SendPass()
	{
		Singleton<WebSocketManager>.I.Send("send", "pass");
	}

	/// <summary>
	/// A copy of the reward chip icon flies to the player's chip icon over 1 second. The chips are
	/// then added over 3 seconds and a tooltip shows the amount for 2 seconds. Emptiness is checked
	/// again after the flight because the player may leave in between.
	/// </summary>
	void PlayerWinChip(int number, long winChip)
	{
		var player = GetPlayerFromNum(number);
		if (player.gamePlayer.IsEmpty()) return;

		var cloneChipIcon = CloneChipIcon(player.gamePlayer.transform, player.gamePlayer.chipIconTrans.GetComponent<UIWidget>().depth + 1);
		Vector3 fromPosition = cloneChipIcon.position;
		Vector3 toPosition = player.gamePlayer.chipIconTrans.position;
		Action<float> updateFunc = value =>
		{
			cloneChipIcon.position = Vector3.Lerp(fromPosition, toPosition, value);
		};
		Util.TweenValueTo(cloneChipIcon.gameObject, 0, 1, 1.0f, updateFunc, () =>
		{
			Destroy(cloneChipIcon.gameObject);

			if (player.gamePlayer.IsEmpty()) return;

			player.gamePlayer.AddChip(winChip, 3f);

			NGUIToolTip toolTip = null;
			Util.GetResourceObject(ref toolTip, "prefabs/casino/ToolTip", GetDepthPriorityPanel(DepthPriority.Normal).cachedTransform);
			toolTip.transform.Initialize();

			Vector3 position = m_camera2dNGUI.WorldToScreenPoint(player.gamePlayer.transform.position);
			toolTip.ShowChips(m_camera2dNGUI, position, winChip);

			SetTimeOut(2.0f, () =>
			{
				Destroy(toolTip.gameObject);
			});
		});
	}

	/// <summary>
	/// The copy is placed one depth above the player's chip icon so it draws over it.
	/// </summary>
	Transform CloneChipIcon(Transform parent, int depth)
	{
		var chipIcon = m_rewardChipIcon.transform;
		Transform cloneChipIcon = Instantiate(chipIcon) as Transform;
		cloneChipIcon.parent = parent;
		cloneChipIcon.position = chipIcon.position;
		cloneChipIcon.localScale = chipIcon.localScale;
		var widget = cloneChipIcon.GetComponent<UIWidget>();
		widget.depth = depth;

		return cloneChipIcon;
	}

	protected override IEnumerator ShowGameStartEffect()
	{
		yield return StartCoroutine(
			PlayGameStartEffect(m_gameStartEffect, parent2dNGUI, GetDepthPriorityPanel(DepthPriority.Normal))
		);
	}

	protected override void OnStartLiveRanking()
	{
		base.OnStartLiveRanking();

		ShowLiveRankingEffect(parent2dNGUI, GetDepthPriorityPanel(DepthPriority.Normal));
	}

	/// <summary>
	/// Updates for the local user, or any update while the opponent seat is empty, are ignored. Any
	/// other user id updates the opponent seat.
	/// </summary>
	public override void OnSyncChip(int userId, long chip)
	{
		if (MyReversiPlayer.gamePlayer.OnlinePlayer.UserId == userId || OtherReversiPlayer.gamePlayer.IsEmpty())
		{
			return;
		}

		OtherReversiPlayer.gamePlayer.SetChip(chip);
	}
	#endregion
	#endregion
}

/*
 * Shows queued in-game information messages in a speech-bubble window, one at a time. Callers add
 * entries through the Add methods, which pass them to Enqueue. Enqueue puts Once entries in a
 * high-priority queue, and only in Lobby mode puts other entries that are not yet in the static
 * history into the normal queue. LateUpdate takes the next entry when nothing is playing, opens
 * the window if needed and runs the _ShowMessage coroutine. That coroutine loads the icon, slides
 * the text in and out, records ranking entries in the history and re-queues non-Once entries. The
 * m_isPlaying flag keeps a single entry on screen, and the window closes once both queues are
 * empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ゲーム中のテキスト表示。
/// </summary>
public class GameInformationView : MonoBehaviour
{
	/// <summary>
	/// ゲーム情報の種類
	/// </summary>
	public enum IconType
	{
		/// <summary>
		/// None has value 0; it and BreakThrough are the only icon values SetIconSprite shows
		/// without loading a sprite, and every other value is used as a sprite name.
		/// </summary>
		None = 0,

		/// <summary>
		/// 称号獲得時
		/// </summary>
		trophy1,

		/// <summary>
		/// トロフィー達成
		/// </summary>
		trophy2,

		/// <summary>
		/// スモールジャンプイベント
		/// </summary>
		Route,

		/// <summary>
		/// カジノGP開催
		/// </summary>
		CasinoGp,

		/// <summary>
		/// スロットイベント
		/// </summary>
		BreakThrough,

		/// <summary>
		/// シャークラッシュ
		/// </summary>
		Shark,

		/// <summary>
		/// 旧シャークラッシュ
		/// </summary>
		Kraken
	}

	/// <summary>
	/// 新しいランキング開催時のメッセージ
	/// </summary>
	public class StartRankingGameInformationData : GameInformationData
	{
		private int m_gameId;

		private OnlineGame.Type m_gameType;

		private DateTime m_startTime;

		private DateTime m_endTime;

		private int m_id;

		private OnlineGame.RoomLevel m_roomLevel;

		public int gameId
		{
			get
			{
				return this.m_gameId;
			}
		}

		public OnlineGame.Type gameType
		{
			get
			{
				return this.m_gameType;
			}
		}

		public DateTime startTime
		{
			get
			{
				return this.m_startTime;
			}
		}

		public DateTime endTime
		{
			get
			{
				return this.m_endTime;
			}
		}

		public int id
		{
			get
			{
				return this.m_id;
			}
		}

		public OnlineGame.RoomLevel roomLevel
		{
			get
			{
				return this.m_roomLevel;
			}
		}

		/// <summary>
		/// Builds the key from the numeric info type: StartRanking is 3, so the key is
		/// GAME_INFORMATION_FORMAT_3. The key is then filled with the game type name and the start
		/// and end times as HH:mm.
		/// </summary>
		public override string message
		{
			get
			{
				string key = string.Format(MESSAGE_FORMAT_KEY, (int)base.infoType);
				return Util.GetStringFormat(key, new object[]
				{
					OnlineGame.GetGameTypeToString(this.gameType),
					this.startTime.ToString("HH:mm"),
					this.endTime.ToString("HH:mm")
				});
			}
		}

		/// <summary>
		/// Each field is read only when its key is present, so missing keys leave defaults (0, the
		/// zero enum value, DateTime.MinValue); playId becomes the game type and level the room
		/// level.
		/// </summary>
		public StartRankingGameInformationData(Dictionary<string, object> response) : base(InfoType.StartRanking, IconType.None, 0, 3f)
		{
			if (response.ContainsKey("gameId"))
			{
				this.m_gameId = Util.ParseInt(response, "gameId", 0);
			}
			if (response.ContainsKey("playId"))
			{
				this.m_gameType = (OnlineGame.Type)Util.ParseInt(response, "playId", 0);
			}
			if (response.ContainsKey("starttime"))
			{
				this.m_startTime = Convert.ToDateTime(response["starttime"]);
			}
			if (response.ContainsKey("endtime"))
			{
				this.m_endTime = Convert.ToDateTime(response["endtime"]);
			}
			if (response.ContainsKey("id"))
			{
				this.m_id = Util.ParseInt(response, "id", 0);
			}
			if (response.ContainsKey("level"))
			{
				this.m_roomLevel = (OnlineGame.RoomLevel)Util.ParseInt(response, "level", 0);
			}
		}

		public override bool Equals(object obj)
		{
			// Needs the base checks (icon, type, sound, wait, formatted message) plus game id,
			// game type and both times to match; id and room level are not compared.
			return base.Equals(obj) && (obj is StartRankingGameInformationData && (obj as StartRankingGameInformationData).gameId == this.gameId && (obj as StartRankingGameInformationData).gameType == this.gameType && (obj as StartRankingGameInformationData).startTime == this.startTime && (obj as StartRankingGameInformationData).endTime == this.endTime);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}

	/// <summary>
	/// ランキング終了時のメッセージ
	/// </summary>
	public class EndRankingGameInformationData : GameInformationData
	{
		private int m_gameId;

		private OnlineGame.Type m_gameType;

		private int m_rank;

		private int m_id;

		private OnlineGame.RoomLevel m_roomLevel;

		public int gameId
		{
			get
			{
				return this.m_gameId;
			}
		}

		public OnlineGame.Type gameType
		{
			get
			{
				return this.m_gameType;
			}
		}

		public int rank
		{
			get
			{
				return this.m_rank;
			}
		}

		public int id
		{
			get
			{
				return this.m_id;
			}
		}

		public OnlineGame.RoomLevel roomLevel
		{
			get
			{
				return this.m_roomLevel;
			}
		}

		public override string message
		{
			get
			{
				// Same key scheme as the other ranking messages (EndRanking is 4, giving
				// GAME_INFORMATION_FORMAT_4), filled with the game type name and the rank.
				string key = string.Format(MESSAGE_FORMAT_KEY, (int)base.infoType);
				return Util.GetStringFormat(key, new object[]
				{
					OnlineGame.GetGameTypeToString(this.gameType),
					this.rank
				});
			}
		}

		/// <summary>
		/// As with the start message, fields are set only for keys present in the response and
		/// otherwise stay zero.
		/// </summary>
		public EndRankingGameInformationData(Dictionary<string, object> response) : base(InfoType.EndRanking, IconType.None, 0, 3f)
		{
			if (response.ContainsKey("gameId"))
			{
				this.m_gameId = Util.ParseInt(response, "gameId", 0);
			}
			if (response.ContainsKey("playId"))
			{
				this.m_gameType = (OnlineGame.Type)Util.ParseInt(response, "playId", 0);
			}
			if (response.ContainsKey("rank"))
			{
				this.m_rank = Util.ParseInt(response, "rank", 0);
			}
			if (response.ContainsKey("id"))
			{
				this.m_id = Util.ParseInt(response, "id", 0);
			}
			if (response.ContainsKey("level"))
			{
				this.m_roomLevel = (OnlineGame.RoomLevel)Util.ParseInt(response, "level", 0);
			}
		}

		public override bool Equals(object obj)
		{
			// Adds game id, game type and rank to the base checks; id and room level are ignored.
			return base.Equals(obj) && (obj is EndRankingGameInformationData && (obj as EndRankingGameInformationData).gameId == this.gameId && (obj as EndRankingGameInformationData).gameType == this.gameType && (obj as EndRankingGameInformationData).rank == this.rank);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}

	/// <summary>
	/// 次のランキングを予告した時のメッセージ
	/// </summary>
	public class NextRankingGameInformationData : GameInformationData
	{
		private int m_gameId;

		private OnlineGame.Type m_gameType;

		private DateTime m_startTime;

		private DateTime m_endTime;

		private int m_id;

		private OnlineGame.RoomLevel m_roomLevel;

		public int gameId
		{
			get
			{
				return this.m_gameId;
			}
		}

		public OnlineGame.Type gameType
		{
			get
			{
				return this.m_gameType;
			}
		}

		public DateTime startTime
		{
			get
			{
				return this.m_startTime;
			}
		}

		public DateTime endTime
		{
			get
			{
				return this.m_endTime;
			}
		}

		public int id
		{
			get
			{
				return this.m_id;
			}
		}

		public OnlineGame.RoomLevel roomLevel
		{
			get
			{
				return this.m_roomLevel;
			}
		}

		public override string message
		{
			get
			{
				// NextRanking is 5, so this reads GAME_INFORMATION_FORMAT_5 and fills it with the
				// same three values as the start message.
				string key = string.Format(MESSAGE_FORMAT_KEY, (int)base.infoType);
				return Util.GetStringFormat(key, new object[]
				{
					OnlineGame.GetGameTypeToString(this.gameType),
					this.startTime.ToString("HH:mm"),
					this.endTime.ToString("HH:mm")
				});
			}
		}

		public NextRankingGameInformationData(Dictionary<string, object> response) : base(InfoType.NextRanking, IconType.None, 0, 3f)
		{
			if (response.ContainsKey("gameId"))
			{
				this.m_gameId = Util.ParseInt(response, "gameId", 0);
			}
			if (response.ContainsKey("playId"))
			{
				this.m_gameType = (OnlineGame.Type)Util.ParseInt(response, "playId", 0);
			}
			if (response.ContainsKey("starttime"))
			{
				this.m_startTime = Convert.ToDateTime(response["starttime"]);
			}
			if (response.ContainsKey("endtime"))
			{
				this.m_endTime = Convert.ToDateTime(response["endtime"]);
			}
			if (response.ContainsKey("id"))
			{
				this.m_id = Util.ParseInt(response, "id", 0);
			}
			if (response.ContainsKey("level"))
			{
				this.m_roomLevel = (OnlineGame.RoomLevel)Util.ParseInt(response, "level", 0);
			}
		}

		public override bool Equals(object obj)
		{
			// Compared the same way as the start message: game id, game type and both times on top
			// of the base checks.
			return base.Equals(obj) && (obj is NextRankingGameInformationData && (obj as NextRankingGameInformationData).gameId == this.gameId && (obj as NextRankingGameInformationData).gameType == this.gameType && (obj as NextRankingGameInformationData).startTime == this.startTime && (obj as NextRankingGameInformationData).endTime == this.endTime);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}

	/// <summary>
	/// 表示情報
	/// </summary>
	[Serializable]
	public class WinRankingData : GameInformationView.GameInformationData
	{
		[SerializeField]
		private int m_gameId;

		[SerializeField]
		private OnlineGame.Type m_gameType;

		[SerializeField]
		private OnlineGame.RoomLevel m_roomLevel;

		/// <summary>
		/// Duration read from the limit key, in the same units as ServerDataManager.serverNow since
		/// it is added to it; zero means no active win ranking.
		/// </summary>
		private int m_limit;

		/// <summary>
		/// Server time captured in the constructor; the ranking runs from here until this value
		/// plus m_limit.
		/// </summary>
		private int m_receiveServerTime;

		public int gameId
		{
			get
			{
				return this.m_gameId;
			}
		}

		public OnlineGame.Type gameType
		{
			get
			{
				return this.m_gameType;
			}
		}

		public OnlineGame.RoomLevel roomLevel
		{
			get
			{
				return this.m_roomLevel;
			}
		}

		public int limit
		{
			get
			{
				// Remaining time: received at 1000 with limit 60, at serverNow 1030 this returns
				// 1000 + 60 - 1030 = 30.
				if (this.isWinRanking)
				{
					return this.m_receiveServerTime + this.m_limit - Singleton<ServerDataManager>.I.serverNow;
				}
				// Once isWinRanking is false the remaining time is reported as 0, never negative.
				return 0;
			}
		}

		public bool isWinRanking
		{
			get
			{
				// False when limit is 0 or the server time has passed receive time plus limit; the
				// end instant itself still counts as active.
				return this.m_limit != 0 && Singleton<ServerDataManager>.I.serverNow <= this.m_receiveServerTime + this.m_limit;
			}
		}

		/// <summary>
		/// Unlike the ranking messages, keys are read without presence checks using Util.ParseInt's
		/// default of 0, and the game type comes from gameType rather than playId.
		/// </summary>
		public WinRankingData(Dictionary<string, object> response) : base(InfoType.WinRanking, IconType.None, 0, 3f)
		{
			this.m_gameId = Util.ParseInt(response, "gameId", 0);
			this.m_gameType = (OnlineGame.Type)Util.ParseInt(response, "gameType", 0);
			this.m_roomLevel = (OnlineGame.RoomLevel)Util.ParseInt(response, "level", 0);
			this.m_limit = Util.ParseInt(response, "limit", 0);
			this.m_receiveServerTime = Singleton<ServerDataManager>.I.serverNow;
		}
	}

	/// <summary>
	/// 表示情報
	/// </summary>
	public class GameInformationData
	{
		/// <summary>
		/// Numbering starts at 3, and the numeric value is what the ranking messages insert into
		/// MESSAGE_FORMAT_KEY.
		/// </summary>
		public enum InfoType
		{
			/// <summary>新しいランキング開始</summary>
			StartRanking = 3,
			/// <summary>ランキング終了</summary>
			EndRanking,
			/// <summary>次回ランキング開始時刻</summary>
			NextRanking,
			/// <summary>一度表示が終わったら表示しないインフォメーション</summary>
			Once,
			/// <summary>勝ちランキング</summary>
			WinRanking
		}

		private int m_iconValue;

		private int m_soundId;

		/// <summary>情報発生タイプ</summary>
		private InfoType m_infoType = InfoType.Once;

		/// <summary>
		/// Seconds _ShowMessage keeps the entry in place after its fixed two-second viewing, before
		/// sliding it out.
		/// </summary>
		private float m_waitSec = 3f;

		public InfoType infoType
		{
			get
			{
				return this.m_infoType;
			}
		}

		public int iconValue
		{
			get
			{
				return this.m_iconValue;
			}
		}

		public int soundId
		{
			get
			{
				return this.m_soundId;
			}
		}

		public float waitSec
		{
			get
			{
				return this.m_waitSec;
			}
		}

		/// <summary>
		/// Empty here; subclasses supply the text, and because Equals compares it, the formatted
		/// text is part of an entry's identity.
		/// </summary>
		public virtual string message
		{
			get
			{
				return string.Empty;
			}
		}

        /// <summary>
        /// Stores the IconType as its integer value.
        /// </summary>
        public GameInformationData(InfoType infoType, IconType iconType, int soundId = 0, float waitSec = 3f)
        {
            m_infoType = infoType;
            m_iconValue = (int)iconType;
            m_soundId = soundId;
            m_waitSec = waitSec;
        }

        /// <summary>
        /// The int overload lets callers pass icon values that have no IconType member, such as the
        /// icv values read in AddGameTextInfoList.
        /// </summary>
        public GameInformationData(InfoType infoType, int iconValue, int soundId = 0, float waitSec = 3f)
        {
            m_infoType = infoType;
            m_iconValue = iconValue;
            m_soundId = soundId;
            m_waitSec = waitSec;
        }

		public override bool Equals(object obj)
		{
			GameInformationView.GameInformationData gameInformationData = obj as GameInformationView.GameInformationData;
			// Value equality over icon, info type, sound, wait and message, with null or
			// non-GameInformationData objects unequal; List.Contains on m_informationHistory
			// relies on this.
			return gameInformationData != null && gameInformationData.iconValue == this.iconValue && gameInformationData.infoType == this.infoType && gameInformationData.soundId == this.soundId && gameInformationData.waitSec == this.waitSec && gameInformationData.message == this.message;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}

	/// <summary>
	/// Carries fixed text; its Once type routes it to the high-priority queue and keeps it from
	/// being re-queued after display.
	/// </summary>
	public class OnceGameInformationData : GameInformationData
	{
		private string m_message;

		public override string message
		{
			get
			{
				return this.m_message;
			}
		}

		public OnceGameInformationData(IconType iconType, string message, int soundId, float waitSec) : base(InfoType.Once, iconType, soundId, waitSec)
		{
			this.m_message = message;
		}

		public OnceGameInformationData(int iconValue, string message, int soundId, float waitSec) : base(InfoType.Once, iconValue, soundId, waitSec)
		{
			this.m_message = message;
		}
	}

	public delegate void GameInformationViewCallback(string message, IconType iconType = IconType.None, int soundId = 0);

	/// <summary>
	/// ランキング情報の履歴の件数 これ以上の件数になったら不要な情報から削除していく
	/// </summary>
	private const int MAX_RANKING_HISTORY_COUNT = 20;

	private const string MESSAGE_FORMAT_KEY = "GAME_INFORMATION_FORMAT_{0}";

	/// <summary>
	/// 2DGUI用カメラ
	/// </summary>
	[SerializeField]
    private Camera m_camera2dNGUI;

	/// <summary>
	/// 親パネル
	/// </summary>
	[SerializeField]
    private UIPanel m_parentPanel;

	/// <summary>
	/// 吹き出し背景.
	/// </summary>
	[SerializeField]
    private UI2DSprite m_background;

	/// <summary>
	/// Next Rankingのアイコンなどが表示されるテーブル
	/// </summary>
	[SerializeField]
    private UITable m_table;

	/// <summary>
	/// 吹き出しに表示する画像
	/// </summary>
	[SerializeField]
    private CasinoUI2DSprite m_iconImage;

	/// <summary>
	/// 表示用ラベルネーム
	/// </summary>
	[SerializeField]
    private UILabel m_messageLabel;

	/// <summary>
	/// 待機列.
	/// </summary>
	private Queue<GameInformationData> m_informationList = new Queue<GameInformationData>();

	/// <summary>
	/// 優先的に再生される待機列.
	/// </summary>
	private Queue<GameInformationData> m_highPriorityInformationList = new Queue<GameInformationData>();

	/// <summary>
	/// 開いているかどうか.
	/// </summary>
	private bool m_isOpen = false;

	/// <summary>
	/// Set by LateUpdate when it dequeues an entry and cleared at the end of _ShowMessage, after
	/// the close tween if the queues are empty; while set, no new entry starts.
	/// </summary>
	private bool m_isPlaying = false;

	/// <summary>
	/// 画像ロード完了フラグ.
	/// </summary>
	private bool m_isLoadImage = false;

	/// <summary>
	/// Defaults to Game, the first enum value, in which Enqueue queues no non-Once entry.
	/// </summary>
	private DisplayMode m_displayMode;

    /// <summary>
    /// Holds the running _ShowMessage iterator so OnEnable can restart it from its last yield;
    /// reset near the end of the coroutine.
    /// </summary>
    private IEnumerator m_informationEnumerator;

    public enum DisplayMode
    {
		/// <summary>
        /// ゲーム中
		/// </summary>
		Game,

		/// <summary>
        /// ロビー
		/// </summary>
		Lobby
    }

	/// <summary>
    /// 生成.
	/// </summary>
	public static GameInformationView CreateGameInformation(Transform parent, float cameraDepth)
	{
		GameInformationView gameInformationView = null;
		// Loads the prefab under parent into the local variable; Init then runs on it before the
		// caller receives the view.
		Util.GetResourceObject<GameInformationView>(ref gameInformationView, "Prefabs/View/Common/GameInformationView", parent, null);
		gameInformationView.Init(cameraDepth);

		return gameInformationView;
    }

	private void Init(float cameraDepth)
	{
        // カメラの深度を設定
        m_camera2dNGUI.depth = cameraDepth;

        // ウィンドウ位置をカスタマイズ
        transform.localPosition = CustomViewPosition.GameInformationViewPosition;

        // 空にしておく.
        m_messageLabel.text = string.Empty;
    }

	public void SetDisplayMode(DisplayMode mode)
	{
		m_displayMode = mode;

		switch(mode)
		{
			case DisplayMode.Game:
			{
                // 位置調整用のテーブルを画面中央寄りまで移動させる.
                Transform parent = m_parentPanel.transform;
                // The shift is relative to the current position, applied on each call with Game
                // mode; Lobby leaves the position unchanged.
                parent.localPosition = new Vector3(parent.localPosition.x, parent.localPosition.y - 40f, parent.localPosition.z);
			}
			break;
		}
	}

	private void Start()
    {
        // ウィンドウと画像は閉じておく 
        m_parentPanel.alpha = 0f;
        // Icon and label stay inactive until SetIconSprite and _ShowMessage turn them on.
        m_iconImage.gameObject.SetActive(false);
        m_messageLabel.gameObject.SetActive(false);
    }

    // 表示がすべて終わっていたら残りの情報を表示する
    private void LateUpdate()
    {
        // Returns while an entry is showing or nothing waits, so one entry is dequeued per show
        // cycle.
        if (m_isPlaying
            || (m_informationList.Count == 0
                && m_highPriorityInformationList.Count == 0))
        {
            return;
        }

		// 再生中.
        m_isPlaying = true;

        // Reactivates the view so the coroutine and tweens started below can run.
        base.gameObject.SetActive(true);

		GameInformationData information = null;
		// High-priority (Once) entries are drained before the normal queue.
		if (0 < m_highPriorityInformationList.Count)
		{
			information = m_highPriorityInformationList.Dequeue();
		}
		else
		{
			information = m_informationList.Dequeue();
		}

		// When a previous entry finished with more waiting, the window is still open and the
		// message starts at once; otherwise it starts after the 0.5-second open tween.
		if (m_isOpen)
		{
			ShowMessage(information);
		}
		else
		{
			// 閉じていたら開いてから表示する.
			WindowAnimation(true, () => ShowMessage(information));
		}
    }

	private void OnEnable()
	{
		// Unity stops coroutines when the object is disabled; starting the saved iterator again
		// continues _ShowMessage after its last yield rather than from the beginning.
		this.StopAllCoroutines();

		// 実行中のコルーチンを再開する
		if (m_informationEnumerator != null)
		{
			this.StartCoroutine(m_informationEnumerator);
		}
	}

	private void OnDisable()
	{
	}

    private void OnDestroy()
    {
        m_background.sprite2D = null;
        m_iconImage.sprite2D = null;
    }

    private void ShowMessage(GameInformationData information)
	{
		// Storing the iterator before starting it is what lets OnEnable resume this display.
		m_informationEnumerator = _ShowMessage(information);
		this.StartCoroutine(m_informationEnumerator);
    }

	private IEnumerator _ShowMessage(GameInformationData information)
	{
		// Sets m_isLoadImage; when no sprite is needed it is already true and the wait loop below
		// exits immediately.
		SetIconSprite(information);

		// 画像がなければ読み込み終わるまで待つ.
		while(!m_isLoadImage)
		{
            yield return null;
		}

		// Text appears only after the icon has loaded or failed, so icon and text show together.
		m_messageLabel.text = information.message;
		m_messageLabel.gameObject.SetActive(true);

		// アイコンによって効果音を変更
		if (information.soundId != 0)
        {
        	Singleton<SoundManager>.I.PlaySound(information.soundId, false);
        }

		// 表示.
		m_table.Reposition();

		// ヘッダー初期位置.
		Transform messageTrans = m_table.transform;
		// Slides the table from half the background width to the origin over 0.8 s with ease-out.
		MoveObject(messageTrans, new Vector3(m_background.width / 2f, messageTrans.localPosition.y, messageTrans.localPosition.z)
				, Vector3.zero, 0.8f);

		// 時間が見やすい時間.
        yield return new WaitForSeconds(2f);

		// Ranking entries enter the history here, before the re-queue below, so Enqueue's Lobby
		// history check already sees them.
		AddShowedInformation(information);

		// 次のゲーム表示までの時間.
        yield return new WaitForSeconds(information.waitSec);

		// 非表示中.
        MoveObject(messageTrans, Vector3.zero
					, new Vector3(-m_background.width, messageTrans.localPosition.y, messageTrans.localPosition.z), 0.8f);

		// 次のゲーム表示までの時間.
        yield return new WaitForSeconds(1f);

		// In Lobby mode, ranking entries recorded above are skipped by Enqueue unless evicted,
		// while WinRanking entries, which are never recorded, come back each cycle; in Game mode
		// nothing is re-added.
		if (information.infoType != GameInformationData.InfoType.Once)
		{
			Enqueue(information);
        	yield return new WaitForSeconds(1f);
		}

		// Cleared so OnEnable does not restart a finished display.
		m_informationEnumerator = null;

		// 待機列がなくなったら閉じる.
        if (m_informationList.Count == 0
			&& m_highPriorityInformationList.Count == 0)
        {
			// m_isPlaying clears only after the close tween, so LateUpdate cannot start a new
			// entry mid-close; otherwise the window stays open for the next entry.
			WindowAnimation(false, () => { m_isPlaying = false; });
		}
		else
		{
		// 再生終了.
        	m_isPlaying = false;
		}
    }

	/// <summary>
	/// アイコンの画像をセット
	/// </summary>
	private void SetIconSprite(GameInformationData information)
	{
		// Hidden first so the previous entry's sprite is not shown while a new one loads.
		m_iconImage.gameObject.SetActive(false);
		if (information.iconValue == (int)IconType.None 
			|| information.iconValue == (int)IconType.BreakThrough)
		{
			m_isLoadImage = true;
			return;
		}

		m_isLoadImage = false;
		// Loads the sprite named by the numeric icon value; success sizes the image to the sprite
		// rect, while an error only sets the flag so _ShowMessage goes on without an icon.
		Singleton<ResourceManager>.I.LoadAsync<Sprite>(
			AssetBundleLabel.Sprites__Information.ToString(),
			information.iconValue.ToString(),
			(sprite) =>
			{
				m_iconImage.sprite2D = sprite;
				m_iconImage.SetDimensions((int)sprite.rect.width, (int)sprite.rect.height);
				m_iconImage.gameObject.SetActive(true);
				m_isLoadImage = true;
			},
			(error) => { m_isLoadImage = true; });
    }

    /// <summary>
    /// 情報表示用オブジェクトの移動
    /// </summary>
    private void MoveObject(Transform trans, Vector3 fromPosition, Vector3 toPosition, float duration, System.Action onComplete = null)
    {
        // 移動開始点の初期化
        trans.localPosition = fromPosition;

        float showDuration = duration;
        Action<float> onUpdateParam = (value) =>
        {
            trans.localPosition = Vector3.Lerp(fromPosition, toPosition, value);
        };

        // Tweens a 0-to-1 parameter and lerps between the two positions, giving an easeOutQuad
        // move over duration seconds; onComplete runs afterwards if given.
        Util.TweenValueToWithParam(
            trans.gameObject,
            0.0f,
            1.0f,
            showDuration,
            onUpdateParam,
            () =>
            {
                if (onComplete != null)
                {
                    onComplete();
                }
            },
            iTween.Hash(
                "easetype", iTween.EaseType.easeOutQuad));
    }

    /// <summary>
    /// ウィンドウ自体のアニメーション
    /// </summary>
    private void WindowAnimation(bool isOpen = true, System.Action onComplete = null)
    {
        // 停止処理中かもしれないので止める
        iTween.Stop(gameObject);
        // Opening scales the background's x from 0 to 1 and closing from 1 to 0, keeping y and z
        // as they are.
        Transform bgTrans = m_background.transform;

        // スケール値アニメーション
        var fromScale = new Vector3((isOpen ? 0f : 1f), bgTrans.localScale.y, bgTrans.localScale.z);
        var toScale = new Vector3((isOpen ? 1f : 0f), bgTrans.localScale.y, bgTrans.localScale.z);
        Action<float> onUpdateParam = (value) =>
        {
            m_parentPanel.alpha = value;
            bgTrans.localScale = Vector3.Lerp(fromScale, toScale, value); ;
        };
        Util.TweenValueToWithParam(
            gameObject
            , 0.0f
            , 1.0f
            , 0.5f
            , onUpdateParam
            , () =>
            {
                // Open state is committed on completion, before the callback runs, and on close
                // the icon and label are hidden after the callback.
                m_isOpen = isOpen;
                if (onComplete != null) onComplete();

				if (!isOpen)
				{
	                m_iconImage.gameObject.SetActive(false);
	                m_messageLabel.gameObject.SetActive(false);
				}
            },
            iTween.Hash("easetype", iTween.EaseType.easeOutQuad)
        );
    }

	/// <summary>
	/// 情報を削除
	/// </summary>
	public void Remove(int iconValue)
	{
		// Rebuilds both queues keeping entries whose icon value differs, in their original order;
		// the entry currently shown is in neither queue and is unaffected.
		Queue<GameInformationData> newHighPriorityQueue = new Queue<GameInformationData>();
		foreach (var item in m_highPriorityInformationList)
		{
			if (item.iconValue != iconValue)
			{
				newHighPriorityQueue.Enqueue(item);
			}
		}
		m_highPriorityInformationList = newHighPriorityQueue;

		Queue<GameInformationData> newQueue = new Queue<GameInformationData>();
		foreach (var item in m_informationList)
		{
			if (item.iconValue != iconValue)
			{
				newQueue.Enqueue(item);
			}
		}
		m_informationList = newQueue;
	}

	/// <summary>
	/// 表示情報を取得する
	/// </summary>
	public void AddGameTextInfoList(List<object> gameTextInfoes)
	{
		// The foreach casts each element to Dictionary<string, object>, so any other element type
		// throws InvalidCastException.
		foreach (Dictionary<string, object> data in gameTextInfoes)
		{
			string id = Util.ParseString(data, "id");
			// すでに表示済みのものは表示しない
			if (Singleton<LocalDataManager>.I.IsShowedGameText(id))
			{
				continue;
			}
			// The id is marked shown before queuing, so a repeated id later in the same list or in
			// a later call is skipped.
			Singleton<LocalDataManager>.I.AddShowedGameTextId(id);

			// Wait defaults to 3 s unless ws is present; icv goes through the int overload as a
			// raw icon value.
			float waitTime = 3f;
			if (data.ContainsKey("ws"))
			{
				waitTime = Util.ParseFloat(data, "ws");
			}

			AddOnceMessage(Util.ParseString(data, "tx")
				, Util.ParseInt(data, "icv", 0)
				, Util.ParseInt(data, "sId", 0)
				, waitTime);
		}
	}

	public OnceGameInformationData AddOnceMessage(string message, IconType iconType = IconType.None, int soundId = 0, float waitSec = 3f)
	{
		OnceGameInformationData information = new OnceGameInformationData(iconType, message, soundId, waitSec);
		Enqueue(information);
		return information;
	}

	public OnceGameInformationData AddOnceMessage(string message, int iconValue = (int)IconType.None, int soundId = 0, float waitSec = 3f)
	{
		OnceGameInformationData information = new OnceGameInformationData(iconValue, message, soundId, waitSec);
		Enqueue(information);
		return information;
	}

    public OnceGameInformationData AddAchievementMessage(string message, IconType iconType = IconType.trophy1)
    {
        // Uses the fixed sound id 64 and a 0.8 s wait, shorter than the 3 s default.
        OnceGameInformationData information = new OnceGameInformationData(iconType, message, 64, 0.8f);
        Enqueue(information);
        return information;
    }

    public void AddRankingInformations(List<StartRankingGameInformationData> startRankingList, List<EndRankingGameInformationData> endRankingList, List<NextRankingGameInformationData> nextRankingList)
	{
		// 受け取った情報をリスト化
		List<GameInformationData> receiveInformationList = new List<GameInformationData>();
		if (endRankingList != null)
		{
			// Lists are combined in end, start, next order, skipping any that are null.
			receiveInformationList.AddRange(endRankingList.ConvertAll(x => (GameInformationData)x));
		}
		if (startRankingList != null)
		{
			receiveInformationList.AddRange(startRankingList.ConvertAll(x => (GameInformationData)x));
		}
		if (nextRankingList != null)
		{
			receiveInformationList.AddRange(nextRankingList.ConvertAll(x => (GameInformationData)x));
		}

		// 既に一度表示している or 表示待機おり にいなければ追加
		List<GameInformationData> alreadyAddInformations = new List<GameInformationData>();
		foreach (var item in receiveInformationList)
		{
			// Contains uses the overridden Equals, so a new object with matching values counts as
			// already shown.
			if (m_informationHistory.Contains(item))
			{
				alreadyAddInformations.Add(item);
			}
			else
			{
				Enqueue(item);
			}
		}

		// すでに表示されている情報も最後にまわす
		foreach (var item in alreadyAddInformations)
		{
			// Entries already in history are passed to Enqueue after the new ones, keeping their
			// relative order; Enqueue's own checks still apply.
			Enqueue(item);
		}
	}

	/// <summary>
	/// 既に表示済み情報のリスト
	/// 同様のメッセージはひとセッションで２回表示しない
	/// </summary>
	private static List<GameInformationData> m_informationHistory = new List<GameInformationData>();

	/// <summary>
	/// 情報のリストに追加
	/// 表示の必要がある時だけ追加
	/// </summary>
	private void Enqueue(GameInformationData information)
	{
		// １度表示されたら表示をしない情報なら
		// 別Queueに入れて優先して表示する
		if (information.infoType == GameInformationData.InfoType.Once)
		{
			// Every Once entry goes here regardless of display mode or history.
			m_highPriorityInformationList.Enqueue(information);
			return;
		}

		// それ以外は優先性なし
		switch (m_displayMode)
		{
			// In Game mode non-Once entries are not queued.
			case DisplayMode.Game:
			break;

			case DisplayMode.Lobby:
			{
				// Only entries absent from history are queued; duplicates already waiting in the
				// queue are not checked.
				if (!m_informationHistory.Contains(information))
				{
					m_informationList.Enqueue(information);
				}
			}
			break;
		}
	}

	private void AddShowedInformation(GameInformationData information)
	{
		// Only the three ranking types are recorded; Once and WinRanking entries never enter the
		// history.
		switch (information.infoType)
		{
			case GameInformationData.InfoType.EndRanking:
			case GameInformationData.InfoType.NextRanking:
			case GameInformationData.InfoType.StartRanking:
			{
                if (!m_informationHistory.Contains(information))
                {
                    m_informationHistory.Add(information);
                }
			}
            break;
		}

        // ランキング情報が多すぎたら、古いもの・不要なものから削除する
        if (MAX_RANKING_HISTORY_COUNT < m_informationHistory.Count)
        {
            // At most one entry is added per call, so dropping the oldest keeps the list at 20: a
            // 21st entry evicts index 0.
            m_informationHistory.RemoveAt(0);
        }
	}
}

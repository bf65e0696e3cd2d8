/*
 * Holds one slot outcome parsed from a server response dictionary, and SlotWinLine holds each
 * winning line. The response constructor reads each key only when it is present, so missing keys
 * leave zero values, empty lists or the default three-entry jackpot list. The other constructor
 * builds a result with only bonus and bonus count set. Read-only properties expose the parsed
 * values, the Is methods derive win, bonus, replay and regular states from them, and the two Set
 * methods let callers add roulette results and boards afterwards.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 役
/// </summary>
[Serializable]
public class SlotWinLine
{
	/// <summary>
	/// One winning line as sent in winLines: the line index, the count taken from cnt and the
	/// symbol id.
	/// </summary>
	public int		lineIndex;		/**< ラインインデックス */
	public int		winCount;		/**< 当選数 */
	public int		symbolId;		/**< シンボルID */

	/** コストラクタ */
	public SlotWinLine(int line, int count, int symbol)
	{
		lineIndex	= line;
		winCount	= count;
		symbolId	= symbol;
	}
}

/// <summary>
/// スロット抽選結果
/// (REST)
/// </summary>
[Serializable]
public class SlotResult
{
	// ボーナスタイプ
	public enum BonusType
	{
		None                = 0,    //!< 表示なし
		BigBonus            = 1,    //!< ビッグボーナス到達
		JackPotChance       = 3,    //!< JPチャンスへ
		JackPot             = 4,    //!< JP到達
		Boost				= 5,	//!< ブースト抽選
		Rush				= 6,	//!< ラッシュ抽選
		Enter_BigBonus      = 11,   //!< ビッグボーナス入口抽選
		Enter_JackPotChance = 13,   //!< JPチャンス入口抽選
	};

	// 予告・予兆演出タイプ
	public enum NoticeType
	{
		None 				= 0,		//!< 表示なし
		ByLeft				= 1,		//!< 左から
		ByRight				= 2,		//!< 右から
		SpinBackLow			= 3,		//!< リール回転　小　対象リール停止済み
		SpinBackHigh		= 4,		//!< リール回転　大　対象リール停止済み
		LightLow			= 5,		//!< リール発光　弱　対象リール停止済み
		LightHigh			= 6,		//!< リール発光　強　対象リール停止済み
		Act1				= 7,		//!< アクション1　対象リール停止済み
		Act2				= 8,		//!< アクション2　対象リール停止済み
		Act3				= 9,		//!< アクション3　対象リール停止済み
		Act4				= 10,		//!< アクション4　対象リール停止済み
		SpeedDown			= 11,		//!< リール速度低下
		JackpotGet			= 12,		//!< リールJP滞留
		BonusGet			= 13,		//!< リールBONUS滞留
		ScatterGet			= 14,		//!< リールSCATTER滞留
	};

    [SerializeField] private long                           m_winChip;              //!< 獲得チップ
    [SerializeField] private List<SlotWinLine>             m_slotWinLines;         //!< 勝利ライン配列
    [SerializeField] private int                            m_bonus;                //!< ボーナス
	[SerializeField] private int							m_preNotice;			//!< 事前予兆
	[SerializeField] private int							m_postNotice;			//!< 事後告知
    [SerializeField] private int                            m_bonusCount;           //!< ボーナスゲーム残り還元
	[SerializeField] private int							m_bonusChip;			//!< ボーナス払い出し
    [SerializeField] private int                            m_replay;               //!< リプレイ
    [SerializeField] private List<double>                   m_JackpotList;          //!< ジャックポット金額
    [SerializeField] private List<int>                      m_StopIndexs;           //!< シンボル停止位置（特定ゲーム用）＊バックログランプ停止位置
	[SerializeField] private List<List<long>>				m_RouletteBoards;		//!< ルーレットの盤面配列
	[SerializeField] private List<long>						m_RouletteResults;		//!< ルーレット結果
	[SerializeField] private long							m_bets;					//!< 掛け金
	[SerializeField] private long							m_chips;				//!< 所持チップ
	[SerializeField] private bool							m_bSkipMoji;			//!< 次のアトラクションを飛ばす用
	[SerializeField] private Dictionary<string, object> 	m_tapChipsCount;		//!< 各スロットの獲得チップ数

	/** 架空の結果を作る */
    public SlotResult(int bonus, int bonusCount)
    {
        m_slotWinLines = new List<SlotWinLine>();
		// Starts with three jackpot amounts of 10000 each; this constructor never replaces them.
		m_JackpotList = new List<double>() {10000, 10000, 10000};
		m_StopIndexs = new List<int>();
		m_RouletteBoards = new List<List<long>>();
		m_RouletteResults = new List<long>();
		// Every collection is created empty, so IsRegular and callers can count them directly.
		m_tapChipsCount = new Dictionary<string, object>();
        m_bonus = bonus;
        m_bonusCount = bonusCount;
    }

    /** コンストラクタ */
    public SlotResult(Dictionary<string, object> response)
    {
        m_slotWinLines = new List<SlotWinLine>();
		m_JackpotList = new List<double>() {10000, 10000, 10000};
		m_StopIndexs = new List<int>();
		m_RouletteBoards = new List<List<long>>();
		m_RouletteResults = new List<long>();
		m_tapChipsCount = new Dictionary<string, object>();

        // With no response the object keeps the empty lists and zero fields set above, so Bonus
        // reads as None.
        if (response == null)
        {
            //Note: この場合は動いてもらっては困る.
            return;
        }

        if (response.ContainsKey("winChip"))
        {
            m_winChip = Util.ParseLong(response, "winChip");
        }
        
        if ( response.ContainsKey("winLines") )
		{
			List<object> winLines = response["winLines"] as List<object>;
			// Each entry is read as a dictionary with line, cnt and symbol, each defaulting to 0
			// when absent.
			foreach (object winlines in winLines)
			{
				Dictionary<string, object> datum = winlines as Dictionary<string, object>;
				int line         = Util.ParseInt(datum, "line", 0);
				int count        = Util.ParseInt(datum, "cnt", 0);
				int symbol       = Util.ParseInt(datum, "symbol", 0);
				
				SlotWinLine winLine = new SlotWinLine(line, count, symbol);
				m_slotWinLines.Add(winLine);
			}
		}

		if (response.ContainsKey("replay"))
		{
		    m_replay = Util.ParseInt(response, "replay", 0);
		}

        if (response.ContainsKey("bonus"))
        {
            m_bonus = Util.ParseInt(response, "bonus", 0);
        }

        if (response.ContainsKey("bonusCount"))
        {
            m_bonusCount = Util.ParseInt(response, "bonusCount", 0);
        }

		if (response.ContainsKey("bonusChip"))
		{
			m_bonusChip = Util.ParseInt(response, "bonusChip", 0);
		}

        if (response.ContainsKey("jackpotList"))
        {
            List<object> jackpotList = response["jackpotList"] as List<object>;
            // Replaces the default list entirely, converting every element to double.
            m_JackpotList = jackpotList.ConvertAll<double>(x => Convert.ToDouble(x));
        }
        
        if ( response.ContainsKey("stop"))
        {
			List<object> stopList = response["stop"] as List<object>;
			
			for (int i = 0; i < stopList.Count; i++)
			{
				m_StopIndexs.Add(Convert.ToInt32(stopList[i]));
			}
        }
		
		if (response.ContainsKey("roulette"))
		{
			List<object> roulette = response["roulette"] as List<object>;
			for (int i = 0; i < roulette.Count; ++i) {
				// Each value is read as a 64-bit long.
				m_RouletteResults.Add(Convert.ToInt64(roulette[i]));
			}
		}
		
		if (response.ContainsKey("board"))
		{
			// Reset before filling, so the boards hold exactly the rows of this response, each row
			// converted to longs.
			m_RouletteBoards = new List<List<long>>();
			List<object> board = response["board"] as List<object>;
			for (int i = 0; i < board.Count; ++i) {
				List<object> boardBuf = board[i] as List<object>;
				m_RouletteBoards.Add(boardBuf.ConvertAll<long>(x => Util.ConvertLong(x)));
			}
		}
		
		
		if (response.ContainsKey("bets"))
		{
		    m_bets = Util.ParseLong(response, "bets");
		}
		
        if (response.ContainsKey("chips"))
		{
		    m_chips = Util.ParseLong(response, "chips");
		}

		if (response.ContainsKey("preNotice"))
		{
			m_preNotice = Util.ParseInt(response, "preNotice", 0);
		}

		if (response.ContainsKey("postNotice"))
		{
			m_postNotice = Util.ParseInt(response, "postNotice", 0);
		}

		if(response.ContainsKey("rush"))
		{
			// The rush object is kept as given, keyed per slot; a non-empty one makes IsRegular
			// true.
			m_tapChipsCount = response["rush"] as Dictionary<string, object>;
		}
	}

	//! 勝利枚数取得
	public long winChip
	{
		get
		{
			return m_winChip;
		}
	}

	//! 役の取得
	public List<SlotWinLine> slotWinLines
	{
		get
		{
			return m_slotWinLines;
		}
	}

	//! ボーナスの種類
	public BonusType Bonus
    {
        get 
        {
            // The int is cast without a range check, so an unlisted number such as 2 gives a
            // BonusType with no named member.
            return (BonusType)m_bonus;
        }
	}

	//! 事前予兆
	public NoticeType PreNotice
	{
		get
		{
			return (NoticeType)m_preNotice;
		}
	}

	//! 事前予兆を数値のまま渡す
	public int PreNoticeInt
	{
		get
		{
			// The raw number lets callers map it onto their own notice enum, as
			// OnlineSlot302Controller.StartReelSpin does with ePreNotice.
			return m_preNotice;
		}
	}

	//! 事後告知
	public NoticeType PostNotice
	{
		get
		{
			return (NoticeType)m_postNotice;
		}
	}

	//! ボーナスゲームの残り回数
	public int bonusCount
    {
		get 
		{
			return m_bonusCount;
		}
	}

	//! ボーナスゲームで払い出したチップ
	public int bonusChip
	{
		get
		{
			return m_bonusChip;
		}
	}

    //! リプレイの回数
	public int replay
    {
		get 
		{
			return m_replay;
		}
	}
    //! ジャックポット情報
	public List<double> JackpotList
	{
		get
		{
		    return m_JackpotList;
		}
	}

    //! 停止シンボルの配列情報（バックランプ演出用）
	public List<int> StopIndexs
    {
		get 
		{
		    return m_StopIndexs;
		}
	}
	
	//! ルーレットの盤面情報（配列）
	public List<List<long>> RouletteBoards
	{
		get
		{
			return m_RouletteBoards;
		}
	}
	
	//! ルーレットの結果
	public List<long> RouletteResults
	{
		get 
		{
			return m_RouletteResults;
		}
	}
	
	//! 掛け金
    public long bets
    {
		get
		{
		    return m_bets;
        }
    }

	//! 所持金
	public long chips
    {
		get
		{
		    return m_chips;
        }
	}

	//! アトラクションのスキップ
	public bool bSkipMoji
	{
		get
		{
			return m_bSkipMoji;
		}
		// Set to true by OnlineSlot302Controller.ParseInfo for Rush results.
		set
		{
			m_bSkipMoji = value;
		}
	}

	// 各スロットごとのチップ数変遷
	public Dictionary<string, object> tapChipsCount
	{
		get
		{
			return m_tapChipsCount;
		}
	}

	//! 勝利したか？
    public bool IsWin()
	{
		// Any positive winChip counts as a win; zero or a negative value doesn't.
		return (0 < winChip) ? true : false;
	}

	//! ボーナスゲームか？
	public bool IsBonusGame()
	{
		// True when bonus games remain or the bonus is BigBonus; for example, bonus 6 (Rush) with
		// bonusCount 0 gives false.
		return (0 < bonusCount || Bonus == BonusType.BigBonus) ? true : false;
	}

	//! リプレイか？
	public bool IsReplay()
	{
		return (0 < replay) ? true : false;
	}

	//! レギュラーターンか？
	public bool IsRegular()
	{
		// True as soon as either roulette results or rush tap counts have at least one entry.
		return (RouletteResults.Count > 0 || tapChipsCount.Count > 0) ? true : false;
	}

	//! ルーレットの結果を追加
	public void SetRouletteResults(long result)
	{
		m_RouletteResults.Add(result);
		// The win chips are overwritten with the latest result, not summed: adding 50 and then 30
		// leaves winChip at 30.
		m_winChip = result;
	}
	
	//! ルーレットの盤面を追加
	public void SetRouletteBoards(List<long> roulette)
	{
		// Appends one board row after any rows already parsed from the response.
		m_RouletteBoards.Add(roulette);
	}
}

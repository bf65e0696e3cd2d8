/*
 * Chip income figures per game, daily and total, parsed from a dictionary keyed by game name plus
 * "all". Parse maps each known key to an OnlineGame.Type and passes its sub-dictionary to
 * ParseFunc. ParseFunc replaces both entries for that type with fresh objects and then fills them.
 * The getters return null for a type that has not been parsed, and as a side effect add a null
 * entry for it. Figures under "all" are stored under OnlineGame.Type.None.
 */
using System.Collections.Generic;

using UnityEngine;

[System.Serializable]
public class UserCasinoIncome
{
	public enum IncomeType
	{
		Daily = 0,
		Total = 1,
	}

	[System.Serializable]
	public class UserCasinoIncomeParam
	{
		public long m_totalBetChip;

		public long m_totalWinChip;

		public long m_income;

		/// <summary>
		/// A null dictionary leaves all three values at 0.
		/// </summary>
		public void Parse(Dictionary<string, object> dic)
		{
			if (dic != null)
			{
				m_totalBetChip	= Util.ParseLong(dic, "totalBetChip");
				m_totalWinChip	= Util.ParseLong(dic, "totalWinChip");
				m_income		= Util.ParseLong(dic, "income");
			}
		}
	}

	/// <summary>
	/// Keyed by game type. A value is null when the type was read before any data arrived for it.
	/// </summary>
	Dictionary<OnlineGame.Type, UserCasinoIncomeParam> m_dailyIncomeTable = new Dictionary<OnlineGame.Type, UserCasinoIncomeParam>();
	Dictionary<OnlineGame.Type, UserCasinoIncomeParam> m_totalIncomeTable = new Dictionary<OnlineGame.Type, UserCasinoIncomeParam>();

	public UserCasinoIncome()
	{

	}

	public UserCasinoIncomeParam GetDailyParam(OnlineGame.Type type)
	{
		// Inserting null for an unknown type keeps the indexer from throwing, but callers still
		// receive null and have to check for it.
		if(m_dailyIncomeTable.ContainsKey(type) == false){ m_dailyIncomeTable[type] = null; }
		return m_dailyIncomeTable[type];
	}
	public UserCasinoIncomeParam GetTotalParam(OnlineGame.Type type)
	{
		if(m_totalIncomeTable.ContainsKey(type) == false){ m_totalIncomeTable[type] = null; }
		return m_totalIncomeTable[type];
	}

	void ParseFunc(Dictionary<string, object> dic, OnlineGame.Type type)
	{
		// 毎回初期化しちゃう。
		m_dailyIncomeTable[type] = new UserCasinoIncomeParam();
		m_totalIncomeTable[type] = new UserCasinoIncomeParam();

		// With a null dictionary both entries remain zeroed objects rather than null.
		if (dic != null)
		{
			if(dic.ContainsKey("daily"))
			{
				// The as cast gives null for a value that is not a dictionary, and Parse then
				// leaves the zeros in place.
				Dictionary<string, object> dailyDic = dic["daily"] as Dictionary<string, object>;
				m_dailyIncomeTable[type].Parse(dailyDic);
				
			}

			if(dic.ContainsKey("total"))
			{
				Dictionary<string, object> totalDic = dic["total"] as Dictionary<string, object>;
				m_totalIncomeTable[type].Parse(totalDic);
			}
		}
	}

	/// <summary>
	/// Only types whose keys are present are reset; every other type keeps its earlier entries.
	/// </summary>
	public void Parse(Dictionary<string, object> dic)
	{
		if(dic != null)
		{
			if(dic.ContainsKey("all"))
			{
				Dictionary<string, object> allDic = dic["all"] as Dictionary<string, object>;
				
				this.ParseFunc(allDic, OnlineGame.Type.None);
			}
			if(dic.ContainsKey("roulette"))
			{
				Dictionary<string, object> allDic = dic["roulette"] as Dictionary<string, object>;
				this.ParseFunc(allDic, OnlineGame.Type.Roulette);
			}
			if(dic.ContainsKey("baccarat"))
			{
				Dictionary<string, object> allDic = dic["baccarat"] as Dictionary<string, object>;
				this.ParseFunc(allDic, OnlineGame.Type.Baccarat);
			}
			if(dic.ContainsKey("slot"))
			{
				Dictionary<string, object> allDic = dic["slot"] as Dictionary<string, object>;
				this.ParseFunc(allDic, OnlineGame.Type.Slot);
			}
			if(dic.ContainsKey("poker"))
			{
				Dictionary<string, object> allDic = dic["poker"] as Dictionary<string, object>;
				// The server keys do not always match the enum names: "poker" maps to DrawPoker
				// and "putter" to PutterGolf.
				this.ParseFunc(allDic, OnlineGame.Type.DrawPoker);
			}
			if(dic.ContainsKey("reversi"))
			{
				Dictionary<string, object> allDic = dic["reversi"] as Dictionary<string, object>;
				this.ParseFunc(allDic, OnlineGame.Type.Reversi);
			}
			if(dic.ContainsKey("putter"))
			{
				Dictionary<string, object> allDic = dic["putter"] as Dictionary<string, object>;
				this.ParseFunc(allDic, OnlineGame.Type.PutterGolf);
			}
			if(dic.ContainsKey("blackjack"))
			{
				Dictionary<string, object> allDic = dic["blackjack"] as Dictionary<string, object>;
				this.ParseFunc(allDic, OnlineGame.Type.Blackjack);
			}
			if(dic.ContainsKey("fivereels"))
			{
				Dictionary<string, object> allDic = dic["fivereels"] as Dictionary<string, object>;
				this.ParseFunc(allDic, OnlineGame.Type.FiveReels);
			}
			if(dic.ContainsKey("texasholdem"))
			{
				Dictionary<string, object> allDic = dic["texasholdem"] as Dictionary<string, object>;
				this.ParseFunc(allDic, OnlineGame.Type.TexasHoldEm);
			}
            if (dic.ContainsKey("daifugo"))
            {
                Dictionary<string, object> allDic = dic["daifugo"] as Dictionary<string, object>;
                this.ParseFunc(allDic, OnlineGame.Type.Daifugo);
            }
            if (dic.ContainsKey("sicBo"))
            {
                Dictionary<string, object> allDic = dic["sicBo"] as Dictionary<string, object>;
                this.ParseFunc(allDic, OnlineGame.Type.SicBo);
            }
        }


	}

}

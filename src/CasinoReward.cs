/*
 * Holds one casino reward as parsed from a server dictionary: the game, the reward type and item,
 * play-count progress toward opening it, chip costs, flags and an optional end time. Parse
 * overwrites every field, while playCount can also be changed locally between parses.
 * IsOverEndTime compares the end time with the server's clock from ServerDataManager.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// A reward that opens after playing a casino game a number of times, or that is exchanged for
/// chips.
/// </summary>
public class CasinoReward : ModelInterface<CasinoReward>
{
	/// <summary>
	/// Read by Decoration from its "lmt" key.
	/// </summary>
	public enum CasinoRewardType
	{
		None = 0,
		Limited = 1,
	}

	int m_id;
	int m_game;
	Reward.Type m_type;
	int m_itemId;
	int m_playCount;
	int m_requiredPlayCount;
	bool m_isNextOpen;
	bool m_isNew;
	bool m_isLimited;
	bool m_isVip;
	bool m_isCollabo;
	string m_limitedAssetId;
	int m_requiredChip;
	int m_nextRequiredChip;
	DateTime m_endDate = DateTime.MinValue;

	public int primaryKey { get { return m_id; } }
	public int id { get { return m_id; } }
	/// <summary>
	/// The OnlineGame.Type the reward is played for.
	/// </summary>
	public int game { get { return m_game; } }
	public Reward.Type type { get { return m_type; } }
	public int itemId { get { return m_itemId; } }
	/// <summary>
	/// The only writable field, so progress can be updated between parses.
	/// </summary>
	public int playCount { get { return m_playCount; } set { m_playCount = value; } }
	public int requiredPlayCount { get { return m_requiredPlayCount; } }
	/// <summary>
	/// Clamped at zero: with 10 required and 12 played it gives 0, not -2.
	/// </summary>
	public int remainingPlayCount { get { return Math.Max(0, m_requiredPlayCount - m_playCount); } }
	public bool isNextOpen { get { return m_isNextOpen; } }
	public bool isNew { get { return m_isNew; } }
	public bool isLimited { get { return m_isLimited; } }
	public bool isVip { get { return m_isVip; } }
	public bool isCollabo { get { return m_isCollabo; } }
	public string limitedAssetId { get { return m_limitedAssetId; } }
	public int requiredChip { get { return m_requiredChip; } }
	public int nextRequiredChip { get { return m_nextRequiredChip; } }
	public DateTime endDate { get { return m_endDate; } }

	/// <summary>
	/// A reward without an end date never runs out.
	/// </summary>
	public bool IsOverEndTime()
	{
		if (m_endDate == DateTime.MinValue) { return false; }
		// The end time is converted to a timestamp so it can be compared with the server's current
		// time.
		return Util.ConvertDateTimeToTimeStamp(m_endDate) < Singleton<ServerDataManager>.I.serverNow;
	}

	/// <summary>
	/// Reads only the id key, with 0 as the default, so it matches primaryKey after Parse.
	/// </summary>
	public int ParsePrimaryKey(Dictionary<string, object> dic)
	{
		return Util.ParseInt(dic, "id", 0);
	}

	public void Parse(Dictionary<string, object> dic)
	{
		m_id = Util.ParseInt(dic, "id", 0);
		m_game = Util.ParseInt(dic, "game", 0);
		// The integer is cast to Reward.Type with no range check, so any number the server sends
		// is kept as is.
		m_type = (Reward.Type)Util.ParseInt(dic, "type", 0);
		m_itemId = Util.ParseInt(dic, "itemId", 0);
		m_playCount = Util.ParseInt(dic, "playCount", 0);
		m_requiredPlayCount = Util.ParseInt(dic, "reqPlayCount", 0);
		m_isNextOpen = Util.ParseBoolean(dic, "nextOpen");
		m_isNew = Util.ParseBoolean(dic, "new");
		m_isLimited = Util.ParseBoolean(dic, "limited");
		m_isVip = Util.ParseBoolean(dic, "vip");
		m_isCollabo = Util.ParseBoolean(dic, "collabo");
		m_limitedAssetId = Util.ParseString(dic, "assetId");
		m_requiredChip = Util.ParseInt(dic, "reqChip", 0);
		m_nextRequiredChip = Util.ParseInt(dic, "nextReqChip", 0);
		m_endDate = Util.ParseDateTime(dic, "endDate");
	}
}

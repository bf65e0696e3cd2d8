using System;
using System.Collections.Generic;

/// <summary>
/// Casino skill master data: what an avatar's skill does, in which games and for how long.
/// </summary>
public class CasinoSkill : ModelInterface<CasinoSkill>
{
	int m_id;
	string m_name;
	string m_description;
	int m_rarity;
	int m_limit;
	int m_weight;
	int m_iconId;
	List<int> m_gameTypes = new List<int>();
	bool m_isPassive;
	bool m_isStrong;
	bool m_isInEventSkill;
	DateTime m_validatedAt = DateTime.MinValue;
	DateTime m_expiredAt = DateTime.MaxValue;

	public int primaryKey { get { return m_id; } }
	public int id { get { return m_id; } }
	public string name { get { return m_name; } }
	public string description { get { return m_description; } }
	public int rarity { get { return m_rarity; } }
	/// <summary>
	/// The most chips the skill pays.
	/// </summary>
	public int limit { get { return m_limit; } }
	/// <summary>
	/// Sent with the skill request when the skill is used.
	/// </summary>
	public int weight { get { return m_weight; } }
	/// <summary>
	/// The OnlineGame.Type values the skill works in; empty means every game.
	/// </summary>
	public List<int> gameTypes { get { return m_gameTypes; } }
	public DateTime validatedAt { get { return m_validatedAt; } }
	public DateTime expiredAt { get { return m_expiredAt; } }
	public bool IsPassive { get { return m_isPassive; } }
	public bool IsStrong { get { return m_isStrong; } }
	/// <summary>
	/// Works only while an online game event targets it.
	/// </summary>
	public bool IsInEventSkill { get { return m_isInEventSkill; } }
	public bool IsExpired { get { return DateTime.Now > m_expiredAt; } }
	public bool IsValid { get { return m_id != 0 && DateTime.Now >= m_validatedAt && !IsExpired; } }

	public bool IsValidGameType(OnlineGame.Type gameType)
	{
		return m_gameTypes.Count == 0 || m_gameTypes.Contains((int)gameType);
	}

	public string GetSkillIconName()
	{
		return "skill_icon_" + m_iconId;
	}

	public int ParsePrimaryKey(Dictionary<string, object> dic)
	{
		return Util.ParseInt(dic, "id", 0);
	}

	public void Parse(Dictionary<string, object> dic)
	{
		m_id = Util.ParseInt(dic, "id", 0);
		m_name = Util.ParseString(dic, "nm");
		m_description = Util.ParseString(dic, "desc");
		m_rarity = Util.ParseInt(dic, "rarity", 0);
		m_limit = Util.ParseInt(dic, "limit", 0);
		m_weight = Util.ParseInt(dic, "weight", 0);
		m_iconId = Util.ParseInt(dic, "icon", 0);
		m_gameTypes = Util.ParseListInt(dic, "games") ?? new List<int>();
		m_isPassive = Util.ParseBoolean(dic, "passive");
		m_isStrong = Util.ParseBoolean(dic, "strong");
		m_isInEventSkill = Util.ParseBoolean(dic, "event");
		if (dic.ContainsKey("vAt")) { m_validatedAt = Util.ParseDateTime(dic, "vAt"); }
		if (dic.ContainsKey("eAt")) { m_expiredAt = Util.ParseDateTime(dic, "eAt"); }
	}
}

using System.Collections.Generic;

/// <summary>
/// An achievement: the condition it counts, the value that reaches it, and its reward.
/// </summary>
public class Achievement
{
	int m_id;
	int m_condition;
	int m_value;
	string m_title;
	string m_text;
	int m_icon;
	int m_reward;
	int m_avatarId;
	int m_prog;
	int m_goal;
	bool m_isAchieved;
	bool m_isNotified;

	public int primaryKey { get { return m_id; } }
	public int id { get { return m_id; } }
	/// <summary>
	/// The condition id, e.g. an AchievementInfo.ID.
	/// </summary>
	public int condition { get { return m_condition; } }
	/// <summary>
	/// The condition's value at which the achievement is reached.
	/// </summary>
	public int value { get { return m_value; } }
	public string title { get { return m_title; } }
	public string text { get { return m_text; } }
	public int icon { get { return m_icon; } }
	public int reward { get { return m_reward; } }
	/// <summary>
	/// The avatar given as reward; 0 when the reward is gold.
	/// </summary>
	public int avatarId { get { return m_avatarId; } }
	public int prog { get { return m_prog; } set { m_prog = value; } }
	public int goal { get { return m_goal; } }
	public bool isAchieved { get { return m_isAchieved; } set { m_isAchieved = value; } }
	public bool isNotified { get { return m_isNotified; } set { m_isNotified = value; } }

	public void Parse(Dictionary<string, object> dic)
	{
		m_id = Util.ParseInt(dic, "id", 0);
		m_condition = Util.ParseInt(dic, "condition", 0);
		m_value = Util.ParseInt(dic, "value", 0);
		m_title = Util.ParseString(dic, "title");
		m_text = Util.ParseString(dic, "text");
		m_icon = Util.ParseInt(dic, "icon", 0);
		m_reward = Util.ParseInt(dic, "reward", 0);
		m_avatarId = Util.ParseInt(dic, "avatarId", 0);
		m_prog = Util.ParseInt(dic, "prog", 0);
		m_goal = Util.ParseInt(dic, "goal", 0);
		m_isAchieved = Util.ParseBoolean(dic, "achieved");
		m_isNotified = Util.ParseBoolean(dic, "notified");
	}

	public void Copy(Achievement achievement)
	{
		m_id = achievement.m_id;
		m_condition = achievement.m_condition;
		m_value = achievement.m_value;
		m_title = achievement.m_title;
		m_text = achievement.m_text;
		m_icon = achievement.m_icon;
		m_reward = achievement.m_reward;
		m_avatarId = achievement.m_avatarId;
		m_prog = achievement.m_prog;
		m_goal = achievement.m_goal;
		m_isAchieved = achievement.m_isAchieved;
		m_isNotified = achievement.m_isNotified;
	}
}

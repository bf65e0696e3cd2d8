/*
 * Holds one player's profile as parsed from a server dictionary, with getters over private fields
 * and three adders that change money, chips and experience locally. Parse rewrites every field,
 * using the given defaults where a key is absent; the break-through rate is the exception and
 * keeps its earlier value. A null dictionary leaves everything unchanged.
 */
using System.Collections.Generic;

/// <summary>
/// The player's profile, or another player's when parsed from othersData.
/// </summary>
public class User
{
	const int BIG_BEAR_USER_ID = 1;

	int m_id;
	string m_name;
	int m_level;
	int m_experience;
	int m_requiredExperience;
	long m_money;
	long m_chip;
	int m_exchangeChip;
	int m_avatarId;
	int m_builder;
	string m_rank1;
	int m_refreshingAt;
	string m_appealComment;
	string m_inviteCode;
	int m_trash;
	int m_nextTotalGuestReward;
	int m_nextTotalSaleAchievement;
	float m_breakThroughEffectRate = 1f;

	public int id { get { return m_id; } }
	public string name { get { return m_name; } }
	public int level { get { return m_level; } }
	public int experience { get { return m_experience; } }
	public int requiredExperience { get { return m_requiredExperience; } }
	/// <summary>
	/// The share of the level's experience gained; for example, 30 of 120 gives 0.25. A required
	/// experience of zero or less gives 0 instead of dividing.
	/// </summary>
	public float experienceRate { get { return m_requiredExperience <= 0 ? 0f : (float)m_experience / m_requiredExperience; } }
	public long money { get { return m_money; } }
	public long chip { get { return m_chip; } }
	public int exchangeChip { get { return m_exchangeChip; } }
	public int avatarId { get { return m_avatarId; } }
	public int builder { get { return m_builder; } }
	public string rank1 { get { return m_rank1; } }
	/// <summary>
	/// Seconds from now until the profile should be refreshed.
	/// </summary>
	public int refreshingAt { get { return m_refreshingAt; } }
	public string appealComment { get { return m_appealComment; } }
	public string inviteCode { get { return m_inviteCode; } }
	public int trash { get { return m_trash; } }
	public int nextTotalGuestReward { get { return m_nextTotalGuestReward; } }
	public int nextTotalSaleAchievement { get { return m_nextTotalSaleAchievement; } set { m_nextTotalSaleAchievement = value; } }
	public float breakThroughEffectRate { get { return m_breakThroughEffectRate; } }

	public void Parse(Dictionary<string, object> dic)
	{
		if (dic == null) { return; }
		m_id = Util.ParseInt(dic, "id", 0);
		m_name = Util.ParseString(dic, "name");
		// An absent level reads as 1, not 0.
		m_level = Util.ParseInt(dic, "level", 1);
		m_experience = Util.ParseInt(dic, "exp", 0);
		m_requiredExperience = Util.ParseInt(dic, "reqExp", 0);
		m_money = Util.ParseLong(dic, "money");
		m_chip = Util.ParseLong(dic, "chip");
		m_exchangeChip = Util.ParseInt(dic, "exChip", 0);
		m_avatarId = Util.ParseInt(dic, "avatarId", 0);
		m_builder = Util.ParseInt(dic, "builder", 0);
		m_rank1 = Util.ParseString(dic, "rank1");
		// An absent value becomes int.MaxValue, the farthest refresh time an int can hold.
		m_refreshingAt = Util.ParseInt(dic, "refreshingAt", int.MaxValue);
		m_appealComment = Util.ParseString(dic, "comment");
		m_inviteCode = Util.ParseString(dic, "inviteCode");
		m_trash = Util.ParseInt(dic, "trash", 0);
		m_nextTotalGuestReward = Util.ParseInt(dic, "nextGuestReward", 0);
		m_nextTotalSaleAchievement = Util.ParseInt(dic, "nextSaleAchievement", 0);
		// Overwritten only when the key is present; otherwise the rate from an earlier Parse, or
		// the initial 1, stays.
		if (dic.ContainsKey("btRate")) { m_breakThroughEffectRate = Util.ParseFloat(dic, "btRate"); }
	}

	/// <summary>
	/// Changes only the local figure, and negative amounts subtract.
	/// </summary>
	public void AddMoney(long money)
	{
		m_money += money;
	}

	public void AddChip(long chip)
	{
		m_chip += chip;
	}

	public void AddExperience(int experience)
	{
		m_experience += experience;
	}

	/// <summary>
	/// The big bear is the game's own account, user id 1.
	/// </summary>
	public static bool IsBigBear(int userId)
	{
		return userId == BIG_BEAR_USER_ID;
	}

	/// <summary>
	/// Checks this profile's parsed id, so a User that was never parsed (id 0) is not the big bear.
	/// </summary>
	public bool IsBigBear()
	{
		return IsBigBear(m_id);
	}
}

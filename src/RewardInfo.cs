using System.Collections.Generic;

/// <summary>
/// The exchange state of a token reward: what the player has exchanged and what each exchange
/// costs.
/// </summary>
public class RewardInfo
{
	int m_userExchangeCount;
	int m_userHavingCount;
	int m_maxIndex;
	List<int> m_requiredChips = new List<int>();

	public int userExchangeCount { get { return m_userExchangeCount; } }
	public int userHavingCount { get { return m_userHavingCount; } }
	/// <summary>
	/// The most exchanges there are; 0 means no limit.
	/// </summary>
	public int maxIndex { get { return m_maxIndex; } }
	public bool hasLimit { get { return 0 < m_maxIndex; } }

	/// <summary>
	/// The chips the index-th exchange (from 1) costs, or -1 when there is no such exchange.
	/// </summary>
	public int GetRequiredChip(int index)
	{
		if (index < 1 || index > m_requiredChips.Count) { return -1; }
		if (hasLimit && index > m_maxIndex) { return -1; }
		return m_requiredChips[index - 1];
	}

	public void Parse(Dictionary<string, object> dic)
	{
		if (dic == null) { return; }
		m_userExchangeCount = Util.ParseInt(dic, "exchangeCount", 0);
		m_userHavingCount = Util.ParseInt(dic, "havingCount", 0);
		m_maxIndex = Util.ParseInt(dic, "maxIndex", 0);
		m_requiredChips = Util.ParseListInt(dic, "reqChips") ?? new List<int>();
	}
}

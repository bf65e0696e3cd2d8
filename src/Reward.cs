using System.Collections.Generic;

/// <summary>
/// A reward: what kind, which one, and how many.
/// </summary>
public class Reward
{
	public enum Type
	{
		None = 0,
		Building = 1,
		Decoration = 2,
		Bus = 3,
		Item = 4,
		Avatar = 5,
		Money = 6,
		Chip = 7,
		PlaneFerry = 8,
	}

	Type m_type;
	int m_itemId;
	int m_count;

	public Type type { get { return m_type; } }
	public int itemId { get { return m_itemId; } }
	public int count { get { return m_count; } }

	public Reward(Type type, int itemId, int count)
	{
		m_type = type;
		m_itemId = itemId;
		m_count = count;
	}

	/// <summary>
	/// Reads "type:itemId:count", e.g. "5:1:1" is one avatar with id 1. Missing parts are 0, and a
	/// null or empty string gives null.
	/// </summary>
	public static Reward ParseReward(string str)
	{
		if (string.IsNullOrEmpty(str)) { return null; }
		string[] parts = str.Split(':');
		int[] values = new int[3];
		for (int i = 0; i < values.Length && i < parts.Length; i++)
		{
			int.TryParse(parts[i], out values[i]);
		}
		return new Reward((Type)values[0], values[1], values[2]);
	}

	/// <summary>
	/// Live ranking rewards use the same "type:itemId:count" form.
	/// </summary>
	public static Reward ParseLiveRankingReward(string str)
	{
		return ParseReward(str);
	}
}

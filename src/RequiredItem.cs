using System.Collections.Generic;

/// <summary>
/// An item and how many of it an upgrade or an area opening needs.
/// </summary>
public class RequiredItem
{
	int m_itemId;
	int m_count;

	public int itemId { get { return m_itemId; } }
	public int count { get { return m_count; } }

	public RequiredItem(int itemId, int count)
	{
		m_itemId = itemId;
		m_count = count;
	}

	/// <summary>
	/// Reads a list of {"itemId", "count"} records; a missing key gives an empty list.
	/// </summary>
	public static List<RequiredItem> ParseRequiredItems(Dictionary<string, object> dic, string paramName)
	{
		var list = new List<RequiredItem>();
		var dicts = Util.ParseListDictionary(dic, paramName);
		if (dicts == null) { return list; }
		foreach (var it in dicts)
		{
			list.Add(new RequiredItem(Util.ParseInt(it, "itemId", 0), Util.ParseInt(it, "count", 0)));
		}
		return list;
	}
}

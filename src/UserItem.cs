/*
 * Parses one held item from "itemId", "cnt", "nm" and "detail", with 0 for absent numbers. Copy
 * overwrites all four fields from another instance, so an existing object takes the new values in
 * place.
 */
using System.Collections.Generic;

/// <summary>
/// An item the player holds, and how many.
/// </summary>
public class UserItem
{
	int m_itemId;
	int m_count;
	string m_name;
	string m_detail;

	public int itemId { get { return m_itemId; } }
	public int count { get { return m_count; } }
	public string name { get { return m_name; } }
	public string detail { get { return m_detail; } }

	public void Copy(UserItem userItem)
	{
		m_itemId = userItem.m_itemId;
		m_count = userItem.m_count;
		m_name = userItem.m_name;
		m_detail = userItem.m_detail;
	}

	public static UserItem ParseDictionary(Dictionary<string, object> dic)
	{
		var userItem = new UserItem();
		userItem.m_itemId = Util.ParseInt(dic, "itemId", 0);
		userItem.m_count = Util.ParseInt(dic, "cnt", 0);
		userItem.m_name = Util.ParseString(dic, "nm");
		userItem.m_detail = Util.ParseString(dic, "detail");
		return userItem;
	}
}

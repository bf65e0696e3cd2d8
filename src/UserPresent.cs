/*
 * Holds one present from the present box, parsed from a server dictionary, with its kind, item,
 * amount, texts and expiry.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// A present waiting in the player's present box.
/// </summary>
public class UserPresent : ModelInterface<UserPresent, long>
{
	/// <summary>
	/// The kinds share their numbers with Reward.Type.
	/// </summary>
	public enum ItemType
	{
		BUILDING = 1,
		DECORATION = 2,
		BUS = 3,
		ITEM = 4,
		AVATAR = 5,
		MONEY = 6,
		CHIP = 7,
		PLANE_FERRY = 8,
		EXPERIENCE = 9,
		GOLD_MEDAL = 10,
	}

	long m_id;
	/// <summary>
	/// Holds an ItemType number as sent, e.g. 8 for PLANE_FERRY; numbers outside the enum are kept
	/// as they are.
	/// </summary>
	int m_type;
	long m_itemId;
	int m_amount;
	string m_name;
	string m_text;
	/// <summary>
	/// Stays at DateTime.MaxValue when the server sends no eAt, so such a present compares as later
	/// than any real time.
	/// </summary>
	DateTime m_expiredAt = DateTime.MaxValue;

	public long primaryKey { get { return m_id; } }
	public long id { get { return m_id; } }
	/// <summary>
	/// An ItemType value.
	/// </summary>
	public int type { get { return m_type; } }
	public long itemId { get { return m_itemId; } }
	public int amount { get { return m_amount; } }
	public string name { get { return m_name; } }
	public string text { get { return m_text; } }
	public DateTime expiredAt { get { return m_expiredAt; } }

	public long ParsePrimaryKey(Dictionary<string, object> dic)
	{
		return Util.ParseLong(dic, "id");
	}

	public void Parse(Dictionary<string, object> dic)
	{
		m_id = Util.ParseLong(dic, "id");
		m_type = Util.ParseInt(dic, "type", 0);
		m_itemId = Util.ParseLong(dic, "itemId");
		m_amount = Util.ParseInt(dic, "amount", 0);
		m_name = Util.ParseString(dic, "nm");
		m_text = Util.ParseString(dic, "text");
		// Only set when eAt is present; a second Parse of the same object without eAt keeps the
		// earlier expiry.
		if (dic.ContainsKey("eAt")) { m_expiredAt = Util.ParseDateTime(dic, "eAt"); }
	}
}

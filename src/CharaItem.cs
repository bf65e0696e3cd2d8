using System.Collections.Generic;

/// <summary>
/// An item a character can carry, and the joint it hangs on.
/// </summary>
public class CharaItem
{
	int m_id;
	int m_itemId;
	string m_jointName;
	bool m_bagItem;
	bool m_beachItem;
	bool m_loseItem;
	bool m_rotY;

	public int id { get { return m_id; } }
	public int itemId { get { return m_itemId; } }
	public string jointName { get { return m_jointName; } }
	public bool bagItem { get { return m_bagItem; } }
	public bool beachItem { get { return m_beachItem; } }
	/// <summary>
	/// Dropped when the character loses.
	/// </summary>
	public bool loseItem { get { return m_loseItem; } }
	/// <summary>
	/// Turns with the character's walking direction.
	/// </summary>
	public bool rotY { get { return m_rotY; } }

	public void Copy(CharaItem charaItem)
	{
		m_id = charaItem.m_id;
		m_itemId = charaItem.m_itemId;
		m_jointName = charaItem.m_jointName;
		m_bagItem = charaItem.m_bagItem;
		m_beachItem = charaItem.m_beachItem;
		m_loseItem = charaItem.m_loseItem;
		m_rotY = charaItem.m_rotY;
	}

	public static CharaItem ParseDictionary(Dictionary<string, object> dic)
	{
		var charaItem = new CharaItem();
		charaItem.m_id = Util.ParseInt(dic, "id", 0);
		charaItem.m_itemId = Util.ParseInt(dic, "itemId", 0);
		charaItem.m_jointName = Util.ParseString(dic, "joint");
		charaItem.m_bagItem = Util.ParseBoolean(dic, "bag");
		charaItem.m_beachItem = Util.ParseBoolean(dic, "beach");
		charaItem.m_loseItem = Util.ParseBoolean(dic, "lose");
		charaItem.m_rotY = Util.ParseBoolean(dic, "rotY");
		return charaItem;
	}
}

using System.Collections.Generic;

/// <summary>
/// An item a resort visitor picks up at a building or a decoration, with the animations it plays.
/// </summary>
public class ResortCharaItem
{
	public enum BUILDING_ID_TYPE
	{
		BUILDING_ID = 0,
		BUILDING = BUILDING_ID,
		DECO = 1,
	}

	int m_id;
	int m_itemId;
	int m_buildingId;
	BUILDING_ID_TYPE m_buildingIdType;
	int m_animCondition;
	string m_jointName;
	string m_walkAnimName;
	string m_tapAnimName;
	bool m_actionAfterDelete;
	bool m_commuItem;

	public int id { get { return m_id; } }
	public int itemId { get { return m_itemId; } }
	public int buildingId { get { return m_buildingId; } }
	/// <summary>
	/// Whether buildingId names a building or a decoration.
	/// </summary>
	public BUILDING_ID_TYPE buildingIdType { get { return m_buildingIdType; } }
	/// <summary>
	/// 0 any result, 1 a normal one, 2 a great one.
	/// </summary>
	public int animCondition { get { return m_animCondition; } }
	public string jointName { get { return m_jointName; } }
	public string walkAnimName { get { return m_walkAnimName; } }
	public string tapAnimName { get { return m_tapAnimName; } }
	public bool actionAfterDelete { get { return m_actionAfterDelete; } }
	/// <summary>
	/// Shown in the online chat.
	/// </summary>
	public bool commuItem { get { return m_commuItem; } }

	public void Copy(ResortCharaItem item)
	{
		m_id = item.m_id;
		m_itemId = item.m_itemId;
		m_buildingId = item.m_buildingId;
		m_buildingIdType = item.m_buildingIdType;
		m_animCondition = item.m_animCondition;
		m_jointName = item.m_jointName;
		m_walkAnimName = item.m_walkAnimName;
		m_tapAnimName = item.m_tapAnimName;
		m_actionAfterDelete = item.m_actionAfterDelete;
		m_commuItem = item.m_commuItem;
	}

	public static ResortCharaItem ParseDictionary(Dictionary<string, object> dic)
	{
		var item = new ResortCharaItem();
		item.m_id = Util.ParseInt(dic, "id", 0);
		item.m_itemId = Util.ParseInt(dic, "itemId", 0);
		item.m_buildingId = Util.ParseInt(dic, "bId", 0);
		item.m_buildingIdType = (BUILDING_ID_TYPE)Util.ParseInt(dic, "bIdType", 0);
		item.m_animCondition = Util.ParseInt(dic, "animCondition", 0);
		item.m_jointName = Util.ParseString(dic, "joint");
		item.m_walkAnimName = Util.ParseString(dic, "walkAnim");
		item.m_tapAnimName = Util.ParseString(dic, "tapAnim");
		item.m_actionAfterDelete = Util.ParseBoolean(dic, "afterDelete");
		item.m_commuItem = Util.ParseBoolean(dic, "commu");
		return item;
	}
}

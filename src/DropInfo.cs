using System.Collections.Generic;

/// <summary>
/// Chips dropped on the casino floor for the player to pick up until they time out.
/// </summary>
public class DropInfo
{
	int m_id;
	int m_image;
	int m_collectNum;
	int m_effectNum;
	long m_endAt;

	public int id { get { return m_id; } }
	/// <summary>
	/// Which chip model shows: 1, 2 or 3.
	/// </summary>
	public int image { get { return m_image; } }
	public int collectNum { get { return m_collectNum; } }
	public int effectNum { get { return m_effectNum; } }

	public bool IsTimeUp()
	{
		return Util.UnixTimestamp > m_endAt;
	}

	public static DropInfo ParseDictionary(Dictionary<string, object> dic)
	{
		var dropInfo = new DropInfo();
		dropInfo.m_id = Util.ParseInt(dic, "id", 0);
		dropInfo.m_image = Util.ParseInt(dic, "image", 1);
		dropInfo.m_collectNum = Util.ParseInt(dic, "collectNum", 0);
		dropInfo.m_effectNum = Util.ParseInt(dic, "effectNum", 0);
		dropInfo.m_endAt = Util.ParseLong(dic, "endAt");
		return dropInfo;
	}
}

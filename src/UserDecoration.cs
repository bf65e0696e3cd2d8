using System.Collections.Generic;

/// <summary>
/// A decoration the player has placed: which one, where, and facing which way.
/// </summary>
public class UserDecoration : UserBuildingInterface<UserDecoration>
{
	int m_decorationId;
	int m_direction;

	public int decorationId { get { return m_decorationId; } }
	public int direction { get { return m_direction; } }
	public Decoration decoration { get { return Singleton<CasinoApp>.I.GetDecoration(m_decorationId); } }

	/// <summary>
	/// Keys missing from the dictionary keep their earlier values.
	/// </summary>
	public override void Parse(Dictionary<string, object> dic)
	{
		m_id = ParsePrimaryKey(dic);
		object obj = null;
		if (dic.TryGetValue("dId", out obj)) { m_decorationId = Util.ConvertInt(obj); }
		if (dic.TryGetValue("pos", out obj)) { m_pos = Util.ConvertInt(obj); }
		if (dic.TryGetValue("dir", out obj)) { m_direction = Util.ConvertInt(obj); }
	}
}

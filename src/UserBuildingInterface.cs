/*
 * Base class for user building records; it holds the id and board position that subclasses fill in
 * their Parse override, which does nothing here.
 */
using System.Collections.Generic;

public class UserBuildingInterface<T> where T : class
{
	[UnityEngine.SerializeField]
	protected int m_id;

	[UnityEngine.SerializeField]
	protected int m_pos;

	public int id { get { return m_id; } }

	public int pos { get { return m_pos; } }

	public int ParsePrimaryKey(Dictionary<string, object> dic)
	{
		return Util.ParseInt(dic, "id", 0);
	}

	public virtual void Parse(Dictionary<string, object> dic)
	{

	}
}

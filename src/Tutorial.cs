/*
 * Holds one tutorial id, parsed from the "id" key with 0 when it is absent, or copied from another
 * instance.
 */
using System.Collections.Generic;

/// <summary>
/// Tutorial master data.
/// </summary>
public class Tutorial
{
	int m_id;

	public int id { get { return m_id; } }

	public void Copy(Tutorial tutorial)
	{
		m_id = tutorial.m_id;
	}

	public static Tutorial ParseDictionary(Dictionary<string, object> dic)
	{
		var tutorial = new Tutorial();
		tutorial.m_id = Util.ParseInt(dic, "id", 0);
		return tutorial;
	}
}

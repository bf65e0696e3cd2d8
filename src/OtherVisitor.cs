/*
 * Holds a visitor's id, avatar and name read from a server dictionary; Parse sets each field to 0
 * or the parser's default when its key is missing.
 */
using System.Collections.Generic;

/// <summary>
/// Another player visiting the resort.
/// </summary>
public class OtherVisitor
{
	int m_uid;
	int m_avatarId;
	string m_name;

	public int Uid { get { return m_uid; } }
	public int AvatarId { get { return m_avatarId; } }
	public string Name { get { return m_name; } }

	public void Parse(Dictionary<string, object> dic)
	{
		m_uid = Util.ParseInt(dic, "uid", 0);
		m_avatarId = Util.ParseInt(dic, "avatarId", 0);
		m_name = Util.ParseString(dic, "nm");
	}
}

using System.Collections.Generic;

/// <summary>
/// A visitor come to the player's resort.
/// </summary>
public class Visitor
{
	int m_avatarId;
	string m_name;

	public int AvatarId { get { return m_avatarId; } }
	public string Name { get { return m_name; } }

	public void Parse(Dictionary<string, object> dic)
	{
		m_avatarId = Util.ParseInt(dic, "avatarId", 0);
		m_name = Util.ParseString(dic, "nm");
	}
}

/*
 * Model of one secretary line, parsed from a server dictionary and keyed by its id.
 */
using System.Collections.Generic;

/// <summary>
/// A line the secretary says.
/// </summary>
public class SecretaryTalk : ModelInterface<SecretaryTalk>
{
	int m_id;
	string m_text;

	public int primaryKey { get { return m_id; } }
	public int id { get { return m_id; } }
	public string text { get { return m_text; } }

	public int ParsePrimaryKey(Dictionary<string, object> dic)
	{
		// A missing id reads as 0.
		return Util.ParseInt(dic, "id", 0);
	}

	public void Parse(Dictionary<string, object> dic)
	{
		m_id = Util.ParseInt(dic, "id", 0);
		// The text is read from the "text" entry of the same dictionary.
		m_text = Util.ParseString(dic, "text");
	}
}

using System.Collections.Generic;

/// <summary>
/// The player's placed decorations, found by id or by position.
/// </summary>
public class UserDecorationManager
{
	List<UserDecoration> m_userElements = new List<UserDecoration>();
	Dictionary<int, UserDecoration> m_idMap = new Dictionary<int, UserDecoration>();
	Dictionary<int, UserDecoration> m_posMap = new Dictionary<int, UserDecoration>();

	public List<UserDecoration> userElements { get { return m_userElements; } }

	/// <summary>
	/// A known id is updated in place, and moved in the position index if its position changed.
	/// </summary>
	public UserDecoration AddUserElement(Dictionary<string, object> dic)
	{
		var userDecoration = new UserDecoration();
		int id = userDecoration.ParsePrimaryKey(dic);
		if (m_idMap.TryGetValue(id, out userDecoration))
		{
			RemovePos(userDecoration);
			userDecoration.Parse(dic);
		}
		else
		{
			userDecoration = new UserDecoration();
			userDecoration.Parse(dic);
			m_userElements.Add(userDecoration);
			m_idMap.Add(id, userDecoration);
		}
		m_posMap[userDecoration.pos] = userDecoration;
		return userDecoration;
	}

	/// <summary>
	/// Returns the removed decoration, or null when the id is unknown.
	/// </summary>
	public UserDecoration RemoveUserElement(int id)
	{
		UserDecoration userDecoration;
		if (!m_idMap.TryGetValue(id, out userDecoration)) { return null; }
		m_userElements.Remove(userDecoration);
		m_idMap.Remove(id);
		RemovePos(userDecoration);
		return userDecoration;
	}

	void RemovePos(UserDecoration userDecoration)
	{
		UserDecoration atPos;
		if (m_posMap.TryGetValue(userDecoration.pos, out atPos) && atPos == userDecoration)
		{
			m_posMap.Remove(userDecoration.pos);
		}
	}

	public UserDecoration GetElement(int id)
	{
		UserDecoration userDecoration;
		return m_idMap.TryGetValue(id, out userDecoration) ? userDecoration : null;
	}

	public UserDecoration GetElementByPos(int pos)
	{
		UserDecoration userDecoration;
		return m_posMap.TryGetValue(pos, out userDecoration) ? userDecoration : null;
	}

	public bool ExistsPos(int pos)
	{
		return m_posMap.ContainsKey(pos);
	}

	public void Clear()
	{
		m_userElements.Clear();
		m_idMap.Clear();
		m_posMap.Clear();
	}
}

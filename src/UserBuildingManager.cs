using System.Collections.Generic;

/// <summary>
/// The player's buildings, found by id or by position; a middle or large building is also found
/// from any of the positions its site occupies.
/// </summary>
public class UserBuildingManager
{
	List<UserBuilding> m_userElements = new List<UserBuilding>();
	Dictionary<int, UserBuilding> m_idMap = new Dictionary<int, UserBuilding>();
	Dictionary<int, UserBuilding> m_posMap = new Dictionary<int, UserBuilding>();

	public List<UserBuilding> userElements { get { return m_userElements; } }

	/// <summary>
	/// A known id is updated in place, and moved in the position index if its position changed.
	/// </summary>
	public UserBuilding AddUserElement(Dictionary<string, object> dic)
	{
		var userBuilding = new UserBuilding();
		int id = userBuilding.ParsePrimaryKey(dic);
		if (m_idMap.TryGetValue(id, out userBuilding))
		{
			RemovePos(userBuilding);
			userBuilding.Parse(dic);
		}
		else
		{
			userBuilding = new UserBuilding();
			userBuilding.Parse(dic);
			m_userElements.Add(userBuilding);
			m_idMap.Add(id, userBuilding);
		}
		m_posMap[userBuilding.pos] = userBuilding;
		return userBuilding;
	}

	/// <summary>
	/// Returns the removed building, or null when the id is unknown.
	/// </summary>
	public UserBuilding RemoveUserElement(int id)
	{
		UserBuilding userBuilding;
		if (!m_idMap.TryGetValue(id, out userBuilding)) { return null; }
		m_userElements.Remove(userBuilding);
		m_idMap.Remove(id);
		RemovePos(userBuilding);
		return userBuilding;
	}

	void RemovePos(UserBuilding userBuilding)
	{
		UserBuilding atPos;
		if (m_posMap.TryGetValue(userBuilding.pos, out atPos) && atPos == userBuilding)
		{
			m_posMap.Remove(userBuilding.pos);
		}
	}

	public UserBuilding GetElement(int id)
	{
		UserBuilding userBuilding;
		return m_idMap.TryGetValue(id, out userBuilding) ? userBuilding : null;
	}

	/// <summary>
	/// Looks at pos itself first, then at the positions the middle site at pos occupies or, only
	/// when there is none, the large site's.
	/// </summary>
	public UserBuilding GetUserBuildingByPos(Dictionary<int, List<int>> middleBuildingPosMap, Dictionary<int, List<int>> largeBuildingPosMap, int pos)
	{
		UserBuilding userBuilding;
		if (m_posMap.TryGetValue(pos, out userBuilding)) { return userBuilding; }
		List<int> occupies;
		if (!middleBuildingPosMap.TryGetValue(pos, out occupies) && !largeBuildingPosMap.TryGetValue(pos, out occupies))
		{
			return null;
		}
		foreach (int occupied in occupies)
		{
			if (m_posMap.TryGetValue(occupied, out userBuilding)) { return userBuilding; }
		}
		return null;
	}

	public bool ExistsUserBuildingPos(Dictionary<int, List<int>> middleBuildingPosMap, Dictionary<int, List<int>> largeBuildingPosMap, int pos)
	{
		return GetUserBuildingByPos(middleBuildingPosMap, largeBuildingPosMap, pos) != null;
	}

	public void Clear()
	{
		m_userElements.Clear();
		m_idMap.Clear();
		m_posMap.Clear();
	}
}

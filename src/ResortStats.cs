using System.Collections.Generic;

/// <summary>
/// The resort's guest figures: the total and how many guests each building position draws.
/// </summary>
public class ResortStats
{
	int m_totalGuest;
	int m_totalAttract;
	Dictionary<int, int> m_posGuests;
	float m_attractRate;

	public ResortStats(int totalGuest, int totalAttract, Dictionary<int, int> posGuests, float attractRate)
	{
		m_totalGuest = totalGuest;
		m_totalAttract = totalAttract;
		m_posGuests = posGuests ?? new Dictionary<int, int>();
		m_attractRate = attractRate;
	}

	public int totalGuest { get { return m_totalGuest; } }

	public int GetPosGuest(int pos)
	{
		int guest;
		return m_posGuests.TryGetValue(pos, out guest) ? guest : 0;
	}

	/// <summary>
	/// Whether the building's position draws as many guests as the building takes.
	/// </summary>
	public bool IsMaxGuest(UserBuilding userBuilding)
	{
		if (userBuilding == null || userBuilding.collectParameters == null) { return false; }
		return GetPosGuest(userBuilding.pos) >= userBuilding.collectParameters.maxGuest;
	}

	public void Clear()
	{
		m_totalGuest = 0;
		m_totalAttract = 0;
		m_posGuests.Clear();
		m_attractRate = 0f;
	}

	/// <summary>
	/// posGuests is a map from position (as a string key) to its guest count.
	/// </summary>
	public static ResortStats ParseDictionary(Dictionary<string, object> dic)
	{
		var posGuests = new Dictionary<int, int>();
		var guests = Util.ParseDictionary(dic, "posGuests");
		if (guests != null)
		{
			foreach (var it in guests)
			{
				posGuests[int.Parse(it.Key)] = Util.ConvertInt(it.Value);
			}
		}
		return new ResortStats(Util.ParseInt(dic, "totalGuest", 0), Util.ParseInt(dic, "totalAttract", 0), posGuests, Util.ParseFloat(dic, "attractRate"));
	}
}

/*
 * A user's bus. Parse reads its ids, a parameter list holding speed level, speed and passenger
 * count, and a comma-separated route string. routesInt and busStopIds build lists from that string
 * only when first read and then keep them. Parse and SetRoutesInt reset those stored lists so they
 * stay in step with the string. SetRoutesInt works the other way, rebuilding the string from
 * integers so both forms agree.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using UnityEngine;

[System.Serializable]
public class UserBus : ModelInterface<UserBus>, ModelInterface<UserBus, int>
{
	[SerializeField]
	int m_id;

	[SerializeField]
	int m_busId;

	[SerializeField]
	int m_level;

	[SerializeField]
	int m_modelId;

	[SerializeField]
	int m_speedLevel;

	[SerializeField]
	float m_speed;

	[SerializeField]
	int m_passengers;

	[SerializeField]
	int m_fuel;

	[SerializeField]
	string m_routes;

	[SerializeField]
	bool m_isNew;

	/// <summary>
	/// Stored derived lists; null means they have to be rebuilt on the next read.
	/// </summary>
	List<int> m_routesInt;
	List<int> m_busStopIds;

    public int primaryKey
	{
		get
		{
			return m_id;
		}
	}

	public int id { get { return m_id; } }

	public int busId { get { return m_busId; } }

	public int level { get { return m_level; } }

	public int modelId { get { return m_modelId; } }

	public int speedLevel { get { return m_speedLevel; } }

	public float speed { get { return m_speed; } }

	public int passengers 
	{
		get
		{
			return m_passengers; 
		}
	}

	public int fuel { get { return 50; } }

	public string routes { get { return m_routes; } }

	public bool isNew { get { return m_isNew; } set { m_isNew = value; } }

	/// <summary>
	/// 経路情報のintList.
	/// </summary>
	/// <value>The routes int.</value>
	public ReadOnlyCollection<int> routesInt
	{
		get
		{
			// Wraps the stored list read-only, so callers cannot change the stored route.
			if (m_routesInt != null)
			{
				return m_routesInt.AsReadOnly();
			}

			m_routesInt = new List<int>();
			// An empty route string is stored as an empty list, so it is not parsed again.
			if (string.IsNullOrEmpty(m_routes))
			{
				return m_routesInt.AsReadOnly();
			}

			string[] routes = m_routes.Split(',');
			foreach (string route in routes)
			{
				// Throws on any segment that is not numeric; for example "1,2," yields an empty
				// last segment.
				int point = int.Parse(route);
				m_routesInt.Add(point);
			}
			return m_routesInt.AsReadOnly();
		}
	}

	/// <summary>
	/// Keeps the caller's list as the stored list. Later edits to that list show through routesInt
	/// but not through the string. For example, [3, 7, 12] becomes "3,7,12".
	/// </summary>
	public void SetRoutesInt(List<int> routesInt)
	{
		m_routesInt = routesInt;
		// Clears the stored stop list so it is rebuilt from the new route.
		m_busStopIds = null;
		m_routes = string.Empty;
		foreach(int routeInt in routesInt)
		{
			if (!string.IsNullOrEmpty(m_routes))
			{
				m_routes += ",";
			}
			m_routes += routeInt;
		}
	}

	public static string ToJsonBusRoute(int userBusId, string[] busRoute)
	{
		// Builds one JSON member, for example id 5 and route {"1","2"} gives "5":"1,2", without
		// escaping the values.
		return "\"" + userBusId.ToString() + "\":\"" + string.Join(",", busRoute) + "\"";
	}


	/// <summary>
	/// ルートが登録されてない場合はfalse.
	/// </summary>
	/// <value><c>true</c> if available; otherwise, <c>false</c>.</value>
	public bool available
	{
		get
		{
			// True as soon as any route text is present, even if routesInt would fail to parse it.
			return !string.IsNullOrEmpty(m_routes);
		}
	}

	public int ParsePrimaryKey(Dictionary<string, object> dic)
	{
		return Util.ParseInt(dic, "id", 0);
	}

	public void Parse(Dictionary<string, object> dic)
	{
		m_id = Util.ParseInt(dic, "id", 0);
		m_busId = Util.ParseInt(dic, "bId", 0);
		m_level = Util.ParseInt(dic, "lv", 0);
		m_modelId = Util.ParseInt(dic, "mId", 0);
		// Reset before the optional entries so any missing position reads as 0.
		m_speedLevel = 0;
		m_speed = 0.0f;
		m_passengers = 0;
		List<string> param = Util.ParseListString(dic, "p");
		if (param != null)
		{
			// Each position is read only if the list is long enough; a two-entry list sets speed
			// level and speed, and passengers stays 0.
			if (param.Count >= 1)
			{
				m_speedLevel = int.Parse(param[0]);
			}
			if (param.Count >= 2)
			{
				m_speed = float.Parse(param[1]);
			}
			if (param.Count >= 3)
			{
				m_passengers = int.Parse(param[2]);
			}
		}
		// Indexes "r" directly, so a missing key throws KeyNotFoundException, and a value that is
		// not a string becomes null.
		m_routes = dic["r"] as string;
		m_routesInt = null;
		m_busStopIds = null;

		// A missing "iN" key means the bus is not new.
		m_isNew = (dic.ContainsKey ("iN")) ? Util.ParseBoolean (dic, "iN") : false;
	}

	public List<int> busStopIds
	{
		get
		{
			if (m_busStopIds != null)
			{
				return m_busStopIds;
			}

			// Keeps only Busstop nodes, in route order and with duplicates kept; the list is
			// cached until Parse or SetRoutesInt clears it.
			m_busStopIds = new List<int>();
			// Reading routesInt here builds the route list first if it has not been built yet.
			foreach (int id in routesInt)
			{
				if (RelayPointNode.GetCategory(id) == RelayPointNode.Category.Busstop)
				{
					m_busStopIds.Add(id);
				}
			}

			return m_busStopIds;
		}
	}

	/// <summary>
	/// Fetches the master bus from CasinoApp on every access.
	/// </summary>
	public Bus bus { get { return Singleton<CasinoApp>.I.GetBus(busId); } }

}

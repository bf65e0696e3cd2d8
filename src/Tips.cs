using System.Collections.Generic;

/// <summary>
/// A tip shown while loading, picked by weight within its period.
/// </summary>
public class Tips
{
	int m_id;
	string m_text;
	int m_weight;
	long m_startDate;
	long m_endDate;

	public int id { get { return m_id; } }
	public string text { get { return m_text; } }
	public int weight { get { return m_weight; } }
	/// <summary>
	/// Unix time; a start and end of 0 mean always.
	/// </summary>
	public long startDate { get { return m_startDate; } }
	public long endDate { get { return m_endDate; } }

	public void Copy(Tips tips)
	{
		m_id = tips.m_id;
		m_text = tips.m_text;
		m_weight = tips.m_weight;
		m_startDate = tips.m_startDate;
		m_endDate = tips.m_endDate;
	}

	public static Tips ParseDictionary(Dictionary<string, object> dic)
	{
		var tips = new Tips();
		tips.m_id = Util.ParseInt(dic, "id", 0);
		tips.m_text = Util.ParseString(dic, "text");
		tips.m_weight = Util.ParseInt(dic, "weight", 1);
		tips.m_startDate = Util.ParseLong(dic, "startDate");
		tips.m_endDate = Util.ParseLong(dic, "endDate");
		return tips;
	}
}

using System.Collections.Generic;

/// <summary>
/// A flag on the map that jumps to a site or a game while its period runs. Its parameters
/// ("p0", "p1", ...) differ between the resort and the casino.
/// </summary>
public class JumpFlag : ModelInterface<JumpFlag>
{
	int m_id;
	long m_startDate;
	long m_endDate;
	string m_abLabel;
	string m_abName;
	float m_xOffset;
	Dictionary<string, object> m_resortParams = new Dictionary<string, object>();
	Dictionary<string, object> m_casinoParams = new Dictionary<string, object>();

	public int primaryKey { get { return m_id; } }
	public int id { get { return m_id; } }
	/// <summary>
	/// Unix time; 0 marks an unusable flag, as does an endDate of 0.
	/// </summary>
	public long startDate { get { return m_startDate; } }
	public long endDate { get { return m_endDate; } }
	public string abLabel { get { return m_abLabel; } }
	public string abName { get { return m_abName; } }
	public float xOffset { get { return m_xOffset; } }

	/// <summary>
	/// The resort's parameters for the resort, the casino's for any other scene.
	/// </summary>
	public Dictionary<string, object> GetParamMap(JumpFlagManager.eSceneType sceneType)
	{
		return sceneType == JumpFlagManager.eSceneType.Resort ? m_resortParams : m_casinoParams;
	}

	public int ParsePrimaryKey(Dictionary<string, object> dic)
	{
		return Util.ParseInt(dic, "id", 0);
	}

	public void Parse(Dictionary<string, object> dic)
	{
		m_id = Util.ParseInt(dic, "id", 0);
		m_startDate = Util.ParseLong(dic, "startDate");
		m_endDate = Util.ParseLong(dic, "endDate");
		m_abLabel = Util.ParseString(dic, "abLabel");
		m_abName = Util.ParseString(dic, "abName");
		m_xOffset = Util.ParseFloat(dic, "xOffset");
		m_resortParams = Util.ParseDictionary(dic, "resortParams") ?? new Dictionary<string, object>();
		m_casinoParams = Util.ParseDictionary(dic, "casinoParams") ?? new Dictionary<string, object>();
	}
}

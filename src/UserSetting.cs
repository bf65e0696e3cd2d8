/*
 * Keeps two integer flags from the server; a null dictionary leaves both at their earlier values,
 * 0 on a new object, and a missing key gives 0.
 */
using System.Collections.Generic;

/// <summary>
/// The player's settings kept on the server.
/// </summary>
public class UserSetting
{
	int m_familySafeFlag;
	int m_useStopperFlag;

	public int familySafeFlag { get { return m_familySafeFlag; } }
	public int useStopperFlag { get { return m_useStopperFlag; } }

	public void Parse(Dictionary<string, object> dic)
	{
		if (dic == null) { return; }
		m_familySafeFlag = Util.ParseInt(dic, "familySafe", 0);
		m_useStopperFlag = Util.ParseInt(dic, "useStopper", 0);
	}
}

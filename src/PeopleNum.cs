/*
 * Holds one row of the guest-count table: id, total guests and group size, read from the key
 * "num". Missing keys give 0, and Copy takes all three fields.
 */
using System.Collections.Generic;

/// <summary>
/// How many people walk together once the resort draws totalGuest guests.
/// </summary>
public class PeopleNum
{
	int m_id;
	int m_totalGuest;
	int m_peopleNum;

	public int id { get { return m_id; } }
	public int totalGuest { get { return m_totalGuest; } }
	public int peopleNum { get { return m_peopleNum; } }

	public void Copy(PeopleNum peopleNum)
	{
		m_id = peopleNum.m_id;
		m_totalGuest = peopleNum.m_totalGuest;
		m_peopleNum = peopleNum.m_peopleNum;
	}

	public static PeopleNum ParseDictionary(Dictionary<string, object> dic)
	{
		var peopleNum = new PeopleNum();
		peopleNum.m_id = Util.ParseInt(dic, "id", 0);
		peopleNum.m_totalGuest = Util.ParseInt(dic, "totalGuest", 0);
		peopleNum.m_peopleNum = Util.ParseInt(dic, "num", 0);
		return peopleNum;
	}
}

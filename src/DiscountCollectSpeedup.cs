using System.Collections.Generic;

/// <summary>
/// A discount on speeding up building collection, running from startDate to endDate.
/// </summary>
public class DiscountCollectSpeedup
{
	int m_discountId;
	float m_discountRate;
	int m_startDate;
	int m_endDate;

	public int discountId { get { return m_discountId; } }
	/// <summary>
	/// The share taken off, e.g. 0.3 for 30%.
	/// </summary>
	public float discountRate { get { return m_discountRate; } }
	/// <summary>
	/// Unix time, compared with the server time.
	/// </summary>
	public int startDate { get { return m_startDate; } }
	public int endDate { get { return m_endDate; } }

	public void Parse(Dictionary<string, object> dic)
	{
		if (dic == null) { return; }
		m_discountId = Util.ParseInt(dic, "id", 0);
		m_discountRate = Util.ParseFloat(dic, "rate");
		m_startDate = Util.ParseInt(dic, "startDate", 0);
		m_endDate = Util.ParseInt(dic, "endDate", 0);
	}
}

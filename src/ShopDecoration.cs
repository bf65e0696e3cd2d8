/*
 * Parses a shop decoration's id, price type and price from a dictionary whose "dId" entry is the
 * key.
 */
using System.Collections.Generic;

/// <summary>
/// A decoration on sale in the shop, keyed by its decoration id.
/// </summary>
public class ShopDecoration : ModelInterface<ShopDecoration>
{
	public enum PriceType
	{
		Money = 1,
		/// <summary>
		/// Takes the value 2, following Money.
		/// </summary>
		Gold,
	}

	int m_decorationId;
	PriceType m_priceType;
	int m_price;

	public int primaryKey { get { return m_decorationId; } }
	public int decorationId { get { return m_decorationId; } }
	public PriceType priceType { get { return m_priceType; } }
	public int price { get { return m_price; } }

	public int ParsePrimaryKey(Dictionary<string, object> dic)
	{
		return Util.ParseInt(dic, "dId", 0);
	}

	public void Parse(Dictionary<string, object> dic)
	{
		m_decorationId = Util.ParseInt(dic, "dId", 0);
		// A missing priceType falls back to Money; any other integer is cast to the enum without a
		// check.
		m_priceType = (PriceType)Util.ParseInt(dic, "priceType", (int)PriceType.Money);
		m_price = Util.ParseInt(dic, "price", 0);
	}
}

/*
 * Holds one plane or ferry entry from the server: Parse reads short keys into typed fields.
 * ParsePrimaryKey reads only the id, so an entry can be keyed before it is fully parsed. The image
 * is loaded asynchronously from the traffic sprite bundle, with the model id as its name.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plane and ferry master data.
/// </summary>
public class PlaneFerry : ModelInterface<PlaneFerry>
{
	public enum Category
	{
		AirPlane = 1,
		Ferry,
	}

	int m_id;
	string m_name;
	Category m_category;
	SaleType m_saleType;
	int m_modelId;
	int m_requiredUserLevel;
	int m_cost;
	float m_attract;
	bool m_isAvailable = true;
	int m_amount;
	CasinoReward.CasinoRewardType m_casinoRewardType;

	public int primaryKey { get { return m_id; } }
	public int id { get { return m_id; } }
	public string name { get { return m_name; } }
	public Category category { get { return m_category; } }
	public SaleType saleType { get { return m_saleType; } }
	public int modelId { get { return m_modelId; } }
	public int requiredUserLevel { get { return m_requiredUserLevel; } }
	public int cost { get { return m_cost; } }
	public float attract { get { return m_attract; } }
	public bool isAvailable { get { return m_isAvailable; } }
	/// <summary>
	/// How many a restore gives back.
	/// </summary>
	public int amount { get { return m_amount; } }
	public CasinoReward.CasinoRewardType casinoRewardType { get { return m_casinoRewardType; } }
	public bool isCasinoReward { get { return m_casinoRewardType != CasinoReward.CasinoRewardType.None; } }

	public int ParsePrimaryKey(Dictionary<string, object> dic)
	{
		return Util.ParseInt(dic, "id", 0);
	}

	public void Parse(Dictionary<string, object> dic)
	{
		m_id = Util.ParseInt(dic, "id", 0);
		m_name = Util.ParseString(dic, "nm");
		// A missing category gives AirPlane and a missing sale type gives Shop.
		m_category = (Category)Util.ParseInt(dic, "cat", (int)Category.AirPlane);
		m_saleType = (SaleType)Util.ParseInt(dic, "sT", (int)SaleType.Shop);
		m_modelId = Util.ParseInt(dic, "mId", 0);
		m_requiredUserLevel = Util.ParseInt(dic, "rLv", 0);
		m_cost = Util.ParseInt(dic, "c", 0);
		m_attract = Util.ParseFloat(dic, "attract");
		// Available when "avail" is missing or 1; any other value makes it unavailable.
		m_isAvailable = Util.ParseInt(dic, "avail", 1) == 1;
		m_amount = Util.ParseInt(dic, "am", 0);
		// A missing "lmt" gives 0; isCasinoReward is true for any type other than None.
		m_casinoRewardType = (CasinoReward.CasinoRewardType)Util.ParseInt(dic, "lmt", 0);
	}

	public void LoadAsyncImage(System.Action<Sprite> callback)
	{
		LoadAsyncImage(m_modelId, callback);
	}

	public static void LoadAsyncImage(int modelId, System.Action<Sprite> callback)
	{
		// The sprite is named by the model id, for example "42", inside the traffic sprite bundle.
		ResourceImage.LoadAsyncImage(PartialAssetBundleLabel.Sprites__Traffic__.ToString(), modelId.ToString(), delegate(Sprite sprite) { callback(sprite); });
	}
}

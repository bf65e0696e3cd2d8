/*
 * Holds a bus master record that ParseDictionary builds from a dictionary of short keys. It covers
 * model ids, cost, speed level, speed, passenger count, required level, restore amount and casino
 * reward type. Copy overwrites the descriptive fields from another bus but leaves amount, reward
 * type and skip count as they were. LoadAsyncImage fetches the sprite named by the model id from
 * the traffic bundle.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

#pragma warning disable 1591

/**
 * バス
 */
[Serializable]
public class Bus
{
	/// <summary>
	/// スキップしないことを意味する数値.
	/// </summary>
	public const int SKIP_BUSSTOP_DIRECT = -1;

	/// <summary>
	/// スピードの最大レベル
	/// </summary>
	public static readonly int SPEED_LEVEL_MAX = 30;

	[SerializeField]
	private int m_id;

	[SerializeField]
	private string m_name;

	[SerializeField]
	private SaleType m_saleType;

	[SerializeField]
	private int m_modelId;

	[SerializeField]
	private int m_cost;

	[SerializeField]
	private int m_speedLevel;

	[SerializeField]
	private float m_speed;

	[SerializeField]
	private int m_passengers;

	[SerializeField]
	private int m_skipBusstopCount;

	[SerializeField]
	private int m_requiredUserLevel;

	[SerializeField]
	private int m_miniModelId;

	/// <summary>
	/// 復元における必要量.
	/// </summary>
	[SerializeField]
	private int m_amount;

	[SerializeField]
	private CasinoReward.CasinoRewardType m_casinoRewardType;

	public Bus(int id, string name, SaleType saleType, int modelId, int miniModelId, int requiredUserLevel, int cost, int speedLevel, float speed, int passengers, int amount, CasinoReward.CasinoRewardType casinoRewardType)
	{
		m_id = id;
		m_name = name;
		m_saleType = saleType;
		m_modelId = modelId;
		m_miniModelId = miniModelId;
		m_requiredUserLevel = requiredUserLevel;
		m_cost = cost;
		m_speedLevel = speedLevel;
		m_speed = speed;
		m_passengers = passengers;
		m_amount = amount;
		m_casinoRewardType = casinoRewardType;
	}

	#region プロパティ
	public int id { get { return m_id; } }

	public string name { get { return m_name; } }

	public SaleType saleType { get { return m_saleType; } }

	public int modelId { get { return m_modelId; } }

	public int cost { get { return m_cost; } }

	public int speedLevel { get { return m_speedLevel; } }
	
	public float speed { get { return m_speed; } }
	
	public int passengers { get { return m_passengers; } }

	public int skipBusstopCount { get { return m_skipBusstopCount; } }

	// 燃料残さん.
	public int fuel { get { return 50; } }

	public int requiredUserLevel { get { return m_requiredUserLevel; } }

	public int miniModelId { get { return m_miniModelId; } }
	#endregion

	public bool IsDirectBus()
	{
		// Only the two listed model ids count as direct; every other model id returns false.
		return m_modelId == 10201 || m_modelId == 10202;
	}

	public void Copy(Bus bus)
	{
		m_id = bus.id;
		m_name = bus.name;
		m_saleType = bus.saleType;
		m_modelId = bus.modelId;
		m_miniModelId = bus.miniModelId;
		m_requiredUserLevel = bus.requiredUserLevel;
		m_cost = bus.cost;
		m_speedLevel = bus.speedLevel;
		m_speed = bus.speed;
		m_passengers = bus.passengers;
	}

	/**
	 * ディクショナリをパースしてバスを作成
	 */
	public static Bus ParseDictionary(Dictionary<string, object> dic)
	{
		int id = Util.ParseInt(dic, "id", 0);
		// nm is read through the indexer, so a missing key throws. A value that is not a string
		// gives a null name through the as cast.
		string name = dic["nm"] as string;
		SaleType saleType = (SaleType)Util.ParseInt(dic, "sT", 0);
		int modelId = Util.ParseInt(dic, "mId", 0);
		int miniModelId = Util.ParseInt(dic, "mMId", 0);
		int requiredUserLevel = Util.ParseInt(dic, "rLv", 0);
		int cost = Util.ParseInt(dic, "c", 0);

		int speedLevel = 0;
		float speed = 0;
		int passengers = 0;
		// p holds speed level, speed and passengers as strings, in that order, and any missing
		// trailing entry leaves its value at 0. For example, ["5","1.5"] gives level 5, speed 1.5
		// and 0 passengers.
		List<string> param = Util.ParseListString(dic, "p");
		if (param != null)
		{
			// int.Parse and float.Parse throw FormatException on non-numeric entries, and
			// float.Parse reads with the current culture.
			if (param.Count >= 1) speedLevel = int.Parse(param[0]);
			if (param.Count >= 2) speed = float.Parse(param[1]);
			if (param.Count >= 3) passengers = int.Parse(param[2]);
		}

		int amount = Util.ParseInt(dic, "am", 0);
		CasinoReward.CasinoRewardType casinoRewardType = (CasinoReward.CasinoRewardType)Util.ParseInt(dic, "lmt", 0);

		// amount and the reward type come from am and lmt, each defaulting to 0 when absent, and
		// are passed in with all other values.
		return new Bus(id, name, saleType, modelId, miniModelId, requiredUserLevel, cost, speedLevel, speed, passengers, amount, casinoRewardType);
	}

	/**
		画像を非同期で取得
	*/
	public void LoadAsyncImage(System.Action<Sprite> callback)
	{
		ResourceImage.LoadAsyncImage(
			PartialAssetBundleLabel.Sprites__Traffic__.ToString(),
			modelId.ToString(),
			
			delegate(Sprite sprite)
			{
				callback(sprite);
			}
		);
	}

	/// <summary>
	/// 復元量.
	/// </summary>
	/// <value>The amount.</value>
	public int amount { get { return m_amount; } }

	/// <summary>
	/// isCasinoReward below is true for any reward type other than None.
	/// </summary>
	public CasinoReward.CasinoRewardType casinoRewardType { get { return m_casinoRewardType; } }

	// 復元可能アイテムか.
	public bool isRestorable { get { return 0 < amount; } }

	// カジノ報酬アイテムか.
	public bool isCasinoReward { get { return (m_casinoRewardType != CasinoReward.CasinoRewardType.None); } }
};

/*
 * Holds one building the user has placed and works out the coins it yields. Parse fills it from a
 * server dictionary. GetCollectInfo and GetNextCollectInfo both call GetCollectInfoInternal. That
 * method combines the guest count at this building's pos, read from ResortStats, with either the
 * current or the next-level collect parameters. Only an Open building accumulates a collectable
 * amount, measured from collectedAt. Parse overwrites only fields whose keys are present, so later
 * partial dictionaries keep earlier values. Clone copies field by field, so the clone and the
 * original share the same lists.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

[System.Serializable]
public class UserBuilding : UserBuildingInterface<UserBuilding>
{
	/// <summary>
	/// Result of GetCollectInfoInternal: the hourly rate, the cap on stored coins and the amount
	/// collectable now.
	/// </summary>
	public class CollectInfo
	{
		//毎時獲得金貨
		public int hourly;

		//今溜められている最大時間分の金貨
		public int max;

		//現在獲得用意されている金貨
		public int current;

		//現在獲得用意されている金額に応じた表示演出回数取得
		public int GetCollectEffectCount()
		{
			// Gives 1 to 3 effects from current divided by max, floored and clamped. For example,
			// current 250 and max 100 gives 2.5, floored to 2. Current 50 gives 0, which is raised
			// to 1. A current of exactly 1, a current of 0 or below, or a max of 0 all return 1.
			if (current == 1)
			{
				return 1;
			}
			else if (current > 0 && max > 0)
			{
				return (int)Mathf.Max(1, Mathf.Min(3, Mathf.FloorToInt((float)current / (float)max)));
			}
			return 1;
		}
	}

	/// <summary>
	/// Parse casts the server's integer straight to this enum, so these numbers have to match the
	/// values the server sends.
	/// </summary>
	public enum State
	{
		None = -1,
		Building = 0,
		Open = 1,
		Upgrading = 2,
		ReBuilding = 3,
		Cancel = 4
	}

	[SerializeField]
	int m_buildingId;

	[SerializeField]
	int m_level;

	[SerializeField]
	int m_rarity;

	[SerializeField]
	int m_imageId;

	[SerializeField]
	State m_state;

	/// <summary>
	/// Unix seconds compared against Util.UnixTimestamp by remainingTime and IsCompleted.
	/// </summary>
	[SerializeField]
	int m_completingAt;

	/// <summary>
	/// Start of the accumulation span in Unix seconds; GetCollectInfoInternal measures elapsed time
	/// from here.
	/// </summary>
	[SerializeField]
	int m_collectedAt;

	/// <summary>
	/// Positional string list; index 4 is read by goodCollect and index 6 by attractGuest.
	/// </summary>
	[SerializeField]
	List<string> m_parameters;

	/// <summary>
	/// Built from m_parameters in the same Parse step. If it is null, GetCollectInfo returns null.
	/// </summary>
	[SerializeField]
	Building.CollectParams m_collectParameters;

	[SerializeField]
	int m_upgradeCost;

	/// <summary>
	/// Starts empty, but Parse sets it to null when the server sends an explicit null for upItems.
	/// </summary>
	[SerializeField]
	List<RequiredItem> m_upgradeItems = new List<RequiredItem>();

	[SerializeField]
	int m_upgradeTime;

	[SerializeField]
	int m_rebuildTime;

	/// <summary>
	/// Next-level image. The next-level fields below it are filled from the nextImg and nextParams
	/// keys.
	/// </summary>
	[SerializeField]
	int m_nextImageId;

	[SerializeField]
	List<string> m_nextParameters;

	[SerializeField]
	Building.CollectParams m_nextCollectParameters;

	[SerializeField]
	int m_floorType;

	public int buildingId { get { return m_buildingId; } }

	public int level { get { return m_level; } }

	public int rarity { get { return m_rarity; } }

	public int imageId { get { return m_imageId; } }

	/// <summary>
	/// Returns the same value as imageId.
	/// </summary>
	public int resouceId { get { return m_imageId; } }

	public State state { get { return m_state; } }

	public int completingAt { get { return m_completingAt; } }

	/// <summary>
	/// 残り時間（秒）.
	/// </summary>
	/// <value>The remaining time.</value>
	public int remainingTime { get { return (int)(completingAt - Util.UnixTimestamp); } }

	/// <summary>
	/// 完了しているか.
	/// </summary>
	/// <returns><c>true</c> if this instance is completed; otherwise, <c>false</c>.</returns>
	public bool IsCompleted()
	{
		// Adds one second before comparing, so the building counts as complete from completingAt
		// itself. With completingAt 1000, a now of 1000 gives 1001 > 1000, which is true; a now of
		// 999 is false.
		return (int)Util.UnixTimestamp + 1 > completingAt;
	}

	public int collectedAt { get { return m_collectedAt; } }
	/// <summary>
	/// Moves the start of the accumulation span. Setting it to the current time makes the next
	/// current amount 0.
	/// </summary>
	public void SetCollectedAt(int collectedAt)
	{
		m_collectedAt = collectedAt;
	}

	public List<string> parameters { get { return m_parameters; } }
	public Building.CollectParams collectParameters { get { return m_collectParameters; } }
	public int upgradeCost { get { return m_upgradeCost; } }
	public List<RequiredItem> upgradeItems { get { return m_upgradeItems; } }
	public int upgradeTime { get { return m_upgradeTime; } }
	public int rebuildTime { get { return m_rebuildTime; } }
	public int nextImageId { get { return m_nextImageId; } }
	public List<string> nextParameters { get { return m_nextParameters; } }
	public Building.CollectParams nextCollectParameters { get { return m_nextCollectParameters; } }
	public int floorType { get { return m_floorType; } }

	/// <summary>
	/// キャッシュアイテム数.
	/// </summary>
	/// <value>The cash probability.</value>
	public int goodCollect { get { return int.Parse(m_parameters[4]); } }

	/// <summary>
	/// 集客数.
	/// </summary>
	/// <value>The attract guest.</value>
	public int attractGuest
	{
		get
		{
			// Throws if the list is null or shorter than 7 entries, or if the entry is not an
			// integer.
			return int.Parse(m_parameters[6]);
		}
	}

	/// <summary>
	/// 集客数.
	/// </summary>
	/// <value>The attract guest.</value>
	public int nextAttractGuest
	{
		get
		{
			// m_nextParameters can be null after Parse when nextParams is null, and then this
			// getter throws.
			return int.Parse(m_nextParameters[6]);
		}
	}

	public CollectInfo GetCollectInfo(ResortStats resortStats, long now = 0)
	{
		return this.GetCollectInfoInternal(resortStats, this.collectParameters, now);
	}

	/// <summary>
	/// Returns null when no next-level collect parameters were parsed.
	/// </summary>
	public CollectInfo GetNextCollectInfo(ResortStats resortStats, long now = 0)
	{
		return this.GetCollectInfoInternal(resortStats, this.nextCollectParameters, now);
	}

	public CollectInfo GetCollectInfoInternal(ResortStats resortStats, Building.CollectParams collectParams, long now = 0)
	{
		// With no parameters the caller gets null rather than a zeroed CollectInfo.
		if (collectParams == null)
		{
			return null;
		}

		CollectInfo collectInfo = new CollectInfo();

		//貰えるコインを計算
		int posGuest = resortStats.GetPosGuest(pos);
		// Guests above the building's maxGuest earn nothing extra.
		if (posGuest > collectParams.maxGuest)
		{
			posGuest = collectParams.maxGuest;
		}
		// Example: 10 coins per guest per hour with 5 guests gives an hourly of 50. A maxSeconds
		// of 7200 then gives a max of 7200*50/60/60 = 100.
		collectInfo.hourly = collectParams.hourly * posGuest;
		collectInfo.max = Mathf.FloorToInt(collectParams.maxSeconds * collectInfo.hourly / 60 / 60);

		//建設中や建て直し中なら貰える金額は0
		if (state != State.Open)
		{
			// A building that is not Open still reports hourly and max so they can be shown, but
			// current stays 0.
			return collectInfo;
		}

		// A now of 0 means use the current time, so a caller cannot pass Unix time 0 as a real
		// moment.
		if (now == 0)
		{
			now = Util.UnixTimestamp;
		}

		//貯まっている金額を計算
		long collectSpan = now - collectedAt;
		// The product is a long because collectSpan is a long. For example, 10 per guest with 5
		// guests over 1800 seconds gives 10*5*1800/3600 = 25, and that is then capped at max. If
		// collectedAt lies after now, the span is negative and only the upper cap is applied.
		int current = (int)(Mathf.FloorToInt(collectParams.hourly) * posGuest * collectSpan / 3600);
		if (current > collectInfo.max)
		{
			current = collectInfo.max;
		}
		collectInfo.current = current;

		return collectInfo;
	}

	/// <summary>
	/// Every key is optional; a missing key leaves the old field value in place.
	/// </summary>
	public override void Parse(Dictionary<string, object> dic)
	{
		// Runs even when the other keys are absent, calling the base class lookup with 0 as its
		// fallback argument.
		m_id = ParsePrimaryKey(dic);

		object obj = null;

		if (dic.TryGetValue("bId", out obj))
		{
			m_buildingId = Util.ConvertInt(obj);
		}

		if (dic.TryGetValue("lv", out obj))
		{
			m_level = Util.ConvertInt(obj);
		}

		if (dic.TryGetValue("rare", out obj))
		{
			m_rarity = Util.ConvertInt(obj);
		}

		if (dic.TryGetValue("img", out obj))
		{
			m_imageId = Util.ConvertInt(obj);
		}

		if (dic.TryGetValue("pos", out obj))
		{
			m_pos = Util.ConvertInt(obj);
		}

		if (dic.TryGetValue("state", out obj))
		{
			m_state = (State)Util.ConvertInt(obj);
		}

		if (dic.TryGetValue("compAt", out obj))
		{
			m_completingAt = Util.ConvertInt(obj);
		}

		if (dic.TryGetValue("colAt", out obj))
		{
			m_collectedAt = Util.ConvertInt(obj);
		}

		if (dic.TryGetValue("params", out obj))
		{
			m_parameters = Util.ConvertListString(obj);
			// Parsed from the list just stored, so the string parameters and the collect
			// parameters always describe the same level.
			m_collectParameters = Building.CollectParams.Parse(m_parameters);
		}

		if (dic.TryGetValue("upCost", out obj))
		{
			m_upgradeCost = Util.ConvertInt(obj);
		}

		// Uses ContainsKey rather than TryGetValue so that an explicit null can clear the list.
		// ParseRequiredItems reads the key from the dictionary itself.
		if (dic.ContainsKey("upItems"))
		{
			if (dic["upItems"] == null)
			{
				m_upgradeItems = null;
			}
			else
			{
				m_upgradeItems = RequiredItem.ParseRequiredItems(dic, "upItems");
			}
		}

		if (dic.TryGetValue("upTime", out obj))
		{
			m_upgradeTime = Util.ConvertInt(obj);
		}

		if (dic.TryGetValue("reTime", out obj))
		{
			m_rebuildTime = Util.ConvertInt(obj);
		}

		if (dic.TryGetValue("fType", out obj))
		{
			m_floorType = Util.ConvertInt(obj);
		}

		//次のレベルの情報
		if (dic.TryGetValue("nextImg", out obj))
		{
			m_nextImageId = Util.ConvertInt(obj);
		}

		if (dic.TryGetValue("nextParams", out obj))
		{
			// A null nextParams clears both next-level fields, so GetNextCollectInfo then returns
			// null.
			if (obj == null)
			{
				m_nextParameters = null;
				m_nextCollectParameters = null;
			}
			else
			{
				m_nextParameters = Util.ConvertListString(obj);
				m_nextCollectParameters = Building.CollectParams.Parse(m_nextParameters);
			}
		}
	}

	public void SetCompletingAt(int completingAt)
	{
		m_completingAt = completingAt;
	}

	public void SetState(State state)
	{
		m_state = state;
	}

	/// <summary>
	/// Looks up the master Building by buildingId on every access; the result is not stored.
	/// </summary>
	public Building building { get { return Singleton<ServerDataManager>.I.GetBuilding(buildingId); } }

	/// <summary>
	/// Loads the sprite named by imageId from the large building sprite label and passes it to
	/// callback.
	/// </summary>
	public void LoadAsyncImage(Action<Sprite> callback)
	{
		ResourceImage.LoadAsyncImage(
			PartialAssetBundleLabel.Sprites__BuildingLearge__.ToString(),
			imageId.ToString(),
			delegate (Sprite sprite)
			{
				callback(sprite);
			});
	}

	/// <summary>
	/// クローンを作成する.
	/// </summary>
	/// <returns>The clone.</returns>
	public UserBuilding Clone()
	{
		// Shallow copy: the parameter lists, the upgrade item list and the collect parameter
		// objects are shared with the original.
		return new UserBuilding
		{
			m_id = m_id,
			m_buildingId = m_buildingId,
			m_level = m_level,
			m_rarity = m_rarity,
			m_imageId = m_imageId,
			m_pos = m_pos,
			m_state = m_state,
			m_completingAt = m_completingAt,
			m_collectedAt = m_collectedAt,
			m_parameters = m_parameters,
			m_collectParameters = m_collectParameters,
			m_upgradeCost = m_upgradeCost,
			m_upgradeItems = m_upgradeItems,
			m_upgradeTime = m_upgradeTime,
			m_rebuildTime = m_rebuildTime,
			m_floorType = m_floorType,
			m_nextImageId = m_nextImageId,
			m_nextParameters = m_nextParameters,
			m_nextCollectParameters = m_nextCollectParameters
		};
	}
}

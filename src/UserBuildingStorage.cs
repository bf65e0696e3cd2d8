/*
 * Snapshot of a user building keyed by its user building id, with no position or state. Unlike
 * UserBuilding.Parse, Parse here sets every field on each call and relies on the fallback
 * arguments of Util.ParseInt for missing keys. Collect parameters are not stored; GetCollectParams
 * parses m_parameters again on each call.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

[System.Serializable]
public class UserBuildingStorage : ModelInterface<UserBuildingStorage>, ModelInterface<UserBuildingStorage, int>
{
	[SerializeField]
	int m_userBuildingId;

	[SerializeField]
	int m_buildingId;

	[SerializeField]
	int m_level;

	[SerializeField]
	int m_imageId;

	[SerializeField]
	List<string> m_parameters;

	[SerializeField]
	int m_rarity;

	[SerializeField]
	int m_rebuildTime;

	public int primaryKey { get { return m_userBuildingId; } }

	public int userBuildingId { get { return m_userBuildingId; } }

	public int buildingId { get { return m_buildingId; } }

	public int level { get { return m_level; } }

	public int imageId { get { return m_imageId; } }

	public List<string> parameters { get { return m_parameters; } }

	/// <summary>
	/// 集客数.
	/// </summary>
	/// <value>The attract guest.</value>
	public int attractGuest
	{
		get
		{
			// Reads the same position 6 as UserBuilding.attractGuest, and throws if the list is
			// null, too short or not numeric there.
			return int.Parse(m_parameters[6]);
		}
	}

	public int rarity { get { return m_rarity; } }

	public int rebuildTime { get { return m_rebuildTime; } }

	public int ParsePrimaryKey(Dictionary<string, object> dic)
	{
		return Util.ParseInt(dic, "ubId", 0);
	}

	public void Parse(Dictionary<string, object> dic)
	{
		m_userBuildingId = ParsePrimaryKey(dic);
		m_buildingId = Util.ParseInt(dic, "bId", 0);
		m_level = Util.ParseInt(dic, "lv", 0);
		m_imageId = Util.ParseInt(dic, "img", 0);
		m_parameters = Util.ParseListString(dic, "params");
		// The rebuild time comes from "rbTs", whereas UserBuilding reads "reTime".
		m_rebuildTime = Util.ParseInt(dic, "rbTs", 0);
		m_rarity = Util.ParseInt(dic, "r", 0);
	}
	public Building building { get { return Singleton<ServerDataManager>.I.GetBuilding(buildingId); } }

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
	/// Returns a newly parsed object on every call, so changes to it do not affect this record.
	/// </summary>
	public Building.CollectParams GetCollectParams()
	{
		return Building.CollectParams.Parse(m_parameters);
	}
}

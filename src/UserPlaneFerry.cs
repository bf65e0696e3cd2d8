/*
 * Holds one plane or ferry the player owns, filled from a server dictionary by Parse or from
 * another instance by Copy, with the figures of both its current level and the next one. The
 * catalogue entry is not stored: planeFerry looks it up through ServerDataManager by planeFerryId
 * on every read.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A plane or ferry the player owns, with the figures of its current and next level.
/// </summary>
public class UserPlaneFerry : ModelInterface<UserPlaneFerry>
{
	int m_id;
	int m_planeFerryId;
	int m_level;
	int m_modelId;
	int m_nextModelId;
	float m_attract;
	float m_nextAttract;
	int m_nextCost;
	int m_passengers;

	public int primaryKey { get { return m_id; } }
	public int id { get { return m_id; } }
	public int planeFerryId { get { return m_planeFerryId; } }
	/// <summary>
	/// Looked up on every read, so isCasinoReward, which reads it twice, does two lookups.
	/// </summary>
	public PlaneFerry planeFerry { get { return Singleton<ServerDataManager>.I.GetPlaneFerry(m_planeFerryId); } }
	/// <summary>
	/// 0 while the plane or ferry is not set up.
	/// </summary>
	public int level { get { return m_level; } }
	public int modelId { get { return m_modelId; } }
	/// <summary>
	/// The model of the next level; 0 at the top level.
	/// </summary>
	public int nextModelId { get { return m_nextModelId; } }
	public float attract { get { return m_attract; } }
	public float nextAttract { get { return m_nextAttract; } }
	public int nextCost { get { return m_nextCost; } }
	public int passengers { get { return m_passengers; } }
	/// <summary>
	/// Only nextModelId decides this; level, nextCost and nextAttract are not checked.
	/// </summary>
	public bool isUpgradable { get { return m_nextModelId != 0; } }
	public bool isCasinoReward { get { return planeFerry != null && planeFerry.isCasinoReward; } }

	public int ParsePrimaryKey(Dictionary<string, object> dic)
	{
		// Same key and default as the id read in Parse, so the key a list stores this under always
		// equals id.
		return Util.ParseInt(dic, "id", 0);
	}

	public void Parse(Dictionary<string, object> dic)
	{
		// Every missing int key falls back to 0; the two floats use ParseFloat's own default.
		m_id = Util.ParseInt(dic, "id", 0);
		m_planeFerryId = Util.ParseInt(dic, "pfId", 0);
		m_level = Util.ParseInt(dic, "lv", 0);
		m_modelId = Util.ParseInt(dic, "mId", 0);
		m_nextModelId = Util.ParseInt(dic, "nextMId", 0);
		m_attract = Util.ParseFloat(dic, "attract");
		m_nextAttract = Util.ParseFloat(dic, "nextAttract");
		m_nextCost = Util.ParseInt(dic, "nextCost", 0);
		m_passengers = Util.ParseInt(dic, "passengers", 0);
	}

	public void Copy(UserPlaneFerry userPlaneFerry)
	{
		m_id = userPlaneFerry.m_id;
		m_planeFerryId = userPlaneFerry.m_planeFerryId;
		m_level = userPlaneFerry.m_level;
		m_modelId = userPlaneFerry.m_modelId;
		m_nextModelId = userPlaneFerry.m_nextModelId;
		m_attract = userPlaneFerry.m_attract;
		m_nextAttract = userPlaneFerry.m_nextAttract;
		m_nextCost = userPlaneFerry.m_nextCost;
		m_passengers = userPlaneFerry.m_passengers;
	}

	public void LoadAsyncImage(System.Action<Sprite> callback)
	{
		// Loads the picture of the current model; the next level's model is not used for images
		// here.
		PlaneFerry.LoadAsyncImage(m_modelId, callback);
	}
}

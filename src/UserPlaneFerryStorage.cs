/*
 * Keeps a plane or ferry the player has stored, read from a server dictionary: its user id, which
 * is its key, and its master id, through which each image load finds the master plane or ferry.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A plane or ferry the player has put away, keyed by its user plane/ferry id.
/// </summary>
public class UserPlaneFerryStorage : ModelInterface<UserPlaneFerryStorage>
{
	int m_userPlaneFerryId;
	int m_planeFerryId;

	public int primaryKey { get { return m_userPlaneFerryId; } }
	public int userPlaneFerryId { get { return m_userPlaneFerryId; } }
	public int planeFerryId { get { return m_planeFerryId; } }
	/// <summary>
	/// Looked up again on each read, not kept.
	/// </summary>
	public PlaneFerry planeFerry { get { return Singleton<ServerDataManager>.I.GetPlaneFerry(m_planeFerryId); } }

	public int ParsePrimaryKey(Dictionary<string, object> dic)
	{
		return Util.ParseInt(dic, "upfId", 0);
	}

	public void Parse(Dictionary<string, object> dic)
	{
		// Reads the same key as ParsePrimaryKey, so primaryKey equals what ParsePrimaryKey gives
		// for the same dictionary.
		m_userPlaneFerryId = Util.ParseInt(dic, "upfId", 0);
		m_planeFerryId = Util.ParseInt(dic, "pfId", 0);
	}

	public void LoadAsyncImage(System.Action<Sprite> callback)
	{
		planeFerry.LoadAsyncImage(callback);
	}
}

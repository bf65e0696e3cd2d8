/*
 * Holds one map area's state, category, position lists and opening cost, parsed from a server
 * dictionary by ParseDictionary. remainingTime compares the stored completion timestamp with the
 * current Unix time, so an area opens without any further call. The static helpers look up
 * building sites in ServerDataManager's position maps, and areas by id through CasinoApp.
 */
using System.Collections.Generic;

/// <summary>
/// An area of the resort map: the building and decoration positions it holds, and what opening it
/// costs.
/// </summary>
public class Partition
{
	public enum State
	{
		Close,
		Openable,
		Upgrading,
		Open,
	}

	public enum Category
	{
		/// <summary>
		/// Numbering starts at 1, so a category of 0 has no name here.
		/// </summary>
		Ground = 1,
		Beach,
		Sea,
		Mountain,
		RightMountain,
	}

	int m_id;
	State m_state;
	Category m_category;
	Building.PosType m_posType;
	List<int> m_poses = new List<int>();
	List<int> m_decorationPoses = new List<int>();
	List<int> m_busStopIds = new List<int>();
	List<RequiredItem> m_requiredItems = new List<RequiredItem>();
	int m_cost;
	int m_openTime;
	int m_completingAt;

	public int id { get { return m_id; } }
	public State state { get { return m_state; } }
	public Category category { get { return m_category; } }
	public Building.PosType posType { get { return m_posType; } }
	public List<int> poses { get { return m_poses; } }
	public List<int> decorationPoses { get { return m_decorationPoses; } }
	public List<int> busStopIds { get { return m_busStopIds; } }
	public List<RequiredItem> requiredItems { get { return m_requiredItems; } }
	public int cost { get { return m_cost; } }
	/// <summary>
	/// Seconds that opening the area takes.
	/// </summary>
	public int openTime { get { return m_openTime; } }
	public int remainingTime
	{
		get
		{
			// Clamped at 0; for example, with completingAt 1000, 940 gives 60 and 1010 gives 0.
			int remaining = m_completingAt - (int)Util.UnixTimestamp;
			return remaining < 0 ? 0 : remaining;
		}
	}

	public bool IsCompleted()
	{
		// A completingAt of 0, the parsed default, counts as already complete.
		return remainingTime <= 0;
	}

	public void SetCompletingAt(int completingAt)
	{
		m_completingAt = completingAt;
	}

	public void Copy(Partition partition)
	{
		m_id = partition.m_id;
		m_state = partition.m_state;
		m_category = partition.m_category;
		m_posType = partition.m_posType;
		// The lists are shared with the source, not copied, so later changes to one partition's
		// lists show in the other.
		m_poses = partition.m_poses;
		m_decorationPoses = partition.m_decorationPoses;
		m_busStopIds = partition.m_busStopIds;
		m_requiredItems = partition.m_requiredItems;
		m_cost = partition.m_cost;
		m_openTime = partition.m_openTime;
		m_completingAt = partition.m_completingAt;
	}

	public static Partition ParseDictionary(Dictionary<string, object> dic)
	{
		var partition = new Partition();
		partition.m_id = Util.ParseInt(dic, "id", 0);
		// The casts keep any number unchecked; a missing state gives 0, which is Close.
		partition.m_state = (State)Util.ParseInt(dic, "state", 0);
		partition.m_category = (Category)Util.ParseInt(dic, "category", (int)Category.Ground);
		partition.m_posType = (Building.PosType)Util.ParseInt(dic, "posType", (int)Building.PosType.Ground);
		// Missing lists become empty rather than null, so callers can loop over them directly.
		partition.m_poses = Util.ParseListInt(dic, "poses") ?? new List<int>();
		partition.m_decorationPoses = Util.ParseListInt(dic, "decoPoses") ?? new List<int>();
		partition.m_busStopIds = Util.ParseListInt(dic, "busStopIds") ?? new List<int>();
		partition.m_requiredItems = RequiredItem.ParseRequiredItems(dic, "items");
		partition.m_cost = Util.ParseInt(dic, "cost", 0);
		partition.m_openTime = Util.ParseInt(dic, "openTime", 0);
		partition.m_completingAt = Util.ParseInt(dic, "completingAt", 0);
		return partition;
	}

	/// <summary>
	/// Building slots of the area: its positions that are not part of a large building site.
	/// </summary>
	public static int GetMiddleBuildingPosCount(Partition partition)
	{
		int count = 0;
		foreach (int pos in partition.poses)
		{
			if (Singleton<ServerDataManager>.I.largeBuildingPosMap.ContainsKey(pos)) continue;
			count++;
		}
		return count;
	}

	/// <summary>
	/// Whether the area holds a middle building site.
	/// </summary>
	public static bool CheckMiddleBuildingPos(Partition partition)
	{
		foreach (int pos in partition.poses)
		{
			// Returns at the first match; an area with no positions gives false.
			if (Singleton<ServerDataManager>.I.middleBuildingPosMap.ContainsKey(pos)) return true;
		}
		return false;
	}

	/// <summary>
	/// Area 1 is the company's own ground.
	/// </summary>
	public static bool IsHeadOfficePartition(int partitionId)
	{
		return partitionId == HEAD_OFFICE_PARTITION_ID;
	}

	public static bool IsMountainPartition(int partitionId)
	{
		var partition = Singleton<CasinoApp>.I.GetPartition(partitionId);
		// An id with no partition is not a mountain.
		return partition != null && (partition.category == Category.Mountain || partition.category == Category.RightMountain);
	}

	public static bool IsRightMountainPartition(int partitionId)
	{
		var partition = Singleton<CasinoApp>.I.GetPartition(partitionId);
		return partition != null && partition.category == Category.RightMountain;
	}

	const int HEAD_OFFICE_PARTITION_ID = 1;
}

using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// バス停.
/// </summary>
[Serializable]
public class BusStop
{
	/// <summary>
	/// 無効なバス停ID.
	/// </summary>
	public const int INVALID_BUSSTOP_ID = 0;


	[SerializeField]
	private int m_id;

	[SerializeField]
	private List<int> m_poses;


	/// <summary>
	/// Initializes a new instance of the <see cref="BusStop"/> class.
	/// </summary>
	/// <param name="id">Identifier.</param>
	/// <param name="poses">Poses.</param>
	public BusStop(int id, List<int> poses)
	{
		// The list is copied, so later changes to the caller's list do not reach this stop; a null
		// list throws.
		m_id = id;
		// コピーしてメンバー変数を保持.
		m_poses = new List<int>(poses);
	}


	/// <summary>
	/// バス停ID.
	/// </summary>
	/// <value>The identifier.</value>
	public int id { get { return m_id; } }


	/// <summary>
	/// 接続ポジション.
	/// </summary>
	/// <value>The poses.</value>
	public List<int> poses { get { return m_poses; } }


	/// <summary>
	/// ディクショナリからバス停を作成.
	/// </summary>
	/// <param name="dic">Dic.</param>
	public static BusStop ParseDictionary(Dictionary<string, object> dic)
	{
		// A missing id gives INVALID_BUSSTOP_ID; a missing or non-list "poses" gives an empty
		// list.
		int id = Util.ParseInt(dic, "id", INVALID_BUSSTOP_ID);
		List<int> poses = new List<int>();
		if (dic.ContainsKey("poses"))
		{
			List<object> balancingAllocations = dic["poses"] as List<object>;
			if (balancingAllocations != null)
			{
				poses = new List<int>(balancingAllocations.Count);
				foreach(object allocation in balancingAllocations)
				{
					poses.Add(Convert.ToInt32(allocation));
				}
			}
		}

		return new BusStop(id, poses);
	}
};

/*
 * For each bus stop on a route, collects the model transforms placed for it. Parse first clears
 * earlier results, then skips ids that are not bus stops or were already seen. It keeps only the
 * model position ids found in the given map, so a stop with none found still gets an empty list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;

/// <summary>
/// バスのルートの各バス停について、背景にあるバス停モデルの位置を集める
/// </summary>
public class BusstopModelPosParser
{
	Dictionary<int, List<Transform>> m_busstopModelPoses = new Dictionary<int, List<Transform>>();

	public Dictionary<int, List<Transform>> busstopModelPoses { get { return m_busstopModelPoses; } }

	public void Parse(ReadOnlyCollection<int> routes, Dictionary<int, Transform> busstopPositions)
	{
		m_busstopModelPoses.Clear();
		foreach (int relayPointId in routes)
		{
			if (m_busstopModelPoses.ContainsKey(relayPointId) || RelayPointNode.GetCategory(relayPointId) != RelayPointNode.Category.Busstop)
			{
				continue;
			}
			List<Transform> poses = new List<Transform>();
			foreach (int modelPosId in Singleton<ResortRelayPointManager>.I.GetBusstopModelPosIds(relayPointId))
			{
				Transform pos;
				if (busstopPositions.TryGetValue(modelPosId, out pos))
				{
					poses.Add(pos);
				}
			}
			m_busstopModelPoses.Add(relayPointId, poses);
		}
	}
}

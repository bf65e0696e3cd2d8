/*
 * Singleton that scans its child RelayPointNodes into a map by node id. For bus-stop nodes it also
 * records, in both directions, which model positions each bus-stop id has; these are the node's
 * children whose names are integers. Init runs Refresh once, and Refresh must run again after the
 * child hierarchy changes. Failed lookups return null, an empty list or
 * BusStop.INVALID_BUSSTOP_ID.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// マップの中継ポイントとバス停の管理
/// </summary>
public class ResortRelayPointManager : Singleton<ResortRelayPointManager>
{
	/// <summary>
	/// Node id to node, filled only by Refresh.
	/// </summary>
	Dictionary<int, RelayPointNode> m_relayPointNodeMap = new Dictionary<int, RelayPointNode>();
	// バス停ID → バス停モデル位置ID
	Dictionary<int, List<int>> m_busstopModelPosIdsMap = new Dictionary<int, List<int>>();
	/// <summary>
	/// Model position id to the bus-stop id it belongs to.
	/// </summary>
	Dictionary<int, int> m_busstopIdFromModelPosId = new Dictionary<int, int>();

	public Dictionary<int, RelayPointNode> relayPointNodeMap { get { return m_relayPointNodeMap; } }

	protected override void Init()
	{
		Refresh();
	}

	/// <summary>
	/// 子の中継ポイントを登録する. バス停ノードの子のうち名前が数値のものはバス停モデル位置.
	/// </summary>
	public void Refresh()
	{
		// All three maps are cleared first so nodes that have been removed drop out.
		m_relayPointNodeMap.Clear();
		m_busstopModelPosIdsMap.Clear();
		m_busstopIdFromModelPosId.Clear();
		foreach (RelayPointNode node in GetComponentsInChildren<RelayPointNode>(true))
		{
			// When two nodes share an id, the one found later wins.
			m_relayPointNodeMap[node.nodeId] = node;
			if (node.category != RelayPointNode.Category.Busstop)
			{
				continue;
			}
			// Every bus-stop id on a node gets the same positions: busstopIds [5,6] with children
			// named "1" and "2" give [1,2] for both 5 and 6, and positions 1 and 2 then map back
			// to 6, the last id.
			foreach (int busstopId in node.busstopIds)
			{
				// A fresh list for each bus-stop id, so no two map entries share one list.
				List<int> modelPosIds = new List<int>();
				foreach (Transform child in node.transform)
				{
					int modelPosId;
					// Children whose names are not integers are skipped.
					if (int.TryParse(child.name, out modelPosId))
					{
						modelPosIds.Add(modelPosId);
						m_busstopIdFromModelPosId[modelPosId] = busstopId;
					}
				}
				m_busstopModelPosIdsMap[busstopId] = modelPosIds;
			}
		}
	}

	public RelayPointNode GetRelayPointNode(int id)
	{
		RelayPointNode node;
		m_relayPointNodeMap.TryGetValue(id, out node);
		return node;
	}

	public List<int> GetBusstopModelPosIds(int busstopId)
	{
		List<int> ids;
		if (!m_busstopModelPosIdsMap.TryGetValue(busstopId, out ids))
		{
			// Unknown ids get a new empty list that is not stored in the map.
			ids = new List<int>();
		}
		return ids;
	}

	public int GetBusstopId(int busstopModelPosId)
	{
		int id;
		if (!m_busstopIdFromModelPosId.TryGetValue(busstopModelPosId, out id))
		{
			id = BusStop.INVALID_BUSSTOP_ID;
		}
		return id;
	}
}

/*
 * Shortest-path search over the nodes passed to Init. Edges point at RelayPointNodes and are
 * resolved back to search nodes through nodeId, with a cost list kept in parallel. Disabled nodes
 * cannot be entered. Find uses Dijkstra's method, picking the next node by a linear scan, and
 * returns the path from start to goal with both ends included.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 中継ポイント間の最短経路探索
/// </summary>
public class RouteSearch : MonoBehaviour
{
	public class Node
	{
		public int id;
		/// <summary>
		/// edgesTo[i] goes with edgesCost[i], so both lists must stay the same length and order.
		/// </summary>
		public List<RelayPointNode> edgesTo = new List<RelayPointNode>();
		public List<int> edgesCost = new List<int>();
		// 無効なノードは通れない
		public bool enabled;
	}

	Dictionary<int, Node> m_nodeMap = new Dictionary<int, Node>();

	public void Init(List<Node> nodeList)
	{
		m_nodeMap.Clear();
		foreach (Node node in nodeList)
		{
			// A later node with the same id replaces the earlier one.
			m_nodeMap[node.id] = node;
		}
	}

	/// <summary>
	/// startIdからgoalIdまでの最短経路(両端を含む)を探す. 見つからなければ空のリストでfalse.
	/// </summary>
	public bool Find(int startId, int goalId, out List<int> routeIds)
	{
		routeIds = new List<int>();
		Node goal;
		// Fails when start or goal is unknown or the goal is disabled; a disabled start is still
		// searched from.
		if (!m_nodeMap.ContainsKey(startId) || !m_nodeMap.TryGetValue(goalId, out goal) || !goal.enabled)
		{
			return false;
		}

		Dictionary<int, int> costs = new Dictionary<int, int>();
		Dictionary<int, int> prevIds = new Dictionary<int, int>();
		HashSet<int> done = new HashSet<int>();
		costs[startId] = 0;
		while (true)
		{
			// 未確定で最小コストのノード
			int currentId = 0;
			// Each step scans every known cost for the cheapest unfinished node.
			int currentCost = int.MaxValue;
			foreach (KeyValuePair<int, int> pair in costs)
			{
				if (!done.Contains(pair.Key) && pair.Value < currentCost)
				{
					currentId = pair.Key;
					currentCost = pair.Value;
				}
			}
			// No unfinished node is reachable, so the goal cannot be reached.
			if (currentCost == int.MaxValue)
			{
				return false;
			}
			// Stops when the goal is the cheapest unfinished node, since its cost is then final.
			if (currentId == goalId)
			{
				break;
			}
			done.Add(currentId);

			Node current = m_nodeMap[currentId];
			for (int i = 0; i < current.edgesTo.Count; ++i)
			{
				Node next;
				// Null links, ids not passed to Init and disabled nodes are skipped.
				if (current.edgesTo[i] == null || !m_nodeMap.TryGetValue(current.edgesTo[i].nodeId, out next) || !next.enabled)
				{
					continue;
				}
				int cost = currentCost + current.edgesCost[i];
				int oldCost;
				// Relaxation: with A→B cost 5, A→C 2 and C→B 2, B first gets 5, then 4 through C,
				// and its previous node becomes C.
				if (!costs.TryGetValue(next.id, out oldCost) || cost < oldCost)
				{
					costs[next.id] = cost;
					prevIds[next.id] = currentId;
				}
			}
		}

		// Walks the previous links back from the goal; when start equals goal the loop never runs
		// and the route is just [start].
		for (int id = goalId; id != startId; id = prevIds[id])
		{
			routeIds.Add(id);
		}
		routeIds.Add(startId);
		routeIds.Reverse();
		return true;
	}
}

using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The bus route the route editor proposes: RouteSearch over the relay points that
/// ResortRelayPointManager keeps, linked the way the map's nodes are.
/// </summary>
public class RouteSearchTests
{
	/// <summary>
	/// A map of relay points: 1-2-3-4 along the top, and the shorter 1-5-4 below; 6-7 stand apart.
	/// </summary>
	static RouteSearch Map()
	{
		var manager = new GameObject("RelayPoints").AddComponent<ResortRelayPointManager>();
		var nodes = new Dictionary<int, RelayPointNode>();
		for (int id = 1; id <= 7; ++id)
		{
			var node = new GameObject(id.ToString()).AddComponent<RelayPointNode>();
			node.transform.SetParent(manager.transform);
			nodes[id] = node;
		}
		Link(nodes[1], nodes[2]);
		Link(nodes[2], nodes[3]);
		Link(nodes[3], nodes[4]);
		nodes[1].bottom = nodes[5];
		nodes[5].top = nodes[1];
		Link(nodes[5], nodes[4]);
		Link(nodes[6], nodes[7]);
		manager.Refresh();

		// The nodes as the route editor hands them to the search: every link costs 1.
		var searchNodes = new List<RouteSearch.Node>();
		foreach (RelayPointNode relayNode in manager.relayPointNodeMap.Values)
		{
			var node = new RouteSearch.Node();
			node.id = relayNode.nodeId;
			node.enabled = true;
			foreach (RelayPointNode to in new[] { relayNode.top, relayNode.right, relayNode.left, relayNode.bottom })
			{
				if (to != null)
				{
					node.edgesTo.Add(to);
					node.edgesCost.Add(1);
				}
			}
			searchNodes.Add(node);
		}
		var search = manager.gameObject.AddComponent<RouteSearch>();
		search.Init(searchNodes);
		return search;
	}

	static void Link(RelayPointNode left, RelayPointNode right)
	{
		left.right = right;
		right.left = left;
	}

	[Fact]
	public void FindsTheShortestRoute()
	{
		List<int> route;
		Assert.True(Map().Find(1, 4, out route));
		Assert.Equal(new List<int> { 1, 5, 4 }, route);
	}

	[Fact]
	public void FindsNoRouteWhereTheMapHasNoPath()
	{
		List<int> route;
		Assert.False(Map().Find(1, 7, out route));
		Assert.Empty(route);
	}
}

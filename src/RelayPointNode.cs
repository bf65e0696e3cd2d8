/*
 * A road-map node that links to up to four neighbour nodes by direction and carries a category, a
 * validity flag and, for bus-stop nodes, the bus-stop ids it serves. Its id is the GameObject name
 * parsed as an integer, so every node's name must be integer text or nodeId throws. The static
 * GetCategory looks an id up in the map that ResortRelayPointManager builds from its children, and
 * returns None for an id that is not registered.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 道路の中継ポイント
/// </summary>
public class RelayPointNode : MonoBehaviour
{
	public enum Category
	{
		None,
		Point,
		Intersection,
		Busstop,
	}

	public enum Direction
	{
		None,
		Top,
		Right,
		Bottom,
		Left,
	}

	[SerializeField] Category m_category;
	[SerializeField] bool m_valid = true;
	[SerializeField] RelayPointNode m_top;
	[SerializeField] RelayPointNode m_right;
	[SerializeField] RelayPointNode m_bottom;
	[SerializeField] RelayPointNode m_left;
	// バス停ノードが受け持つバス停ID
	[SerializeField] List<int> m_busstopIds = new List<int>();

	// The node's name is its id.
	public int nodeId { get { return int.Parse(name); } }
	public Category category { get { return m_category; } set { m_category = value; } }
	public bool valid { get { return m_valid; } set { m_valid = value; } }
	public RelayPointNode top { get { return m_top; } set { m_top = value; } }
	public RelayPointNode right { get { return m_right; } set { m_right = value; } }
	public RelayPointNode bottom { get { return m_bottom; } set { m_bottom = value; } }
	public RelayPointNode left { get { return m_left; } set { m_left = value; } }
	public List<int> busstopIds { get { return m_busstopIds; } }

	/// <summary>
	/// Direction.None, or any value not listed, returns null, the same result as a missing link.
	/// </summary>
	public RelayPointNode GetNode(Direction dir)
	{
		switch (dir)
		{
		case Direction.Top: return m_top;
		case Direction.Right: return m_right;
		case Direction.Bottom: return m_bottom;
		case Direction.Left: return m_left;
		}
		return null;
	}

	/// <summary>
	/// Returns this node only when its category is Busstop, otherwise null, so the result can be
	/// null-checked instead of testing the category.
	/// </summary>
	public RelayPointNode GetBusstopNode()
	{
		return m_category == Category.Busstop ? this : null;
	}

	public static Category GetCategory(int id)
	{
		RelayPointNode node = Singleton<ResortRelayPointManager>.I.GetRelayPointNode(id);
		return node != null ? node.category : Category.None;
	}
}

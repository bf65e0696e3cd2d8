/*
 * Abstract record of one relay point on the route map: its node, id and row, a route state and a
 * combinable attribute set. Every change of state or attributes calls the abstract Refresh
 * straight away, so the subclass updates the icon on each change. The bus-stop and intersection
 * checks go through RelayPointNode.GetCategory, so they give false for ids that
 * ResortRelayPointManager has not registered.
 */
using UnityEngine;

/// <summary>
/// ルートマップ上の中継点(バス停・交差点)の情報とアイコン
/// </summary>
public abstract class RelayPointObjectInfo
{
	/// <summary>
	/// 中継点の属性. 組み合わせて持つ
	/// </summary>
	[System.Flags]
	public enum Attribute
	{
		/// <summary>
		/// The values are distinct powers of two, so any mix of them fits in one value and can be
		/// tested bit by bit.
		/// </summary>
		Normal = 1,
		Invalid = 2,
		ValidStartingPoint = 4,
		FixedStartingPoint = 8,
	}

	/// <summary>
	/// ルート上での状態
	/// </summary>
	public enum State
	{
		Invalid,
		Inactive,
		RelayPoint,
		RelayPointGhost,
	}

	public GameObject iconObject = null;

	RelayPointNode m_node;
	int m_id;
	int m_row;
	/// <summary>
	/// Stays Invalid until SetState is first called.
	/// </summary>
	State m_state = State.Invalid;
	/// <summary>
	/// Starts as Normal; SetAttribute replaces the whole set, while AddAttribute ORs new bits into
	/// it.
	/// </summary>
	Attribute m_attribute = Attribute.Normal;

	public RelayPointNode node { get { return m_node; } }
	public int id { get { return m_id; } }
	public int row { get { return m_row; } }
	public State state { get { return m_state; } }

	protected RelayPointObjectInfo(RelayPointNode node, int id, int row)
	{
		m_node = node;
		m_id = id;
		m_row = row;
	}

	public static bool IsBusstop(int id)
	{
		return RelayPointNode.GetCategory(id) == RelayPointNode.Category.Busstop;
	}

	public static bool IsIntersection(int id)
	{
		return RelayPointNode.GetCategory(id) == RelayPointNode.Category.Intersection;
	}

	public bool IsBusstop()
	{
		return IsBusstop(m_id);
	}

	public bool IsIntersection()
	{
		return IsIntersection(m_id);
	}

	public void SetState(State state)
	{
		m_state = state;
		Refresh();
	}

	public void SetAttribute(Attribute attribute)
	{
		m_attribute = attribute;
		Refresh();
	}

	public void AddAttribute(Attribute attribute)
	{
		m_attribute |= attribute;
		Refresh();
	}

	public bool CheckAttribute(Attribute attribute)
	{
		// True only when every bit of the argument is set: holding Normal|Invalid, checking
		// Invalid gives true, but checking Invalid|ValidStartingPoint gives false.
		return (m_attribute & attribute) == attribute;
	}

	/// <summary>
	/// 状態と属性をアイコンに反映する
	/// </summary>
	public abstract void Refresh();
}

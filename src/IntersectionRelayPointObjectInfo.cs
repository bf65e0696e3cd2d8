/*
 * At an intersection on the route, Refresh turns on the icon's intersection mark when the state is
 * RelayPoint or RelayPointGhost, and turns it off otherwise. The BuildingIconView is looked up
 * once and then cached, and nothing happens until the icon object exists.
 */
using UnityEngine;

/// <summary>
/// 交差点の中継点
/// </summary>
public class IntersectionRelayPointObjectInfo : RelayPointObjectInfo
{
	BuildingIconView m_buildingIconView = null;

	public BuildingIconView buildingIconView { get { return m_buildingIconView; } }

	public IntersectionRelayPointObjectInfo(RelayPointNode node, int id, int row) : base(node, id, row)
	{
	}

	/// <summary>
	/// ルートが通る交差点に印を出す
	/// </summary>
	public override void Refresh()
	{
		if (iconObject == null)
		{
			return;
		}
		if (m_buildingIconView == null)
		{
			m_buildingIconView = iconObject.GetComponent<BuildingIconView>();
		}
		if (m_buildingIconView != null)
		{
			m_buildingIconView.SetIntersectionActive(state == State.RelayPoint || state == State.RelayPointGhost);
		}
	}
}

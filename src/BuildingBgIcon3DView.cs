/*
 * Stores one of two states and tints the background sprite white for PartitionActive and gray for
 * Building; with no renderer assigned, only the state changes.
 */
using UnityEngine;

/// <summary>
/// マップ上の建物位置の下地アイコン
/// </summary>
public class BuildingBgIcon3DView : BuildingIconView
{
	public enum BuildingState
	{
		Building,
		PartitionActive,
	}

	BuildingState m_buildingState = BuildingState.Building;

	public BuildingState buildingState { get { return m_buildingState; } }

	public void SetBuildingState(BuildingState state)
	{
		m_buildingState = state;
		if (m_bgSpriteRenderer != null)
		{
			m_bgSpriteRenderer.color = state == BuildingState.PartitionActive ? Color.white : Color.gray;
		}
	}
}

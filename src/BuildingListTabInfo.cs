/*
 * Exposes its serialized list of new-count labels; the getter returns the list itself, not a copy.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 建物リストのタブの、新着数のラベル
/// </summary>
public class BuildingListTabInfo : MonoBehaviour
{
	[SerializeField] List<CasinoUILabel> m_newBuildingCountText = new List<CasinoUILabel>();

	public List<CasinoUILabel> newBuildingCountText { get { return m_newBuildingCountText; } }
}

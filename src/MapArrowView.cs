/*
 * Places one arrow per consecutive pair of relay points on the route. Each arrow sits midway
 * between the two icons and faces from the first toward the second. Every call destroys the
 * previous arrows first.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;

/// <summary>
/// ルートマップ上でバスの進む向きを示す矢印
/// </summary>
public class MapArrowView : MonoBehaviour
{
	[SerializeField] GameObject m_arrowPrefab = null;

	List<GameObject> m_arrows = new List<GameObject>();

	public void Init()
	{
		Clear();
	}

	void Clear()
	{
		foreach (GameObject arrow in m_arrows)
		{
			Destroy(arrow);
		}
		m_arrows.Clear();
	}

	/// <summary>
	/// ルートの各区間の中ほどに、進む向きの矢印を置く
	/// </summary>
	public void SetBusRoute(ReadOnlyCollection<int> busRoutes, ResortMap3DView mapView)
	{
		Clear();
		// For ids 5, 8 and 12 this gives arrows for 5 to 8 and 8 to 12; a pair with a missing
		// point or icon is skipped, and later pairs are still placed.
		for (int i = 0; i + 1 < busRoutes.Count; ++i)
		{
			RelayPointObjectInfo start = mapView.GetRelayPointObjectInfo(busRoutes[i]);
			RelayPointObjectInfo end = mapView.GetRelayPointObjectInfo(busRoutes[i + 1]);
			if (start == null || end == null || start.iconObject == null || end.iconObject == null)
			{
				continue;
			}
			Vector3 startPos = start.iconObject.transform.position;
			Vector3 endPos = end.iconObject.transform.position;
			GameObject arrow = Instantiate(m_arrowPrefab) as GameObject;
			arrow.transform.parent = transform;
			arrow.transform.position = (startPos + endPos) * 0.5f;
			arrow.transform.rotation = Quaternion.LookRotation(endPos - startPos);
			arrow.SetActive(true);
			m_arrows.Add(arrow);
		}
	}
}

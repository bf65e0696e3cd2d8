/*
 * Drives a bus model around the route loop at a fixed speed. SetBusRoute turns relay point ids
 * into icon positions and puts the car at the first one. Update then moves it toward each point in
 * turn and jumps back to the start after the last. Init clears the route, which stops the car.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;

/// <summary>
/// ルートマップ上を走るバスの模型
/// </summary>
public class MapCarView : MonoBehaviour
{
	/// <summary>
	/// World units per second; each frame moves at most SPEED times deltaTime.
	/// </summary>
	const float SPEED = 100f;

	[SerializeField] Transform m_modelRoot = null;

	GameObject m_model = null;
	List<Vector3> m_routePoses = new List<Vector3>();
	int m_targetIndex;

	/// <summary>
	/// 2点以上のルートがあるか
	/// </summary>
	public bool availableBusRoutes { get { return m_routePoses.Count >= 2; } }

	public void Init()
	{
		m_routePoses.Clear();
		m_targetIndex = 0;
	}

	public void SetModel(int miniModelId)
	{
		if (m_model != null)
		{
			Destroy(m_model);
		}
		Util.GetResourceGameObject(ref m_model, "Prefabs/Resort/MiniBus/MiniBus" + miniModelId, m_modelRoot, Vector3.zero);
	}

	public void SetAlpha(float alpha)
	{
		foreach (Renderer renderer in GetComponentsInChildren<Renderer>(true))
		{
			Color color = renderer.material.color;
			color.a = alpha;
			renderer.material.color = color;
		}
	}

	/// <summary>
	/// ルートの中継点を順に走る (null: no route, as the ghost route's clearing hands it)
	/// </summary>
	public void SetBusRoute(ReadOnlyCollection<int> busRoutes, ResortMap3DView mapView)
	{
		m_routePoses.Clear();
		// A null route counts as empty, which leaves the car stopped where it is.
		foreach (int id in busRoutes ?? new ReadOnlyCollection<int>(new int[0]))
		{
			RelayPointObjectInfo info = mapView.GetRelayPointObjectInfo(id);
			// Ids without info or an icon are skipped, so the route can hold fewer points than
			// ids.
			if (info != null && info.iconObject != null)
			{
				m_routePoses.Add(info.iconObject.transform.position);
			}
		}
		ReStartCar();
	}

	public void ReStartCar()
	{
		m_targetIndex = 0;
		if (m_routePoses.Count > 0)
		{
			transform.position = m_routePoses[0];
		}
	}

	void Update()
	{
		if (!availableBusRoutes)
		{
			return;
		}
		// Past the last point, the car jumps back to the first point rather than driving there;
		// for example, with 3 points, reaching index 2 makes the index 3, and the next frame
		// restarts it.
		if (m_targetIndex >= m_routePoses.Count)
		{
			ReStartCar();
		}
		Vector3 target = m_routePoses[m_targetIndex];
		Vector3 vec = target - transform.position;
		// The rotation is only set for a non-zero direction, so the car keeps its heading while it
		// sits exactly on a point.
		if (vec.sqrMagnitude > 0f)
		{
			transform.rotation = Quaternion.LookRotation(vec);
		}
		transform.position = Vector3.MoveTowards(transform.position, target, SPEED * Time.deltaTime);
		// MoveTowards never overshoots, so exact equality is reached on arrival.
		if (transform.position == target)
		{
			++m_targetIndex;
		}
	}
}

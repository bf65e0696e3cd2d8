/*
 * The board for one route-map partition: it holds the partition id, sets the plane's scale and
 * position, and shows or hides a highlight object. Init stores the id and starts with the
 * highlight off.
 */
using UnityEngine;

/// <summary>
/// ルートマップ上の区画の板
/// </summary>
public class RoutePartitionView : MonoBehaviour
{
	[SerializeField] GameObject m_plane = null;
	[SerializeField] GameObject m_activeObj = null;

	int m_partitionId;
	float m_deepest;

	public int partitionId { get { return m_partitionId; } }

	public void Init(int partitionId, Camera camera3d, Camera camera2d)
	{
		m_partitionId = partitionId;
		SetPartitionActive(false);
	}

	public void SetPlaneScale(Vector3 scale)
	{
		m_plane.transform.localScale = scale;
	}

	/// <summary>
	/// 一番奥のz. 区画の板はここに置く
	/// </summary>
	public void SetDeepest(float z)
	{
		// Stores z in m_deepest and sets the plane's local z to 0, keeping its x and y.
		m_deepest = z;
		Vector3 pos = m_plane.transform.localPosition;
		pos.z = 0f;
		m_plane.transform.localPosition = pos;
	}

	public void SetPartitionActive(bool active)
	{
		// A missing highlight object makes this a no-op.
		if (m_activeObj != null)
		{
			m_activeObj.SetActive(active);
		}
	}
}

using UnityEngine;

/// <summary>
/// A background object whose renderers are drawn only while it is within its distance of the
/// camera.
/// </summary>
public class CullingInfo
{
	private Transform m_transform;
	private float m_distance;
	private bool m_visible = true;

	public Transform transform
	{
		get { return m_transform; }
	}

	public CullingInfo(Transform transform, float distance)
	{
		m_transform = transform;
		m_distance = distance;
	}

	public void Update(Vector3 center)
	{
		SetVisible(Vector3.Distance(center, m_transform.position) <= m_distance);
	}

	public void SetVisible(bool visible)
	{
		if (m_visible == visible || m_transform == null)
		{
			return;
		}
		m_visible = visible;
		foreach (Renderer renderer in m_transform.GetComponentsInChildren<Renderer>(true))
		{
			renderer.enabled = visible;
		}
	}
}

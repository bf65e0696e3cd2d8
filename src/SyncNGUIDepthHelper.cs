using UnityEngine;

/// <summary>
/// Draws this object's renderers in the render queue of an NGUI panel, so they sort among the panel's widgets.
/// </summary>
public class SyncNGUIDepthHelper : MonoBehaviour
{
	/// <summary>
	/// NGUI starts the panels' render queues here.
	/// </summary>
	private const int StartingRenderQueue = 3000;

	[SerializeField]
	private UIPanel m_target;

	[SerializeField]
	private int m_offset;

	[SerializeField]
	private bool m_includeChildren = true;

	public void SetTarget(UIPanel target, int offset = 0, bool includeChildren = true)
	{
		m_target = target;
		m_offset = offset;
		m_includeChildren = includeChildren;
		Refresh();
	}

	public void Refresh()
	{
		if (m_target == null)
		{
			return;
		}
		int renderQueue = StartingRenderQueue + m_target.depth + m_offset;
		var renderers = m_includeChildren ? GetComponentsInChildren<Renderer>(true) : GetComponents<Renderer>();
		foreach (var renderer in renderers)
		{
			renderer.material.renderQueue = renderQueue;
		}
	}
}

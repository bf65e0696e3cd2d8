using System;
using UnityEngine;

/// <summary>
/// The NGUI panel that objects of one depth priority are put under.
/// </summary>
[Serializable]
public class DepthPriorityPanel
{
	[SerializeField]
	private DepthPriority m_depthPriority;

	[SerializeField]
	private UIPanel m_panel;

	public DepthPriorityPanel()
	{
	}

	public DepthPriorityPanel(DepthPriority depthPriority, UIPanel panel)
	{
		m_depthPriority = depthPriority;
		m_panel = panel;
	}

	public DepthPriority depthPriority { get { return m_depthPriority; } }

	public UIPanel panel { get { return m_panel; } }
}

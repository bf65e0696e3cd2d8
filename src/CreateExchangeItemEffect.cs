using System;
using UnityEngine;

/// <summary>
/// One chip of the exchange stack: it drops onto the stack when made, and on submit flies to the
/// chip counter and is gone.
/// </summary>
public class CreateExchangeItemEffect : DropItemEffect
{
	private float m_lastPosY;

	public void SetLastPosY(float lastPosY)
	{
		m_lastPosY = lastPosY;
	}

	private void Start()
	{
		iTween.MoveTo(gameObject, iTween.Hash("y", m_lastPosY, "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.easeInQuad));
	}

	/// <summary>
	/// The goal is on the GUI camera's screen, so it is brought into the world camera's space.
	/// </summary>
	public void StartSubmitEffect()
	{
		Vector3 goal = m_goalPos.position;
		if (m_worldCamera != null && m_guiCamera != null && m_worldCamera != m_guiCamera)
		{
			Vector3 screen = m_guiCamera.WorldToScreenPoint(goal);
			screen.z = Vector3.Distance(m_worldCamera.transform.position, transform.position);
			goal = m_worldCamera.ScreenToWorldPoint(screen);
		}
		iTween.MoveTo(gameObject, iTween.Hash(
			"position", goal,
			"time", 0.3f,
			"easetype", iTween.EaseType.easeInQuad,
			"oncomplete", (Action)(() =>
			{
				Destroy(gameObject);
			})));
	}
}

using UnityEngine;

/// <summary>
/// Raised floor area (a stage or a step): the player walking into it is lifted by m_addY above
/// m_defY and put back on m_defY when leaving.
/// </summary>
public class PlayerPosYTrigger : MonoBehaviour
{
	public float m_defY;
	public float m_addY;

	private void OnTriggerEnter(Collider collider)
	{
		if (collider.name == "CasinoPlayerView")
		{
			SetPosY(collider.transform, m_defY + m_addY);
		}
	}

	private void OnTriggerExit(Collider collider)
	{
		if (collider.name == "CasinoPlayerView")
		{
			SetPosY(collider.transform, m_defY);
		}
	}

	private void SetPosY(Transform target, float y)
	{
		Vector3 pos = target.localPosition;
		pos.y = y;
		target.localPosition = pos;
	}
}

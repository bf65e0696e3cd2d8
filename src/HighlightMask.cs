/*
 * Fits a sprite over one bet area: Show stores the area, and the next Update moves and scales the
 * mask onto it, then forgets it, so each Show is applied once.
 */
using UnityEngine;

/// <summary>
/// Mask drawn over the sic bo bet area under the pointer.
/// </summary>
public class HighlightMask : MonoBehaviour
{
	SpriteRenderer m_spriteRenderer;

	SicBoBetTableController.SicBoBetPoint m_sicBetPoint;

	void Update()
	{
		if (m_spriteRenderer == null)
		{
			m_spriteRenderer = GetComponent<SpriteRenderer>();
		}

		if (m_spriteRenderer != null && m_sicBetPoint != null)
		{
			Transform trans = transform;
			// Dividing the area's local size by the sprite's own size gives the scale; for
			// example, an area 6 wide over a sprite 2 wide gives an x scale of 3.
			Bounds bounds = m_spriteRenderer.sprite.bounds;
			Vector3 local = m_sicBetPoint.WorldToLocal(trans);

			trans.position = m_sicBetPoint.GetPosition();
			trans.localScale = new Vector3(local.x / bounds.size.x, local.y / bounds.size.y, 1f);
			// Local z is forced back to 0, so the mask stays in its parent's plane whatever depth
			// the bet point's position had.
			trans.localPosition = new Vector3(trans.localPosition.x, trans.localPosition.y, 0f);

			m_sicBetPoint = null;
		}
	}

	public void Show(SicBoBetTableController.SicBoBetPoint sicBetPoint)
	{
		m_sicBetPoint = sicBetPoint;
	}
}

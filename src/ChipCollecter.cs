using UnityEngine;

/// <summary>
/// Flies a chip on the table to a player's seat on the 2D UI, then removes it.
/// </summary>
public class ChipCollecter : MonoBehaviour
{
	private const float TIME = 0.8f;

	public void Play(Camera cam2d, Camera cam3d, Transform target, bool isLinear)
	{
		// The seat's screen point, taken back into the 3D scene at the chip's own depth.
		var screenPos = cam2d.WorldToScreenPoint(target.position);
		screenPos.z = (cam3d.transform.position - transform.position).magnitude;
		var toPos = cam3d.ScreenToWorldPoint(screenPos);

		iTween.MoveTo(gameObject, iTween.Hash(
			"position", toPos,
			"time", TIME,
			"easetype", isLinear ? iTween.EaseType.linear : iTween.EaseType.easeInQuad));
		Destroy(gameObject, TIME);
	}
}

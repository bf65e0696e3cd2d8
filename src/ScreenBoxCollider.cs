/*
 * Sizes a BoxCollider at start to span the screen in UI root units: with a 1920x1080 screen and a
 * manual height of 640, the size becomes 1137 by 640, with zero depth.
 */
using UnityEngine;

public class ScreenBoxCollider : MonoBehaviour
{
	[SerializeField]
	private UIRoot m_uiRoot;

	private void Awake()
	{
		BoxCollider boxCollider = GetComponent<BoxCollider>();
		if (boxCollider != null)
		{
			boxCollider.size = new Vector3((int)(Screen.width * ((float)m_uiRoot.manualHeight / (float)Screen.height)), (float)m_uiRoot.manualHeight, 0.0f);
		}
	}
}

using UnityEngine;

/// <summary>
/// Viewport rect manipulator. Add this script to any game object that also has UICamera attached to it,
/// then link the source camera to it, specify the top left and bottom right transforms, and voila --
/// your camera will only draw to that portion of the screen.
/// </summary>

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;

	Camera mCam;

	void Start ()
	{
		mCam = GetComponent<Camera>();
		if (sourceCamera == null) sourceCamera = Camera.main;
	}

	void LateUpdate ()
	{
		if (topLeft != null && bottomRight != null)
		{
			var p0 = sourceCamera.WorldToScreenPoint(topLeft.position);
			var p1 = sourceCamera.WorldToScreenPoint(bottomRight.position);

			// Viewport rect is normalized 0..1 with y up, so x comes from the top-left marker and
			// y from the bottom-right one. Screen 1000x500, p0 (100,400), p1 (600,100) gives (0.1,
			// 0.2, 0.5, 0.6).
			var rect = new Rect(
				p0.x / Screen.width,
				p1.y / Screen.height,
				(p1.x - p0.x) / Screen.width,
				(p0.y - p1.y) / Screen.height);

			// Ortho size scales with the covered height: fullSize 1 at height 0.6 gives 0.6.
			var size = fullSize * rect.height;

			// Assigns only on change, since this runs every frame.
			if (rect != mCam.rect) mCam.rect = rect;
			if (mCam.orthographicSize != size) mCam.orthographicSize = size;
		}
	}
}

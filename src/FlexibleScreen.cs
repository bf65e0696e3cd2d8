using UnityEngine;

public class FlexibleScreen : MonoBehaviour 
{
	private const float ASPECT_IPAD    = 4f / 3f;
	private const float ASPECT_IPHONE  = 480f / 320f;
	private const float ASPECT_IPHONE5 = 16f / 9f;
	
	[SerializeField] private Camera   m_camera;
	[SerializeField] private bool     m_fixedLocalPosition;
	private float m_aspect;

	public void SetCamera(Camera cam)
	{
		m_camera = cam;
	}

	public float x      { get; private set; }
	public float y      { get; private set; }
	public float unit   { get; private set; }
	public float width  { get { return x * unit; } }
	public float height { get { return y * unit; } }

	private void Start() {
		Refresh();
	}

	/// <summary>
	/// Sets the camera, then recomputes the screen size and re-places every FlexibleOrigin below
	/// this object, inactive ones included, and sizes the borders below it; needs m_camera to be set.
	/// </summary>
	public void Refresh()
	{
		float resolution = Aspect.contentHeight;

		m_aspect = m_camera.aspect;
		m_camera.orthographicSize = resolution/2;
		if(m_fixedLocalPosition == false)
		{
			m_camera.transform.localPosition = Vector3.back * 500;
		}

		// Height is fixed at 100 units and width follows the aspect, e.g. 16/9 gives x of about
		// 177.8.
		y = 100;
		x = y * m_aspect ;

		// One unit in world space; with a content height of 640 a unit is 6.4.
		unit = resolution / 100;

		FlexibleOrigin[] childlen = GetComponentsInChildren<FlexibleOrigin>(true);
		foreach (FlexibleOrigin child in childlen) {
			child.Refresh(this);
		}
		// Borders sized before this screen's Start read a zero size; they are sized again here.
		foreach (FlexibleSpriteBoarder boarder in GetComponentsInChildren<FlexibleSpriteBoarder>(true)) {
			boarder.Refresh();
		}
	}
}

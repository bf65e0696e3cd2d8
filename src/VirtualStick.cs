using UnityEngine;

/// <summary>
/// On-screen joystick: a press sets its base, and dragging gives the direction the player walks,
/// in the UI's virtual pixels and capped at the stick's radius.
/// </summary>
public class VirtualStick : MonoBehaviour
{
	/// <summary>
	/// 0 is the base, 1 the knob.
	/// </summary>
	[SerializeField]
	private UISprite[] m_punicons = new UISprite[0];
	[SerializeField]
	private float m_radius = 150.0f;

	private int m_manualWidth;
	private int m_manualHeight;
	private bool m_isTouching;
	private Vector2 m_startPosition;
	private Vector2 m_stickDirection;

	public Vector2 StickDirection
	{
		get { return m_stickDirection; }
	}

	public bool isTouching
	{
		get { return m_isTouching; }
	}

	public void SetManualSize(int width, int height)
	{
		m_manualWidth = width;
		m_manualHeight = height;
	}

	public void SetPuniconSpriteColor(int index, Color color)
	{
		if (index < m_punicons.Length && m_punicons[index] != null)
		{
			m_punicons[index].color = color;
		}
	}

	public void SetVirtualStickDisp(bool disp)
	{
		foreach (UISprite punicon in m_punicons)
		{
			if (punicon != null)
			{
				punicon.gameObject.SetActive(disp);
			}
		}
		if (!disp)
		{
			m_isTouching = false;
			m_stickDirection = Vector2.zero;
		}
	}

	/// <summary>
	/// Follows the press: it starts the stick where it lands, moves the knob while held and lets
	/// go on release.
	/// </summary>
	public void HandleTouchEvent()
	{
		Vector2 position = ToVirtualPosition(Input.mousePosition);
		if (Input.GetMouseButtonDown(0))
		{
			m_startPosition = position;
			m_stickDirection = Vector2.zero;
			SetVirtualStickDisp(true);
			m_isTouching = true;
			SetPuniconPosition(0, m_startPosition);
		}
		if (m_isTouching && Input.GetMouseButton(0))
		{
			m_stickDirection = Vector2.ClampMagnitude(position - m_startPosition, m_radius);
			SetPuniconPosition(1, m_startPosition + m_stickDirection);
		}
		if (Input.GetMouseButtonUp(0))
		{
			SetVirtualStickDisp(false);
		}
	}

	private Vector2 ToVirtualPosition(Vector3 screenPosition)
	{
		if (m_manualWidth <= 0 || m_manualHeight <= 0 || Screen.width <= 0 || Screen.height <= 0)
		{
			return new Vector2(screenPosition.x, screenPosition.y);
		}
		// The UI's origin is the screen centre.
		return new Vector2((screenPosition.x / Screen.width - 0.5f) * m_manualWidth, (screenPosition.y / Screen.height - 0.5f) * m_manualHeight);
	}

	private void SetPuniconPosition(int index, Vector2 position)
	{
		if (index < m_punicons.Length && m_punicons[index] != null)
		{
			m_punicons[index].transform.localPosition = new Vector3(position.x, position.y, 0.0f);
		}
	}
}

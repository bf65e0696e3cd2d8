using UnityEngine;

/// <summary>
/// A button hit by ButtonManager's raycasts: its name tells the controller which button was pressed, its sound plays on release.
/// </summary>
public class Button : MonoBehaviour
{
	[SerializeField]
	private string m_btnName;

	[SerializeField]
	private string m_soundName;

	/// <summary>
	/// Whether the button shrinks a little while it is the one hit.
	/// </summary>
	public bool useHighlight = true;

	private bool m_isActive;
	private Vector3 m_defaultScale;
	private System.Action m_mouseButtonDownCallback;
	private System.Action m_mouseButtonCallback;
	private System.Action m_mouseButtonUpCallback;

	public string btnName
	{
		get
		{
			if (string.IsNullOrEmpty(m_btnName))
			{
				return gameObject.name;
			}
			return m_btnName;
		}
	}

	public string soundName { get { return m_soundName; } }

	public void SetBtnName(string btnName)
	{
		m_btnName = btnName;
	}

	public void SetSoundName(string soundName)
	{
		m_soundName = soundName;
	}

	public void SetMouseButtonDownCallback(System.Action callback)
	{
		m_mouseButtonDownCallback = callback;
	}

	public void SetMouseButtonCallback(System.Action callback)
	{
		m_mouseButtonCallback = callback;
	}

	public void SetMouseButtonUpCallback(System.Action callback)
	{
		m_mouseButtonUpCallback = callback;
	}

	/// <summary>
	/// A button that is not interactable has no collider to hit; with changeColor its sprites are greyed too.
	/// </summary>
	public void SetInteractable(bool interactable, bool changeColor = true)
	{
		var boxCollider = GetComponent<Collider>();
		if (boxCollider != null)
		{
			boxCollider.enabled = interactable;
		}
		if (changeColor)
		{
			foreach (var sprite in GetComponentsInChildren<SpriteRenderer>(true))
			{
				sprite.color = interactable ? Color.white : Color.gray;
			}
		}
	}

	public void Active()
	{
		if (!m_isActive && useHighlight)
		{
			m_defaultScale = transform.localScale;
			transform.localScale = m_defaultScale * 0.95f;
		}
		m_isActive = true;
	}

	public void Deactive()
	{
		if (m_isActive && useHighlight)
		{
			transform.localScale = m_defaultScale;
		}
		m_isActive = false;
	}

	public void MouseButtonDown()
	{
		if (m_mouseButtonDownCallback != null)
		{
			m_mouseButtonDownCallback();
		}
	}

	public void MouseButton()
	{
		if (m_mouseButtonCallback != null)
		{
			m_mouseButtonCallback();
		}
	}

	public void MouseButtonUp()
	{
		if (m_mouseButtonUpCallback != null)
		{
			m_mouseButtonUpCallback();
		}
	}
}

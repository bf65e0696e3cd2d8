// Stand-in for NGUI's panels and scrolling (UIPanel, UIScrollView, UIDragScrollView, UICenterOnChild, UIScrollBar, UIRoot, UIAnchor): they keep their clip region and move their content over frames; nothing is drawn.
using UnityEngine;

public class UIPanel : UIRect
{
	public int depth;
	public Vector4 baseClipRegion = new Vector4(0f, 0f, 300f, 200f);
	public Vector2 clipOffset;
	/// <summary>
	/// A plain field here, false unless set, so IsVisible returns true for everything; in NGUI
	/// hasClipping is read-only and follows the panel's clipping mode.
	/// </summary>
	public bool hasClipping;
	float m_alpha = 1f;

	public override float alpha
	{
		get { return m_alpha; }
		set { m_alpha = value; }
	}

	public float height { get { return baseClipRegion.w; } }

	Rect clipRect { get { return new Rect(baseClipRegion.x + clipOffset.x - baseClipRegion.z / 2f, baseClipRegion.y + clipOffset.y - baseClipRegion.w / 2f, baseClipRegion.z, baseClipRegion.w); } }

	public Vector3[] worldCorners { get { return Corners(transform, clipRect); } }

	public static Vector3[] Corners(Transform trans, Rect r)
	{
		return new Vector3[] { trans.TransformPoint(new Vector3(r.xMin, r.yMin, 0f)), trans.TransformPoint(new Vector3(r.xMin, r.yMax, 0f)), trans.TransformPoint(new Vector3(r.xMax, r.yMax, 0f)), trans.TransformPoint(new Vector3(r.xMax, r.yMin, 0f)) };
	}

	public bool IsVisible(Vector3 worldPos)
	{
		return !hasClipping || clipRect.Contains(transform.InverseTransformPoint(worldPos));
	}

	public bool IsVisible(Vector3 a, Vector3 b, Vector3 c, Vector3 d)
	{
		if (!hasClipping) return true;
		Vector3 min = transform.InverseTransformPoint(a), max = min;
		foreach (Vector3 corner in new Vector3[] { b, c, d })
		{
			Vector3 local = transform.InverseTransformPoint(corner);
			min = Vector3.Min(min, local);
			max = Vector3.Max(max, local);
		}
		return clipRect.Overlaps(new Rect(min.x, min.y, max.x - min.x, max.y - min.y));
	}

	public static UIPanel Find(Transform trans)
	{
		return NGUITools.FindInParents<UIPanel>(trans);
	}
}

public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted }
	public delegate void OnDragNotification();

	public Movement movement = Movement.Horizontal;
	public OnDragNotification onDragStarted;
	public bool isDragging { get; private set; }
	bool m_started;
	Vector3 m_startPosition;
	Vector2 m_startOffset;

	// NGUI requires a panel beside every scroll view.
	public UIPanel panel { get { return GetComponent<UIPanel>() ?? gameObject.AddComponent<UIPanel>(); } }
	public bool canMoveHorizontally { get { return movement != Movement.Vertical; } }
	public bool canMoveVertically { get { return movement != Movement.Horizontal; } }

	void Awake()
	{
		Remember();
	}

	void Remember()
	{
		if (m_started) return;
		m_started = true;
		m_startPosition = transform.localPosition;
		if (panel != null) m_startOffset = panel.clipOffset;
	}

	public void MoveRelative(Vector3 relative)
	{
		Remember();
		transform.localPosition += relative;
		if (panel != null) panel.clipOffset -= new Vector2(relative.x, relative.y);
	}

	/// <summary>
	/// Restores the position and clip offset remembered at Awake; NGUI's ResetPosition instead
	/// moves the view to the start of its content bounds by its content pivot.
	/// </summary>
	public void ResetPosition()
	{
		Remember();
		transform.localPosition = m_startPosition;
		if (panel != null) panel.clipOffset = m_startOffset;
	}

	public void Press(bool pressed)
	{
		if (pressed && !isDragging && onDragStarted != null) onDragStarted();
		isDragging = pressed;
	}

	public void Drag(Vector2 delta)
	{
		if (!enabled) return;
		// Moves the content by the raw delta with no momentum and no restriction to the panel's
		// bounds, unlike NGUI's UIScrollView.
		MoveRelative(new Vector3(canMoveHorizontally ? delta.x : 0f, canMoveVertically ? delta.y : 0f, 0f));
	}
}

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;

	void Start()
	{
		if (scrollView == null) scrollView = NGUITools.FindInParents<UIScrollView>(transform);
	}

	void OnPress(bool pressed)
	{
		if (scrollView != null) scrollView.Press(pressed);
	}

	void OnDrag(Vector2 delta)
	{
		if (scrollView != null) scrollView.Drag(delta);
	}
}

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	public OnCenterCallback onCenter;
	public System.Action onFinished;
	public GameObject centeredObject { get; private set; }
	UIScrollView m_scrollView;
	Vector3 m_remaining;

	public void CenterOn(Transform target)
	{
		m_scrollView = NGUITools.FindInParents<UIScrollView>(transform);
		centeredObject = target != null ? target.gameObject : null;
		m_remaining = Vector3.zero;
		UIPanel panel = m_scrollView != null ? m_scrollView.panel : null;
		if (target != null && panel != null)
		{
			Vector3 local = panel.transform.InverseTransformPoint(target.position);
			Vector2 center = new Vector2(panel.baseClipRegion.x + panel.clipOffset.x, panel.baseClipRegion.y + panel.clipOffset.y);
			m_remaining = new Vector3(m_scrollView.canMoveHorizontally ? center.x - local.x : 0f, m_scrollView.canMoveVertically ? center.y - local.y : 0f, 0f);
		}
		if (onCenter != null) onCenter(centeredObject);
		if (m_remaining == Vector3.zero) Finish();
	}

	void Update()
	{
		if (m_remaining == Vector3.zero || m_scrollView == null) return;
		Vector3 step = m_remaining.magnitude < 0.5f ? m_remaining : m_remaining * Mathf.Min(1f, 8f * Time.deltaTime);
		m_scrollView.MoveRelative(step);
		m_remaining -= step;
		if (m_remaining == Vector3.zero) Finish();
	}

	void Finish()
	{
		if (onFinished != null) onFinished();
	}
}

public class UIScrollBar : MonoBehaviour
{
	/// <summary>
	/// A plain field: setting it moves nothing and raises no change event, unlike NGUI's
	/// UIScrollBar value.
	/// </summary>
	public float value;
}

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;
}

public class UIAnchor : MonoBehaviour
{
}

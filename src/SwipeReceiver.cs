/*
 * Turns left-mouse-button drags on this camera's view into swipe events. A press records the
 * position and the object hit by a ray from the camera. While the button stays down, each move far
 * enough from the last reported position raises OnSwipeStart once, then OnSwipe with the
 * positions, delta and frame time, plus the hovered object if asked for. Release clears the shared
 * SwipeInfo and raises OnSwipeEnd only if OnSwipeStart fired.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class SwipeReceiver : MonoBehaviour
{
	[System.Serializable]
	public class SwipeInfo
	{
		public Vector3 beforePosition;
		public Vector3 afterPosition;
		public Vector3 delta;

		public float deltaTime;

		public GameObject startTouchObject;
		public GameObject hoverObject;

		public void SetPosition(Vector3 before, Vector3 after)
		{
			this.beforePosition = before;
			this.afterPosition = after;
			this.delta = after - before;
		}

		public void Clear()
		{
			// Negative infinity marks that no position has been recorded since the last release.
			this.beforePosition = this.afterPosition = new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
			this.delta = Vector3.zero;
			this.deltaTime = 0;
			this.startTouchObject = null;
			this.hoverObject = null;
		}

		public SwipeInfo Clone()
		{
			return new SwipeInfo()
			{
				beforePosition = this.beforePosition,
				afterPosition = this.afterPosition,
				delta = this.delta,
				deltaTime = this.deltaTime,
				startTouchObject = this.startTouchObject,
				hoverObject = this.hoverObject,
			};
		}
	}

	[SerializeField]
	private SwipeInfo m_SwipeInfo;

	[SerializeField]
	private bool m_NeedHoverObject;

	private bool m_FireSwipeStart;
	[SerializeField]
	private float m_SqrMagnitude = 100.0f;

	public event System.Action<SwipeInfo> OnSwipe;					// ふれた
	public event System.Action<SwipeInfo> OnSwipeStart;	// スワイプ開始
	public event System.Action OnSwipeEnd;			// スワイプ終了

	void Start()
	{
		m_SwipeInfo = new SwipeInfo();
		m_SwipeInfo.Clear();
	}

	void Update()
	{
		if(Input.GetMouseButtonDown(0))
		{
			// Before and after are both the press point, so the held-button branch skips this
			// frame until the pointer moves.
			m_SwipeInfo.SetPosition(Input.mousePosition, Input.mousePosition);
			m_SwipeInfo.startTouchObject = Raycast(Input.mousePosition);
		}
		if(Input.GetMouseButton(0) && m_SwipeInfo.afterPosition != Input.mousePosition)
		{
			// afterPosition only advances on reported moves, so small moves add up: with the
			// default 100 (10 pixels), a move of 6 pixels and then 6 more is reported once the
			// total reaches 12.
			if((Input.mousePosition - m_SwipeInfo.afterPosition).sqrMagnitude < m_SqrMagnitude)
			{
				return;
			}
			if(!m_FireSwipeStart)
			{
				if(OnSwipeStart != null)
				{
					// Listeners get a copy, so later frames and Clear don't change what they hold.
					OnSwipeStart(m_SwipeInfo.Clone());
				}
				m_FireSwipeStart = true;
			}
			m_SwipeInfo.deltaTime = Time.deltaTime;
			m_SwipeInfo.SetPosition(m_SwipeInfo.afterPosition, Input.mousePosition);
			if(m_NeedHoverObject)
			{
				m_SwipeInfo.hoverObject = Raycast(Input.mousePosition);
			}
			if(OnSwipe != null)
			{
				OnSwipe(m_SwipeInfo.Clone());
			}
		}
		if(Input.GetMouseButtonUp(0))
		{
			m_SwipeInfo.Clear();
			if(m_FireSwipeStart)
			{
				if(OnSwipeEnd != null)
				{
					OnSwipeEnd();
				}
				m_FireSwipeStart = false;
			}
		}
	}
	GameObject Raycast(Vector3 screenPosition)
	{
		RaycastHit hit;
		Ray ray = this.camera.ScreenPointToRay (Input.mousePosition);
		// Only colliders on the camera GameObject's own layer can be hit.
		if (Physics.Raycast (ray, out hit, Mathf.Infinity, 1 << this.camera.gameObject.layer)) {
			return hit.collider.gameObject;
		}
		return null;
	}
}

/*
 * Pans a resort bus-route camera rig when the user drags one finger or the mouse, and moves it
 * along z when the user pinches with two fingers or holds a second button. Input is read by a
 * small state machine. The Began, MovedSlide and MovedPinch states are shared singletons: each
 * reads Unity input and returns the next state, or null to stay where it is. A slide shifts the
 * rig by the pointer delta. A pinch turns the change in finger spread into beforeVec.y, and
 * UpdateCameraSlide converts that into z motion. Every position change passes through
 * UpdateCameraPosition, which clamps x and z.
 */
using System;
using UnityEngine;

public class ResortBusRouteCamera : MonoBehaviour
{
	/// <summary>
	/// Each handler gets the camera it drives and returns the state to switch to, or null to keep
	/// the current state.
	/// </summary>
	public interface TouchEventStateInterface
	{
		TouchEventStateInterface HandleTouchEvent(ResortBusRouteCamera busRouteCamera);

		TouchEventState GetState();
	}

	public enum TouchEventState
	{
		Began,
		MovedPinch,
		MovedSlide
	}

	/// <summary>
	/// Idle state: decides from this frame's input whether a slide or a pinch starts.
	/// </summary>
	private class BeganTouchEventState : SimpleSingleton<BeganTouchEventState>, TouchEventStateInterface
	{
		public TouchEventState GetState()
		{
			return TouchEventState.Began;
		}

		public TouchEventStateInterface HandleTouchEvent(ResortBusRouteCamera busRouteCamera)
		{
			if (!IsPinchInTrigger())
			{
				TouchPhase touchPhase = TouchPhase.Canceled;
				Vector3 vector = Vector3.zero;
				if (Input.touchCount > 0)
				{
					touchPhase = Input.GetTouch(0).phase;
					vector = Input.GetTouch(0).position;
				}
				else
				{
					// With no touches, a held or newly pressed left mouse button counts as a begun
					// touch at the mouse position.
					if (Input.GetMouseButton(0) || Input.GetMouseButtonDown(0))
					{
						touchPhase = TouchPhase.Began;
					}
					vector = Input.mousePosition;
				}
				if (touchPhase == TouchPhase.Began || touchPhase == TouchPhase.Moved)
				{
					return SimpleSingleton<MovedSlideTouchEventState>.I.Init(busRouteCamera, vector);
				}
			}
			else
			{
				TouchPhase touchPhase2 = TouchPhase.Canceled;
				Vector3 vector2 = Vector3.zero;
				Vector3 vector3 = Vector3.zero;
				if (Input.touchCount > 1)
				{
					if (Input.GetTouch(0).phase == TouchPhase.Began || Input.GetTouch(1).phase == TouchPhase.Began || Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved)
					{
						touchPhase2 = TouchPhase.Began;
					}
					vector2 = Input.GetTouch(0).position;
					vector3 = Input.GetTouch(1).position;
				}
				else
				{
					if (Input.GetMouseButton(0) || Input.GetMouseButtonDown(0))
					{
						touchPhase2 = TouchPhase.Began;
					}
					// For a mouse pinch, the screen centre is the first point and the mouse is the
					// second, so moving the mouse toward or away from the centre zooms.
					vector2 = new Vector3((float)Screen.width / 2f, (float)Screen.height / 2f);
					vector3 = Input.mousePosition;
				}
				if (touchPhase2 == TouchPhase.Began)
				{
					return SimpleSingleton<MovedPinchTouchEventState>.I.Init(busRouteCamera, vector2, vector3);
				}
			}
			// Null means no gesture started. The pinch and slide states rely on this to tell
			// "nothing pressed" from "new gesture".
			return null;
		}
	}

	private class MovedPinchTouchEventState : SimpleSingleton<MovedPinchTouchEventState>, TouchEventStateInterface
	{
		/// <summary>
		/// Finger distance from the previous frame, floored at 1 so the division in
		/// HandleTouchEvent can never be by zero. Because the state is a singleton, this value is
		/// shared by every camera.
		/// </summary>
		private float m_beforeDist;

		public TouchEventState GetState()
		{
			return TouchEventState.MovedPinch;
		}

		public TouchEventStateInterface Init(ResortBusRouteCamera busRouteCamera, Vector3 touchPos1, Vector3 touchPos2)
		{
			this.m_beforeDist = Vector3.Distance(touchPos1, touchPos2);
			if (this.m_beforeDist < 1f)
			{
				this.m_beforeDist = 1f;
			}
			// Clears leftover slide motion so the first pinch step starts from zero.
			busRouteCamera.beforeVec = Vector2.zero;
			return this;
		}

		public TouchEventStateInterface HandleTouchEvent(ResortBusRouteCamera busRouteCamera)
		{
			TouchPhase touchPhase = TouchPhase.Canceled;
			Vector3 vector = Vector3.zero;
			Vector3 vector2 = Vector3.zero;
			if (!ResortBusRouteCamera.IsPinchInTrigger())
			{
				// When the pinch trigger is released, Began's logic runs again, so a remaining
				// finger or held button goes straight into a slide. If nothing is pressed,
				// cameraSlideFlag is set and the machine returns to idle.
				TouchEventStateInterface touchEventStateInterface = SimpleSingleton<BeganTouchEventState>.I.HandleTouchEvent(busRouteCamera);
				if (touchEventStateInterface != null)
				{
					return touchEventStateInterface;
				}
				busRouteCamera.cameraSlideFlag = true;
				return SimpleSingleton<BeganTouchEventState>.I;
			}
			else
			{
				if (Input.touchCount > 0)
				{
					if (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(1).phase == TouchPhase.Ended)
					{
						touchPhase = TouchPhase.Ended;
					}
					// Moved is checked after Ended, so if one finger lifts while the other moves
					// in the same frame, the pinch continues for that frame.
					if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved)
					{
						touchPhase = TouchPhase.Moved;
					}
					vector = Input.GetTouch(0).position;
					vector2 = Input.GetTouch(1).position;
				}
				else
				{
					if (Input.GetMouseButton(0))
					{
						touchPhase = TouchPhase.Moved;
					}
					// A mouse release in this frame overrides the held-button Moved.
					if (Input.GetMouseButtonUp(0))
					{
						touchPhase = TouchPhase.Ended;
					}
					vector = new Vector3((float)Screen.width / 2f, (float)Screen.height / 2f);
					vector2 = Input.mousePosition;
				}
				switch (touchPhase)
				{
				case TouchPhase.Moved:
				{
					float num = Vector3.Distance(vector, vector2);
					if (num < 1f)
					{
						num = 1f;
					}
					// rate is previous distance over current distance. Fingers spreading from 200
					// to 250 px give 0.8; closing from 250 to 200 gives 1.25.
					float rate = this.m_beforeDist / num;
					busRouteCamera.UpdatePinchCameraView(rate);
					this.m_beforeDist = num;
					break;
				}
				case TouchPhase.Ended:
					return SimpleSingleton<BeganTouchEventState>.I;
				}
				// Stationary or Canceled phases keep the pinch state with no camera change.
				return null;
			}
		}
	}

	private class MovedSlideTouchEventState : SimpleSingleton<MovedSlideTouchEventState>, TouchEventStateInterface
	{
		/// <summary>
		/// Pointer position at the last applied move. It is only advanced once the camera moves, so
		/// small drags add up toward the dead zone.
		/// </summary>
		private Vector3 m_beforePos;

		/// <summary>
		/// Set once a drag passes the 5 px dead zone. After that, every later delta moves the
		/// camera, however small.
		/// </summary>
		private bool m_cameraMoveFlag;

		public TouchEventState GetState()
		{
			return TouchEventState.MovedSlide;
		}

		public TouchEventStateInterface Init(ResortBusRouteCamera busRouteCamera, Vector3 beforePos)
		{
			this.m_beforePos = beforePos;
			this.m_cameraMoveFlag = false;
			busRouteCamera.cameraSlideFlag = false;
			busRouteCamera.beforeVec = Vector2.zero;
			return this;
		}

		public TouchEventStateInterface HandleTouchEvent(ResortBusRouteCamera busRouteCamera)
		{
			if (ResortBusRouteCamera.IsPinchInTrigger())
			{
				// A second finger or the second button during a slide hands control to Began,
				// which starts a pinch when either touch begins or moves.
				TouchEventStateInterface touchEventStateInterface = SimpleSingleton<BeganTouchEventState>.I.HandleTouchEvent(busRouteCamera);
				if (touchEventStateInterface != null)
				{
					return touchEventStateInterface;
				}
				busRouteCamera.cameraSlideFlag = true;
				return SimpleSingleton<BeganTouchEventState>.I;
			}
			else
			{
				TouchPhase touchPhase = TouchPhase.Canceled;
				Vector3 vector = Vector3.zero;
				if (Input.touchCount > 0)
				{
					touchPhase = Input.GetTouch(0).phase;
					vector = Input.GetTouch(0).position;
				}
				else
				{
					if (Input.GetMouseButton(0))
					{
						touchPhase = TouchPhase.Moved;
					}
					if (Input.GetMouseButtonUp(0))
					{
						touchPhase = TouchPhase.Ended;
					}
					vector = Input.mousePosition;
				}
				switch (touchPhase)
				{
				case TouchPhase.Moved:
				{
					Vector3 vector2 = vector - this.m_beforePos;
					// Example: a first frame 3 px right does nothing. The next frame, 6 px right
					// of m_beforePos, exceeds 5 and starts moving.
					if (Mathf.Abs(vector2.x) > 5f || Mathf.Abs(vector2.y) > 5f || this.m_cameraMoveFlag)
					{
						this.m_cameraMoveFlag = true;
						Vector3 localPosition = busRouteCamera.transform.localPosition;
						// Screen x maps to local x and screen y to local z, subtracted so the map
						// follows the finger. With movePower 10, a 50 px drag right moves x by -5.
						localPosition.x -= vector2.x / busRouteCamera.movePower;
						localPosition.z -= vector2.y / busRouteCamera.movePower;
						busRouteCamera.UpdateCameraPosition(localPosition);
						this.m_beforePos = vector;
						// Keeps this frame's screen delta in beforeVec.
						busRouteCamera.beforeVec = new Vector2(vector2.x, vector2.y);
					}
					break;
				}
				case TouchPhase.Ended:
					// Releasing a slide sets cameraSlideFlag before returning to idle.
					busRouteCamera.cameraSlideFlag = true;
					return SimpleSingleton<BeganTouchEventState>.I;
				}
				return null;
			}
		}
	}

	[SerializeField]
	private Camera m_camera;

	[SerializeField]
	private Transform m_pinchCameraTransform;

	private Vector3 m_cameraStartPosition;

	[SerializeField]
	private float m_moveLimitMinX;

	[SerializeField]
	private float m_moveLimitMaxX;

	[SerializeField]
	private float m_moveLimitMaxY;

	[SerializeField]
	private float m_moveLimitMinY;

	[SerializeField]
	private float m_moveLimitMaxZ;

	[SerializeField]
	private float m_moveLimitMinZ;

	/// <summary>
	/// The z level below which slide and pinch rates blend from their min toward their max values
	/// in UpdateCameraSlide.
	/// </summary>
	[SerializeField]
	private float m_moveLimitRelayZ;

	[SerializeField]
	private float m_movePower;

	[SerializeField]
	private float m_zoomLimit;

	[SerializeField]
	private bool m_pinchEnabled = true;

	[SerializeField]
	private bool m_cameraSlideFlag;

	[SerializeField]
	private Vector2 m_beforeVec;

	[SerializeField]
	private Vector3 m_pinchCameraDirection;

	[SerializeField]
	private Vector3 m_cameraDirection;

	[SerializeField]
	protected TouchEventStateInterface m_touchEventState;

	[SerializeField]
	private float m_bezierTime;

	[SerializeField]
	private float m_bezierY1 = 10.65f;

	[SerializeField]
	private float m_bezierY2 = 1f;

	[SerializeField]
	private float m_bezierY3;

	[SerializeField]
	private float m_pinchPower = 30f;

	[SerializeField]
	private float m_pinchAdjustMin = 0.01f;

	[SerializeField]
	private float m_pinchAdjustMax = 0.2f;

	[SerializeField]
	private float m_slideAdjustRateMinX = 0.01f;

	[SerializeField]
	private float m_slideAdjustRateMaxX = 0.1f;

	[SerializeField]
	public bool mouseDownEnabled = true;

	private Action m_completeFocusResortPositionDelegate;

	public Camera camera3d
	{
		get
		{
			return this.m_camera;
		}
	}

	public float movePower
	{
		get
		{
			return this.m_movePower;
		}
	}

	public bool pinchEnabled
	{
		get
		{
			return this.m_pinchEnabled;
		}
		set
		{
			this.m_pinchEnabled = value;
		}
	}

	public bool cameraSlideFlag
	{
		get
		{
			return this.m_cameraSlideFlag;
		}
		set
		{
			this.m_cameraSlideFlag = value;
		}
	}

	public Vector2 beforeVec
	{
		get
		{
			return this.m_beforeVec;
		}
		set
		{
			this.m_beforeVec = value;
		}
	}

	/// <summary>
	/// True while a slide or pinch state is active. False when idle or before Awake has set a
	/// state.
	/// </summary>
	public bool isMoving
	{
		get
		{
			return !(this.m_touchEventState == null) && this.m_touchEventState.GetState() != TouchEventState.Began;
		}
	}

	/// <summary>
	/// Also resets the pinch child's offset, which changes the z limits computed in
	/// RoundCameraLimitXZ.
	/// </summary>
	public void DeactivePinchCamera()
	{
		this.m_pinchEnabled = false;
		this.m_pinchCameraTransform.transform.localPosition = Vector3.zero;
	}

	private void Awake()
	{
		this.m_cameraSlideFlag = false;
		this.m_cameraStartPosition = this.m_camera.transform.position;
		this.m_pinchCameraDirection = this.m_camera.transform.TransformDirection(Vector3.forward);
		this.m_cameraDirection.x = 0f;
		// Sine of the negated pitch, in radians. A pitch of 30° gives -0.5.
		this.m_cameraDirection.y = (float)Math.Sin((double)(-this.m_camera.transform.eulerAngles.x * 3.14159274f / 180f));
		this.m_cameraDirection.z = 1f;
		// Clamps the starting position into the limits before any input is handled.
		this.UpdateCameraPosition(base.transform.localPosition);
		this.m_touchEventState = SimpleSingleton<BeganTouchEventState>.I;
	}

	private static bool IsPinchInTrigger()
	{
		// Two or more touches, or the "Fire2" input button held, count as a pinch.
		return Input.touchCount >= 2 || Input.GetButton("Fire2");
	}

	private void RoundCameraLimitXZ(ref Vector3 pos)
	{
		// The x range narrows by 2 per unit of height on each side. With minX 0, maxX 100 and y
		// 10, x is kept in [20, 80]. Max is applied last, so if the limits cross, the lower bound
		// wins.
		float num = this.m_moveLimitMinX + pos.y * 2f;
		float num2 = this.m_moveLimitMaxX - pos.y * 2f;
		pos.x = Mathf.Max(num, Mathf.Min(num2, pos.x));
		// The z bounds follow the pinch child's offset: the minimum shifts by -0.2 × its local z,
		// the maximum by +7 × its local y.
		float num3 = this.m_moveLimitMinZ - this.m_pinchCameraTransform.localPosition.z * 0.2f;
		float num4 = this.m_moveLimitMaxZ + this.m_pinchCameraTransform.localPosition.y * 7f;
		pos.z = Mathf.Max(num3, Mathf.Min(num4, pos.z));
	}

	private void RoundCameraPosition(ref Vector3 pos)
	{
		this.RoundCameraLimitXZ(ref pos);
	}

	public void UpdateCameraPosition(Vector3 pos)
	{
		this.RoundCameraPosition(ref pos);
		base.transform.localPosition = pos;
	}

	private void UpdatePinchCameraView(float rate)
	{
		// A rate of exactly 1 means the spread did not change, so nothing moves.
		if (rate == 1f)
		{
			return;
		}
		if (rate >= 1f)
		{
			// Closing rates are mapped below zero (1.25 → -0.75) so that, after multiplying by
			// -pinchPower (30 by default), spreading 0.8 gives y = -24 and closing gives +22.5.
			// This pushes z in opposite directions.
			rate = -(2f - rate);
		}
		this.m_beforeVec.x = 0f;
		this.m_beforeVec.y = rate * -this.m_pinchPower;
		this.UpdateCameraSlide(this.m_pinchAdjustMin, this.m_pinchAdjustMax);
	}

	private void UpdateCameraSlide(float adjustMin = 0.02f, float adjustMax = 0.2f)
	{
		// Zero motion just clears cameraSlideFlag.
		if (this.m_beforeVec == Vector2.zero)
		{
			this.m_cameraSlideFlag = false;
			return;
		}
		// Motion of 0.01 or less on both axes is snapped to zero so decay ends.
		if (Mathf.Abs(this.m_beforeVec.x) <= 0.01f && Mathf.Abs(this.m_beforeVec.y) <= 0.01f)
		{
			this.m_beforeVec = Vector2.zero;
			this.m_cameraSlideFlag = false;
			return;
		}
		Vector2 normalized = this.m_beforeVec.normalized;
		float num = Vector2.Dot(normalized, Vector2.right);
		float num2 = Vector2.Dot(normalized, Vector2.up);
		// A direction within about 26° of an axis (dot product above 0.9) drops the other
		// component, making near-straight moves exactly straight.
		if (Mathf.Abs(num) > 0.9f)
		{
			this.m_beforeVec.y = 0f;
		}
		if (Mathf.Abs(num2) > 0.9f)
		{
			this.m_beforeVec.x = 0f;
		}
		// Each call shrinks both components by 12% toward zero, so repeated calls decay the
		// motion: -24 becomes -21.12.
		float f = Mathf.Abs(this.m_beforeVec.x * 0.12f);
		float f2 = Mathf.Abs(this.m_beforeVec.y * 0.12f);
		this.m_beforeVec.x += ((this.m_beforeVec.x <= 0f) ? f : (-f));
		this.m_beforeVec.y += ((this.m_beforeVec.y <= 0f) ? f2 : (-f2));
		Vector3 localPosition = base.transform.localPosition;
		float num3 = 0f;
		if (localPosition.z < this.m_moveLimitRelayZ)
		{
			// Blend factor: 0 at or above relayZ, rising to 1 at minZ and capped there. With
			// relayZ 0, minZ -20 and z -10, it is 0.5, giving an x rate of 0.055 with the default
			// 0.01 to 0.1.
			num3 = (localPosition.z - this.m_moveLimitRelayZ) / (this.m_moveLimitMinZ - this.m_moveLimitRelayZ);
			num3 = Mathf.Min(num3, 1f);
		}
		localPosition.x -= this.m_beforeVec.x * Mathf.Lerp(this.m_slideAdjustRateMinX, this.m_slideAdjustRateMaxX, num3);
		localPosition.z -= this.m_beforeVec.y * Mathf.Lerp(adjustMin, adjustMax, num3);
		this.UpdateCameraPosition(localPosition);
	}

	private void Update()
	{
	}

	public void FocusResortPosition(Vector3 pos, float viewPointX = 0.5f, float viewPointY = 0.5f, Action completeDelegate = null)
	{
	}

	/// <summary>
	/// Invokes the pending completion callback at most once, then clears it.
	/// </summary>
	private void CompleteFocusResortPosition()
	{
		if (this.m_completeFocusResortPositionDelegate != null)
		{
			this.m_completeFocusResortPositionDelegate();
			this.m_completeFocusResortPositionDelegate = null;
		}
	}

	/// <summary>
	/// Runs the pending completion callback before stopping tweens through iTween.Stop.
	/// </summary>
	private void StopITween()
	{
		this.CompleteFocusResortPosition();
		iTween.Stop();
	}
}

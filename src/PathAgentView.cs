/*
 * Moves an object along a list of waypoints at a set speed. StartPath copies the points, aims at
 * the second one and enters Walking. Each Update, unless stopped, waiting or paused, calls
 * UpdatePosition, which steps along the heading, re-aims at the current waypoint, advances the
 * index on reaching it and sets End after the last one. m_pos mirrors the transform in world or
 * local space, as chosen in Init, and each turn made while walking is a from-to rotation out of
 * the initial direction.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;

/// <summary>
/// Path agent view.
/// </summary>
public class PathAgentView : MonoBehaviour
{
	/// <summary>
	/// This class itself sets PathFinding, PathStarting, Walking and End, and the ready property
	/// reads Ready.
	/// </summary>
	public enum State
	{
		Ready,
		Idle,
		Standing,
		Start,
		Walking,
		PathFinding,
		PathStarting,
		Stop,
		End,
		Wait,
		Disable,
		Enable,
		Remove,
		Wait2,
		WalkingReady,
		CharaEvent,
		Wait3,
		WaitReady,
	}

	[SerializeField]
	protected List<Vector3>	m_vectorPath;
	[SerializeField]
	protected int			m_vectorPathIndex;
	/// <summary>
	/// Re-aiming at the waypoint is held off until 0.5 s after this time.
	/// </summary>
	[SerializeField]
	private float			m_collidedTime;
	[SerializeField]
	protected State			m_state;
	[SerializeField]
	private Vector3			m_pos;
	[SerializeField]
	private float			m_speed;
	[SerializeField]
	private Vector3			m_targetPos;
	protected Animator		m_motionAnimator;
	[SerializeField]
	private bool			m_isLocalPath;
	private bool			m_pause;
	private bool			m_wait;
	[SerializeField]
	private float			m_nextWaypointDistance = 0.2f;
	private bool			m_gameSpeedEnabled = true;
	[SerializeField]
	protected Vector3		m_direction = Vector3.forward;
	[SerializeField]
	private float			m_rotSpeed = 2f;
	private Vector3			m_initDirection = Vector3.forward;
	protected bool			m_play = true;

	public State state
	{
		get { return m_state; }
		set { m_state = value; }
	}

	public bool ready
	{
		get { return m_state == State.Ready; }
	}

	public Vector3 pos
	{
		get { return m_pos; }
	}

	public Vector3 Direction
	{
		get { return m_direction; }
	}

	public float speed
	{
		get { return m_speed; }
		set { m_speed = value; }
	}

	public float rotSpeed
	{
		get { return m_rotSpeed; }
		set { m_rotSpeed = value; }
	}

	public bool pause
	{
		get { return m_pause; }
	}

	/// <summary>
	/// 座標の設定.
	/// </summary>
	public void SetPos(Vector3 pos)
	{
		// Always world space, even for a local-path agent; SetDirectPosition follows m_isLocalPath
		// instead.
		m_pos = pos;
		transform.position = pos;
	}

	/// <summary>
	/// 向きの設定.
	/// </summary>
	public void SetDir(Vector3 dir)
	{
		// Sets a look rotation straight from dir, unlike walking, which turns out of
		// m_initDirection.
		Quaternion rotation = new Quaternion();
		rotation.SetLookRotation(dir);
		transform.rotation = rotation;
		m_direction = dir;
	}

	protected virtual void Awake()
	{
		m_pos = transform.position;
	}

	protected virtual void InitWalkableMask()
	{
	}

	protected virtual void Start()
	{
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public virtual void Init(float speed, Vector3 direction, bool isLocalPath = false, bool gameSpeedEnabled = true)
	{
		m_gameSpeedEnabled = gameSpeedEnabled;
		if (isLocalPath)
		{
			m_pos = transform.localPosition;
		}
		else
		{
			m_pos = transform.position;
		}
		m_speed			= speed;
		m_direction		= direction;
		m_isLocalPath	= isLocalPath;
		m_initDirection	= m_direction;
	}

	/// <summary>
	/// 座標を直接設定する.経路探索中は設定しない.
	/// </summary>
	public bool SetDirectPosition(Vector3 pos)
	{
		if (m_state == State.PathFinding)
		{
			return false;
		}
		m_pos = pos;
		if (m_isLocalPath)
		{
			transform.localPosition = m_pos;
		}
		else
		{
			transform.position = m_pos;
		}
		return true;
	}

	/// <summary>
	/// 経路の移動を開始する.
	/// </summary>
	public void StartPath(ReadOnlyCollection<Vector3> targetPaths)
	{
		if (m_state == State.PathFinding)
		{
			return;
		}
		// The state passes through PathFinding and PathStarting to Walking within this single
		// call.
		m_state				= State.PathFinding;
		m_vectorPath		= null;
		m_vectorPathIndex	= 0;
		m_state				= State.PathStarting;
		OnPathComplete(targetPaths);
	}

	private void OnPathComplete(ReadOnlyCollection<Vector3> targetPaths)
	{
		m_vectorPath = new List<Vector3>(targetPaths);
		// With one point the index stays 0 and the agent walks to that point; with none,
		// UpdatePosition sees index 0 at count 0 and sets End.
		if (m_vectorPath.Count > 1)
		{
			m_vectorPathIndex = 1;
		}
		if (m_vectorPath.Count >= 2)
		{
			// Measured from the current position, not from point 0.
			Vector3 firstDir = Vector3.Normalize(m_vectorPath[1] - m_pos);
			Quaternion rotation = new Quaternion();
			rotation.SetFromToRotation(m_initDirection, firstDir);
			transform.rotation = rotation;
			m_direction = firstDir;
		}
		m_state = State.Walking;
	}

	/// <summary>
	/// 経路に沿って座標を更新する.
	/// </summary>
	protected virtual void UpdatePosition()
	{
		if (m_state != State.Walking)
		{
			return;
		}
		if (m_vectorPath == null)
		{
			return;
		}
		if (m_vectorPathIndex >= m_vectorPath.Count)
		{
			m_state = State.End;
			return;
		}

		float timeScale = 1f;
		if (m_gameSpeedEnabled)
		{
			timeScale = GameTime.moveTimeScale;
		}

		Vector3 waypoint		= m_vectorPath[m_vectorPathIndex];
		Vector3 toWaypoint		= Vector3.Normalize(waypoint - m_pos);
		// E.g. speed 2, a 0.02 s frame and scale 1 give a step of 0.04.
		float	moveLength		= speed * Time.deltaTime * timeScale;

		if (Time.time > m_collidedTime + 0.5f && Vector3.Distance(m_pos, waypoint) >= m_nextWaypointDistance * timeScale)
		{
			Quaternion rotation = new Quaternion();
			rotation.SetFromToRotation(m_initDirection, toWaypoint);
			transform.rotation = rotation;
			m_direction = toWaypoint;
		}

		Vector3 move		= m_direction * moveLength;
		float	remaining	= Vector3.Distance(m_pos, waypoint);
		// On overshoot the index advances, and the step is cut to the remaining distance when this
		// is the last waypoint or the next leg turns; on a straight run the full step carries on
		// past. E.g. 0.03 left, step 0.04, last point: the agent moves 0.03.
		if (remaining < move.magnitude)
		{
			int nextIndex = m_vectorPathIndex + 1;
			if (nextIndex < m_vectorPath.Count)
			{
				Vector3 nextDir = Vector3.Normalize(m_vectorPath[nextIndex] - m_pos);
				if (nextDir != m_direction)
				{
					move = move.normalized * remaining;
				}
			}
			else
			{
				move = move.normalized * remaining;
			}
			m_vectorPathIndex++;
		}

		// m_pos is read back from the transform so it stays in the path's space.
		if (m_isLocalPath)
		{
			transform.localPosition += move;
			m_pos = transform.localPosition;
		}
		else
		{
			transform.position += move;
			m_pos = transform.position;
		}
	}

	protected virtual bool isStop()
	{
		return false;
	}

	public virtual void Pause(bool pause)
	{
		m_pause = pause;
	}

	public virtual void Play()
	{
		m_play = true;
	}

	public virtual void Stop()
	{
		m_play = false;
	}

	public void SetWait(bool wait)
	{
		m_wait = wait;
	}

	protected virtual void Update()
	{
		// Any one of the three flags skips movement; each is set on its own.
		if (!m_play || m_wait || m_pause)
		{
			return;
		}
		UpdatePosition();
	}

	protected virtual void LateUpdate()
	{
	}
}

/*
 * Wraps a NavMeshAgent, added at Start, in a state machine that moves an object to a target point.
 * StartPath or ChangePath records a target and sets PathStarting. Each Update then issues
 * SetDestination, waits while the path is pending, and moves through PathFinding to Walking, End,
 * PathPartial or Remove according to path status and remaining distance. Subclasses hook in
 * through onPathComplete, OnEnd, OnForceRemove and InitWalkableMask. Agent speed, turning and
 * acceleration are rescaled each frame by GameTime.moveTimeScale, and MoveStop/MoveStart pause and
 * resume the agent.
 */
using UnityEngine;

public class NavMeshAgentView : MonoBehaviour
{
    public enum State
    {
        Ready = 0,
        Idling,
        Standing,
        Walking,
        Running,
        PathPartial,
        PathFinding,
        PathStarting,
        End,
        Remove,
        WaitingRemove,
        Tap,
        Idling2,
        Stop,
        Stop2,
        Stop3,
        None,
    }
    [SerializeField]
    protected State m_state = State.Ready;

    //状態を取っておく(Touchで止めた時とか)
    protected State m_cachedState = State.Ready;
    
    [SerializeField]
    private Vector3 m_direction = Vector3.forward;

    private float m_destroyTime; //いずれ消えるとき用に削除する時間を記録しておく
    [SerializeField]
    private Vector3 m_pos;
    [SerializeField]
    private float m_speed = 0;
    [SerializeField]
    private Vector3 m_targetPos;

    //NavMeshのプロパティ
    [SerializeField]
    protected NavMeshAgent m_navMeshAgent;
    /// <summary>
    /// Base values; UpdatePosition writes them to the agent each frame, scaled by the time scale.
    /// </summary>
    private float m_angularSpeed = 7500;
    private float m_acceleration = 8;
    protected NavMeshPath m_path;
    /// <summary>
    /// Set only by ChangePath; StartPath clears it.
    /// </summary>
    protected bool m_changePath = false;
    protected bool m_moveEnabled = true;

    //  ステートをここにまとめる
    public State state
    {
        get
        {
            return m_state;
        }
        set
        {
            // Every assignment through this property, including those inside this class, saves the
            // previous state, so cachedState is always the state from one assignment back.
            m_cachedState = m_state;
            m_state = value;
        }
    }
    
    public State cachedState
    {
        get
        {
            return m_cachedState;
        }
    }
    public void StateToCachedState()
    {
        // Goes through the setter, so the two values swap: after Walking then Tap, this restores
        // Walking and leaves Tap cached, and calling it again returns to Tap.
        state = m_cachedState;
    }

    // 準備ができているか判定するプロパティ
    public bool ready
    {
        get
        {
            return m_state == State.Ready;
        }
    }

    protected virtual void Ready()
    {
        state = State.Ready;
    }

    public virtual void ReadyFinish()
    {
        state = State.Standing;
    }

    public void Remove()
    {
        state = State.Remove;
    }

    public void DelayRemove(float second)
    {
        // Stores an absolute deadline that Update turns into Remove once Time.time reaches it;
        // called at 10.0 with 3, removal happens at 13.0 or later.
        m_destroyTime = Time.time + second;
        state = State.WaitingRemove;
    }

    public Vector3 pos
    {
        get
        {
            return m_pos;
        }
    }

    public void SetPos(Vector3 pos)
    {
        m_pos = pos;
        this.transform.position = pos;
    }

    /// 速度&方向
    public float speed
    {
        get
        {
            return m_speed;
        }
        set
        {
            m_speed = value;
            RefreshSpeed();
        }
    }

    public float angularSpeed
    {
        get
        {
            return m_angularSpeed;
        }
        set
        {
            m_angularSpeed = value;
            m_navMeshAgent.angularSpeed = value;
        }
    }

    public float acceleration
    {
        get
        {
            return m_acceleration; ;
        }
        set
        {
            m_acceleration = value;
            m_navMeshAgent.acceleration = value;
        }
    }

    protected virtual void Awake()
    {
        // Captures the scene position so that InitAsync can restore it.
        m_pos = transform.position;
    }

    protected virtual void InitWalkableMask()
    {

    }

    protected virtual void Start()
    {
        // The agent is created here, replacing any serialized reference, so before Start,
        // RefreshSpeed and SetDirectPosition skip the agent and change only the stored fields.
        m_navMeshAgent = this.gameObject.AddComponent<NavMeshAgent>();
        if( null == m_navMeshAgent)
        {
            //!!! ERROR
        }

        m_navMeshAgent.radius = 0;
        m_navMeshAgent.speed = m_speed;
        m_navMeshAgent.angularSpeed = m_angularSpeed;
        m_navMeshAgent.acceleration = m_acceleration;
        // Warp places the new agent at the current transform position.
        m_navMeshAgent.Warp(transform.position);
        
        InitWalkableMask();
    }

    public virtual void InitAsync(float speed)
    {
        transform.position = m_pos;
        // If Start has not run yet the agent is null, and Start applies m_speed itself later.
        m_speed = speed;
        RefreshSpeed();
    }

    private void RefreshSpeed()
    {
        if (m_navMeshAgent != null)
        {
            m_navMeshAgent.speed = m_speed;
        }

    }
    public bool SetDirectPosition(Vector3 pos)
    {
        // Position jumps are refused while a path is being computed, and the false return tells
        // the caller nothing moved.
        if (m_state == State.PathFinding)
            return false;
        m_pos = pos;
        this.transform.position = m_pos;
        if( null != m_navMeshAgent)
        {
            m_navMeshAgent.Warp(pos);
        }
        return true;
    }

    public void StartPath(Vector3 targetPos)
    {
        // A target equal to the stored one, including the initial value, is ignored and the
        // current path continues.
        if (targetPos == m_targetPos)
            return;
        m_targetPos = targetPos;
        state = State.PathStarting;
        m_changePath = false;
    }

    public void ChangePath(Vector3 targetPos)
    {
        StartPath(targetPos);
        // Set after StartPath because StartPath clears it; it is set even when StartPath ignored
        // an unchanged target.
        m_changePath = true;
    }

    protected virtual void onPathComplete()
    {

    }

    private void UpdatePosition()
    {
        if (State.Ready == m_state)
            return;

        if (m_navMeshAgent == null)
            return;

        // Speed and turning scale linearly with the time scale, but acceleration scales with its
        // fourth power: at moveTimeScale 2, speed doubles while acceleration becomes 16 times
        // larger.
        m_navMeshAgent.speed = m_speed * GameTime.moveTimeScale;
        m_navMeshAgent.angularSpeed = m_angularSpeed * GameTime.moveTimeScale;
        float scaledTimeScale = Mathf.Pow(GameTime.moveTimeScale, 4);
        m_navMeshAgent.acceleration = m_acceleration * scaledTimeScale;

        // An invalid path removes the object whatever its state, before any wait on a pending
        // path.
        if ( NavMeshPathStatus.PathInvalid == m_navMeshAgent.pathStatus)
        {
            Remove();
            return;
        }
        
        if (m_navMeshAgent.pathPending)
            return;

        // SetDestination makes the path pending, so its status is checked only on a later frame,
        // after pathPending clears.
        if (m_state == State.PathStarting)
        {
            m_path = null;
            m_navMeshAgent.SetDestination(m_targetPos);
            state = State.PathFinding;
        }
        else if (m_state == State.PathFinding)
        {
            if (m_navMeshAgent.pathStatus == NavMeshPathStatus.PathComplete)
            {
                // A complete path with no distance left means the target is already reached, so it
                // ends without walking.
                if (m_navMeshAgent.remainingDistance <= 0)
                {
                    m_path = null;
                    OnEnd();
                    state = State.End;
                }
                else
                {
                    // The path is saved so that OnEnable can reapply it.
                    m_path = m_navMeshAgent.path;
                    state = State.Walking;
                    onPathComplete();
                }
            }
            else if (m_navMeshAgent.pathStatus == NavMeshPathStatus.PathPartial)
            {
                m_path = null;
                state = State.PathPartial;
            }
            else
            {
                m_path = null;
                Remove();
                OnForceRemove();
            }
        }

        // Also runs in the same call that switched to Walking; it ends only once the agent is
        // within 0.1 and has fully stopped.
        if (m_state == State.Walking )
        {
            if (m_navMeshAgent.remainingDistance <= 0.1f)
            {
                if (m_navMeshAgent.velocity.sqrMagnitude == 0f)
                {
                    OnEnd();
                    state = State.End;
                }
            }            
        }
    }

    virtual protected void OnEnable()
    {
        // Reapplies the saved path when the component is re-enabled mid-walk and the agent no
        // longer holds a path.
        if ((m_navMeshAgent != null) &&
            (m_state == State.Walking) &&
            (!m_navMeshAgent.hasPath) &&
            (m_path != null))
        {
            m_navMeshAgent.SetPath(m_path);
        }
    }

    virtual protected void OnDisable()
    {
    }

    public void Play()
    {
        MoveStart();
    }
    public void Stop()
    {
        MoveStop();
    }

    protected virtual void Update()
    {
        UpdatePosition();

        // Checked after UpdatePosition, so the removal deadline applies whatever the path is
        // doing.
        if (m_state == State.WaitingRemove)
        {
            if (m_destroyTime <= Time.time)
            {
                Remove();
            }
        }
    }

    virtual public void MoveStop()
    {
        // The flag is set even when there is no agent or path to stop.
        m_moveEnabled = false;

        if ((m_navMeshAgent == null) ||
            (!m_navMeshAgent.hasPath))
            return;
        m_navMeshAgent.Stop(true);
    }
    
    virtual public void MoveStart()
    {
        m_moveEnabled = true;
        if ((m_navMeshAgent == null) ||
            (!m_navMeshAgent.hasPath))
            return;
        // An agent that has reached End is not resumed.
        if (m_state != State.End)
        {
            m_navMeshAgent.Resume();
        }
    }

    virtual public void OnEnd()
    {
    }

    virtual public void OnForceRemove()
    {
    }
}

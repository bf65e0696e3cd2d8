/*
 * Shows one shark that swims while Moving, flees sideways once its hit points drop to a per-size
 * threshold, and plays a death sequence at zero. SetSharkId picks size index 0 to 2, which fixes
 * hit points, scale, texture and position. SetCamera must supply both cameras before HPView is
 * first read, because that getter parents the bar under the 2D camera's parent and Update projects
 * through both cameras. StartMoving moves the shark from Idle to Moving, each GoOut call counts
 * one hit, and Update steps the state and eases the HP bars toward the new rate.
 */
using System;
using UnityEngine;

public class SharkView:MonoBehaviour {

	public enum State {
        Idle,
        Moving,
		GoOut,
		Death,
	}
	
	public enum BeatenState {
		None = 0,
		GoOut,
		Death,
	}

	/// <summary>
	/// Inspector switch: when set, the next Update applies one hit and clears the flag.
	/// </summary>
	[SerializeField] private bool m_forceGoOut = false;

	[SerializeField] private float m_speedGoingOut;

	[SerializeField] private Animator m_movingAnimator;
	[SerializeField] private Transform m_transAnimChild;

	[SerializeField] private GameObject m_objShark;

	[SerializeField] private Button m_button;

	[SerializeField] private Animator m_deathAnimator;

    /// <summary>
    /// Indexed by size id; gives the sideways step multiplier while fleeing.
    /// </summary>
    private static float[] SHARK_MOVE_SPEED = new float[] { 2.0f, 2.5f, 3.0f };
    /// <summary>
    /// Indexed by size id; the hit points at which the shark stops and starts to flee.
    /// </summary>
    private static int[] m_goOutHp = new int[] { 1, 2, 4 };
	
	private Vector3 m_direction;

	public State m_state = State.Idle;

	private Quaternion m_initObjSharkQuat;

	private GameObject m_hpView;
    public GameObject HPView
    {
        get
        {
            if (m_hpView == null)
            {
                // Built lazily on first read; if the prefab is not found, the getter returns null
                // and the next read tries again.
                GameObject prefab = Resources.Load("Prefabs/View/Resort/SharkHpView") as GameObject;
                if (prefab == null)
                {
                    return null;
                }

                Vector3 position = new Vector3(-5000, 1000, -10);
                Vector3 rotation = prefab.transform.localEulerAngles;
                m_hpView = Instantiate(prefab) as GameObject;
                m_hpView.transform.parent = m_camera2d.transform.parent;
                m_hpView.transform.localPosition = position;
                m_hpView.transform.localEulerAngles = rotation;
                m_hpView.transform.localScale = new Vector3(0.6f, 0.6f, 0.4f);

                // Two bars are used: Update shows the first while the rate is above 0.5 and the
                // second at or below it.
                BarView[] bv = m_hpView.GetComponentsInChildren<BarView>(true);
                if (bv.Length > 0)
                {
                    m_barView = bv[0];
                    m_barView.SetRate(1.0f);
                    m_barView2 = bv[1];
                    m_barView2.SetRate(1.0f);
                    m_barView2.gameObject.SetActive(false);
                }
            }
            return m_hpView;
        }
    }
	private GameObject m_deathEffect;
	
	private BarView m_barView;
	private BarView m_barView2;
	
	private Camera m_rayCamera;
	private Camera m_camera2d;

    public void SetCamera(Camera rayCamera, Camera camera2d)
    {
        m_rayCamera = rayCamera;
        m_camera2d = camera2d;

        if (Singleton<ServerDataManager>.I.ExistUserTutorial(2))
        {
            HPView.SetActive(true);
        }
    }
	
	[SerializeField] private int m_sharkHp;
	[SerializeField] private int m_sharkHpMax;
	[SerializeField] private float m_shartHpRate  = 1.0f;
	[SerializeField] private float m_newShartHpRate  = 1.0f;
	[SerializeField] private Texture[] m_textures;
	private int m_sharkId;
    private float m_sharkScale = 1.0f;
	private int m_sharkPosId;
	
	void Awake() {
		m_direction = new Vector3(0.0F, 0.0F, -1.0F);
		
		// Rotation built from the negated starting Euler angles; UpdateRotate applies it to each
		// heading before turning the model.
		m_initObjSharkQuat = Quaternion.Euler(-m_objShark.transform.localEulerAngles);

        this.gameObject.SetActive(false);

        // Until tutorial 2 is recorded, the shark is preset to size id 2.
        if (!Singleton<ServerDataManager>.I.ExistUserTutorial(2))
        {
            SetSharkId(2);
        }
	}
	
    private Vector3 m_sharkVector = new Vector3();
    /// <summary>
    /// Local position per size id; like m_scale, m_hp and m_textures, it needs an entry for every
    /// id passed to SetSharkId.
    /// </summary>
    private Vector3[] m_sharkPos = new Vector3[] {
        new Vector3(0.0f, -0.12f, 0.0f),
        new Vector3(0.0f, 0.0f, 0.0f),
        new Vector3(0.0f , 0.24f, 0.0f)
    };

    private float[] m_scale = new float[] { 1.0f, 1.6f, 2.4f };
    private int[] m_hp = new int[] { 2, 5, 9 };
	public void SetSharkId(int sharkId)
	{
        m_sharkId = sharkId;
        m_sharkHp = m_sharkHpMax = m_hp[m_sharkId];
        m_sharkScale = m_scale[m_sharkId];
        m_sharkVector = new Vector3(m_sharkScale, m_sharkScale, m_sharkScale);
        {
	        SkinnedMeshRenderer[] mr = this.transform.GetComponentsInChildren<SkinnedMeshRenderer>(true);
	        foreach ( SkinnedMeshRenderer m in mr )
	        {
		        m.material.mainTexture = m_textures[m_sharkId];
	        }
        }
		this.transform.localPosition = m_sharkPos[m_sharkId];
	}
	
	public void SetBtnName(string btnName)
	{
		m_button.SetBtnName(btnName);
	}
	
	public void SetSharkPosId(int posId)
	{
		m_sharkPosId = posId;
	}
	
	private void UpdateRotate( Vector3 dir )
	{
		// Turns the heading toward dir by at most 10 radians per second; a zero result is skipped
		// because LookRotation needs a nonzero vector.
		Vector3 at = Vector3.RotateTowards(m_direction, dir, 10.0f * Time.deltaTime, 0.0f).normalized;
		m_direction = at;
		Vector3 pickFoward = m_initObjSharkQuat * m_direction;
		if (pickFoward != Vector3.zero) {
			m_objShark.transform.rotation = Quaternion.LookRotation(pickFoward);
		}
	}
	
	
	private Vector3 m_preLocalPos = Vector3.zero;
	private void PlayMoving(){
		// The heading becomes the model's movement since the previous frame.
		m_direction = m_objShark.transform.localPosition - m_preLocalPos;
		m_preLocalPos = m_objShark.transform.localPosition;
		
		this.HPView.gameObject.SetActive(true);
	}
	
	private float m_acceleration = 1.0f;
	private void PlayGoingOut()
	{
		Vector3 pos1 = m_objShark.transform.localPosition;
		Vector3 pos2 = m_objShark.transform.localPosition;
		// The step is per frame, not scaled by deltaTime, and its sign comes from the side chosen
		// in GoOut.
		pos1.x += m_acceleration * m_speedGoingOut;
		// Beyond 200 local units from centre the shark is hidden and marked dead.
		if ( Mathf.Abs( pos1.x ) > 200 )
		{
			this.gameObject.SetActive(false);
			m_state = State.Death;
		}
		Vector3 dir = pos1 - pos2;
		m_objShark.transform.localPosition = pos1;
		this.UpdateRotate(dir);
	}
	
	public bool StartMoving()
	{
		if(m_state != State.Idle)
		{
			return false;
		}
		this.gameObject.SetActive(true);

        m_movingAnimator.speed = 0.5f;
		m_movingAnimator.SetBool("Move", true);
		m_movingAnimator.SetBool("Stop", false);
		m_state = State.Moving;
		return true;
	}
	
	private GameObject m_impactEffect;
	/// <summary>
	/// Each read destroys the previous impact effect and loads a fresh one under the animated
	/// child, so every hit gets its own instance.
	/// </summary>
	public GameObject ImpactEffect
	{
		get
		{
			if ( m_impactEffect != null )
			{
				Destroy(m_impactEffect);
				m_impactEffect = null;
			}
			Util.GetResourceGameObject(ref m_impactEffect, "Prefabs/Effect/Resort/SharkImpact", m_transAnimChild, null);
			return m_impactEffect;
		}
	}
	
	public BeatenState GoOut()
	{
		// Hits count only while moving or fleeing; Idle and Death return None and leave hit points
		// alone.
		if(m_state != State.Moving && m_state != State.GoOut)
		{
			return BeatenState.None;
		}
		Util.PlayAnimation(this.animation);
		this.ImpactEffect.SetActive(true);
        m_sharkHp--;
        m_newShartHpRate = (float)m_sharkHp / (float)m_sharkHpMax;
        m_movingAnimator.speed += 0.25f;
        // Example, size 1 with 5 HP and threshold 2: hits down to 4 and 3 return None, the hit to
        // 2 starts fleeing and returns GoOut, the hit to 1 returns GoOut again, and the hit to 0
        // returns Death.
        if ( m_sharkHp > m_goOutHp[m_sharkId])
        {
			return BeatenState.None;
		}
        else if (m_sharkHp > 0)
        {
            if (m_sharkHp == m_goOutHp[m_sharkId])
            {
                m_movingAnimator.SetBool("Stop", true);
                m_movingAnimator.SetBool("Move", false);
                m_movingAnimator.enabled = false;
                m_state = State.GoOut;
                bool l_isRightDir = UnityEngine.Random.Range(0, 2) == 0;
                // Position 0 always flees left and position 2 always flees right; any other
                // position keeps the coin flip.
                if (m_sharkPosId == 0)
                {
                    l_isRightDir = false;
                }
                else if (m_sharkPosId == 2)
                {
                    l_isRightDir = true;
                }
                if (l_isRightDir)
                {
                    m_acceleration = SHARK_MOVE_SPEED[m_sharkId];
                    // Right means positive x, with the child turned 180 degrees; left leaves the
                    // child unrotated.
                    m_transAnimChild.localEulerAngles = new Vector3(0.0f, 180.0f, 0.0f);
                }
                else
                {
                    m_acceleration = -SHARK_MOVE_SPEED[m_sharkId];
                    m_transAnimChild.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
                }
            }
        }
        else
        {
            m_state = State.Death;
            m_deathAnimator.SetBool("Death", true);
            // The death sound plays only after the final tutorial is recorded.
            if ( Singleton<ServerDataManager>.I.ExistUserTutorial((int)Singleton<TutorialManager>.I.GetEndTutorialId()) )
            {
			    Singleton<SoundManager>.I.PlaySound( 98 );
            }

			Util.GetResourceGameObject(ref m_deathEffect, "Prefabs/Effect/Resort/SharkDeath", this.transform.parent, null);
            // The effect keeps its own height but takes the button's x and z.
            m_deathEffect.transform.position = new Vector3(m_button.transform.position.x, m_deathEffect.transform.position.y, m_button.transform.position.z);
			// After 2.25 seconds the HP view, the shark and the effect are hidden.
			Util.SetTimeOut(this, 2.25f, () => {
                this.m_hpView.gameObject.SetActive(false);
				this.gameObject.SetActive(false);
				m_deathEffect.gameObject.SetActive(false);
			} );
            return BeatenState.Death;
        }
		return BeatenState.GoOut;
	}
	
	
	/// <summary>
	/// Runs the same death sequence as a lethal hit, but from any state and without changing hit
	/// points.
	/// </summary>
	public void DestroyShark()
	{
        m_state = State.Death;
        m_deathAnimator.SetBool("Death", true);
        if ( Singleton<ServerDataManager>.I.ExistUserTutorial((int)Singleton<TutorialManager>.I.GetEndTutorialId()) )
        {
		    Singleton<SoundManager>.I.PlaySound( 98 );
        }

		Util.GetResourceGameObject(ref m_deathEffect, "Prefabs/Effect/Resort/SharkDeath", this.transform.parent, null);
        m_deathEffect.transform.position = new Vector3(m_button.transform.position.x, m_deathEffect.transform.position.y, m_button.transform.position.z);
		Util.SetTimeOut(this, 2.25f, () => {
            this.m_hpView.gameObject.SetActive(false);
			this.gameObject.SetActive(false);
			m_deathEffect.gameObject.SetActive(false);
		} );
	}
	
	void Update () {
		if(m_forceGoOut)
		{			
			this.GoOut();
			m_forceGoOut = false;
		}
		switch(m_state){
		case State.Idle:
			break;
		case State.Moving:
			PlayMoving();
			break;
		case State.GoOut:
			PlayGoingOut();
			break;
		}

        // The displayed rate drops by 0.02 per frame until it reaches the target; for example,
        // going from 1.0 to 0.6 takes 20 frames.
        if (m_shartHpRate > m_newShartHpRate)
        {
            m_shartHpRate -= 0.02f;
            if (m_shartHpRate <= m_newShartHpRate)
            {
                m_shartHpRate = m_newShartHpRate;
            }
            if (m_barView != null && m_barView2 != null)
            {
                m_barView.SetRate(m_shartHpRate);
                m_barView2.SetRate(m_shartHpRate);
                bool b = (m_shartHpRate > 0.5f);
                m_barView.gameObject.SetActive(b);
                m_barView2.gameObject.SetActive(!b);
            }
        }

        if (m_hpView != null)
        {
            UpdateHpView(m_button.transform.position);
        }
	}

	/// <summary>
	/// LateUpdate runs after the frame's animation update, so the size scale here overrides any
	/// scale the animator writes to the child.
	/// </summary>
	void LateUpdate () {
		m_transAnimChild.localScale = m_sharkVector;
	}
	
	private void UpdateHpView(Vector3 pos)
    {
		// The anchor sits above the button by one unit per scale step and 0.6 to the right, and is
		// then carried through screen space from the 3D camera into the 2D camera's world.
		pos.y += 1.0f * m_sharkScale;
        pos.x += 0.6f;
        Vector3 sp = m_rayCamera.WorldToScreenPoint(pos);
        Vector3 mp =  m_camera2d.ScreenToWorldPoint(sp);
        mp.z = -1;
        m_hpView.transform.position = mp;
	}
	
	private void OnDestroy(){
		if (m_impactEffect != null)
		{
			m_impactEffect = null;
		}
		
		if (m_deathEffect != null)
		{
			m_deathEffect = null;
		}
	}

}

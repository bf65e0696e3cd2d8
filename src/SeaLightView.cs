/*
 * Drives a decorative sea light through a timed loop of hiding, fading in, showing and fading out,
 * and picks one of two light objects at random for each appearance. Update runs this state machine
 * every frame. UpdateAlpha writes the current alpha into the chosen renderer's _Color, and
 * UpdateLightOffset scrolls that renderer's _MainTex sideways. Both helpers branch on m_lightNo,
 * so the Hiding case sets it before it starts a fade.
 */
using System;
using UnityEngine;


public class SeaLightView : MonoBehaviour {

    enum State {
        FadeIn,
        FadeOut,
        Showing,
        Hiding,
    }



    [SerializeField] private float m_moveSpeed = 0.05f;
    [SerializeField] private float m_alphaMax = 1.0f;
    [SerializeField] private float m_alphaSpeed = 0.1f;

    [SerializeField]
    private int m_lightNo = 1;
    [SerializeField]
    private GameObject m_root;
    [SerializeField]
    private State m_state = State.Hiding;
    [SerializeField]
    private float m_alpha;
    [SerializeField]
    private GameObject m_light1;
    [SerializeField]
    private GameObject m_light2;
    [SerializeField]
    private Renderer m_lightRenderer1;
    [SerializeField]
    private Renderer m_lightRenderer2;

    /// <summary>
    /// Time.time at which Showing or Hiding ends; Awake seeds it 1 to 10 seconds ahead so separate
    /// lights start out of step.
    /// </summary>
    private float m_nextStateTimer;

    private float m_offsetU;

	// Use this for initialization
	void Awake () {
		m_nextStateTimer = Time.time + UnityEngine.Random.Range(1.0f, 10.0f);
	}

    /// <summary>
    /// Both lights start inactive, and the Hiding case turns on exactly one of them per cycle.
    /// </summary>
    void Start()
    {
        m_light1.SetActive( false );
        m_light2.SetActive( false );
    }
	
	// Update is called once per frame
	void Update () {
		switch (m_state){
		case State.FadeIn:
			// Alpha rises by m_alphaSpeed per second; with 0.1 and a chosen peak of 0.3, the fade
			// takes about 3 seconds.
			m_alpha += Time.deltaTime * m_alphaSpeed;
			if (m_alpha >= m_alphaMax){
				m_alpha = m_alphaMax;
				m_state = State.Showing;
				m_nextStateTimer = Time.time + UnityEngine.Random.Range(3.0f, 6.0f);
			}
			UpdateAlpha();
			UpdateLightOffset();
			break;
		case State.FadeOut:
			m_alpha -= Time.deltaTime * m_alphaSpeed;
			if (m_alpha <= 0.0f){
				m_alpha = 0.0f;
				m_state = State.Hiding;
				m_nextStateTimer = Time.time + UnityEngine.Random.Range(1.0f, 3.0f);
			}
			UpdateAlpha();
			UpdateLightOffset();
			break;
		case State.Showing:
			if (Time.time > m_nextStateTimer){
				m_state = State.FadeOut;
			}
			UpdateLightOffset();
			break;
		case State.Hiding:
			if (Time.time > m_nextStateTimer){
				// Each appearance gets a new peak alpha between 0.2 and 0.4, a random x within
				// plus or minus 5, and a fresh texture offset.
				m_alphaMax = UnityEngine.Random.Range(0.2f, 0.4f);
				m_root.transform.localPosition = new Vector3( UnityEngine.Random.Range(-5.0f, 5.0f), 0.0f, 0.0f );
				m_root.transform.localScale = new Vector3(2.0f, 1.0f, 1.0f);
				m_offsetU = UnityEngine.Random.Range(0.0f, 1.0f);
                // The integer Range excludes its upper bound, so this yields 0 or 1 and each light
                // is equally likely.
                if (UnityEngine.Random.Range(0, 2) == 0 )
                {
                    m_lightNo = 1;
                    m_light1.SetActive( true );
                    m_light2.SetActive( false );
                }
                else
                {
                    m_lightNo = 2;
                    m_light1.SetActive( false );
                    m_light2.SetActive( true );
                }
				UpdateAlpha();
				UpdateLightOffset();
				m_state = State.FadeIn;
			}
			break;
		}
	}
    private void UpdateAlpha()
    {
        if ( m_lightNo == 1 )
        {

		    m_lightRenderer1.material.SetColor("_Color", new Color(1.0f, 1.0f, 1.0f, m_alpha));
        }
        else
        {
            m_lightRenderer2.material.SetColor( "_Color", new Color( 1.0f, 1.0f, 1.0f, m_alpha ) );
        }
    }

    private void UpdateLightOffset()
    {
        m_offsetU += Time.deltaTime * m_moveSpeed;
        // Keeps the offset between -1 and 1; a positive speed only reaches the upper wrap, so for
        // example 1.02 becomes 0.02.
        if (m_offsetU < -1.0f)
        {
            m_offsetU += 1.0f;
        }
        else if ( m_offsetU > 1.0f )
        {
            m_offsetU -= 1.0f;
        }

        if ( m_lightNo == 1 )
        {
		    m_lightRenderer1.material.SetTextureOffset("_MainTex", new Vector2(m_offsetU, 0.0f));
        }
        else
        {
            m_lightRenderer2.material.SetTextureOffset( "_MainTex", new Vector2( m_offsetU, 0.0f ) );
        }
    }
}

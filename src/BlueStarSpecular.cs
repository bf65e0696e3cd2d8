/*
 * Scrolls a gloss texture diagonally across an icon every frame, then clamps the offset to -2..2,
 * so it parks at the edge once the sweep passes. Setting startSpecular, or calling
 * StartSpecularEvent, resets the offset to (0.8, -0.8) and replays the sweep.
 */
using UnityEngine;

public class BlueStarSpecular : MonoBehaviour 
{
	public bool startSpecular{
		set { m_startSpecular = value; }
	}
	private float m_offsetU0;
	private float m_offsetV0;
	
	[SerializeField] private Transform	m_objIcon;
	[SerializeField] private bool		m_startSpecular;
	
	/// <summary>
	/// The speed is applied per frame and is not scaled by frame time.
	/// </summary>
	[SerializeField] private float		m_moveSpeed = 0.1f;
	
	
	private void Update()
	{
		m_offsetU0 -= m_moveSpeed;
		m_offsetV0 += m_moveSpeed;
		
		m_objIcon.renderer.material.SetTextureOffset( "_GlossTex", new Vector2( m_offsetU0, m_offsetV0 ) );
		
	    // The clamp runs after the offset is applied, so one frame can use a value just past ±2.
	    m_offsetU0 = Mathf.Max( Mathf.Min( 2, m_offsetU0 ), -2 );
	    m_offsetV0 = Mathf.Max( Mathf.Min( 2, m_offsetV0 ), -2 );
		
		if( m_startSpecular )
		{
			m_startSpecular = false;
			StartSpecularEvent();
		}
		
	}
	
	public void StartSpecularEvent()
	{
		         m_offsetU0 =  0.8f;
		         m_offsetV0 = -0.8f;
	}

}

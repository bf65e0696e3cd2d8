 /*
  * Scrolls the renderer's material texture horizontally at a constant speed, wrapping the offset
  * at 1.
  */
 using UnityEngine;

public class CloudView : MonoBehaviour 
{

	private SimplePlane m_simplePlane;

	private float m_offsetU0;

	[SerializeField]
	private float m_moveSpeed = 0.00033f;

	void Awake() 
	{
		m_simplePlane = GetComponent<SimplePlane>();
		m_offsetU0 = renderer.material.mainTextureOffset.x;
	}

	void OnRenderObject() 
	{
		// Advanced in each render callback and scaled by frame time. For example, 0.9999 plus
		// 0.0002 wraps to 0.0001.
		m_offsetU0 += m_moveSpeed * Time.deltaTime;
		
		if (m_offsetU0 >= 1)
		{
			m_offsetU0 -= 1;
		}
		
		renderer.material.mainTextureOffset = new Vector2(m_offsetU0, 0);
	}
}

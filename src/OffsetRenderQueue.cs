/*
 * Shifts the material's render queue by a serialized offset once Start runs, and lets the offset
 * change later without the shifts piling up.
 */
using UnityEngine;

public class OffsetRenderQueue : MonoBehaviour {
	
	// レンダーキューを変更するオフセット値
	// 例： Transparent = 3000 に対して 5000 を指定すると 3000 + 5000 = 8000 でレンダリングされる。
	[SerializeField]
	private int		m_offset;

	private int		m_defaultRenderQueue;

	private bool	m_started;

	void Start()
	{
		m_started = true;
		if( renderer != null && renderer.material ){
			renderer.material.renderQueue += m_offset;
		}		
	}
	
	void Update () {
	
	}
	
	public void SetOffset(int offset)
	{
		if( !m_started ){ m_offset = offset; return; }
		if( m_offset != offset && renderer != null && renderer.material ){
			// The old offset comes off before the new one goes on: a queue of 8000 with offset
			// 5000, after SetOffset(100), becomes 3100.
			renderer.material.renderQueue -= m_offset;
			m_offset = offset;
            renderer.material.renderQueue += m_offset;
		}
	}

}

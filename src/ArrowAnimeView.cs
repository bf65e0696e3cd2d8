/*
 * Scrolls an arrow texture vertically on m_animeRenderer every frame and applies a fade alpha.
 * Setting kind picks the up or down material and the scroll direction.
 */
using UnityEngine;

public class ArrowAnimeView : MonoBehaviour {
  float m_offsetV = 0.0f;
  [SerializeField] Renderer m_animeRenderer;

  [SerializeField] Material m_upMaterial;
  [SerializeField] Material m_downMaterial;

  [SerializeField] Kind m_kind = Kind.None;
  [SerializeField] float m_alpha = 1.0f;
  [SerializeField] float m_moveSpeed = -0.02f;

  public enum Kind {
     None = 0
    ,Up
    ,Down
  }

  public void SetAlpha( float alpha )
  {
    m_alpha = alpha;
  }
  
  public int renderQueue{
    set {
      m_upMaterial.renderQueue = value;
      m_downMaterial.renderQueue = value;
    }
  }
  
  public Kind kind {
    get{
      return m_kind;
    }
    
    set {
      m_kind = value;
      switch( m_kind ) {
      case Kind.Up: 
        // Only the sign of the speed changes and its size is kept, so setting the same kind again
        // leaves the speed unchanged.
        m_moveSpeed = -Mathf.Abs( m_moveSpeed );
        m_animeRenderer.material = m_upMaterial;
        // Alpha starts at 0, and Update replaces it with m_alpha on the next frame.
        m_animeRenderer.material.SetFloat( "_MainAlpha", 0.0f );
        break;
      case Kind.Down:
        m_moveSpeed = Mathf.Abs( m_moveSpeed );
        m_animeRenderer.material = m_downMaterial;
        m_animeRenderer.material.SetFloat( "_MainAlpha", 0.0f );
        break;
      case Kind.None:
        break;
      }
    }
  }

	void Update()
  {
    // The step is applied per frame, not per second. Wrapping keeps the offset between -1 and 1:
    // at a speed of -0.02, -0.99 becomes -1.01 and is then raised to -0.01.
    m_offsetV +=  m_moveSpeed;

    if( m_offsetV < -1.0f ) {
      m_offsetV ++;
    }
    else if( m_offsetV > 1.0f ) {
      m_offsetV --;
    }

    m_animeRenderer.material.SetTextureOffset( "_AnimTex", new Vector2( 0.0f, m_offsetV ) );
    m_animeRenderer.material.SetFloat( "_MainAlpha", m_alpha );
  }

  void OnDestroy()
  {
    m_upMaterial = null;
    m_downMaterial = null;
  }
}

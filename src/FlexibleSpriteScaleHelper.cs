/*
 * Scales its object once so that the first sprite it finds covers the view of the given camera. It
 * checks a UI2DSprite first, then a SpriteRenderer.
 */
using UnityEngine;

public class FlexibleSpriteScaleHelper : MonoBehaviour
{
	[SerializeField]
	private Camera m_camera;
	
	private bool m_setted = false;
	
	private UI2DSprite      m_uiSprite;
	private SpriteRenderer  m_spriteRenderer;
	
	private void Start()
	{
		transform.localScale = Vector3.one;
		
		m_uiSprite = GetComponent<UI2DSprite>();
		m_spriteRenderer = GetComponent<SpriteRenderer>();
	}
	
	private void Update()
	{
		// Update retries each frame until a sprite is assigned, then stops.
		if(m_setted)
		{
			return;
		}
		
		if(m_uiSprite != null && m_uiSprite.sprite2D != null)
		{
			m_uiSprite.MakePixelPerfect();
			Reflesh(m_uiSprite.sprite2D);
			m_setted = true;
		}
		else if(m_spriteRenderer != null && m_spriteRenderer.sprite != null)
		{
			Reflesh(m_spriteRenderer.sprite);
			m_setted = true;
		}
	}
	
	private void Reflesh(Sprite sprite)
	{
		float aspect = sprite.rect.width / sprite.rect.height;
		// The sprite's pixel height is made to span the full view height, twice orthographicSize,
		// after dividing out the inherited scale. A sprite narrower than the view is enlarged
		// further so its width fills the view.
		float scale = m_camera.orthographicSize / transform.lossyScale.y * 2 / sprite.rect.height;
		if(aspect < m_camera.aspect)
		{
			scale *= m_camera.aspect / aspect;
		}
		transform.localScale = Vector3.one * scale;
	}

}

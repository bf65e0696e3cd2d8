/*
 * Drives a gauge by cropping the texture and stretching the object together. SetRate maps the rate
 * into the range m_minTexX..1, applies that as the horizontal UV width on the texture, sprite
 * material or renderer, and scales the object's x by the same factor. Awake must run before
 * SetRate, because it captures the default scale.
 */
using UnityEngine;

/// <summary>
/// 経験値などのゲージを変更するView.長さを変更できる
/// </summary>
public class BarViewScale : MonoBehaviour 
{
	[SerializeField] private Transform		m_objBar;		// ゲージオブジェクト
	[SerializeField] private UI2DSprite		m_sprite;		// ゲージUI
	[SerializeField] private UITexture		m_uiTexture;		//　ゲージTexture
	
	/// テクスチャーの最小サイズ
	[SerializeField] private float			m_minTexX = 1.0f;
	
	private float							m_defaultScaleX = 1.0f;
	
	private void Awake()
	{
		m_defaultScaleX = transform.localScale.x;
		
		// Material生成.
		if( m_sprite != null && m_sprite.material != null )
		{
			m_sprite.material = new Material( m_sprite.material );
		}
	}
	
	private void Update()
	{
	}
	
	/// ゲージの割合を変更する
	public void SetRate( float rate )
	{
		// With m_minTexX 0.2 and rate 0.5, x = 0.8 * 0.5 + 0.2 = 0.6. Rate 0 gives the minimum
		// width of 0.2, and out-of-range rates are clamped to 0.2..1.
		float x = (1.0f - m_minTexX) * rate + m_minTexX; 
		float uvx = Mathf.Max( m_minTexX, Mathf.Min( 1.0f, x ));
		
		// 表示テクスチャを変更し、独自に実装したスプライトを表示させる
		if( m_uiTexture != null )
		{
			m_uiTexture.uvRect = new Rect( 0, 0, uvx, 1.0f );
		}
		else
		if( m_sprite != null )
		{
			m_sprite.material.SetTextureScale( "_MainTex", new Vector2(uvx, 1.0f) );
		}
		else
		{
			m_objBar.renderer.material.SetTextureScale( "_MainTex", new Vector2(uvx, 1.0f) );
		}
		
		// The y and z scales are set to 1 rather than kept from the original scale.
		transform.localScale = new Vector3( m_defaultScaleX * uvx, 1.0f, 1.0f );
	}
}

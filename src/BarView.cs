/*
 * Drives a fill gauge by sliding a texture offset horizontally, so a rate from 0 to 1 reveals that
 * share of the texture. SetRate writes the offset to the UITexture if one is set, otherwise to the
 * sprite's material, otherwise to the bar object's renderer. Awake picks the mask or main texture
 * property and gives the sprite its own material copy, so offsets do not change other users of the
 * shared material.
 */
using UnityEngine;

/// <summary>
/// 経験値などのゲージを変更するView
/// </summary>
public class BarView : MonoBehaviour 
{
	[SerializeField] private Transform		m_objBar;			// ゲージオブジェクト
	[SerializeField] private UI2DSprite		m_sprite;			// ゲージUI
	[SerializeField] private UITexture		m_uiTexture;		//　ゲージTexture
	[SerializeField] private bool			m_useMaskAnime;		// マスクを使用してアニメーションさせる場合.
	
	/// テクスチャーのオフセットプロパティ名
	private string							m_textureOffsetPropertyName;
	
	/// 現在のゲージ割合
	private float							m_rate;
	
	/// Uvの最大量
	[SerializeField] private float			m_maxTexX = 1.0f;

	private void Awake()
	{
		// プロパティの指定
		if( m_useMaskAnime )
		{
			m_textureOffsetPropertyName = "_MaskTex";
		}
		else
		{
			m_textureOffsetPropertyName = "_MainTex";
		}
		
		// Material生成
		if( m_sprite != null && m_sprite.material != null )
		{
			m_sprite.material = new Material( m_sprite.material );
		}
	}
	
	private void OnEnable()
	{
		// Reapplies the stored rate whenever the object is enabled again.
		SetRate( m_rate );
	}
	
	/// 現在のゲージ割合を取得
	public float rate
	{
		get
		{
			return m_rate;
		}
	}
	
	/// ゲージ割合の指定
	public void SetRate( float rate )
	{
		m_rate = rate;
		// With m_maxTexX 1 and rate 0.3, uvx is 0.3 and the offset is 0.7. Rates above 1 or below
		// 0 are clamped for display, but m_rate keeps the raw value.
		float x = m_maxTexX * rate;
		float uvx = Mathf.Max( 0, Mathf.Min( m_maxTexX, x ));

		// テクスチャオフセットを移動し、スプライトを表示させる
		if( m_uiTexture != null )
		{
			m_uiTexture.uvRect = new Rect( m_maxTexX - uvx, 0, 1.0f, 1.0f );
		}
		else
		if( m_sprite != null )
		{
			m_sprite.material.SetTextureOffset( m_textureOffsetPropertyName, new Vector2(m_maxTexX - uvx, 0) );
			m_sprite.enabled = false;
			m_sprite.enabled = true;
		}
		else
		{
			m_objBar.renderer.material.SetTextureOffset( m_textureOffsetPropertyName, new Vector2(m_maxTexX - uvx, 0) );
		}
	}
}

/*
 * Each Update adds the U and V speeds to a stored offset, wrapped into 0 to 1. It writes that
 * offset to the UITexture's uvRect position or, failing that, to the named texture offset of the
 * renderer's material. Play and Stop gate this step, and SetTextureScale sets the size part
 * through the same two paths.
 */
using UnityEngine;

/// <summary>
/// Scrolls a texture: each frame its offset moves by the speeds set, on the UITexture of this object or else on its
/// renderer's material.
/// </summary>
public class UVAnimation : MonoBehaviour
{
	[SerializeField]
	private float m_speedU;

	[SerializeField]
	private float m_speedV;

	[SerializeField]
	private string m_texturePropertyName = "_MainTex";

	private Vector2 m_offset;
	private bool m_isPlaying = true;

	public void SetUAnime(float speed)
	{
		m_speedU = speed;
	}

	public void SetVAnime(float speed)
	{
		m_speedV = speed;
	}

	public void SetTexturePropertyName(string name)
	{
		m_texturePropertyName = name;
	}

	public void SetTextureScale(float x, float y)
	{
		var uiTexture = GetComponent<UITexture>();
		if (uiTexture != null)
		{
			uiTexture.uvRect = new Rect(uiTexture.uvRect.x, uiTexture.uvRect.y, x, y);
		}
		else if (GetComponent<Renderer>() != null)
		{
			GetComponent<Renderer>().material.SetTextureScale(m_texturePropertyName, new Vector2(x, y));
		}
	}

	public void Play()
	{
		m_isPlaying = true;
	}

	public void Stop()
	{
		m_isPlaying = false;
	}

	void Update()
	{
		if (!m_isPlaying)
		{
			return;
		}
		// Speeds are per frame, not per second, so the scroll rate follows the frame rate. For
		// example, a speed of 0.3 from 0.9 gives Repeat(1.2, 1) = 0.2, and -0.1 from 0 wraps to
		// 0.9.
		m_offset = new Vector2(Mathf.Repeat(m_offset.x + m_speedU, 1f), Mathf.Repeat(m_offset.y + m_speedV, 1f));
		var uiTexture = GetComponent<UITexture>();
		if (uiTexture != null)
		{
			uiTexture.uvRect = new Rect(m_offset.x, m_offset.y, uiTexture.uvRect.width, uiTexture.uvRect.height);
		}
		else if (GetComponent<Renderer>() != null)
		{
			GetComponent<Renderer>().material.SetTextureOffset(m_texturePropertyName, m_offset);
		}
	}
}

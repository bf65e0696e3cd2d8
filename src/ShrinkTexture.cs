using UnityEngine;

/// <summary>
/// A reduced copy of the scene texture, for the blur of the depth-of-field effect.
/// </summary>
public class ShrinkTexture : MonoBehaviour
{
	private RenderTexture m_renderTexture;
	private Texture m_source;

	public RenderTexture renderTexture { get { return m_renderTexture; } }

	public Texture source { get { return m_source; } }

	public void Init(int width, int height, int sourceWidth, int sourceHeight, Texture source)
	{
		m_renderTexture = new RenderTexture(width, height, 0);
		m_source = source;
	}
}

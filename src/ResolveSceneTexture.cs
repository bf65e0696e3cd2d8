using UnityEngine;

/// <summary>
/// Draws the finished scene texture to the screen through the post effect camera.
/// </summary>
public class ResolveSceneTexture : MonoBehaviour
{
	private Camera m_camera;

	public Camera targetCamera { get { return m_camera; } }

	public void Init(Camera camera)
	{
		m_camera = camera;
	}
}

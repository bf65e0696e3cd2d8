using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The off-screen texture the scene's cameras draw into, so post effects can work on it; it has the size of the screen.
/// </summary>
public class SceneTexture : MonoBehaviour
{
	private RenderTexture m_texture;
	private List<Camera> m_targetCameras = new List<Camera>();

	public static float sceneSizeX { get { return Screen.width; } }

	public static float sceneSizeY { get { return Screen.height; } }

	public static float GetOffScreenSizeX()
	{
		return sceneSizeX;
	}

	public static float GetOffScreenSizeY()
	{
		return sceneSizeY;
	}

	/// <summary>
	/// Off-screen units per screen pixel across.
	/// </summary>
	public static float GetScaleX()
	{
		return GetOffScreenSizeX() / Screen.width;
	}

	public RenderTexture texture
	{
		get
		{
			if (m_texture == null)
			{
				m_texture = new RenderTexture((int)sceneSizeX, (int)sceneSizeY, 24);
			}
			return m_texture;
		}
	}

	/// <summary>
	/// Draws these cameras into the texture from now on.
	/// </summary>
	public void Refresh(List<Camera> cameras)
	{
		m_targetCameras = cameras;
		foreach (var camera in cameras)
		{
			camera.targetTexture = texture;
		}
	}

	public void ActiveTargetCameras()
	{
		SetTargetCamerasEnabled(true);
	}

	public void DeactiveTargetCameras()
	{
		SetTargetCamerasEnabled(false);
	}

	private void SetTargetCamerasEnabled(bool enabled)
	{
		foreach (var camera in m_targetCameras)
		{
			if (camera != null)
			{
				camera.enabled = enabled;
			}
		}
	}
}

using UnityEngine;

/// <summary>
/// Walks the casino player with the virtual stick: the stick's direction is turned to the
/// camera's view, so pushing up walks away from the camera.
/// </summary>
public class PlayerHandleTouchEvent : MonoBehaviour
{
	private VirtualStick m_virtualStick;
	private PlayerView m_playerView;
	private GameObject m_camera;

	public bool ready
	{
		get { return m_virtualStick != null && m_playerView != null; }
	}

	public void Init(VirtualStick virtualStick, PlayerView playerView, GameObject camera)
	{
		m_virtualStick = virtualStick;
		m_playerView = playerView;
		m_camera = camera;
	}

	public void HandleTouchEvent()
	{
		if (ready)
		{
			m_virtualStick.HandleTouchEvent();
		}
	}

	public void OnUpdate()
	{
		if (!ready)
		{
			return;
		}
		Vector2 direction = m_virtualStick.isTouching ? m_virtualStick.StickDirection : Vector2.zero;
		m_playerView.Move(GetMotion(direction), m_virtualStick);
	}

	private Vector3 GetMotion(Vector2 direction)
	{
		Vector3 forward = Vector3.forward;
		Vector3 right = Vector3.right;
		if (m_camera != null)
		{
			forward = m_camera.transform.forward;
			forward.y = 0.0f;
			forward.Normalize();
			right = new Vector3(forward.z, 0.0f, -forward.x);
		}
		return forward * direction.y + right * direction.x;
	}
}

using UnityEngine;

namespace Casino.Common
{
	/// <summary>
	/// Sits on a camera and hands the mouse's touches to the EventListener whose collider is under the mouse when the
	/// touch starts.
	/// </summary>
	public class EventDispatcher : MonoBehaviour
	{
		public class MousePosition
		{
			/// <summary>
			/// Screen position now.
			/// </summary>
			public Vector2 position;

			/// <summary>
			/// Movement since the last frame.
			/// </summary>
			public Vector2 velocity;

			/// <summary>
			/// Distance moved on each axis since the touch started.
			/// </summary>
			public Vector2 vector;
		}

		private EventListener m_listener;
		private Vector2 m_startPosition;
		private MousePosition m_mousePosition = new MousePosition();

		public void DispatchEvent()
		{
			Vector2 position = Input.mousePosition;
			if (Input.GetMouseButtonDown(0))
			{
				m_listener = FindListener();
				m_startPosition = position;
				m_mousePosition.position = position;
				m_mousePosition.velocity = Vector2.zero;
				m_mousePosition.vector = Vector2.zero;
				if (m_listener != null)
				{
					m_listener.OnTouchStart(m_mousePosition);
				}
				return;
			}
			if (m_listener == null)
			{
				return;
			}
			m_mousePosition.velocity = position - m_mousePosition.position;
			m_mousePosition.position = position;
			m_mousePosition.vector = new Vector2(Mathf.Abs(position.x - m_startPosition.x), Mathf.Abs(position.y - m_startPosition.y));
			if (Input.GetMouseButtonUp(0))
			{
				var listener = m_listener;
				m_listener = null;
				listener.OnTouchEnd(m_mousePosition);
				return;
			}
			if (m_mousePosition.velocity != Vector2.zero)
			{
				m_listener.OnTouchMove(m_mousePosition);
			}
			m_listener.OnTouch(m_mousePosition);
		}

		private EventListener FindListener()
		{
			var camera = GetComponent<Camera>();
			if (camera == null)
			{
				return null;
			}
			RaycastHit hit;
			if (!Physics.Raycast(camera.ScreenPointToRay(Input.mousePosition), out hit))
			{
				return null;
			}
			return hit.collider.GetComponent<EventListener>();
		}
	}
}

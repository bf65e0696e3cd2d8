using UnityEngine;

namespace Casino.Common
{
	/// <summary>
	/// Receives the touches that an EventDispatcher finds on this object's collider.
	/// </summary>
	public abstract class EventListener : MonoBehaviour
	{
		public abstract void OnTouchStart(EventDispatcher.MousePosition mPos);

		public abstract void OnTouchMove(EventDispatcher.MousePosition mPos);

		public abstract void OnTouch(EventDispatcher.MousePosition mPos);

		public abstract void OnTouchEnd(EventDispatcher.MousePosition mPos);
	}
}

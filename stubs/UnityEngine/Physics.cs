// Stand-in for the Unity engine: physics and navigation. Colliders and agents keep what is set on them; a body moves by the forces put on it (Rigidbody); nothing collides,
// but a trigger collider is told (OnTriggerEnter/OnTriggerExit) where a moving body's collider enters or leaves its bounds.
// A ray hits the collider the finger is on (SetTouch, from the Player's taps) where its layer is in the mask (and the casting camera shows it), it and its object are active and enabled,
// and it has a size on the screen (HasSize: no zero scale on it or a parent, as a button shrunk to nothing before its menu opens).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

	public struct LayerMask
	{
		static readonly List<string> s_names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		public int value { get; set; }
		public static implicit operator int(LayerMask m) { return m.value; }
		public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
		public static int NameToLayer(string name)
		{
			int i = s_names.IndexOf(name);
			if (i < 0 && s_names.Count < 32 && !string.IsNullOrEmpty(name)) { s_names.Add(name); i = s_names.Count - 1; }
			return i;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Collider collider { get; set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		static Collider s_touch;

		public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);

		// The collider under the finger while it is down; null when nothing is touched.
		public static void SetTouch(Collider collider) { s_touch = collider; }
		internal static bool Touched(Collider collider) { return collider == s_touch && collider.enabled && collider.gameObject.activeInHierarchy && HasSize(collider.transform); }

		// Of some size on the screen: no zero scale on it or a parent, save one under an Animation played forward since the
		// scale was set, whose clip poses it (as a popup's open clip grows it from nothing) where this stand-in moves nothing
		public static bool HasSize(Transform t)
		{
			for (Transform above = t; above != null; above = above.parent)
			{
				if ((above.localScale.x == 0f || above.localScale.y == 0f) && !above.GetComponentsInParent<Animation>().Any(animation => animation.Cast<AnimationState>().Any(state => state.m_playing && state.speed > 0f && state.m_started >= above.m_scaledAt)))
				{
					return false;
				}
			}
			return true;
		}

		// The last ray cast through a camera's screen point: it meets the layers the camera shows where its scene gives it a
		// cullingMask; else only what is under the camera's parent (its UI root), as roots stand apart in the world
		static Camera s_rayCamera;
		static Ray s_cameraRay;
		internal static void CastFrom(Camera camera, Ray ray) { s_rayCamera = camera; s_cameraRay = ray; }
		static bool Shows(Vector3 origin, Vector3 direction)
		{
			if (s_rayCamera == null || s_cameraRay.origin != origin || s_cameraRay.direction != direction.normalized)
			{
				return true;
			}
			if (s_rayCamera.cullingMask != -1)
			{
				return (s_rayCamera.cullingMask & (1 << s_touch.gameObject.layer)) != 0;
			}
			Transform root = s_rayCamera.transform.parent;
			return root == null || s_touch.transform.IsChildOf(root);
		}

		public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray.origin, ray.direction, out hit, Mathf.Infinity, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) { return Raycast(ray.origin, ray.direction, out hit, maxDistance, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask) { return Raycast(ray.origin, ray.direction, out hit, maxDistance, layerMask); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
		{
			RaycastHit[] hits = RaycastAll(origin, direction, maxDistance, layerMask);
			hit = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask) { return RaycastAll(ray.origin, ray.direction, maxDistance, layerMask); }
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance) { return RaycastAll(origin, direction, maxDistance, DefaultRaycastLayers); }
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
		{
			RaycastHit hit;
			return s_touch != null && (layerMask & (1 << s_touch.gameObject.layer)) != 0 && Shows(origin, direction) && s_touch.Raycast(new Ray(origin, direction), out hit, maxDistance) ? new[] { hit } : new RaycastHit[0];
		}
	}

	public class PhysicMaterial : Object
	{
	}

	public class Collider : Component
	{
		bool m_enabled = true;
		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
		public bool isTrigger { get; set; }
		public PhysicMaterial material { get; set; }
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			bool touched = Physics.Touched(this);
			hitInfo = touched ? new RaycastHit { point = bounds.center, collider = this } : new RaycastHit();
			return touched;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale)); } }
	}

	public class SphereCollider : Collider
	{
	}

	public class MeshCollider : Collider
	{
	}

	// Moved by its Move; as a body does, it tells the triggers whose bounds its collider enters or leaves on the way
	public class CharacterController : Collider
	{
		readonly List<Collider> m_triggers = new List<Collider>();
		public Vector3 velocity { get; private set; }
		public void Move(Vector3 motion)
		{
			velocity = Time.deltaTime > 0f ? motion / Time.deltaTime : Vector3.zero;
			Bounds way = bounds;
			transform.position += motion;
			way.Encapsulate(bounds);
			Rigidbody.Trigger(gameObject, this, way, m_triggers);
		}
	}

	public class Collider2D : Behaviour
	{
	}

	public class BoxCollider2D : Collider2D
	{
	}

	// A body in motion: a force pushes it on the next step (velocity += force / mass × step), drag slows it, and its
	// place moves by its velocity each frame until it is nearly still; as nothing collides, no floor holds it, so
	// it moves in the plane it is pushed in and gravity is only kept. Where its collider, over the way of a step,
	// enters or leaves the bounds of a trigger collider, the trigger's object and its own are told.
	public class Rigidbody : Component
	{
		static readonly List<Rigidbody> s_moving = new List<Rigidbody>();
		readonly List<Collider> m_triggers = new List<Collider>();
		Vector3 m_velocity, m_force;
		public Vector3 velocity { get { return m_velocity; } set { m_velocity = value; Move(); } }
		public Vector3 angularVelocity { get; set; }
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
		public bool freezeRotation { get; set; }
		public void AddForce(Vector3 force) { m_force += force; Move(); }
		void Move() { if (!s_moving.Contains(this)) s_moving.Add(this); }

		// The physics step, after the behaviours' FixedUpdate
		internal static void Simulate(float step)
		{
			foreach (Rigidbody body in s_moving.ToArray())
			{
				if (body.m_destroyed || body.isKinematic || !body.gameObject.activeInHierarchy) { body.m_force = Vector3.zero; s_moving.Remove(body); continue; }
				body.m_velocity = (body.m_velocity + body.m_force / body.mass * step) * Mathf.Clamp01(1f - body.drag * step);
				body.m_force = Vector3.zero;
				Collider own = body.GetComponent<Collider>();
				Bounds way = own != null ? own.bounds : new Bounds();
				body.transform.position += body.m_velocity * step;
				if (own != null)
				{
					way.Encapsulate(own.bounds);
					Trigger(body.gameObject, own, way, body.m_triggers);
				}
				// Asleep when nearly still
				if (body.m_velocity.sqrMagnitude < 0.01f) { body.m_velocity = Vector3.zero; s_moving.Remove(body); }
			}
		}

		internal static void Trigger(GameObject gameObject, Collider own, Bounds way, List<Collider> triggers)
		{
			foreach (Collider trigger in FindObjectsOfType<Collider>())
			{
				bool within = trigger.bounds.Intersects(way);
				if (trigger == own || !trigger.isTrigger || !trigger.enabled || within == triggers.Contains(trigger)) continue;
				string message = within ? "OnTriggerEnter" : "OnTriggerExit";
				if (within) triggers.Add(trigger); else triggers.Remove(trigger);
				trigger.gameObject.SendMessage(message, own, SendMessageOptions.DontRequireReceiver);
				gameObject.SendMessage(message, trigger, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public class Collision
	{
		public Collider collider { get; set; }
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
	}

	public class ControllerColliderHit
	{
		public Collider collider { get; set; }
	}

	public class NavMeshPath
	{
		public Vector3[] corners { get; internal set; } = new Vector3[0];
		public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
	}

	// Keeps its destination; it does not move by itself. With no path asked for its status is complete, as the engine's.
	public class NavMeshAgent : Behaviour
	{
		Vector3 m_destination;
		bool m_hasPath;
		public bool SetDestination(Vector3 target) { m_destination = target; m_hasPath = true; return true; }
		public float speed { get; set; } = 3.5f;
		public float angularSpeed { get; set; } = 120f;
		public float acceleration { get; set; } = 8f;
		public float radius { get; set; } = 0.5f;
		public int walkableMask { get; set; } = -1;
		public Vector3 velocity { get; set; }
		public bool hasPath { get { return m_hasPath; } }
		public bool pathPending { get { return false; } }
		public NavMeshPathStatus pathStatus { get { return NavMeshPathStatus.PathComplete; } }
		public float remainingDistance { get { return m_hasPath ? Vector3.Distance(transform.position, m_destination) : 0f; } }
		public NavMeshPath path
		{
			get { return new NavMeshPath { corners = m_hasPath ? new[] { transform.position, m_destination } : new Vector3[0], status = pathStatus }; }
			set { if (value != null && value.corners.Length > 0) SetDestination(value.corners[value.corners.Length - 1]); }
		}
		public void Stop(bool stopUpdates) { }
		public bool SetPath(NavMeshPath path) { this.path = path; return m_hasPath; }
		public void Resume() { }
		public bool Warp(Vector3 position) { transform.position = position; return true; }
	}
}

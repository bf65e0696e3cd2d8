// Stand-in for the Unity engine: the frame loop, Time, coroutines and the messages sent to MonoBehaviours.
//
// The Player drives it: `UnityEngine.Engine.Step(deltaTime)` runs one frame - it advances Time, calls Start on
// behaviours not yet started, then FixedUpdate, moves the bodies (Rigidbody), Update, resumes coroutines, calls LateUpdate, resumes end-of-frame
// coroutines, resets the per-frame input edges and carries out the pending Destroy calls.
// `Engine.Broadcast(message, arg)` sends an application message such as OnApplicationPause to every active behaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> s_objects = new List<GameObject>();
		internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> s_destroys = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();

		static long s_heldUntil;

		/// <summary>
		/// Something outside the frames is under way (a request out, an answer on its way): the Player holds
		/// its frames to the clock meanwhile, as a device's frames are.
		/// </summary>
		public static bool paced
		{
			get { return WWW.s_waiting > 0 || Time.s_clock.ElapsedTicks < System.Threading.Interlocked.Read(ref s_heldUntil); }
		}

		/// <summary>
		/// Holds the frames to the clock for at least the seconds from now (a longer hold already made stands):
		/// a message sent has its answer on the way, or the user waits.
		/// </summary>
		public static void HoldPace(float seconds)
		{
			long until = Time.s_clock.ElapsedTicks + (long)(seconds * System.Diagnostics.Stopwatch.Frequency);
			long held = System.Threading.Interlocked.Read(ref s_heldUntil);
			while (held < until)
			{
				long was = System.Threading.Interlocked.CompareExchange(ref s_heldUntil, until, held);
				if (was == held)
				{
					break;
				}
				held = was;
			}
		}

		public static void Step(float deltaTime)
		{
			Time.Advance(deltaTime);
			List<MonoBehaviour> live = Behaviours().ToList();
			// A Start that returns IEnumerator is only invoked here, so its body never runs. Unity
			// runs such a Start as a coroutine.
			foreach (MonoBehaviour b in live)
				if (!b.m_started && b.isActiveAndEnabled && !b.m_destroyed) { b.m_started = true; Call(b, "Start", null); }
			// FixedUpdate runs exactly once per Step, with the frame's deltaTime. Unity calls it
			// on a fixed timestep, zero or more times a frame.
			foreach (MonoBehaviour b in live)
				if (b.m_started && b.isActiveAndEnabled && !b.m_destroyed) Call(b, "FixedUpdate", null);
			Rigidbody.Simulate(deltaTime);
			foreach (MonoBehaviour b in live)
				if (b.m_started && b.isActiveAndEnabled && !b.m_destroyed) Call(b, "Update", null);
			RunCoroutines(false);
			foreach (MonoBehaviour b in live)
				if (b.m_started && b.isActiveAndEnabled && !b.m_destroyed) Call(b, "LateUpdate", null);
			RunCoroutines(true);
			Input.EndFrame();
			for (int i = 0; i < s_destroys.Count; i++)
			{
				if (s_destroys[i].Value > Time.time) continue;
				Object o = s_destroys[i].Key;
				s_destroys.RemoveAt(i--);
				DestroyNow(o);
			}
		}

		// Sends a message (OnApplicationQuit, OnApplicationPause, ...) to every active behaviour.
		public static void Broadcast(string message, object arg)
		{
			foreach (MonoBehaviour b in Behaviours().ToList()) if (b.isActiveAndEnabled) Call(b, message, arg);
		}

		static IEnumerable<MonoBehaviour> Behaviours()
		{
			foreach (GameObject g in s_objects.ToArray())
				if (!g.m_destroyed && g.activeInHierarchy)
					foreach (Component c in g.m_components.ToArray())
						if (c is MonoBehaviour b) yield return b;
		}

		internal static IEnumerable<Object> FindObjects(Type type)
		{
			foreach (GameObject g in s_objects.ToArray())
			{
				if (g.m_destroyed || !g.activeInHierarchy) continue;
				if (type.IsInstanceOfType(g)) yield return g;
				foreach (Component c in g.m_components.ToArray())
					if (type.IsInstanceOfType(c) && !c.m_destroyed) yield return c;
			}
		}

		// Brings the messages of a behaviour (or of every behaviour under a game object) in line with its state.
		internal static void Refresh(GameObject g)
		{
			foreach (GameObject s in g.Subtree().ToList())
				foreach (Component c in s.m_components.ToArray()) Refresh(c);
		}
		internal static void Refresh(Component c)
		{
			GameObject g = c.m_gameObject;
			if (!(c is MonoBehaviour b) || g == null || !g.m_live || c.m_destroyed) return;
			if (g.activeInHierarchy && !b.m_awoken) { b.m_awoken = true; Call(b, "Awake", null); }
			bool active = g.activeInHierarchy;
			bool on = active && b.m_enabled && !b.m_destroyed;
			if (on && !b.m_onEnabled) { b.m_onEnabled = true; Call(b, "OnEnable", null); }
			else if (!on && b.m_onEnabled) { b.m_onEnabled = false; Call(b, "OnDisable", null); }
			if (!active) StopCoroutines(b, co => true);
		}

		internal static void ScheduleDestroy(Object o, float t)
		{
			s_destroys.Add(new KeyValuePair<Object, float>(o, Time.time + t));
		}
		internal static void DestroyNow(Object o)
		{
			if (o.m_destroyed) return;
			if (o is GameObject g)
			{
				foreach (GameObject s in g.Subtree().ToList())
					foreach (Component c in s.m_components.ToArray()) DestroyComponent(c);
				if (g.m_transform.m_parent != null) g.m_transform.m_parent.m_children.Remove(g.m_transform);
				foreach (GameObject s in g.Subtree().ToList()) { s.m_destroyed = true; s_objects.Remove(s); }
			}
			else if (o is Transform t) DestroyNow(t.gameObject);
			else if (o is Component c)
			{
				DestroyComponent(c);
				c.m_gameObject.m_components.Remove(c);
			}
			else o.m_destroyed = true;
		}
		static void DestroyComponent(Component c)
		{
			if (c.m_destroyed) return;
			if (c is MonoBehaviour b)
			{
				if (b.m_onEnabled) { b.m_onEnabled = false; Call(b, "OnDisable", null); }
				StopCoroutines(b, co => true);
				if (b.m_awoken) Call(b, "OnDestroy", null);
			}
			c.m_destroyed = true;
		}

		// Messages: found by name whatever their access, walking up from the most derived type.
		static MethodInfo FindMethod(Type type, string name)
		{
			var key = (type, name);
			if (s_methods.TryGetValue(key, out MethodInfo m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition)
					.OrderBy(x => x.GetParameters().Length).FirstOrDefault();
			return s_methods[key] = m;
		}
		internal static bool Call(object target, string name, object arg)
		{
			if (FindMethod(target.GetType(), name) == null) return false;
			Invoke(target, name, arg);
			return true;
		}
		internal static object Invoke(object target, string name, object arg)
		{
			MethodInfo m = FindMethod(target.GetType(), name);
			if (m == null) { Debug.LogError("Method " + name + " not found on " + target.GetType().Name); return null; }
			try { return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg }); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
			catch (ArgumentException e) { Debug.LogError("Failed to call " + name + " on " + target.GetType().Name + ": " + e.Message); return null; }
		}

		// Coroutines
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			Coroutine c = new Coroutine { m_owner = owner, m_routine = routine, m_name = name };
			if (routine == null) { c.m_done = true; return c; }
			if (owner.gameObject == null || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				c.m_done = true;
				return c;
			}
			s_coroutines.Add(c);
			Advance(c);
			return c;
		}
		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine c in s_coroutines)
				if (c.m_owner == owner && which(c)) c.m_done = true;
		}
		internal static IEnumerator InvokeRoutine(MonoBehaviour owner, string name, float time, float repeat)
		{
			yield return new WaitForSeconds(time);
			do
			{
				Invoke(owner, name, null);
				if (repeat >= 0f) yield return new WaitForSeconds(repeat);
			}
			while (repeat >= 0f);
		}

		static void Advance(Coroutine c)
		{
			bool more;
			try { more = c.m_routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (!more) { c.m_done = true; return; }
			object y = c.m_routine.Current;
			c.m_frame = Time.frameCount + 1;
			c.m_until = 0f;
			c.m_endOfFrame = y is WaitForEndOfFrame;
			c.m_wait = null;
			if (y is WaitForSeconds w) c.m_until = Time.time + w.m_seconds;
			else if (y is IEnumerator e) c.m_wait = StartCoroutine(c.m_owner, e, null);
			else if (y is Coroutine || y is WWW || y is AsyncOperation) c.m_wait = y;
		}
		static bool Ready(Coroutine c)
		{
			if (Time.frameCount < c.m_frame || Time.time < c.m_until) return false;
			switch (c.m_wait)
			{
				case Coroutine w: return w.m_done;
				case WWW w: return w.isDone;
				case AsyncOperation w: return w.isDone;
			}
			return true;
		}
		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in s_coroutines.ToArray())
			{
				if (c.m_done) continue;
				if (c.m_owner.m_destroyed || !c.m_owner.gameObject.activeInHierarchy) { c.m_done = true; continue; }
				if (c.m_endOfFrame == endOfFrame && Ready(c)) Advance(c);
			}
			s_coroutines.RemoveAll(c => c.m_done);
		}
	}

	public static class Time
	{
		internal static readonly System.Diagnostics.Stopwatch s_clock = System.Diagnostics.Stopwatch.StartNew();
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }
		public static float realtimeSinceStartup { get { return (float)s_clock.Elapsed.TotalSeconds; } }
		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			unscaledTime += dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
		}
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal string m_name, m_invoke;
		internal bool m_done, m_endOfFrame;
		internal int m_frame;
		internal float m_until;
		internal object m_wait;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	/// <summary>
	/// Not handled apart from other yielded values, so it resumes on the next frame after Update.
	/// Unity resumes it after FixedUpdate.
	/// </summary>
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		internal Func<bool> m_isDone = () => true;
		public bool isDone { get { return m_isDone(); } }
		/// <summary>
		/// Only 0 or 1 here, while Unity reports values in between while an operation loads.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
	}
}

// Stand-in for the Unity engine: Animation, Animator, AnimationCurve, ParticleSystem. They keep their state and parameters and move nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, BasedOnRenderers = 1, CullCompletely = 2 }

	public class AnimationClip : Object
	{
		public float length { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
	}

	// A state plays its clip from `time` at `speed` until it passes either end (looping modes never end).
	public class AnimationState
	{
		float m_time0, m_speed = 1f;
		internal float m_started;
		internal bool m_playing;
		public AnimationClip clip { get; internal set; }
		public string name { get; internal set; }
		public WrapMode wrapMode { get; set; }
		public float length { get { return clip != null ? clip.length : 0f; } }
		public float speed { get { return m_speed; } set { Rebase(time); m_speed = value; } }
		public float time { get { return m_playing ? m_time0 + (Time.time - m_started) * m_speed : m_time0; } set { Rebase(value); } }
		void Rebase(float t) { m_time0 = t; m_started = Time.time; }
		internal bool playing
		{
			get
			{
				if (!m_playing) return false;
				if (wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever) return true;
				float t = time;
				return m_speed >= 0f ? t < length : t > 0f;
			}
		}
		internal void Start()
		{
			if (!playing) { float t = time; if (m_speed >= 0f && t >= length) m_time0 = 0f; else if (m_speed < 0f && t <= 0f) m_time0 = length; else m_time0 = t; }
			m_started = Time.time;
			m_playing = true;
		}
		internal void Stop() { m_playing = false; m_time0 = 0f; }
	}

	public class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> m_states = new List<AnimationState>();
		public AnimationClip clip { get; set; } = new AnimationClip();
		public WrapMode wrapMode { get; set; }
		public bool playAutomatically { get; set; } = true;
		public AnimationState this[string name] { get { return State(name); } }
		AnimationState State(string name)
		{
			AnimationState s = m_states.FirstOrDefault(x => x.name == name);
			if (s == null && name != null)
			{
				AnimationClip c = clip != null && clip.name == name ? clip : new AnimationClip { name = name };
				m_states.Add(s = new AnimationState { name = name, clip = c, wrapMode = wrapMode });
			}
			return s;
		}
		public void AddClip(AnimationClip c, string name) { m_states.RemoveAll(x => x.name == name); m_states.Add(new AnimationState { name = name, clip = c, wrapMode = wrapMode }); }
		public bool Play() { return Play(clip != null ? clip.name : m_states.Select(s => s.name).FirstOrDefault()); }
		public bool Play(string name)
		{
			if (name == null) return false;
			// A name with no clip still plays here, because State makes a fresh one-second clip
			// for it and Play returns true. Unity returns false for an animation it cannot find.
			AnimationState s = State(name);
			foreach (AnimationState o in m_states) if (o != s) o.m_playing = false;
			s.Start();
			return true;
		}
		public void Stop() { foreach (AnimationState s in m_states) s.Stop(); }
		public IEnumerator GetEnumerator() { return m_states.ToArray().GetEnumerator(); }
	}

	public struct AnimatorStateInfo
	{
		internal int m_full, m_short;
		internal float m_time, m_length;
		public bool IsName(string name)
		{
			int h = Animator.StringToHash(name);
			return name != null && (h == m_full || h == m_short || Animator.StringToHash("Base Layer." + name) == m_full);
		}
		public int nameHash { get { return m_full; } }
		public float normalizedTime { get { return m_length > 0f ? m_time / m_length : 1f; } }
		public float length { get { return m_length; } }
	}

	public class RuntimeAnimatorController : Object { }

	// Plays a state on each layer over its clip's length (a second, in scaled time), then goes back to the default state
	// "Idle"; a trigger plays the state of its name. Keeps the parameters set on it.
	public class Animator : Behaviour
	{
		const string DEFAULT_STATE = "Idle";
		readonly Dictionary<int, object> m_params = new Dictionary<int, object>();
		readonly Dictionary<int, KeyValuePair<int, int>> m_layerState = new Dictionary<int, KeyValuePair<int, int>>();
		readonly Dictionary<int, float> m_layerStart = new Dictionary<int, float>();
		public float speed { get; set; } = 1f;
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public AnimatorCullingMode cullingMode { get; set; }
		public bool applyRootMotion { get; set; }

		/// <summary>
		/// This is not the hash Unity computes, so ids that Unity produced will not match. Within
		/// this stub, names and ids hashed here agree.
		/// </summary>
		public static int StringToHash(string name) { return name == null ? 0 : name.Aggregate(0, (h, c) => h * 31 + c); }

		public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
		public void Play(string stateName, int layer, float normalizedTime)
		{
			string full = stateName.Contains(".") ? stateName : "Base Layer." + stateName;
			Play(StringToHash(full), StringToHash(stateName.Substring(stateName.LastIndexOf('.') + 1)), layer, normalizedTime);
		}
		public void Play(int stateNameHash, int layer, float normalizedTime) { Play(stateNameHash, stateNameHash, layer, normalizedTime); }
		void Play(int fullHash, int shortHash, int layer, float normalizedTime)
		{
			int l = Math.Max(0, layer);
			m_layerState[l] = new KeyValuePair<int, int>(fullHash, shortHash);
			m_layerStart[l] = Time.time - (float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime);
		}
		/// <summary>
		/// The duration is ignored and the state changes at once, where Unity blends into the new
		/// state over that time.
		/// </summary>
		public void CrossFade(string stateName, float duration) { Play(stateName); }
		// States change at once here, so no layer is ever between two states
		public bool IsInTransition(int layer) { return false; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
		{
			if (!m_layerState.TryGetValue(layer, out KeyValuePair<int, int> state))
			{
				Play(DEFAULT_STATE, layer, 0f);
				state = m_layerState[layer];
			}
			float time = Math.Max(0f, (Time.time - m_layerStart[layer]) * speed);
			// A state other than the default one ends a frame after its clip does
			if (state.Value != StringToHash(DEFAULT_STATE) && time > 1f + Time.deltaTime * speed)
			{
				Play(DEFAULT_STATE, layer, 0f);
				m_layerStart[layer] = Time.time - (time - 1f) / Math.Max(speed, 1e-6f);
				return GetCurrentAnimatorStateInfo(layer);
			}
			return new AnimatorStateInfo { m_full = state.Key, m_short = state.Value, m_length = 1f, m_time = time };
		}

		T Get<T>(int id) { return m_params.TryGetValue(id, out object v) && v is T t ? t : default(T); }
		public void SetBool(string name, bool value) { m_params[StringToHash(name)] = value; }
		public void SetTrigger(string name) { m_params[StringToHash(name)] = true; Play(name); }
		public void SetTrigger(int id) { m_params[id] = true; Play(id, 0, 0f); }
		public void ResetTrigger(string name) { m_params.Remove(StringToHash(name)); }
		public void Rebind() { m_params.Clear(); m_layerState.Clear(); m_layerStart.Clear(); }
		/// <summary>
		/// Does nothing here, while Unity's Animator.Update advances the animator by deltaTime.
		/// </summary>
		public void Update(float deltaTime) { }
	}

	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0f; }
	}

	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys = new Keyframe[0];
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }
		public float Evaluate(float time)
		{
			if (keys.Length == 0) return 0f;
			if (time <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
				if (time <= keys[i].time)
				{
					Keyframe a = keys[i - 1], b = keys[i];
					float dt = b.time - a.time, t = dt > 0f ? (time - a.time) / dt : 1f;
					float t2 = t * t, t3 = t2 * t;
					return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * dt * a.outTangent + (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * dt * b.inTangent;
				}
			return keys[keys.Length - 1].value;
		}
	}

	public class ParticleSystem : Component
	{
		public float startSpeed { get; set; } = 5f;
		public float startSize { get; set; } = 1f;
		public Color startColor { get; set; } = Color.white;
	}
}

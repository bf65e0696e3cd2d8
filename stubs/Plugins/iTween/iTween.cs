// Stand-in for the iTween plug-in: each tween is a component on its object that runs over frames with the named ease and delivers onupdate/oncomplete.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	/// <summary>
	/// A subset of the plug-in's ease types: names the real iTween has, such as easeInCubic or
	/// spring, are missing here.
	/// </summary>
	public enum EaseType { linear, easeInQuad, easeOutQuad, easeInOutQuad, easeOutCubic, easeInQuart, easeOutQuart, easeInOutQuart, easeInOutQuint, easeInOutSine, easeInCirc, easeOutCirc, easeInBack, easeOutBack, easeOutBounce, easeOutExpo }
	public enum LoopType { none, loop, pingPong }

	enum Kind { Value, Move, MoveBy, Scale, Rotate, PunchScale, ShakePosition, ShakeRotation }

	Kind m_kind;
	Hashtable m_args;
	float m_time;
	float m_delay;
	float m_elapsed;
	EaseType m_ease = EaseType.easeOutExpo;
	LoopType m_loop = LoopType.none;
	bool m_local;
	bool m_started;
	bool m_stopped;
	object m_from;
	object m_to;

	public static Hashtable Hash(params object[] args)
	{
		var hash = new Hashtable(args.Length / 2);
		// An odd count silently drops the last argument here, while the real iTween.Hash logs an
		// error and returns null.
		for (int i = 0; i + 1 < args.Length; i += 2) hash[args[i]] = args[i + 1];
		return hash;
	}

	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Value); }
	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Move); }
	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, Kind.MoveBy); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Scale); }
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Rotate); }
	public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, args, Kind.ShakePosition); }
	public static void ShakeRotation(GameObject target, Hashtable args) { Launch(target, args, Kind.ShakeRotation); }

	public static void ScaleFrom(GameObject target, Hashtable args)
	{
		Vector3 to = target.transform.localScale;
		target.transform.localScale = Components(args, "scale", to);
		args = new Hashtable(args);
		args["scale"] = to;
		Launch(target, args, Kind.Scale);
	}

	public static void PunchScale(GameObject target, Vector3 amount, float time)
	{
		Launch(target, Hash("amount", amount, "time", time), Kind.PunchScale);
	}

	public static void Stop()
	{
		foreach (iTween tween in FindObjectsOfType<iTween>()) tween.Kill();
	}

	public static void Stop(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>()) tween.Kill();
	}

	static void Launch(GameObject target, Hashtable args, Kind kind)
	{
		var lower = new Hashtable();
		foreach (DictionaryEntry e in args) lower[e.Key.ToString().ToLowerInvariant()] = e.Value;
		// A new tween of a kind replaces the one running on the object; value tweens run side by side.
		if (kind != Kind.Value)
		{
			foreach (iTween old in target.GetComponents<iTween>()) if (old.m_kind == kind) old.Kill();
		}
		iTween tween = target.AddComponent<iTween>();
		tween.m_kind = kind;
		tween.m_args = lower;
		// Only "time" sets the length, with a default of one second as in iTween. The plug-in's
		// "speed" argument and "ignoretimescale" flag are ignored here, so a tween always runs on
		// scaled time.
		tween.m_time = lower.Contains("time") ? Convert.ToSingle(lower["time"]) : 1f;
		tween.m_delay = lower.Contains("delay") ? Convert.ToSingle(lower["delay"]) : 0f;
		if (lower.Contains("easetype")) tween.m_ease = (EaseType)lower["easetype"];
		if (lower.Contains("looptype")) tween.m_loop = (LoopType)lower["looptype"];
		tween.m_local = lower.Contains("islocal") && (bool)lower["islocal"];
	}

	void Kill()
	{
		m_stopped = true;
		Destroy(this);
	}

	static Vector3 Components(Hashtable args, string key, Vector3 current)
	{
		if (args.Contains(key)) return (Vector3)args[key];
		return new Vector3(args.Contains("x") ? Convert.ToSingle(args["x"]) : current.x, args.Contains("y") ? Convert.ToSingle(args["y"]) : current.y, args.Contains("z") ? Convert.ToSingle(args["z"]) : current.z);
	}

	Vector3 position
	{
		get { return m_local ? transform.localPosition : transform.position; }
		set { if (m_local) transform.localPosition = value; else transform.position = value; }
	}

	Vector3 angles
	{
		get { return m_local ? transform.localEulerAngles : transform.eulerAngles; }
		set { if (m_local) transform.localEulerAngles = value; else transform.eulerAngles = value; }
	}

	void Begin()
	{
		m_started = true;
		switch (m_kind)
		{
			case Kind.Value:
				m_from = m_args["from"];
				m_to = m_args["to"];
				break;
			case Kind.Move:
				m_from = position;
				m_to = m_args["position"] is Transform ? ((Transform)m_args["position"]).position : Components(m_args, "position", position);
				break;
			case Kind.MoveBy:
				m_from = position;
				m_to = position + Components(m_args, "amount", Vector3.zero);
				break;
			case Kind.Scale:
				m_from = transform.localScale;
				m_to = Components(m_args, "scale", transform.localScale);
				break;
			case Kind.Rotate:
				Vector3 from = angles, to = Components(m_args, "rotation", from);
				m_from = from;
				m_to = new Vector3(from.x + Mathf.DeltaAngle(from.x, to.x), from.y + Mathf.DeltaAngle(from.y, to.y), from.z + Mathf.DeltaAngle(from.z, to.z));
				break;
			case Kind.PunchScale:
				m_from = transform.localScale;
				break;
			case Kind.ShakePosition:
				m_from = position;
				break;
			case Kind.ShakeRotation:
				m_from = angles;
				break;
		}
	}

	void Update()
	{
		// A copy made by Instantiate carries no tween.
		if (m_stopped || m_args == null) return;
		m_elapsed += Time.deltaTime;
		if (m_elapsed < m_delay) return;
		if (!m_started) Begin();
		float run = m_elapsed - m_delay;
		bool done = m_loop == LoopType.none && run >= m_time;
		float t = m_time <= 0f ? 1f : m_loop == LoopType.none ? Mathf.Clamp01(run / m_time) : Mathf.Repeat(run / m_time, m_loop == LoopType.pingPong ? 2f : 1f);
		if (t > 1f) t = 2f - t;
		Apply(t);
		if (!done) return;
		m_stopped = true;
		Callback("oncomplete", null);
		Destroy(this);
	}

	void Apply(float t)
	{
		float e = Ease(m_ease, t);
		switch (m_kind)
		{
			case Kind.Value:
				// Only numbers tween here, through Convert.ToSingle. The real ValueTo also takes
				// pairs of Vector2, Vector3, Color and Rect.
				float from = Convert.ToSingle(m_from);
				Callback("onupdate", from + (Convert.ToSingle(m_to) - from) * e);
				return;
			case Kind.Move:
			case Kind.MoveBy:
				position = Vector3.LerpUnclamped((Vector3)m_from, (Vector3)m_to, e);
				break;
			case Kind.Scale:
				transform.localScale = Vector3.LerpUnclamped((Vector3)m_from, (Vector3)m_to, e);
				break;
			case Kind.Rotate:
				angles = Vector3.LerpUnclamped((Vector3)m_from, (Vector3)m_to, e);
				break;
			case Kind.PunchScale:
				transform.localScale = (Vector3)m_from + Components(m_args, "amount", Vector3.zero) * (Mathf.Sin(t * Mathf.PI * 6f) * (1f - t));
				break;
			case Kind.ShakePosition:
				position = (Vector3)m_from + Shake(t);
				break;
			case Kind.ShakeRotation:
				angles = (Vector3)m_from + Shake(t);
				break;
		}
		Callback("onupdate", null);
	}

	Vector3 Shake(float t)
	{
		Vector3 amount = Components(m_args, "amount", Vector3.zero) * (1f - t);
		return new Vector3(amount.x * UnityEngine.Random.Range(-1f, 1f), amount.y * UnityEngine.Random.Range(-1f, 1f), amount.z * UnityEngine.Random.Range(-1f, 1f));
	}

	// A string names a method that the target (this object, or "<name>target") receives by SendMessage; a delegate is called directly.
	void Callback(string name, object value)
	{
		if (!m_args.Contains(name)) return;
		object callback = m_args[name];
		if (m_args.Contains(name + "params")) value = m_args[name + "params"];
		if (callback is string)
		{
			GameObject target = m_args[name + "target"] as GameObject ?? gameObject;
			if (value != null) target.SendMessage((string)callback, value, SendMessageOptions.DontRequireReceiver);
			else target.SendMessage((string)callback, SendMessageOptions.DontRequireReceiver);
		}
		else if (callback is Delegate)
		{
			var del = (Delegate)callback;
			del.DynamicInvoke(del.Method.GetParameters().Length == 0 ? new object[0] : new object[] { value });
		}
	}

	// The eased share of the way at t; at the end, the whole way, so a tween to none ends at zero (not at a rounding's
	// remainder, which would still show)
	static float Ease(EaseType ease, float t)
	{
		const float back = 1.70158f;
		if (t >= 1f) return 1f;
		switch (ease)
		{
			case EaseType.easeInQuad: return t * t;
			case EaseType.easeOutQuad: return 1f - (1f - t) * (1f - t);
			case EaseType.easeInOutQuad: return InOut(t, 2f);
			case EaseType.easeOutCubic: return 1f - Mathf.Pow(1f - t, 3f);
			case EaseType.easeInQuart: return Mathf.Pow(t, 4f);
			case EaseType.easeOutQuart: return 1f - Mathf.Pow(1f - t, 4f);
			case EaseType.easeInOutQuart: return InOut(t, 4f);
			case EaseType.easeInOutQuint: return InOut(t, 5f);
			case EaseType.easeInOutSine: return (1f - Mathf.Cos(Mathf.PI * t)) / 2f;
			case EaseType.easeInCirc: return 1f - Mathf.Sqrt(1f - t * t);
			case EaseType.easeOutCirc: return Mathf.Sqrt(1f - (t - 1f) * (t - 1f));
			case EaseType.easeInBack: return t * t * ((back + 1f) * t - back);
			case EaseType.easeOutBack: return 1f + (t - 1f) * (t - 1f) * ((back + 1f) * (t - 1f) + back);
			case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
			case EaseType.easeOutBounce:
				if (t < 1f / 2.75f) return 7.5625f * t * t;
				if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
				if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
				t -= 2.625f / 2.75f;
				return 7.5625f * t * t + 0.984375f;
			default: return t;
		}
	}

	static float InOut(float t, float power)
	{
		return t < 0.5f ? Mathf.Pow(2f * t, power) / 2f : 1f - Mathf.Pow(2f - 2f * t, power) / 2f;
	}
}

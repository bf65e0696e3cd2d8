// Stand-in for NGUI's input side (UIInput, UIPopupList, UICamera, EventDelegate, NGUITools, TweenAlpha): values, callbacks and the events the Player injects.
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class EventDelegate
{
	MonoBehaviour m_target;
	string m_methodName;

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		m_target = target;
		m_methodName = methodName;
	}

	public static void Execute(List<EventDelegate> list)
	{
		foreach (EventDelegate del in list.ToArray())
		{
			if (del.m_target != null) del.m_target.SendMessage(del.m_methodName, SendMessageOptions.DontRequireReceiver);
		}
	}
}

public class UIInput : MonoBehaviour
{
	public static UIInput current;

	public string defaultText = "";
	public UILabel label;
	public GameObject selectOnTab;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();
	string m_value = "";

	public string value
	{
		get { return m_value; }
		set
		{
			if (m_value == (value ?? "")) return;
			m_value = value ?? "";
			if (label != null) label.text = m_value != "" ? m_value : defaultText;
			Run(onChange);
		}
	}

	public void Submit()
	{
		Run(onSubmit);
	}

	// What a keyboard does: the text typed replaces the value, then Return submits it.
	public void Type(string text)
	{
		value = text;
		Submit();
	}

	void Run(List<EventDelegate> list)
	{
		UIInput previous = current;
		current = this;
		EventDelegate.Execute(list);
		current = previous;
	}
}

public class UIPopupList : MonoBehaviour
{
	public List<string> items = new List<string>();
	string m_value;

	// Until one is picked, the list shows its first item
	public string value
	{
		get { return m_value ?? (items.Count > 0 ? items[0] : null); }
		set { m_value = value; }
	}
}

[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
	public static List<UICamera> list = new List<UICamera>();

	void OnEnable()
	{
		list.Add(this);
	}

	void OnDisable()
	{
		list.Remove(this);
	}

	static int s_frame = -1;
	static GameObject s_pressed;

	// NGUI's touch handling: the object the finger goes down on gets OnPress(true); when it is lifted,
	// OnPress(false), and OnClick if it is still over the same object. One camera handles a frame.
	void Update()
	{
		if (s_frame == Time.frameCount || (!Input.GetMouseButtonDown(0) && !Input.GetMouseButtonUp(0))) return;
		s_frame = Time.frameCount;
		RaycastHit hit;
		GameObject over = Physics.Raycast(GetComponent<Camera>().ScreenPointToRay(Input.mousePosition), out hit) ? hit.collider.gameObject : null;
		if (Input.GetMouseButtonDown(0))
		{
			s_pressed = over;
			Notify(over, "OnPress", true);
		}
		else if (s_pressed != null)
		{
			GameObject pressed = s_pressed;
			s_pressed = null;
			Notify(pressed, "OnPress", false);
			if (pressed == over) Notify(pressed, "OnClick", null);
		}
	}

	public static int CompareFunc(UICamera a, UICamera b)
	{
		return a.GetComponent<Camera>().depth.CompareTo(b.GetComponent<Camera>().depth);
	}

	// NGUI's way of delivering an event (OnClick, OnPress, OnDrag, ...) to the object hit; the Player calls it to inject input.
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go != null && go.activeInHierarchy) go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}
}

public static class NGUITools
{
	public static T FindInParents<T>(Transform trans) where T : Component
	{
		for (; trans != null; trans = trans.parent)
		{
			T comp = trans.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}
}

public class TweenAlpha : MonoBehaviour
{
	float m_from;
	float m_to;
	float m_duration;
	float m_time;

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha tween = go.GetComponent<TweenAlpha>() ?? go.AddComponent<TweenAlpha>();
		UIRect rect = go.GetComponent<UIRect>();
		tween.m_from = rect != null ? rect.alpha : 1f;
		tween.m_to = alpha;
		tween.m_duration = duration;
		tween.m_time = 0f;
		tween.enabled = true;
		if (duration <= 0f) tween.Apply(1f);
		return tween;
	}

	void Update()
	{
		m_time += Time.deltaTime;
		Apply(m_duration > 0f ? Mathf.Clamp01(m_time / m_duration) : 1f);
	}

	void Apply(float factor)
	{
		UIRect rect = GetComponent<UIRect>();
		if (rect != null) rect.alpha = Mathf.Lerp(m_from, m_to, factor);
		if (factor >= 1f) enabled = false;
	}
}

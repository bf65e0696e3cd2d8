/*
 * Counts down, driven by the component's enabled flag. While enabled, each frame subtracts the
 * frame time; on reaching zero the value is clamped, the component disables itself and the finish
 * callback runs. Init and Reset set a value and stop; StartTimer and UpdateTimer set it and enable
 * the timer. Subclasses can override OnUpdate.
 */
using UnityEngine;
using System;

public class Timer : MonoBehaviour
{
	[SerializeField]
	protected float m_StartTime = 60.0f;
	protected float m_currentTime = 0f;

	public float CurrentTime
	{
		get { return m_currentTime; }
	}
	
	protected Action OnFinish;

	protected virtual void Start()
	{

	}

	public virtual void Init(float startTime, Action onFinish = null)
	{
		this.OnFinish = onFinish;
		this.m_StartTime = startTime;
		this.m_currentTime = startTime;
		// OnUpdate already subtracts one frame's time here, so a startTime of zero or less stops
		// the timer and fires onFinish immediately.
		OnUpdate();
		Stop();
	}

	public virtual void InitWithAnimation(float startTime, float duration = 3.0f, Action onFinish = null)
	{
		this.OnFinish = onFinish;
		this.m_StartTime = startTime;
		
		Util.TweenValueToWithParam( this.gameObject, 0, startTime, duration, (value) => {
			this.m_currentTime = value;
			// The callback is held back during the tween, so a value at or below zero stops the
			// timer without firing it.
			Action savedOnFinish = this.OnFinish;
			this.OnFinish = null;
			OnUpdate();
			this.OnFinish = savedOnFinish;
		}, null, null );
		Stop();
	}

	public virtual void StartTimer(float startTime, Action onFinish = null)
	{
		this.OnFinish = onFinish;
		m_StartTime = startTime;
		m_currentTime = startTime;
		Restart();
	}
	
	public virtual void UpdateTimer(float updateTime, Action onFinish = null)
	{
		this.OnFinish = onFinish;
		m_currentTime = updateTime;
		Restart();
	}

	public virtual void Stop()
	{
		this.enabled = false;
	}

	public virtual void Restart()
	{
		this.gameObject.SetActive(true);
		this.enabled = true;
	}

	public virtual void Reset()
	{
		this.OnFinish = null;
		this.m_StartTime = 0f;
		this.m_currentTime = 0f;
		OnUpdate();
		Stop();
	}
	
	void Update()
	{
		if (!enabled)
		{
			return;
		}

		OnUpdate();
	}

	protected virtual void OnUpdate()
	{
		m_currentTime -= Time.deltaTime;
		if(m_currentTime <= 0f)
		{
			m_currentTime = 0f;
			Stop();
			if(null != OnFinish)
			{
				OnFinish();
			}
		}
	}

	public int GetCeilCurrentTime()
	{
		// Rounds up, so 2.1 seconds shows as 3 and 0 stays 0.
		return Mathf.CeilToInt(m_currentTime);
	}

	protected virtual void OnDestroy()
	{

	}
}

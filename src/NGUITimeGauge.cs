/*
 * Draws the round timer on top of the base Timer, and each OnUpdate scales the gauge to the
 * fraction of time left and writes the remaining whole seconds. During the last few seconds each
 * second also plays a sound and a fading pulse. m_NextCountDownTime steps down from
 * m_StartCountDownTime so each second pulses once, and when it runs out it sets
 * m_isCountDown0Sound so that zero plays the time-up sound instead. Two overlays built in Start
 * appear at 30 and 10 seconds, and ResetTimerEffect restores the text and hides both. StartTimer
 * and UpdateTimer refill the gauge and rearm the countdown.
 */
using System;
using UnityEngine;

public class NGUITimeGauge : Timer {

	[SerializeField] private Transform m_gaugeTrans;
	[SerializeField] private Transform m_effectGaugeTrans;
	[SerializeField] private UILabel m_TimeText;
	[SerializeField] private Transform m_wrapTrans;
	[SerializeField] private GameObject m_last30Prefab;
	private GameObject m_last30;
	[SerializeField] private GameObject m_last10Prefab;
	private GameObject m_last10;
	private Transform m_cachedTextTrans;
	private bool m_isCountDown0Sound = false;
	private Vector3 m_defaultScale = Vector3.one;
	private Vector3 m_defaultPosition = Vector3.zero;

	[SerializeField] private int m_StartCountDownTime = 3;
	private int m_NextCountDownTime = 3;

	[SerializeField] private UI2DSprite m_timerBgSprite;

	#region implement MonoBehaviour methods
	protected override void Start () 
	{
		base.Start();

		if(m_TimeText != null)
		{
			m_cachedTextTrans = m_TimeText.transform;
			// The original scale and position are kept so ResetTimerEffect can undo the pulse
			// tween.
			m_defaultScale = m_cachedTextTrans.localScale;
			m_defaultPosition = m_cachedTextTrans.localPosition;
		}

		if(m_last30Prefab != null)
		{
			// Each overlay is instantiated under m_wrapTrans and moved to this object's layer so
			// it renders with the gauge, then hidden by ResetTimerEffect.
			m_last30 = Util.GetInstantiateGameObject(m_last30Prefab, m_wrapTrans);
			m_last30.transform.Initialize();
			m_last30.SetLayer(this.gameObject.layer);
		}
		
		if(m_last10Prefab != null)
		{
			m_last10 = Util.GetInstantiateGameObject(m_last10Prefab, m_wrapTrans);
			m_last10.transform.Initialize();
			m_last10.SetLayer(this.gameObject.layer);
		}

		ResetTimerEffect();
	}
	#endregion

	#region implement methods
	public void Init(OnlineGameControllerAbstruct.UiType type)
	{
		// The Normal UI type uses the Normal bundle, and any other type uses the Vip bundle.
		string BGName = (type == OnlineGameControllerAbstruct.UiType.Normal) ? AssetBundleLabel.Sprites__OnlineGame__Normal.ToString() : AssetBundleLabel.Sprites__OnlineGame__Vip.ToString();
		//差し替え
		Singleton<ResourceManager>.I.LoadAsync<Sprite>(BGName, "time_bar_bg", (sprite) => {
			// The load is asynchronous, so this skips the assignment if the gauge was destroyed
			// first.
			if (this != null) {
				m_timerBgSprite.sprite2D = sprite;
			}
		});
		
	}
	
	public void SyncRestart( float currentTime )
	{
		if(m_currentTime!=currentTime)
		{
			m_currentTime = currentTime;
		}

		// Restart runs whether or not the time changed.
		Restart();
	}
	#endregion

	#region overrides
	public override void StartTimer( float startTime, Action onFinish=null )
	{
		base.StartTimer(startTime,onFinish);

		SetGaugeScale( Vector3.one );
		// This rearms the countdown so the pulses begin again from m_StartCountDownTime.
		m_NextCountDownTime = m_StartCountDownTime;
	}

	public override void UpdateTimer( float updateTime, Action onFinish=null )
	{
		base.UpdateTimer(updateTime,onFinish);

		SetGaugeScale( Vector3.one );
		m_NextCountDownTime = m_StartCountDownTime;
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();

		// With 12 of 60 seconds left the gauge sits at 0.2. At or below zero it keeps a tiny
		// nonzero width instead of 0.
		float rate = (0 < m_currentTime)? m_currentTime / m_StartTime : 0.000001f;

		SetGaugeScale( rate );

		if(m_TimeText != null)
		{
			// Rounding up means 2.1 seconds shows as 3, and 0 appears only once time is fully out.
			int time = Mathf.CeilToInt(m_currentTime);
	
			m_TimeText.text = time.ToString();
	
			PlayCountDown( time );

			// m_isCountDown0Sound is set only by PlayCountDown after its final pulse, so the
			// time-up effect fires once, at zero.
			if( time <= 0 && m_isCountDown0Sound )
			{
				Singleton<SoundManager>.I.PlaySound((int)SoundId.SE_ONL_TIME_UP, false);
				ResetTimerEffect();
				// Over 0.8 seconds the number fades from opaque to clear while its scale moves
				// from the default toward three.
				Action<float> onUpdate = (value) => {
					m_TimeText.alpha = 1 - value;
					m_cachedTextTrans.localScale = Vector3.Lerp(m_defaultScale, Vector3.one*3, value);
				};
				
				Util.TweenValueTo (m_TimeText.gameObject, 0.0f, 1.0f, 0.8f, onUpdate, () => {
					ResetTimerEffect();
				});
	
				m_isCountDown0Sound = false;
			}
		}

		int ceil = GetCeilCurrentTime();
		// 制限終わりが近いので表現出るようにしましょう
		if(this.enabled && m_StartTime != ceil)
		{
			if(m_last30 != null && m_last30.activeSelf == false && ceil == 30) {
				m_last30.SetActive(true);
			}
			
			if(m_last10 != null && m_last10.activeSelf == false && ceil == 10) {
				m_last10.SetActive(true);
			}
		}
	}

	public override void Stop()
	{
		base.Stop();

		ResetTimerEffect();
	}
	#endregion

	#region private methods
	void PlayCountDown(int remainTime)
	{
		if(!this.enabled) return;

		// A pulse plays only inside the countdown window and only on the expected second. With
		// m_StartCountDownTime 3 it fires at 3, 2 and 1, and later frames showing the same second
		// are ignored because m_NextCountDownTime has already moved on.
		if(m_cachedTextTrans == null || m_StartCountDownTime < remainTime || remainTime != m_NextCountDownTime) return;

		Singleton<SoundManager>.I.PlaySound((int)SoundId.SE_ONL_TIMER, false);
		ResetTimerEffect();
		Action<float> onUpdate = (value) => {
			m_TimeText.alpha = 1 - value;
			m_cachedTextTrans.localScale = Vector3.Lerp(m_defaultScale, Vector3.one*3, value);
		};
		
		Util.TweenValueTo (m_TimeText.gameObject, 0.0f, 1.0f, 0.8f, onUpdate, () => {
			ResetTimerEffect();
		});

		m_NextCountDownTime--;

		// After the pulse for 1 the counter reaches 0, so it resets to the start value and flags
		// the zero-second time-up effect.
		if(m_NextCountDownTime <= 0)
		{
			m_NextCountDownTime = m_StartCountDownTime;
			m_isCountDown0Sound = true;
		}
	}

	void ResetTimerEffect()
	{
		// m_cachedTextTrans is set only when m_TimeText exists, so this check also covers the
		// label.
		if(m_cachedTextTrans != null)
		{
			m_TimeText.alpha = 1.0f;
			m_cachedTextTrans.localScale = m_defaultScale;
			m_cachedTextTrans.localPosition = m_defaultPosition;
		}

		if(m_last30 != null)
			m_last30.SetActive(false);

		if(m_last10 != null)
			m_last10.SetActive(false);
	}

	/// <summary>
	/// Only x changes, so the gauge shrinks horizontally and keeps its y and z scale.
	/// </summary>
	void SetGaugeScale( float x )
	{
		if(m_gaugeTrans != null)
			m_gaugeTrans.localScale = new Vector3(x,m_gaugeTrans.localScale.y,m_gaugeTrans.localScale.z);

		if(m_effectGaugeTrans != null)
			m_effectGaugeTrans.localScale = new Vector3(x,m_effectGaugeTrans.localScale.y,m_effectGaugeTrans.localScale.z);
	}

	void SetGaugeScale( Vector3 scale )
	{
		if(m_gaugeTrans != null)
			m_gaugeTrans.localScale = scale;
		
		if(m_effectGaugeTrans != null)
			m_effectGaugeTrans.localScale = scale;
	}
	#endregion

	protected override void OnDestroy()
	{
		base.OnDestroy();

		m_last10Prefab = null;
		m_last30Prefab = null;
	}
}

/*
 * Drives a countdown display on top of the base Timer. Each OnUpdate scales two gauges by
 * remaining over start time, writes the rounded-up seconds, plays a grow-and-fade effect on the
 * last few seconds, and shows 30- and 10-second markers. Start caches the text's default look and
 * instantiates the markers under the wrap canvas; ResetTimerEffect restores that look and hides
 * the markers, and OnDestroy destroys them.
 */
using UnityEngine;

/// <summary>
/// タイマー制御
/// </summary>
public class TimeGauge : Timer
{
	/// <summary>
	/// ゲージ
	/// </summary>
	[SerializeField]
	private Transform m_gaugeTrans;

	/// <summary>
	/// 加工ゲージ
	/// </summary>
	[SerializeField]
	private Transform m_effectGaugeTrans;

	/// <summary>
	/// 時間テキスト
	/// </summary>
	[SerializeField]
	private exSpriteFont m_TimeText;
	/// <summary>
	/// Set in Start only when m_TimeText exists; while null, the countdown effect and the text
	/// restore in ResetTimerEffect are skipped.
	/// </summary>
	private Transform m_cachedTextTrans;

	/// <summary>
	/// 加工キャンバス
	/// </summary>
	[SerializeField]
	private Transform m_wrapTrans;
	[SerializeField]
	private GameObject m_last30Prefab;
	private GameObject m_last30;
	[SerializeField]
	private GameObject m_last10Prefab;
	private GameObject m_last10;


	/// <summary>
	/// カウントダウンの時間
	/// </summary>
	[SerializeField]
	private int m_StartCountDownTime = 3;

	/// <summary>
	/// カウントダウンする時間
	/// </summary>
	private int m_NextCountDownTime = 3;

	/// <summary>
	/// Captured in Start so ResetTimerEffect and Stop can undo the tween's scale and alpha changes.
	/// </summary>
	private Vector3 m_defaultScale = Vector3.one;
	private Vector3 m_defaultPosition = Vector3.zero;
	private Color m_defaultTopColor = Color.black;
	private Color m_defaultBotColor = Color.black;
	private Color m_defaultOutlineColor = Color.black;

	/// <summary>
	/// 初期化
	/// </summary>
	protected override void Start()
	{
		base.Start();
		if (m_TimeText != null)
		{
			m_cachedTextTrans = m_TimeText.transform;
			m_defaultScale = m_cachedTextTrans.localScale;
			m_defaultPosition = m_cachedTextTrans.localPosition;
			m_defaultTopColor = m_TimeText.topColor;
			m_defaultBotColor = m_TimeText.botColor;
			m_defaultOutlineColor = m_TimeText.outlineColor;
		}

		if (m_last30Prefab != null)
		{
			m_last30 = Util.GetInstantiateGameObject(m_last30Prefab, m_wrapTrans);
			m_last30.transform.Initialize();
			m_last30.SetLayer(this.gameObject.layer);
		}
		if (m_last10Prefab != null)
		{
			m_last10 = Util.GetInstantiateGameObject(m_last10Prefab, m_wrapTrans);
			m_last10.transform.Initialize();
			m_last10.SetLayer(this.gameObject.layer);
		}
		// Hides the freshly made markers so they appear only when 30 or 10 seconds are reached.
		ResetTimerEffect();
	}

	public void SetRenderCamera(Camera uiCamera)
	{
		m_TimeText.renderCamera = uiCamera;
	}

	public void SyncRestart(float currentTime)
	{
		if (m_currentTime != currentTime)
		{
			m_currentTime = currentTime;
		}
		Restart();
	}

	public override void StartTimer(float startTime, System.Action onFinish = null)
	{
		base.StartTimer(startTime, onFinish);
		m_gaugeTrans.localScale = Vector3.one;
		m_effectGaugeTrans.localScale = Vector3.one;
		// Restarts the effect sequence so the next countdown begins again at m_StartCountDownTime.
		m_NextCountDownTime = m_StartCountDownTime;
	}

	public override void UpdateTimer(float updateTime, System.Action onFinish = null)
	{
		base.UpdateTimer(updateTime, onFinish);
		m_gaugeTrans.localScale = Vector3.one;
		m_effectGaugeTrans.localScale = Vector3.one;
		m_NextCountDownTime = m_StartCountDownTime;
	}

	/// <summary>
	/// 更新処理
	/// </summary>
	protected override void OnUpdate()
	{
		base.OnUpdate();
		// For example 15 of 60 seconds gives 0.25; at zero or below a tiny positive value keeps
		// the gauge's x scale above zero.
		var ratio = m_currentTime > 0.0f ? m_currentTime / m_StartTime : 0.000001f;
		m_gaugeTrans.localScale      = new Vector3(ratio, m_gaugeTrans.localScale.y, m_gaugeTrans.localScale.z);
		m_effectGaugeTrans.localScale = new Vector3(ratio, m_effectGaugeTrans.localScale.y, m_effectGaugeTrans.localScale.z);
		if (m_TimeText != null)
		{
			// Ceiling shows 2.1 seconds as 3, so the digit changes as each whole second is
			// crossed.
			var ct = Mathf.CeilToInt(m_currentTime);
			m_TimeText.text = ct.ToString();
			PlayCountDown(ct);
		}
		var currentTime = GetCeilCurrentTime();
		// Markers are skipped while disabled or while the timer still reads its start value.
		if (!enabled || m_StartTime == currentTime)
		{
			return;
		}

		// The activeSelf check activates each marker once; ResetTimerEffect hides it again.
		if (m_last30 != null && (!m_last30.activeSelf && currentTime == 30))
		{
			m_last30.SetActive(true);
		}
		if (m_last10 != null && (!m_last10.activeSelf && currentTime == 10))
		{
			m_last10.SetActive(true);
		}
	}

	/// <summary>
	/// 停止
	/// </summary>
	public override void Stop()
	{
		base.Stop();
		m_TimeText.transform.localScale = m_defaultScale;
	}

	/// <summary>
	/// カウントダウン演出
	/// </summary>
	/// <param name="remainTime"></param>
	private void PlayCountDown(int remainTime)
	{
		if (!enabled)
		{
			return;
		}
		// Fires once per second value: with the default 3, remaining time 3 triggers and the
		// counter drops to 2, so later frames still showing 3 are ignored.
		if (m_cachedTextTrans == null ||
			m_StartCountDownTime < remainTime ||
			remainTime != m_NextCountDownTime)
		{
			return;
		}
		// Also hides the 30 and 10 markers whenever a countdown effect starts.
		ResetTimerEffect();

		System.Action<float> onUpdate = (value) =>
		{
			// Over 0.8 seconds the text grows from its default scale to three times size while all
			// three colours fade to transparent.
			m_cachedTextTrans.localScale = Vector3.Lerp(m_defaultScale, Vector3.one * 3f, value);
			m_TimeText.topColor = new Color(m_defaultTopColor.r, m_defaultTopColor.g, m_defaultTopColor.b, 1f - value);
			m_TimeText.botColor = new Color(m_defaultBotColor.r, m_defaultBotColor.g, m_defaultBotColor.b, 1f - value);
            m_TimeText.outlineColor = new Color(m_defaultOutlineColor.r, m_defaultOutlineColor.g, m_defaultOutlineColor.b, 1f - value);
		};
		Util.TweenValueTo(m_TimeText.gameObject, 0f, 1f, 0.8f, onUpdate, () => {
			ResetTimerEffect();
		});
		// After the effect at 1 the counter reaches 0 and wraps to the start value for the next
		// countdown.
		m_NextCountDownTime--;
		if (m_NextCountDownTime <= 0)
		{
			m_NextCountDownTime = m_StartCountDownTime;
		}
	}

	/// <summary>
	/// タイマーの演出をリセットする
	/// </summary>
	private void ResetTimerEffect()
	{
		if (m_cachedTextTrans != null)
		{
			m_cachedTextTrans.localScale = m_defaultScale;
			m_cachedTextTrans.localPosition = m_defaultPosition;
			m_TimeText.topColor = m_defaultTopColor;
			m_TimeText.botColor = m_defaultBotColor;
			m_TimeText.outlineColor = m_defaultOutlineColor;
		}

		if (m_last30 != null)
		{
			m_last30.SetActive(false);
		}
		if (m_last10 != null)
		{
			m_last10.SetActive(false);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (m_last30 != null)
		{
			Object.Destroy(m_last30.gameObject);
		}
		if (m_last10 != null)
		{
			Object.Destroy(m_last10.gameObject);
		}
	}
}

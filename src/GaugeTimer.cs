/*
 * Counts down in real seconds while shrinking a bar from full to empty, then calls the finish
 * callback and hides itself. Each SetRemainingTime call restarts the count from the current
 * moment.
 */
using UnityEngine;

public class GaugeTimer : MonoBehaviour
{
	public delegate void OnFinishGaugeAnimeDelegate();
	[SerializeField] private exSprite m_gaugeValue;
	
	private float m_remainingTime;
	private float m_startTime;
	private OnFinishGaugeAnimeDelegate m_onFinishGaugeAnimeDelegate;
	public OnFinishGaugeAnimeDelegate onFinishGaugeAnimeDelegate { set{ m_onFinishGaugeAnimeDelegate = value; } }
	
	void Awake()
	{
		Hide();
	}
	
	public void Init(float gaugeScale)
	{
		SetGauge(gaugeScale);
		Hide();
	}
	
	public void SetRemainingTime(float remainingTime)
	{
		// Setting zero while a countdown is still running fires the finish callback early, before
		// the object is hidden.
		if(remainingTime == 0f && m_remainingTime > 0f)
		{
			if(m_onFinishGaugeAnimeDelegate != null ){ m_onFinishGaugeAnimeDelegate(); }
		}
		m_remainingTime = remainingTime;
		m_startTime = Time.realtimeSinceStartup;
		
		if(remainingTime > 0f )
		{
			gameObject.SetActive(true);
		}else{
			Hide();
		}
	}
	
	public void SetGauge(float scale)
	{
		m_gaugeValue.transform.localScale = new Vector2(scale, 1f);
	}
	
	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void Update() {
		if(m_remainingTime > 0f)
		{
			// Real time keeps counting regardless of Time.timeScale.
			float elapsedTime = Time.realtimeSinceStartup - m_startTime;
			if(elapsedTime >= m_remainingTime)
			{
				m_remainingTime = 0f;
				SetGauge(0f);
				if(m_onFinishGaugeAnimeDelegate != null ){ m_onFinishGaugeAnimeDelegate(); }
				Hide();
			}else{
				// The bar length is the remaining fraction. For example, 3 of 4 seconds elapsed
				// gives a scale of 0.25.
				SetGauge(1f-((elapsedTime)/m_remainingTime));			
			}
		}		
	}

}

/*
 * Displays one stat row: an icon picked by name from its atlas, a text, and two bars. Each bar's
 * horizontal scale is a fraction of the first bar's authored width.
 */
using UnityEngine;

public class GaugeParameter : MonoBehaviour {

	[SerializeField] private exSprite m_icon;
	[SerializeField] private exSpriteFont  m_text;
	[SerializeField] private exSprite m_gaugeValue;
	[SerializeField] private exSprite m_nextGaugeValue;

	private float m_gaugeValueScaleX;
	private float m_gaugeValueScaleY;
	
	void Awake()
	{
		// This authored scale counts as full length for both bars, so a gaugeScale of 0.5 gives
		// half that width.
		m_gaugeValueScaleX = m_gaugeValue.scale.x;
		m_gaugeValueScaleY = m_gaugeValue.scale.y;
	}
	
	public void Init(string iconName, string text, float gaugeScale, float nextGageScale = 0f)
	{
		SetIcon(iconName);
		SetText(text);
		SetGauge(gaugeScale);
		SetNextGauge(nextGageScale);
		
		// The row is shown only after it is filled, and Hide deactivates it again.
		gameObject.SetActive(true);
	}
	
	public void SetIcon(string iconName)
	{
		m_icon.SetSprite(m_icon.atlas, m_icon.atlas.GetIndexByName(iconName), false);
	}
	
	public void SetText(string text)
	{
		m_text.text = text;
	}
	
	public void SetGauge(float scale)
	{
		m_gaugeValue.scale = new Vector2(m_gaugeValueScaleX * scale, m_gaugeValueScaleY);
	}
	
	public void SetNextGauge(float scale)
	{
		m_nextGaugeValue.scale = new Vector2(m_gaugeValueScaleX * scale, m_gaugeValueScaleY);
	}
	
	
	public void Hide()
	{
		gameObject.SetActive(false);
	}


}

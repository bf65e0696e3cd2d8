using UnityEngine;

/// <summary>
/// Blinks the sprite's alpha between 0 and 1 about 1.6 times a second in the chosen colour.
/// </summary>
public class IconMaskRenderer : MonoBehaviour {

	private UI2DSprite m_iconMask;
	
	[SerializeField] private Color m_color = Color.white;
	
	public UI2DSprite IconMask
	{
		get{ return m_iconMask; }
	}
	
	public void SetColor(Color color)
	{
		m_color = color;
	}

	void Awake()
	{
		m_iconMask = GetComponent<UI2DSprite>(); 
	}

	// Update is called once per frame
	void Update () 
	{
		m_color.a = (Mathf.Cos(Time.time*10)+1f)/2f;
		m_iconMask.color = m_color;
	}
}

/*
 * Pushes m_Color to the sibling UIWidget whenever it changes; Awake seeds both colors from the
 * widget, so nothing is pushed until the field is edited.
 */
using UnityEngine;

[RequireComponent(typeof(UIWidget))]
[ExecuteInEditMode]
public class UIWidget_ColorWrapper : MonoBehaviour 
{
	UIWidget m_Widget;
	public Color m_Color = Color.white;
	Color m_CurrentColor = Color.white;

	void Awake()
	{
		m_Widget = GetComponent<UIWidget>();
		m_CurrentColor = m_Widget.color;
		m_Color = m_CurrentColor;
	}
	
	void Update () 
	{
		if (m_CurrentColor != m_Color)
		{
			m_Widget.color = m_Color;
			m_CurrentColor = m_Color;
		}
	}
}

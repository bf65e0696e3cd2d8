/*
 * Sets one color on every UIWidget in this object's hierarchy. Awake walks the hierarchy
 * depth-first, starting with this object, gives each widget a UIWidget_ColorWrapper and takes the
 * first widget's color as the start value. Update hands changes to those wrappers, which apply
 * them on their own Update.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class UIWidgets_ColorWrapper : MonoBehaviour 
{
	bool m_CacheColor;
	public Color m_Color = Color.white;
	Color m_CurrentColor = Color.white;
	List<UIWidget_ColorWrapper> m_WidgetColors = new List<UIWidget_ColorWrapper>();

	void Awake()
	{
		CacheComponents(this.transform);
	}

	void CacheComponents(Transform trans)
	{
		var widget = trans.GetComponent<UIWidget>();
		if (widget != null)
		{
			m_WidgetColors.Add(trans.gameObject.GetOrAddComponent<UIWidget_ColorWrapper>());
			if (m_CacheColor == false)
			{
				m_Color = widget.color;
				m_CurrentColor = widget.color;
				m_CacheColor = true;
			}
		}
		if (0 < trans.childCount)
		{
			for (int i = 0; i < trans.childCount; i++)
			{
				var child = trans.GetChild(i);
				CacheComponents(child);
			}
		}
	}
	
	void Update () 
	{
		if (m_CurrentColor != m_Color)
		{
			foreach(var widget in m_WidgetColors)
			{
				widget.m_Color = m_Color;
			}
			m_CurrentColor = m_Color;
		}
	}
}

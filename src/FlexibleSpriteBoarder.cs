/*
 * Stretches an exSpriteBorder on the same object to the width, the height or both of the nearest
 * FlexibleScreen ancestor, as flexX and flexY select.
 */
using UnityEngine;

[ExecuteInEditMode]

public class FlexibleSpriteBoarder : MonoBehaviour
{
	private FlexibleScreen m_screen;
	public bool flexX = false;
	public bool flexY = false;
	
	private void Start()
	{
		Refresh();
	}
	
	public void Refresh()
	{
		// The found screen is cached, so the parent walk runs only until one is found. If there is
		// no screen above, nothing is resized.
		if(m_screen != null)
		{
			AdjustSize(m_screen);
			return;
		}
		
		Transform parent = transform.parent;
		while(parent != null)
		{
			m_screen = parent.GetComponent<FlexibleScreen>();
			if(m_screen != null)
			{
				break;
			}
			parent = parent.transform.parent;
		}
		if(m_screen != null)
		{
			AdjustSize(m_screen);
		}
	}
	
	private void AdjustSize(FlexibleScreen flexibleScreen)
	{
		exSpriteBorder spriteBoarder = GetComponent<exSpriteBorder>();
		if(spriteBoarder != null)
		{
			if(flexX)
			{
				spriteBoarder.width = flexibleScreen.width;
			}
			if(flexY)
			{
				spriteBoarder.height = flexibleScreen.height;
			}
		}
	}
}

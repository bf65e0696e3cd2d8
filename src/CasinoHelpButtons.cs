/*
 * A row of page indicators. The serialized button is indicator 0; CreateButtons clones it count
 * minus one times under this grid and then repositions the grid. SetActive shows the "Active"
 * child sprite of the matching index only. Each button needs a child named "Active" with a
 * UI2DSprite.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(UIGrid))]
public class CasinoHelpButtons : MonoBehaviour 
{
	[SerializeField] private GameObject m_Button;
	
	private List<UI2DSprite> m_ActiveSprites;
	
	private List<UI2DSprite> ActiveSprites
	{
		get
		{
			// Filled lazily, starting with the template's sprite, so index 0 is always the
			// original button.
			if (m_ActiveSprites == null)
			{
				m_ActiveSprites = new List<UI2DSprite>();
				m_ActiveSprites.Add(GetActiveSprite(m_Button));
			}
			return m_ActiveSprites;
		}
	}
	
	public void CreateButtons(int count)
	{
		// The template counts as one indicator, so a count of 0 or 1 creates no clones.
		var maxIndex = count - 1;
		for (int i = 0; i < maxIndex; i++)
		{
			GameObject go = 
				(GameObject)Instantiate(m_Button, Vector3.zero, Quaternion.identity);
			go.transform.parent = transform;
			go.transform.localScale = Vector3.one;
			
			ActiveSprites.Add(GetActiveSprite(go));
		}
		GetComponent<UIGrid>().Reposition();
	}
	
	public void SetActive(int index)
	{
		for (int i = 0; i < ActiveSprites.Count; i++)
		{
			// An index outside the list disables every indicator.
			ActiveSprites[i].enabled = (i == index);
		}
	}
	
	private UI2DSprite GetActiveSprite(GameObject go)
	{
		return go.transform.Find("Active").GetComponent<UI2DSprite>();
	}
}

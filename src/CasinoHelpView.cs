/*
 * A paged help dialog. Init sets the camera and builds one indicator per page. Show plays the
 * opening animation and goes to page 0; the left and right buttons step pages, and the close
 * button plays the animation backwards. Only one page object is active at a time. m_CurrentIndex
 * tracks that page and starts at -1, so the first UpdatePage has nothing to deactivate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CasinoHelpView : MonoBehaviour 
{
	[Serializable]
	public class PageInfo
	{
		public string keyTitle;
		public GameObject pageObj;
	}
	
	[SerializeField] protected Camera m_Camera2d;
    [SerializeField] protected List<PageInfo> m_PageInfos;
	[SerializeField] private UILabel m_TitleText;
	[SerializeField] protected GameObject m_RightButton;
	[SerializeField] protected GameObject m_LeftButton;
    [SerializeField] protected CasinoHelpButtons m_HelpButtons;
    
    protected int m_CurrentIndex = -1;
    
    protected bool m_IsOpen;
    public bool IsOpen
    {
    	get
    	{
    		return m_IsOpen;
    	}
    }
    
    public virtual void Init(Camera camera2d)
    {
    	m_Camera2d = camera2d;
    	m_HelpButtons.CreateButtons(m_PageInfos.Count);
    }
    
    public virtual void Show()
    {
    	// Calling Show again while open does nothing, so the page is reset to 0 only when the
    	// dialog opens.
    	if (!m_IsOpen)
    	{
    		m_IsOpen = true;
    		Util.PlayAnimation(animation, null);
    		UpdatePage(0);
    	}
    }
    
    public virtual void Hide()
    {
    	if (m_IsOpen)
    	{
    		m_IsOpen = false;
    		Util.PlayBackAnimation(animation, null);
    	}
    }
    
    protected virtual void UpdatePage(int nextIndex = 0)
    {
    	var maxIndex = m_PageInfos.Count - 1;
    	// The clamp keeps steps past either end on the current page. With three pages, pressing
    	// right on index 2 asks for 3, which clamps to 2, so nothing changes.
    	var currentIndex = Mathf.Clamp(nextIndex, 0, maxIndex);
    	if (currentIndex != m_CurrentIndex)
    	{
    		if (m_CurrentIndex > -1)
    		{
    			m_PageInfos[m_CurrentIndex].pageObj.SetActive(false);
    		}
    		
    		var page = m_PageInfos[currentIndex];
    		page.pageObj.SetActive(true);
    		m_HelpButtons.SetActive(currentIndex);
    		// The left arrow is hidden on the first page and the right arrow on the last, so only
    		// the directions that exist are offered.
    		m_LeftButton.SetActive(currentIndex > 0);
    		m_RightButton.SetActive(currentIndex < maxIndex);
    		m_TitleText.text = Util.GetString(page.keyTitle);
    		
    		m_CurrentIndex = currentIndex;
    	}
    }
	
	public virtual void HandleTouchEvent()
	{
		// Touch判定
		if (Input.GetMouseButtonDown(0))
		{
			// The raycast result is not used here; the release branch reads hitButton instead.
			Singleton<ButtonManager>.I.Raycast(Input.mousePosition, m_Camera2d);
		}
		if (Input.GetMouseButtonUp(0))
		{
			Button hitButton = Singleton<ButtonManager>.I.hitButton;
			if (hitButton != null)
			{
				string[] command = hitButton.btnName.Split('_');
				switch (command[0])
				{
				case "BtnRight":
					UpdatePage(m_CurrentIndex + 1);
					break;
				case "BtnLeft":
					UpdatePage(m_CurrentIndex - 1);
					break;
				case "BtnClose":
					Hide();
					break;
				}
			}
		}
	}
}

/*
 * Popup that lists buses, ferries or planes along with the user's state for each. Open records the
 * mode, sets the title and the setup count label, and calls Refresh. Refresh destroys the previous
 * rows and builds new ones for that mode from the shared data lists. Rows are stacked downward in
 * a scroll view and tracked in m_listTraffic so the next refresh can remove them.
 * CheckScrollEnable then decides whether scrolling is allowed. Close only plays the animation
 * backwards and leaves the rows in place.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrafficPopupView : MonoBehaviour
{
    public enum MODE
    {
		BUS,
		FERRY,
		PLANE,
    }
    private MODE m_mode;
	[SerializeField]
	private UILabel m_uiLabelTitle;
	[SerializeField]
	private Animation m_popupAnimation;
	[SerializeField]
	private UIScrollView m_uiScrollView;
	[SerializeField]
	private TrafficPopupViewListItemFerry m_prefabTrafficPopupViewListItemFerry;
	[SerializeField]
	private TrafficPopupViewListItemBus m_prefabTrafficPopupViewListItemBus;
    [SerializeField]
    private TrafficPopupViewListItemPlane m_prefabTrafficPopupViewListItemPlane;

	/// <summary>
	/// Vertical distance between rows; row n sits at y = -155 * n, so the third row is at -310.
	/// </summary>
	private const float POSITION_INTERVAL = 155f;
    private bool m_isOpen = false;
    public bool isOpen
    {
        get { return m_isOpen; }
    }

    [SerializeField] private GameObject m_countObj;
    [SerializeField] private CasinoUILabel m_countLabel;

    /// <summary>
    /// Rows currently in the scroll view, in display order; its count gives each new row its index.
    /// </summary>
    private List<Transform> m_listTraffic = new List<Transform>();

	//---------------------------------------------------------------------------
	// 公開メソッド.
	//---------------------------------------------------------------------------
	/// <summary>
    /// 開く
	/// </summary>
	public void Open( MODE mode)
    {
		// Calls to Open while the popup is already open are ignored, so the mode and list do not
		// change until Close.
		if(m_isOpen) return;
        m_isOpen = true;
        Util.PlayAnimation(m_popupAnimation);
        m_mode = mode;
	    SetTitle();
	    UpdateCount();
        Refresh();
	}
	/// <summary>
    /// 閉じる
	/// </summary>
    public void Close(){
        if( !m_isOpen) return;
        m_isOpen = false;
        // Rows are kept after closing; the next Open rebuilds them.
        Util.PlayBackAnimation(m_popupAnimation);
	}

	// 消す.
	private void ClearTrafficList()
    {
		foreach(Transform obj in m_listTraffic){
			// Destroy takes effect at the end of the frame, and the list is cleared right away so
			// new rows start again at index 0.
			GameObject.Destroy( obj.gameObject);
		}
		m_listTraffic.Clear();
	}
	// 一覧作成
	private void CreateBusList()
    {
        // Every bus gets a row: owned buses show their terminal data, and others show what is
        // needed to get them, looked up by bus id.
        foreach (Bus bus in Singleton<CasinoApp>.I.buses)
        {
	 		TrafficPopupViewListItemBus item = (TrafficPopupViewListItemBus)Instantiate( m_prefabTrafficPopupViewListItemBus);
			UserBus userBus = ServerDataManager.I.GetUserBusByBusId( bus.id);
            
            // ユーザが持っているバスを表示したい
            if( userBus != null)
            {
                item.SetBusTerminalData( userBus);
            }
            else
            {
                item.SetRequiredData( bus.id); // バスIDから必要情報を表示
            }
            
			// Parents the row under the scroll view and resets its scale so the row keeps its
			// prefab size under the new parent.
			item.transform.parent 	= m_uiScrollView.transform;
			item.transform.localScale = Vector3.one;
			// Uses the count from before Add, so the first row sits at 0.
			item.transform.localPosition = Vector3.down * (POSITION_INTERVAL * m_listTraffic.Count);
			m_listTraffic.Add( item.transform);
		}
        CheckScrollEnable();
	}
	
	// 一覧作成
	private void CreateFerryList()
    {
        // Only ferry entries from the shared catalog are listed.
        foreach( PlaneFerry item in ServerDataManager.I.planeFerries)
		{
            if( item.category != PlaneFerry.Category.Ferry)
            {
                continue;
            }
			//ユーザ輸送機
            UserPlaneFerry userFerry = ServerDataManager.I.GetUserPlaneFerryById(item.id);
			
			// カジノクリアボタンで交換できる場合、
			if( item.saleType == SaleType.CasinoReward && userFerry == null ||
				item.saleType == SaleType.CasinoReward && userFerry != null && userFerry.level == 0)
			{
				// Casino reward ferries are skipped unless the user owns one at level 1 or higher;
				// other ferries are listed whether or not the user owns them.
				continue;
			}
			
			TrafficPopupViewListItemFerry trafficItem = (TrafficPopupViewListItemFerry)Instantiate( m_prefabTrafficPopupViewListItemFerry);
			if( userFerry != null)
            {
                trafficItem.SetFerryPortData( userFerry);
            }
            else
            {
                trafficItem.SetRequiredData(item.id);
            }
            
            trafficItem.transform.parent 	= m_uiScrollView.transform;
			trafficItem.transform.localScale = Vector3.one;
			trafficItem.transform.localPosition = Vector3.down * (POSITION_INTERVAL * m_listTraffic.Count);
            
            trafficItem.SetSprite();
            
            m_listTraffic.Add( trafficItem.transform);
		}
		
        CheckScrollEnable();
	}
    
    private  void CreatePlaneList()
    {
        foreach (PlaneFerry item in ServerDataManager.I.planeFerries)
        {
            if (item.category != PlaneFerry.Category.AirPlane)
            {
                continue;
            }
            //ユーザ輸送機
            UserPlaneFerry userFerry = ServerDataManager.I.GetUserPlaneFerryById(item.id);
            
            // カジノクリアボタンで交換できる場合、
            if (item.saleType == SaleType.CasinoReward && userFerry == null ||
                item.saleType == SaleType.CasinoReward && userFerry != null && userFerry.level == 0)
            {
                // Applies the same casino reward filter as the ferry list, here to airplane
                // entries.
                continue;
            }
            
            TrafficPopupViewListItemPlane trafficItem = (TrafficPopupViewListItemPlane)Instantiate(m_prefabTrafficPopupViewListItemPlane);
            if (userFerry != null)
            {
                trafficItem.SetFerryPortData(userFerry);
            }
            else
            {
                trafficItem.SetRequiredData(item.id);
            }
            
            trafficItem.transform.parent = m_uiScrollView.transform;
            trafficItem.transform.localScale = Vector3.one;
            trafficItem.transform.localPosition = Vector3.down * (POSITION_INTERVAL * m_listTraffic.Count);
            
            trafficItem.SetSprite();
            
            m_listTraffic.Add(trafficItem.transform);
        }
        
        CheckScrollEnable();
    }

    /// <summary>
    /// スクロールバーの有効化チェックして、
    /// </summary>
    private void CheckScrollEnable()
    {
        // Enabling first lets a list that has grown past 3 rows scroll again after a refresh.
        m_uiScrollView.enabled = true;
        // With 3 rows or fewer, the view is reset to its top and scrolling is disabled; from 4
        // rows up, scrolling stays enabled.
        if (3 >= m_listTraffic.Count)
        {
            m_uiScrollView.transform.localPosition = Vector3.zero;
            m_uiScrollView.panel.clipOffset = Vector2.zero;
            m_uiScrollView.enabled = false;
        }
    }
    public void SetTitle()
    {
      // Each of bus, ferry and plane has a title key; m_mode must be set first, as Open does.
      switch (m_mode) 
	  {
	    case MODE.BUS:
       		m_uiLabelTitle.text = Util.GetString("TRAFFIC_LIST_TITLE_BUS");
       		break;
	   	case MODE.FERRY:
            m_uiLabelTitle.text = Util.GetString("TRAFFIC_LIST_TITLE_FERRY");
			break;
		case MODE.PLANE:
            m_uiLabelTitle.text = Util.GetString("TRAFFIC_LIST_TITLE_PLANE");
			break;
	  }	  
    }
    
    public void Refresh()
    {
        // まずは全て消して
		ClearTrafficList();
		
		switch( m_mode)
		{
			case MODE.BUS:
				CreateBusList();
				break;
			case MODE.FERRY:
				CreateFerryList();
				break;
            case MODE.PLANE:
                CreatePlaneList();
                break;
		}
    }

    private void UpdateCount()
    {
        // Stays false in bus mode and when the category's maximum is 0, which hides the counter.
        bool isActive = false;
        switch(m_mode)
        {
            case MODE.PLANE:
                if(0 < ServerDataManager.I.maxAirPlaneCount)
                {
                    isActive = true;
                    // Shows placed count over maximum, e.g. 2 / 5.
                    m_countLabel.text = string.Format("{0} / {1}", 
                    ServerDataManager.I.GetSetupPlaneFerryCount(PlaneFerry.Category.AirPlane),
                    ServerDataManager.I.maxAirPlaneCount);
                }
                break;
            case MODE.FERRY:
                if(0 < ServerDataManager.I.maxFerryCount)
                {
                    isActive = true;
                    m_countLabel.text = string.Format("{0} / {1}",
                    ServerDataManager.I.GetSetupPlaneFerryCount(PlaneFerry.Category.Ferry),
                    ServerDataManager.I.maxFerryCount);
                }
                break;
        }
        m_countObj.SetActive(isActive);
    }
}

/*
 * Fills one bus row in a shopping list from a Bus record and the player's server data, then loads
 * the row's picture the first time it becomes visible. SetBusState picks one of four display
 * cases: owned and available, owned but not yet available, below the required level, or
 * tutorial-locked. It sets the cost label separately, names the buttons by bus or user bus id, and
 * may show a tutorial arrow. It also stores the bus and model ids, and OnVisible reads the model
 * id to choose the image.
 */
using System;
using UnityEngine;

public class ShoppingListItemBus : BuildingListItemAbstract {

    private int m_busId;
    private int m_busModelId;

    [SerializeField]
    private CasinoUILabel m_textName;

    [SerializeField]
    private CasinoUILabel m_textCost;

    [SerializeField]
    private Button m_button;

    [SerializeField]
    private Button m_infoButton;

    [SerializeField]
    private CasinoUILabel m_textRequiredUserLevel;

    [SerializeField]
    private CasinoUILabel m_textRequired;

    [SerializeField]
    private GameObject m_mask;

    [SerializeField]
    private GameObject m_maskCreated;

    [SerializeField]
    private CasinoUILabel m_textCreated;

    [SerializeField]
    private UI2DSprite m_image;

    [SerializeField]
    private Transform m_newSprite;

    [SerializeField]
    private GameObject m_objCoinIcon;

    /// <summary>
    /// Makes sure the image request is made only once per row.
    /// </summary>
    bool m_bLoadImage = false;

    private bool isTutorialLock(Bus bus)
    {
        // Locked when the bus needs only level 1 but the player owns no plane ferries yet.
        if ( bus.requiredUserLevel == 1 && Singleton<ServerDataManager>.I.userPlaneFerries.Count <= 0 )
        {
            return true;
        }
        return false;
    }

    private void showArrow( Bus bus, Camera cam )
    {
        // No arrow once the ResortBus tutorial is recorded.
        if ( Singleton<ServerDataManager>.I.ExistUserTutorial((int)TutorialId.ResortBus) ) { return; }
        if ( Singleton<ServerDataManager>.I.ExistUserTutorial((int)TutorialId.ResortDeco) && bus.modelId == 10101 )//モデルIDでボートを判定・・・
        {
            Singleton<TutorialManager>.I.SetArrow(true, this.gameObject, cam, arrowYFix:25.0f);
        }
    }

	public void SetBusState( Bus bus, int count, Camera camera ) {

        m_cam = camera;

		m_textName.text = bus.name;			
		bool isLocked = false;
        bool callGoodByeBirdFerry = false;
		
	    UserBus userBus = null;
		if( Singleton<ServerDataManager>.I.ExistUserBusByBusId ( bus.id ) ){
            userBus = Singleton<ServerDataManager>.I.GetUserBusByBusId( bus.id );
		}

		if ( userBus != null )
		{
			if( userBus.available )
			{
				// Owned and available: shows the created overlay and switches the cost label to
				// the text set further down.
				m_mask.SetActive(false);
				m_maskCreated.gameObject.SetActive(true);
				m_textCreated.text = Util.GetString("ALREADY_CREATED_SHOPPING");
                callGoodByeBirdFerry = true;
            }
            else
            {
				m_mask.SetActive(false);
				m_maskCreated.gameObject.SetActive(false);
                // Owned but unavailable: the button name carries the user bus id, not the bus id.
                m_button.SetBtnName( "UserBusList_" + userBus.id );
            }
		}
        else if( Singleton<ServerDataManager>.I.user.level < bus.requiredUserLevel ){
            m_mask.SetActive(true);
            m_maskCreated.gameObject.SetActive(false);
            m_textRequiredUserLevel.text = bus.requiredUserLevel.ToString();
            m_textRequired.text = Util.GetString("REQUIRED_USER_LEVEL");
			m_infoButton.gameObject.SetActive(false);
		}
        else if( isTutorialLock(bus) )
        {
            m_mask.SetActive(true);
            m_maskCreated.gameObject.SetActive(false);
            m_textRequired.gameObject.SetActive(false);
            m_textRequiredUserLevel.gameObject.SetActive(false);
            // Also hides the required-level text and its parent, leaving only the mask.
            m_textRequiredUserLevel.transform.parent.gameObject.SetActive(false);
			m_infoButton.gameObject.SetActive(false);
            // isLocked only keeps the new badge hidden.
            isLocked = true;
        }
        else
        {
			m_mask.SetActive(false);
			m_maskCreated.gameObject.SetActive(false);
            m_button.SetBtnName( "BusList_" + bus.id );
        }

        if ( callGoodByeBirdFerry )
        {
            m_objCoinIcon.SetActive(false);
            m_textCost.text = Util.GetString("BUILDING_DECO_LIGHT_ROAD_BTN");
            m_textCost.pivot = UIWidget.Pivot.Center; 
            m_textCost.spacingX = 5;
            var tmpPos1 = m_textCost.transform.localPosition;
            m_textCost.transform.localPosition = new Vector3(0.0f, tmpPos1.y, tmpPos1.z);
        }
        else if ( bus.isCasinoReward || (userBus != null && !userBus.available) )
        {

            m_objCoinIcon.SetActive(false);
            m_textCost.text = Util.GetString("BUILDING_DECO_BTN");
            m_textCost.pivot = UIWidget.Pivot.Center;
            m_textCost.spacingX = 5;
            var tmpPos2 = m_textCost.transform.localPosition;
            m_textCost.transform.localPosition = new Vector3(0.0f, tmpPos2.y, tmpPos2.z);
        }
		else 
		{
			m_textCost.text = Util.FormatNumber(bus.cost);
			// The cost shows in red when the player's money is below the price, and in white
			// otherwise.
			if ( Singleton<ServerDataManager>.I.user.money < bus.cost )
			{
				m_textCost.color = UnityEngine.Color.red;
			}
			else
			{
				m_textCost.color = UnityEngine.Color.white;
			}
		}

		m_infoButton.SetBtnName("BusListInfo_" + bus.id );
		// This runs after every branch, so its value decides the info button's final visibility:
		// shown only once the last tutorial is recorded.
		m_infoButton.gameObject.SetActive( Singleton<ServerDataManager>.I.ExistUserTutorial((int)Singleton<TutorialManager>.I.GetEndTutorialId()) );

        m_busId = bus.id;
        m_busModelId = bus.modelId;
		m_newSprite.gameObject.SetActive(Singleton<LocalDataManager>.I.IsNewBus(m_busId) && !isLocked);

        showArrow( bus, camera );
    }

	protected override void OnVisible()
	{
		base.OnVisible();


		if (m_bLoadImage)
		{
			return;
		}
		m_bLoadImage = true;


        // Test models get no image request.
        if (m_busModelId != (int)BusModelID.TEST)
        {
            ResourceImage.SetAsyncImage(
                PartialAssetBundleLabel.Sprites__Traffic__.ToString(),
                m_busModelId.ToString(),
                m_image
                );
        }
	}
}

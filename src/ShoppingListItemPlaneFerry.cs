/*
 * Fills one shop list row for a plane or ferry from server-held user data and picks a single
 * display state for it. SetPlaneFerryState is the entry point. It tests conditions in a fixed
 * priority order, sets the masks, the labels and the button name that touch handling reads later,
 * formats the cost area, records the ids and may point a tutorial arrow at the row. isTutorialLock
 * supplies one of those tests. OnVisible loads the row picture the first time the row becomes
 * visible, using the model id stored by SetPlaneFerryState, so that call must come first.
 */
using UnityEngine;

public class ShoppingListItemPlaneFerry : BuildingListItemAbstract
{
    private int m_planeFerryId;
    private int m_planeFerryModelId;
    /// <summary>
    /// Guards OnVisible so the sprite is requested only once per row instance, even if the row
    /// scrolls in and out of view many times.
    /// </summary>
    private bool m_bLoadImage = false;
		                                                                                                                     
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
    private CasinoUILabel m_textCreated;
    [SerializeField]
    private GameObject    m_mask;
    [SerializeField]
    private GameObject    m_maskCreated;
    [SerializeField]
    private Transform     m_tranImageParent;	
    [SerializeField]
    private Transform     m_newSprite;
    [SerializeField]
    private UI2DSprite     m_image;                                                                                                                     
    [SerializeField]
    private GameObject m_coinIconGo;
    
    /// <summary>
    /// Target width in pixels for the loaded sprite; its height is scaled by the same factor so the
    /// aspect ratio is kept.
    /// </summary>
    private float kSpriteSizeX = 216f;
    																 	
	/// <summary>
	/// Branches are tried top to bottom and the first match wins: already built (level above 0),
	/// user level below the requirement, tutorial lock, category setup limit reached, owned at
	/// level 0, held in storage, otherwise buyable. Only the last three hide both masks and give
	/// the main button a name.
	/// </summary>
	public void SetPlaneFerryState( PlaneFerry planeFerry, Camera camera)
	{
        m_cam = camera;
        bool isTutorialLocked = false;
		                           
		bool isMask 		= false;
		bool isCreated 		= false;		
		// Only the owned-at-level-0 and storage branches set this to the placement label; a
		// non-empty value later makes the cost area show that label instead of a price.
		string textCostBtn	= string.Empty;
		
        //	施設ユーザ所持情報
        UserPlaneFerry userPlaneFerry = ServerDataManager.I.GetUserPlaneFerryById(planeFerry.id);
        UserPlaneFerryStorage userPlaneFerryStorage = ServerDataManager.I.GetUserPlaneFerryStorageByPlaneFerryId(planeFerry.id);
        
        // ユーザの持っている飛行機
        m_textName.text = planeFerry.name;
	    
		if( userPlaneFerry != null && 0 < userPlaneFerry.level)
		{
            m_mask.SetActive(false);
            m_maskCreated.gameObject.SetActive(true);
			m_textCreated.text 	= Util.GetString("ALREADY_CREATED_SHOPPING");
			isCreated 			= true;
		}
        else if( ServerDataManager.I.user.level < planeFerry.requiredUserLevel)
        {
        	// 必要レベル
            m_mask.SetActive(true);
            m_maskCreated.gameObject.SetActive(false);
        	m_textRequired.text			= Util.GetString("REQUIRED_USER_LEVEL");
        	m_textRequiredUserLevel.text	= planeFerry.requiredUserLevel.ToString();
        	m_infoButton.gameObject.SetActive(false);
        }
        else if( isTutorialLock(planeFerry))
        {
        	// チュートリアルでの制約。
            m_mask.SetActive(true);
            m_maskCreated.gameObject.SetActive(false);
        	m_textRequired.gameObject.SetActive(false);
        	m_textRequiredUserLevel.gameObject.SetActive(false);
        	m_textRequiredUserLevel.transform.parent.gameObject.SetActive(false);
        	m_infoButton.gameObject.SetActive(false);
        	isTutorialLocked = true;
        }
        else if( !ServerDataManager.I.CanSetupPlaneFerry(planeFerry.category))
        {
        	// 輸送機の最大設置数によるロック
            m_mask.SetActive(false);
            m_maskCreated.gameObject.SetActive(true);
            m_textCreated.text = Util.GetString("PLANE_FERRY_MAX_SETUP_TEXT");
        }
		else if( userPlaneFerry != null && userPlaneFerry.level == 0){
            m_mask.SetActive(false);
            m_maskCreated.gameObject.SetActive(false);
            m_button.SetBtnName("PlaneFerryList_" + planeFerry.id);   	
			textCostBtn = Util.GetString("BUILDING_DECO_BTN");
            
		}
        else if (userPlaneFerryStorage != null){
            m_mask.SetActive(false);
            m_maskCreated.gameObject.SetActive(false);
            // The button name carries the action and an id for the touch handler. A level-0 owned
            // item uses the catalog id, while a stored one uses the user's own instance id from
            // storage, e.g. UserPlaneFerryStorageList_42.
            m_button.SetBtnName(string.Format("UserPlaneFerryStorageList_{0}", userPlaneFerryStorage.userPlaneFerryId));
			textCostBtn = Util.GetString("BUILDING_DECO_BTN");
        }
        else
		{
            m_mask.SetActive(false);
            m_maskCreated.gameObject.SetActive(false);
            m_button.SetBtnName("PlaneFerryList_" + planeFerry.id);
		}
		
		
		// ボタンのテキスト更新
		if( isCreated)
		{
			// Built rows show a centered label with no coin icon; x is reset to 0 so the centered
			// text sits in the middle of the button.
			m_textCost.text = Util.GetString("BUILDING_DECO_LIGHT_ROAD_BTN");
			m_coinIconGo.SetActive(false);
            m_textCost.pivot = UIWidget.Pivot.Center;
            m_textCost.spacingX = 5;
            
            Vector3 pos = m_textCost.transform.localPosition;
            m_textCost.transform.localPosition = new Vector3(0, pos.y, pos.z);;
		}   
        else if ( planeFerry.isCasinoReward || !string.IsNullOrEmpty(textCostBtn) )
        {
			m_textCost.text = Util.GetString("BUILDING_DECO_BTN");
			m_coinIconGo.SetActive(false);
            m_textCost.pivot = UIWidget.Pivot.Center;
            m_textCost.spacingX = 5;
            
            Vector3 pos = m_textCost.transform.localPosition;
            m_textCost.transform.localPosition = new Vector3(0, pos.y, pos.z);;
        }
		else
		{
			// The price turns red when the user's money is below the cost, e.g. cost 5000 with
			// 4999 money; equal money stays white.
			m_textCost.text = Util.FormatNumber(planeFerry.cost);
			if( ServerDataManager.I.user.money < planeFerry.cost)
			{
                m_textCost.color = Color.red;	
			}
			else
			{
                m_textCost.color = Color.white;
			}
		}
		
        
        //詳細ボタン
        m_infoButton.SetBtnName("PlaneFerryInfo_" + planeFerry.id);
                
    	//チュートリアルを終えていたらボタンを表示する
    	m_infoButton.gameObject.SetActive( ServerDataManager.I.ExistUserTutorial((int)TutorialManager.I.GetEndTutorialId()));
        
    	// Stored so OnVisible can pick the sprite from the model id.
    	m_planeFerryId	= planeFerry.id;
        m_planeFerryModelId = planeFerry.modelId;
        
	    // The new badge stays hidden on tutorial-locked rows even when the item is flagged new
	    // locally.
	    m_newSprite.gameObject.SetActive(LocalDataManager.I.IsNewPlaneFerry(m_planeFerryId) && !isTutorialLocked);
        
        showArrow(planeFerry, camera);
	}
    
    
    /// <summary>
    /// Shows the arrow.
    /// </summary>
    /// <param name="planeFerry">Plane ferry.</param>
    void showArrow(PlaneFerry planeFerry, Camera cam)
    {
        // チュートリアル２２の部分はビルド防止
        if((ServerDataManager.I.ExistUserTutorial((int)TutorialId.StartBuildClockTower)))
		{
			// Once the clock tower tutorial step exists for the user, this row gets no arrow.
			return;
        }   
        
        // Otherwise the arrow goes on this row only when the store purchase tutorial step exists
        // and the item is the ACCESSP1 model.
        if( ServerDataManager.I.ExistUserTutorial((int)TutorialId.BuyingHouseInStore) &&
            planeFerry.modelId == (int)PlaneFerryModel.Model.ACCESSP1)
        {
            TutorialManager tutorial = TutorialManager.I;
            tutorial.SetArrow(true, gameObject, cam, 25, 0, 0);
        }
    }
    
    /// <summary>
    /// Only items that require user level 1 can be tutorial locked. With fewer than 3 user
    /// buildings the item is locked. With exactly 3 it is locked while any of them is still in the
    /// Building state. With 4 or more, or with any other required level, it is open. For example, 3
    /// buildings with one under construction return true, and 3 finished ones return false.
    /// </summary>
    private bool isTutorialLock(PlaneFerry planeFerry)
    {
        if( planeFerry.requiredUserLevel == 1)
        {
            if( ServerDataManager.I.userBuildings.Count < 3)
            {
                // 設置数が3つ未満なのでロック
                return true;
            }
            else if( ServerDataManager.I.userBuildings.Count == 3)
            {
                // どこかに作成中のものが一つでも存在している場合
                // ロック
                foreach (UserBuilding userBuilding in ServerDataManager.I.userBuildings)
                {
                    if( userBuilding.state == UserBuilding.State.Building)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }
                
    protected override void OnVisible()
    {
        base.OnVisible();

        if( m_bLoadImage)
        {
            return;
        }
        
        m_bLoadImage = true;

        // A model id of 0 skips the request, and because the flag is already set, later visibility
        // does not retry it.
        if( m_planeFerryModelId != 0)
        {
            // The sprite is named by the model id as text inside the traffic sprite bundle.
            ResourceImage.SetAsyncImage(PartialAssetBundleLabel.Sprites__Traffic__.ToString(), m_planeFerryModelId.ToString(), m_image, delegate()
            {
                if (m_image.sprite2D != null)
                {
                    // Scales to the fixed width: a 432 by 300 sprite gives a scale of 0.5 and
                    // dimensions of 216 by 150. If loading leaves no sprite, the dimensions stay
                    // unchanged.
                    float scale = kSpriteSizeX / m_image.sprite2D.rect.width;
                    m_image.SetDimensions
                            ((int)kSpriteSizeX, (int)(m_image.sprite2D.rect.height * scale));
                }
                    
            }, null);
        }
    }
}

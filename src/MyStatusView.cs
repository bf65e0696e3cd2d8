/*
 * Drives the player status panel. Open pulls the current user, resort stats and building lists
 * from the server data singletons into sprite-font labels and a radar chart, then plays a show
 * animation. Close plays the hidden animation, and m_isOpen makes both calls idempotent. The
 * Resort and Casino tabs swap which bottom view and tab marker are active, and switching back to
 * Resort replays the chart's growth. Touch handling raycasts buttons through the camera stored by
 * SetRenderCamera, so that call must come first, while Update scrolls the background texture every
 * frame whether or not the panel is open.
 */
using System.Collections.Generic;
using UnityEngine;

public class MyStatusView : MonoBehaviour
{
    public enum TabKind
    {
        Resort,
        Casino,
    }
    /// <summary>
    /// Current UV offset of the background design texture, advanced in Update; V starts half a tile
    /// in.
    /// </summary>
    float m_offsetU0;
    float m_offsetV0 = 0.5f;
    [SerializeField]
    float m_moveSpeedU = -0.003f;
    [SerializeField]
    float m_moveSpeedV = 0.03f;
    
    #region インスペクタアサインa
    [SerializeField]
    Transform m_root;
    [SerializeField]
    BarView m_experienceBarView;
    [SerializeField]
    Transform m_bgDesign;
    [SerializeField]
    Animator m_showAnimator;

    Material m_designMaterial;

    /// <summary>
    /// Guards Open and Close so repeated calls neither refresh data nor restart animations.
    /// </summary>
    bool m_isOpen;
    public bool isOpen { get { return m_isOpen; } }
    #region Status
    [SerializeField]
    exSpriteFont m_playerName;
    [SerializeField]
    exSpriteFont m_playerLevel;
    [SerializeField]
    Transform m_experienceBar;
    [SerializeField]
    exSpriteFont m_experience;
    [SerializeField]
    exSpriteFont m_money;
    [SerializeField]
    exSpriteFont m_collectiveAssets;
    [SerializeField]
    exSpriteFont m_guestCount;
    [SerializeField]
    exSpriteFont m_userBuildingCount;
    [SerializeField]
    exSpriteFont m_revenue;
    [SerializeField]
    exSpriteFont m_inviteCode;
    #endregion
    #region Rader
    [SerializeField]
    RaderChartView m_resortRaderChartView;
    #endregion
    #region Tab
    [SerializeField]
    Transform m_bottomResortView;
    [SerializeField]
    Transform m_bottomCasinoView;
    [SerializeField]
    Transform m_resortTab;
    [SerializeField]
    Transform m_casinoTab;
    #endregion
    [SerializeField]
    Animator m_raderChartAnimator;
    #endregion

    /// <summary>
    /// Set by SetRenderCamera and used as the raycast camera in HandleTouchEvent.
    /// </summary>
    Camera m_cam;

    private void Awake()
    {
    }

    public void SetTabActive(TabKind kind)
    {
        switch(kind)
        {
            case TabKind.Resort:
                // Zeroing the scale and replaying "Show" makes the chart regrow each time the
                // Resort tab is chosen; the Casino case leaves the chart as it is.
                m_resortRaderChartView.scaleRate = 0f;

                m_bottomResortView.gameObject.SetActive(true);
                m_resortTab.gameObject.SetActive(true);
                
                m_bottomCasinoView.gameObject.SetActive(false);
                m_casinoTab.gameObject.SetActive(false);
                m_raderChartAnimator.Play("Show");
                break;

            case TabKind.Casino:
                m_bottomResortView.gameObject.SetActive(false);
                m_resortTab.gameObject.SetActive(false);
                    
                m_bottomCasinoView.gameObject.SetActive(true);
                m_casinoTab.gameObject.SetActive(true);
                break;
        }
    }
    public void SetRenderCamera(Camera camera)
    {
        m_cam = camera;
        m_playerName.renderCamera = camera;
        m_playerLevel.renderCamera = camera;
        m_experience.renderCamera = camera;
        m_collectiveAssets.renderCamera = camera;
        m_money.renderCamera = camera;
        m_guestCount.renderCamera = camera;
        m_userBuildingCount.renderCamera = camera;
        m_revenue.renderCamera = camera;
        m_inviteCode.renderCamera = camera;
    }
    public void SetUser(User user)
    {
        // The experience text reads as current over required, e.g. "120/300", while the bar gets
        // the separately supplied experienceRate.
        m_playerName.text = user.name;
        m_playerLevel.text = user.level.ToString();
        m_experience.text = user.experience + "/" + user.requiredExperience;
        m_money.text = Util.GetMoneyString(user.money);
        m_experienceBarView.SetRate(user.experienceRate);
    }
    public void SetResortStat(ResortStats stat)
    {
        m_collectiveAssets.text = Util.GetMoneyString(9999999L );
        m_guestCount.text = string.Format(Util.GetString("EXPECTATION_GUEST_COUNT"), stat.totalGuest, stat.totalGuest);
    }

    /// <summary>
    /// Recomputes everything shown in the panel; Open calls it every time the panel opens.
    /// </summary>
    public void RefreshInfo(CasinoApp app)
    {
        SetUser(ServerDataManager.I.user);
        SetResortStat(app.resortStats);

        List<Building> buildingList = ServerDataManager.I.buildings;
        List<UserBuilding> userBuildingList = ServerDataManager.I.userBuildings;

        m_userBuildingCount.text = string.Format(Util.GetString("BUILDING_COUNT"), userBuildingList.Count);

        // Counts master buildings per category, with entries created only for categories that
        // actually occur in buildingList.
        Dictionary<Building.Category, float> allRateDictionary = new Dictionary<Building.Category, float>();
        // Owned counts per category, pre-seeded with zero so that owning nothing still reads as 0;
        // an owned building whose category is not among these six keys makes the increment below
        // throw.
        Dictionary<Building.Category, float> userRateDictionary = new Dictionary<Building.Category, float>()
        {
            { Building.Category.Hotel, 0},
            { Building.Category.Casino, 0},
            { Building.Category.Shop, 0},
            { Building.Category.Food, 0},
            { Building.Category.Leisure, 0},
            { Building.Category.Skill, 0},
        };
        foreach(Building building in buildingList)
        {
            if(allRateDictionary.ContainsKey(building.category))
            {
                allRateDictionary[building.category]++;
            }
            else
            {
                allRateDictionary.Add(building.category, 1);
            }

        }
        foreach(UserBuilding userBuilding in userBuildingList)
        {
            // Each owned entry is mapped to its master record to find its category, so two copies
            // of one building count twice.
            Building building = ServerDataManager.I.GetBuilding(userBuilding.buildingId);
            userRateDictionary[building.category]++;
        }

        // Each axis maps the ownership share onto 0.2..1.0 so the chart never collapses to its
        // centre: owning 2 of 4 hotels gives 0.8 * 0.5 + 0.2 = 0.6, none gives 0.2 and all gives
        // 1.0. A category with no master buildings makes its denominator lookup throw
        // KeyNotFoundException. Skill is counted but not charted.
        float MIN = 0.2f;
        float RATE = 1.0f - MIN;
        float hotel   = RATE * (userRateDictionary[Building.Category.Hotel  ] / allRateDictionary[Building.Category.Hotel  ]) + MIN;
        float casino  = RATE * (userRateDictionary[Building.Category.Casino ] / allRateDictionary[Building.Category.Casino ]) + MIN;
        float shop    = RATE * (userRateDictionary[Building.Category.Shop   ] / allRateDictionary[Building.Category.Shop   ]) + MIN;
        float food    = RATE * (userRateDictionary[Building.Category.Food   ] / allRateDictionary[Building.Category.Food   ]) + MIN;
        float leisure = RATE * (userRateDictionary[Building.Category.Leisure] / allRateDictionary[Building.Category.Leisure]) + MIN;
        // Arguments follow the chart's axis order (hotel, leisure, casino, shop, food), which
        // differs from the order computed above.
        m_resortRaderChartView.SetScale(hotel, leisure, casino, shop, food);

        m_inviteCode.text = "gh9r5p632";
    }
    
    private void Update()
    {
        m_offsetU0 += m_moveSpeedU;
        m_offsetV0 += m_moveSpeedV;
         
        // An offset is reduced by one on reaching 1.0; on a repeating texture, offsets 1.3 and 0.3
        // show the same image, so the jump is invisible.
        if( 1.0f <= m_offsetU0 )
        {
            m_offsetU0 -= 1;
        }
        if( 1.0f <= m_offsetV0 )
        {
            m_offsetV0 -= 1;
        }

        m_bgDesign.renderer.material.SetTextureOffset("_MainTex", new Vector2(m_offsetU0, m_offsetV0));
    }
    public void Open()
    {
        if( m_isOpen )
        {
            return;
        }

        // Data is reloaded on every open, using the app singleton's resort stats.
        RefreshInfo(CasinoApp.I);

        // The chart is hidden here with zero scale; ShowRaderChart later reactivates it and plays
        // its show animation.
        m_raderChartAnimator.gameObject.SetActive(false);
        m_resortRaderChartView.scaleRate = 0;
        m_isOpen = true;
        m_showAnimator.Play("Show");
    }
    public void Close()
    {
        if( !m_isOpen )
        {
            return;
        }
        m_isOpen = false;
        m_showAnimator.Play("Hidden");
    }
    public void ShowRaderChart()
    {
        m_raderChartAnimator.gameObject.SetActive(true);
        m_raderChartAnimator.Play("Show");
    }
    public void HandleTouchEvent()
    {
        // On press, the raycast records the button under the pointer in ButtonManager; returning
        // leaves the release branch for a later frame.
        if(Input.GetMouseButtonDown(0))
        {
            ButtonManager.I.Raycast(Input.mousePosition, m_cam);
            if(ButtonManager.I.hitButton != null)
            {
                return;
            }
        }
        if(Input.GetMouseButtonUp(0))
        {
            // On release, the button recorded by the last press raycast is acted on, not one hit
            // at the release point.
            Button button = ButtonManager.I.hitButton;
            if(button != null)
            {
                // Only the part before the first underscore selects the action, so "TabResort_2"
                // acts as "TabResort"; a name without an underscore is used whole, and unknown
                // names do nothing.
                string[] splited = button.btnName.Split('_');
                switch(splited[0])
                {
                    case "BtnCloseMyStatus":
                        Close();
                        break;
                    case "TabResort":
                        SetTabActive(TabKind.Resort);
                        break;
                    case "TabCasino":
                        SetTabActive(TabKind.Casino);
                        break;
                }
            }
        }
    }
}

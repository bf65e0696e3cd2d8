/*
 * Base controller for the resort screen: it holds a ResortManager and forwards its cameras and
 * transforms, and it creates most UI views from resource prefabs on first access. Loading runs in
 * stages. GetWillInitRequests adds a server request, and OnInit creates the manager, queues asset
 * bundles and starts a coroutine. That coroutine waits for IsPreLoaded and then runs
 * OnInitResortManager. IsLoaded stays false until the coroutine ends and every building and
 * decoration view reports its resources loaded. OnLoaded then builds the head office and the
 * category offices. After that, OnUpdate, the menu slide helpers and the coin-stacking methods
 * drive the running screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Subclasses supply the hooks HasUserData, OnInitResortManager and IsWaitLoadingBuilding; the
/// ControllerAbstruct lifecycle calls the overridden OnInit, IsLoaded, OnLoaded, OnUpdate and
/// OnLoadedFadeInFinish.
/// </summary>
public class ResortControllerAbstruct : ControllerAbstruct
{

    /// <summary>
    /// OnInit passes this field by ref to Util.GetResourceObject with the ResortManager prefab, and
    /// the forwarding accessors below read through it on every call, so they can only be used once
    /// it is set.
    /// </summary>
    [SerializeField]
    ResortManager m_resortManager;

    public ResortManager resortManager { get { return m_resortManager; } }

    public ResortBgView resortBgView
    {
        get { return m_resortManager.resortBgView; }
    }

    protected Camera cam3d
    {
        get { return m_resortManager.cam3d; }
    }

    protected Camera cam3dRay
    {
        get { return m_resortManager.cam3dRay; }
    }

    protected Transform trans2d
    {
        get { return m_resortManager.trans2d; }
    }

    /// <summary>
    /// The 2D UI root is taken as the parent of the 2D UI camera's transform, not as the camera
    /// itself; the head office button and building info views are placed under it.
    /// </summary>
    protected Transform trans2dUI
    {
        get
        {
            return (m_resortManager.cam2dUI.transform.parent);
        }
    }

    /// <summary>
    /// The NGUI root, its anchors and the NGUI camera are assigned in the inspector on this
    /// controller rather than taken from the ResortManager, so they are usable before the manager
    /// exists.
    /// </summary>
    [SerializeField]
    private Transform m_trans2dNGUI;
    public Transform trans2dNGUI { get { return m_trans2dNGUI; } }
    public Transform GetTrans2dNGUI()
    {
        return m_trans2dNGUI;
    }
    [SerializeField]
    private Transform m_trans2dNGUIAnchoerTopRight;
    public Transform trans2dNGUIAnchorTopRight
    {
        get { return m_trans2dNGUIAnchoerTopRight; }
    }

    [SerializeField]
    private Transform m_trans2dNGUIAnchoerTopLeft;
    public Transform trans2dNGUIAnchorTopLeft
    {
        get { return m_trans2dNGUIAnchoerTopLeft; }
    }

    [SerializeField]
    private Transform m_trans2dNGUIAnchoerRight;
    public Transform trans2dNGUIAnchorRight
    {
        get { return m_trans2dNGUIAnchoerRight; }
    }

    [SerializeField]
    private Transform m_trans2dNGUIAnchoerBottom;
    public Transform trans2dNGUIAnchorBottom
    {
        get { return m_trans2dNGUIAnchoerBottom; }
    }

    protected Transform trans3d
    {
        get { return m_resortManager.trans3d; }
    }

    public Camera cam2d
    {
        get { return m_resortManager.cam2d; }
    }

    public Camera cam2dUI
    {
        get { return m_resortManager.cam2dUI; }
    }

    [SerializeField]
    private Camera m_cam2dNGUI;
    public Camera cam2dNGUI
    {
        get
        {
            return m_cam2dNGUI;
        }
    }
    public Camera GetCam2dNGUI()
    {
        return m_cam2dNGUI;
    }

    public SkyView skyView
    {
        get { return m_resortManager.skyView; }
    }

    public ResortFieldCamera fieldCamera
    {
        get { return m_resortManager.fieldCamera; }
    }

    /// <summary>
    /// Lazily created menu: the first access loads the prefab under the right anchor and resets its
    /// local scale and position; later accesses return the cached instance. Unity's null check also
    /// treats a destroyed object as null, so a destroyed menu is rebuilt on the next access.
    /// </summary>
    private MenuView m_objMenuView;
    public MenuView menu
    {
        get
        {
            if (m_objMenuView != null)
            {
                return m_objMenuView;
            }
            
            Util.GetResourceObject<MenuView>(ref m_objMenuView, "prefabs/View/Common/Menu", m_trans2dNGUIAnchoerRight, Vector3.zero);
            m_objMenuView.transform.localScale = Vector3.one;
            m_objMenuView.transform.localPosition = Vector3.zero;
            return m_objMenuView;
        }
    }

    protected HeadOfficeButtonsView m_headOfficeButtonsView;
    public HeadOfficeButtonsView headOfficeButtonsView
    {
        get
        {
            if (m_headOfficeButtonsView != null)
            {
                return m_headOfficeButtonsView;
            }

            // The buttons view sits under the 2D UI root but gets the 3D camera, unlike the NGUI
            // views, which are handed cam2dNGUI.
            Util.GetResourceObject<HeadOfficeButtonsView>(ref m_headOfficeButtonsView, "prefabs/View/Resort/HeadOfficeButtons", trans2dUI, Vector3.zero);
            m_headOfficeButtonsView.SetCamera(cam3d);
            return m_headOfficeButtonsView;
        }
    }

    /// <summary>
    /// HeadOfficeButtonを表示.
    /// </summary>
    public void ActiveHeadOfficeButton(GameObject target, HeadOfficeButton[] buttons)
    {
        // This reads the field directly rather than the lazy property, so headOfficeButtonsView
        // must have been accessed at least once before (OnLoaded does so).
        m_headOfficeButtonsView.Active(target, buttons);
    }

    /// <summary>
    /// HeadOfficeButton非表示.
    /// </summary>
    public void HeadOfficeButtonsDeactive()
    {
        // Going through the property means the view is instantiated, if absent, just to be hidden.
        headOfficeButtonsView.gameObject.SetActive(false);
    }

    private ResortNavigateView m_resortNavigateView;
    public ResortNavigateView resortNavigateView
    {
        get
        {
            if (m_resortNavigateView != null)
            {
                return m_resortNavigateView;
            }
            
            Util.GetResourceObject<ResortNavigateView>(
                ref m_resortNavigateView,
                "prefabs/View/Resort/ResortNavigate",
                trans2dNGUIAnchorTopLeft,
                Vector3.back * 10f);

            m_resortNavigateView.transform.localPosition = Vector3.zero;
            m_resortNavigateView.transform.localScale = Vector3.one;
            // Init runs only once, when the view is first created; cached returns skip it.
            m_resortNavigateView.Init();
            return m_resortNavigateView;
        }
    }

    private UserLevelView m_userLevelView;
    public UserLevelView userLevelView
    {
        get
        {
            if (m_userLevelView != null)
            {
                return m_userLevelView;
            }
            
            Util.GetResourceObject<UserLevelView>(ref m_userLevelView, "prefabs/View/Common/UserLevel", trans2dNGUIAnchorTopLeft, Vector3.back * 10f);
            m_userLevelView.transform.localPosition = Vector3.zero;
            m_userLevelView.transform.localScale = Vector3.one;
            return m_userLevelView;
        }
    }

    private ResortDetailInfoView m_detailInfoView;
    public ResortDetailInfoView detailInfoView
    {
        get
        {
            if (m_detailInfoView != null)
            {
                return m_detailInfoView;
            }

            // The detail view is parented to the NGUI root itself rather than to an anchor, and
            // its position is not reset afterwards, unlike the anchored views.
            Util.GetResourceObject<ResortDetailInfoView>(ref m_detailInfoView, "prefabs/View/Resort/ResortDetailInfo", trans2dNGUI, Vector3.back * 100f);
            m_detailInfoView.transform.localScale = Vector3.one;
            m_detailInfoView.SetCamera(cam2dNGUI);
            return m_detailInfoView;
        }
    }

    public bool IsOpenDetailInfoView()
    {
        // Checks the field rather than the property, so asking whether the view is open never
        // instantiates it; a view never created reads as closed.
        if (m_detailInfoView == null)
        {
            return false;
        }
        return m_detailInfoView.isOpen;
    }

    protected void DestroyDetailInfoView()
    {
        // After this, the next detailInfoView access loads a fresh instance from the prefab.
        Util.DestroyResourceObject(ref m_detailInfoView);
    }

    private UserStatusView m_userStatusView;
    public UserStatusView userStatusView
    {
        get
        {
            if (m_userStatusView != null)
            {
                return m_userStatusView;
            }
            
            Util.GetResourceObject<UserStatusView>(ref m_userStatusView, "prefabs/View/Common/UserStatus", trans2dNGUIAnchorTopRight, Vector3.zero);
            m_userStatusView.transform.localPosition = Vector3.zero;
            m_userStatusView.transform.localScale = Vector3.one;
            return m_userStatusView;
        }
    }

    protected UserBuildingInfoView m_userBuildingInfoView;
    public UserBuildingInfoView userBuildingInfoView
    {
        get
        {
            if (m_userBuildingInfoView != null)
            {
                return m_userBuildingInfoView;
            }

            Util.GetResourceObject<UserBuildingInfoView>(ref m_userBuildingInfoView, "prefabs/View/Resort/UserBuildingInfo", trans2dUI, Vector3.zero);
            m_userBuildingInfoView.transform.localScale = Vector3.one;
            m_userBuildingInfoView.SetCamera(cam3d);
            return m_userBuildingInfoView;
        }
    }

    public TakarabakoGetPopup m_takarabakoGetPopup;
    public TakarabakoGetPopup takarabakoGetPopup
    {
        get
        {
            if (m_takarabakoGetPopup != null) return m_takarabakoGetPopup;
            // Parented under the manager's 2D transform, not the NGUI root, with a scale reset
            // afterwards.
            Util.GetResourceObject(ref m_takarabakoGetPopup, "prefabs/View/Resort/TakarabakoGetPopup", resortManager.trans2d, Vector3.back * 100f);
            m_takarabakoGetPopup.transform.localScale = Vector3.one;
            return m_takarabakoGetPopup;
        }
    }
    public bool IsOpenTakarabakoGetPopup()
    {
        // Same pattern as IsOpenDetailInfoView: a popup that was never created reports false
        // instead of being created.
        if (m_takarabakoGetPopup == null)
        {
            return false;
        }
        return m_takarabakoGetPopup.isOpen;
    }
    public void DestroyTakarabakoGetPopup(float t = 0f)
    {
        // t is passed to Util.DestroyResourceObject unchanged; the default of 0 is the immediate
        // case.
        Util.DestroyResourceObject(ref m_takarabakoGetPopup, t);
    }

    protected BuildingViewAbstract m_selectedBuildingViewAbstract;
    public BuildingViewAbstract selectedBuildingViewAbstract
    {
        get { return m_selectedBuildingViewAbstract; }
    }

    /// <summary>
    /// These lookups forward to the ResortManager unchanged, so any not-found result is whatever
    /// the manager returns.
    /// </summary>
    public UserBuildingView GetUserBuildingViewById(int userBuildingId)
    {
        return m_resortManager.GetUserBuildingViewById(userBuildingId);
    }

    public UserBuildingView GetUserBuildingViewByPos(int userBuildingPos)
    {
        return m_resortManager.GetUserBuildingViewByPos(userBuildingPos);
    }

    public Transform GetBuildingTransform(int pos)
    {
        return m_resortManager.GetBuildingTransform(pos);
    }

    public Transform GetDecorationBuildingTransform(int pos)
    {
        return m_resortManager.GetDecorationBuildingTransform(pos);
    }

    public UserDecorationView GetUserDecorationViewByPos(int userDecorationPos)
    {
        return m_resortManager.GetUserDecorationViewByPos(userDecorationPos);
    }

    /// <summary>
    /// Static, so every controller instance shares one read-only list; OnInit queues these labels,
    /// and the sound labels below are queued through a separate call.
    /// </summary>
    private static readonly List<AssetBundleLabel> loadingAssetBundleLabels = new List<AssetBundleLabel>
    {
        AssetBundleLabel.Textures__ResortV2,
        AssetBundleLabel.ResortModels__BgV2,
        AssetBundleLabel.ResortModels__Etc,
        AssetBundleLabel.CharaItemModels__ItemV2,
        AssetBundleLabel.Animations__Character__CommonV42,
        AssetBundleLabel.Animations__Character__Resort,
        AssetBundleLabel.Sprites__BuildingLearge__00001,
        AssetBundleLabel.Sprites__BuildingLearge__00014,
        AssetBundleLabel.Sprites__BuildingLearge__00024,
        AssetBundleLabel.Sprites__BuildingLearge__00034,
        AssetBundleLabel.Sprites__BuildingLearge__00044,
        AssetBundleLabel.Sprites__BuildingLearge__00054,
        AssetBundleLabel.TrafficModels__10100,
        AssetBundleLabel.TrafficModels__30100,
        AssetBundleLabel.ResortModels__SeaIn__1,
        AssetBundleLabel.Sprites__Resort__Traffic,
        AssetBundleLabel.Sprites__Resort__Sprites,
        AssetBundleLabel.DecorationModels__UVKeyAnimation,
        AssetBundleLabel.Effects__Resort__Area,
        AssetBundleLabel.ResortModels__Kraken,
        AssetBundleLabel.Sprites__CasinoSkill__Common,
    };

    private static readonly List<AssetBundleLabel> loadingSeAndJingleAssetBundleLabels = new List<AssetBundleLabel>
    {
        AssetBundleLabel.Sounds__Se__Resort,
        AssetBundleLabel.Sounds__Jingle__Resort,
    };

    protected bool m_initResortManagerLoaded = false;

    public virtual void Awake()
    {
        // Clearing the serialized status here means IsPreLoaded waits until GetUserStatusCasino
        // builds a fresh one, whatever value the inspector held.
        m_userCasinoStatus = null;
    }

    protected override BgmId GetMainBgmId()
    {
        return BgmId.None;
    }

    protected override List<NetworkManager.Request> GetWillInitRequests(object param = null)
    {
        List<NetworkManager.Request> _requests = base.GetWillInitRequests(param);
        // The base class may return null when it has no requests, so a new list is made before the
        // resort request is appended.
        if (_requests == null)
        {
            _requests = new List<NetworkManager.Request>();
        }

        // The controllerName enum value is sent as its integer under "type"; the response callback
        // then parses bundle info and discount data.
        _requests.Add(new NetworkManager.Request(NetworkManager.Request.Method.Post,
            "/ajax/onlinegameapp/resortwillinit",
            new string[] {
                "type", ((int)controllerName).ToString(),
            },
            null, (_dic) =>
            {
                this._ParseAlterBundleInfo(_dic);
                ServerDataManager.I.ParseDiscountCollectSpeedup(_dic);
            }, null, NetworkManager.RequestOptions.NONE, 1f));

        return _requests;
    }
    
    public override void OnInit(object param)
    {
        // The manager is created before the UI setup and asset requests because cam3d, trans2d and
        // the other forwarders read from it; the coroutine is started last.
        base.OnInit(param);

        // リゾート生成.
        Util.GetResourceObject<ResortManager>(ref m_resortManager, "Prefabs/Manager/ResortManager", transform, Vector3.zero);

        // UI初期化.
        userStatusView.SetCamera(cam2dNGUI);
        userLevelView.SetCamera(cam2dNGUI);

        // アセットバンドル読み込みリクエスト.
        AddLoadingAssetBundleLabels(loadingAssetBundleLabels);

        // アセットバンドル読み込みリクエスト.
        AddLoadingSeAndJingleAssetBundleLabels(loadingSeAndJingleAssetBundleLabels);

        // ResortManager初期化.
        StartCoroutine(this.InitResortManagerCoroutine(param));
    }

    /// <summary>
    /// Empty hook, called once by InitResortManagerCoroutine after IsPreLoaded first turns true.
    /// </summary>
    protected virtual void OnInitResortManager(object param)
    {

    }
    
    private IEnumerator InitResortManagerCoroutine(object param)
    {
        // The flag is raised before waiting so that IsLoaded returns false for the whole wait and
        // for the hook call, even if the preload checks already pass.
        m_initResortManagerLoaded = true;
        while (this.IsPreLoaded() == false)
        {
            // 外部条件待ち.
            yield return null;
        }

        // Runs at most once per coroutine, and only after the base load, the manager, the casino
        // status and HasUserData are all ready.
        this.OnInitResortManager(param);

        // Lowering the flag is what finally lets IsLoaded go on to count building resources.
        m_initResortManagerLoaded = false;
    }

    /// <summary>
    /// Subclasses must override this to return true at some point; otherwise IsPreLoaded never
    /// passes and InitResortManagerCoroutine waits forever.
    /// </summary>
    protected virtual bool HasUserData()
    {
        return false;
    }

    protected GameInformationView m_gameInformationView = null;
    public GameInformationView gameInformationView
    {
        get
        {
            if (m_gameInformationView == null)
            {
                m_gameInformationView = GameInformationView.CreateGameInformation(
                    transform, CustomCameraDepth.ResortGameInformationViewDepth);
            }
            // The display mode is set on every access, not only at creation, so any other mode set
            // elsewhere is reset to Lobby each time the property is read.
            m_gameInformationView.SetDisplayMode(GameInformationView.DisplayMode.Lobby);
            return m_gameInformationView;
        }
    }

    [SerializeField]
    protected UserCasinoStatus m_userCasinoStatus = null;

    protected void GetUserStatusCasino(int userId)
    {
        // Both branches build a fresh status; only when User.IsBigBear(userId) holds is the putter
        // golf play count set to 1 on the new object.
        if (User.IsBigBear(userId))
        {
            m_userCasinoStatus = new UserCasinoStatus();
            m_userCasinoStatus.m_putterGolfTotal.m_playCount = 1;
        }
        else
        {
            m_userCasinoStatus = new UserCasinoStatus();
        }
    }

    /// <summary>
    /// All four conditions must hold together: base assets loaded, manager created, casino status
    /// built and the subclass reporting user data.
    /// </summary>
    private bool IsPreLoaded()
    {
        return (
         base.IsLoaded()
         && m_resortManager != null
         && m_userCasinoStatus != null
         && this.HasUserData()
        );
    }

    protected override bool IsLoaded()
    {
        bool _isLoaded = (
         this.IsPreLoaded()
         && m_initResortManagerLoaded == false
        );
        // Nothing is counted until the preload conditions pass and InitResortManagerCoroutine has
        // lowered its flag.
        if (_isLoaded == false)
        {
            return false;
        }

        // Total is the building count plus the decoration count; both maps are walked and every
        // view whose IsLoadedResource is true is counted.
        int _max = this.resortManager.userBuildingViewPosMap.Values.Count
                    + this.resortManager.userDecorationViewPosMap.Values.Count;
        int _loadedNum = 0;
        foreach (UserBuildingView _building in this.resortManager.userBuildingViewPosMap.Values)
        {
            if (_building.IsLoadedResource() == false)
            {
                continue;
            }
            _loadedNum++;
        }

        foreach (UserDecorationView _decoration in this.resortManager.userDecorationViewPosMap.Values)
        {
            if (_decoration.IsLoadedResource() == false)
            {
                continue;
            }
            _loadedNum++;
        }

        // Example: 3 buildings and 2 decorations with 4 loaded give 4 < 5, so the loading bar gets
        // 0.8 and loading continues. With both maps empty, 0 < 0 is false and the method returns
        // true without dividing.
        if (_loadedNum < _max)
        {
            Singleton<PostUIView>.I.nowloadingView.SetNowloadingRate((float)_loadedNum / _max);
            return false;
        }

        // The flag is cleared only on the pass that finds every resource loaded.
        m_loadingBuilding = false;

        return true;
    }

    private HeadOfficeView m_headOfficeView;
    protected HeadOfficeView headOfficeView { get { return m_headOfficeView;  } }

    public UserBuildingView HeadOfficeBuilding { get { return m_headOfficeBuilding; } }
    public CategoryOfficeView GetCategoryOfficeView(Building.Category buildingCategory)
    {
        // List.Find returns the first office whose category matches, or null if none does (for
        // example before OnLoaded fills the list).
        return m_categoryOfficeViews.Find(x => (x.buildingCategory == buildingCategory));

    }
    protected override void OnLoaded(object param)
    {
        base.OnLoaded(param);

        //ResortResource関連完了
        this.resortManager.OnLoadedFinish();

        // The manager must finish its resource setup before the menu and the AI manager are wired
        // to views.
        this.menu.Init(this.controllerName, m_cam2dNGUI, m_trans2dNGUI);

        // ピエロのステータスビューを渡す.
        this.resortManager.aiManager.userStatusView = this.userStatusView;

        // Seeding the previous camera Z here means the first OnUpdate compares against the real
        // start position and does not toggle the road objects on a false crossing.
        this.m_preFieldCameraZ = this.fieldCamera.transform.position.z;

        this.resortNavigateView.Refresh(
            Singleton<CasinoApp>.I.resortStats,
            ServerDataManager.I.userBuildings, true);
        this.userBuildingInfoView.Deactive();

        // ヘッドオフィス生成
        GameObject _headOfficeObj = new GameObject();
        _headOfficeObj.name = "HeadOffice";
        m_headOfficeView = _headOfficeObj.AddComponent<HeadOfficeView>();
        m_headOfficeView.transform.parent = resortManager.resortBgView.headOfficeRoot.transform;
        m_headOfficeView.transform.localPosition = Vector3.zero;
        m_headOfficeView.SetCasinoItem(m_userCasinoStatus);
        // m_headOfficeView has to exist before this call because RefreshHeadOfficeResortItem
        // writes into it.
        this.RefreshHeadOfficeResortItem();

        // 各施設ビューの生成
        for (int i = 0; i < Building.CATEGORY_NUM - 1; i++)
        {
            CategoryOfficeView _categoryOfficeView = null;
            // One office view per category index i, placed under root i and given category i + 1;
            // for example, if CATEGORY_NUM were 5, offices for categories 1 to 4 would use roots 0
            // to 3.
            Util.GetResourceObject<CategoryOfficeView>(
                ref _categoryOfficeView, "Prefabs/View/Resort/CategoryOfficeView", resortManager.resortBgView.m_categoryOfficeRoot[i], Vector3.zero
            );
            _categoryOfficeView.name = "CategoryOffice_" + (i + 1);
            _categoryOfficeView.transform.localPosition = Vector3.zero;
            _categoryOfficeView.SetLevel((Building.Category)(i + 1), -1, false);
            m_categoryOfficeViews.Add(_categoryOfficeView);
        }

        // The buttons view is created here through the property and hidden at once, which also
        // sets the field that ActiveHeadOfficeButton later reads.
        this.headOfficeButtonsView.gameObject.SetActive(false);
        this.RefreshBusTerminal();

        // While tutorial 3 is absent, the real head office view is hidden and a temporary
        // UserBuilding under the same root stands in; OnUpdate swaps them once the tutorial
        // exists.
        if (!ServerDataManager.I.ExistUserTutorial(3))
        {
            // 本部がまだ存在しない場合 本部の仮の建築物を生成
            m_headOfficeView.gameObject.SetActive(false);

            Util.GetResourceGameObject(
            ref m_headOfficeBuildingObj,
            "Prefabs/view/Resort/UserBuilding", resortManager.resortBgView.headOfficeRoot.transform
            );
            m_headOfficeBuilding = m_headOfficeBuildingObj.GetComponent<UserBuildingView>();
            m_headOfficeBuilding.InitHeadOffice();
            m_headOfficeBuilding.transform.localPosition = new Vector3(0, 0, 0);
        }
    }

    /// <summary>
    /// 各施設オフィスを生成
    /// </summary>
    /// <param name="categoryOffice"></param>
    public void SetCategoryOffice(UserCategoryOffice categoryOffice, CategoryOfficeView.FocusCategoryOfficeActionDelegate focusCategoryOfficeAction)
    {
        // A category with no matching office view is ignored without error.
        var _categoryOfficeView = this.GetCategoryOfficeView(categoryOffice.category);
        if (_categoryOfficeView != null)
        {
            _categoryOfficeView.Init(categoryOffice, focusCategoryOfficeAction);
        }
    }

    /// <summary>
    /// リゾート内のアイテムを渡す
    /// </summary>
    public void RefreshHeadOfficeResortItem()
    {
        // Builds the list from the manager's id-keyed building views, taking each view's
        // userBuilding, and hands the whole list to the head office.
        List<UserBuilding> userBuildingList = new List<UserBuilding>();

        foreach (UserBuildingView userBuild in this.resortManager.userBuildingViewIdMap.Values)
        {
            userBuildingList.Add(userBuild.userBuilding);
        }
        m_headOfficeView.SetResortItem(userBuildingList);
    }

    /// <summary>
    /// Camera Z threshold used by OnUpdate; m_preFieldCameraZ holds the previous frame's Z so that
    /// only crossings of this line trigger a change.
    /// </summary>
    [SerializeField]
    float m_hiddenMenuFieldCameraLimitZ = -68f;
    [SerializeField]
    float m_preFieldCameraZ = 0f;
    protected bool m_isOpenMenu = false;


    [SerializeField]
    protected GameObject m_leftMenu;

    [SerializeField]
    protected GameObject m_rightMenu;

    [SerializeField]
    protected GameObject m_bottomMenu;

    [SerializeField]
    private UserBuildingCollectEffect m_prefabUserBuildingCollectEffect = null;

    /// <summary>
    /// Filled by OnLoaded, one entry per category office; read through GetCategoryOfficeView.
    /// </summary>
    private List<CategoryOfficeView> m_categoryOfficeViews = new List<CategoryOfficeView>();

    protected bool loadingBuilding { get { return m_loadingBuilding; } }
    bool m_loadingBuilding = false;
    float m_loadBuildingStartTime = 0f;
    
    /// <summary>
    /// BuildingViewの生成に時間がかかる場合に呼び出す
    /// </summary>
    /// <returns></returns>
    protected virtual bool IsWaitLoadingBuilding()
    {
        // Default false; when a subclass returns true, OnLoadedFadeInFinish records the start time
        // in m_loadBuildingStartTime.
        return false;
    }

    protected override void OnLoadedFadeInFinish()
    {
        if (this.IsWaitLoadingBuilding())
        {
            this.m_loadBuildingStartTime = Time.time;
        }
    }

    /// <summary>
    /// バスターミナル
    /// </summary>
    protected void RefreshBusTerminal()
    {
    }

    protected void SetHeadOfficeLevel(User user, bool load = true)
    {
        // The controller passes itself to the head office view, then the casino league trophy is
        // refreshed for the same user.
        this.m_headOfficeView.SetLevel(user.level, load, this);
        this.resortManager.RefreshCasinoLeagueTrophy(user);
    }

    #region front buildings

    public void OnShowPopup()
    {
        // Popups switch on the default depth-of-field setup; OnHidePopup switches it off again.
        m_resortManager.ActiveDoF(ResortManager.DoFConfig.Default);
    }

    public void OnHidePopup()
    {
        m_resortManager.DeactiveDoF();
    }


    GameObject m_headOfficeBuildingObj;
    protected UserBuildingView m_headOfficeBuilding = null;

    protected override void OnUpdate()
    {
        // Only crossings toggle: with the limit at -68, moving from -60 to -70 hides the road
        // objects and moving from -70 back to -60 shows them; frames that stay on one side do
        // nothing.
        if (this.fieldCamera.transform.position.z <= m_hiddenMenuFieldCameraLimitZ && m_preFieldCameraZ > m_hiddenMenuFieldCameraLimitZ) {
            this.m_resortManager.resortBgView.SetDouroEnsekiActive(false);
        } else if (this.fieldCamera.transform.position.z > m_hiddenMenuFieldCameraLimitZ && m_preFieldCameraZ <= m_hiddenMenuFieldCameraLimitZ) {
            this.m_resortManager.resortBgView.SetDouroEnsekiActive(true);
        }
        m_preFieldCameraZ = this.fieldCamera.transform.position.z;

        this.m_resortManager.OnUpdate();
        
        // Once tutorial step 3 exists, the temporary head office building created in OnLoaded is
        // destroyed and the real head office view is shown.
        if (ServerDataManager.I.ExistUserTutorial(3))
        {
            //  仮生成した本部はもう使わないから消す
            if (m_headOfficeBuilding != null)
            {
                Destroy(m_headOfficeBuildingObj);
                m_headOfficeBuildingObj = null;
                m_headOfficeBuilding = null;
                m_headOfficeView.gameObject.SetActive(true);
            }
        }
    }

    protected override void OnLateUpdate()
    {
        base.OnLateUpdate();
    }

    public void ActiveBuildingInfoView(BuildingViewAbstract target)
    {
        // Unity's implicit bool conversion skips the info panel when the target has no user
        // building view, but the selection is recorded either way.
        if (target.userBuildingView)
        {
            m_userBuildingInfoView.Active(target.userBuildingView);
        }
        m_selectedBuildingViewAbstract = target;
    }

    public void DeactiveBuildingInfoView()
    {
        m_userBuildingInfoView.Deactive();
        m_selectedBuildingViewAbstract = null;
    }

#endregion


    /**
     * リゾート内のメニュー制御
     */
    public void HideMenuBuild()
    {
        // m_isOpenMenu guards both directions, so repeated hide or show calls do not restart the
        // slide animations or send MenuOff and MenuOn twice.
        if (!m_isOpenMenu)
        {
            return;
        }
        m_isOpenMenu = false;
        menu.MenuOff("Building");
        ResortHideLeft();
        ResortHideRight();
        ResortHideBottom();
    }

    public void ShowMenuBuild(string force = "false")
    {
        if (m_isOpenMenu)
        {
            return;
        }
        m_isOpenMenu = true;
        menu.MenuOn("Building");
        ResortShowLeft();
        // force is passed to the bottom panel only; the left panel applies its own availability
        // check instead.
        ResortShowRight();
        ResortShowBottom(force);
    }

    protected bool IsLeftMenuAvailable()
    {
        // At user level 2 or higher, the left menu is always available.
        if (ServerDataManager.I.user.level >= 2)
        {
            return true;
        }

        // Looks for a building with id 201 in state Open; the first match ends the search.
        bool _isOpened = false;
        foreach (UserBuilding _userBuilding in ServerDataManager.I.userBuildings)
        {
            if (_userBuilding.buildingId == 201 && _userBuilding.state == UserBuilding.State.Open)
            {
                _isOpened = true;
                break;
            }
        }

        // Below level 2: available when tutorial 5 exists or that building is open, provided
        // tutorial 7 does not yet exist; skipTutorial overrides everything.
        return ((ServerDataManager.I.ExistUserTutorial(5) || _isOpened)
                && !ServerDataManager.I.ExistUserTutorial(7))
            || Singleton<CasinoApp>.I.skipTutorial;
    }

    protected void ResortShowLeft()
    {
        if (m_leftMenu == null)
        {
            return;
        }

        if (IsLeftMenuAvailable())
        {
            // Showing slides the panel to local x 0 over 0.3 s; if the menu is not available, it
            // stays wherever it was.
            iTween.MoveTo(m_leftMenu, iTween.Hash(
                     "x", 0f,
                     "time", 0.3f,
                     "easetype", iTween.EaseType.linear,
                     "islocal", true
                 ));
        }
    }

    protected void ResortHideLeft()
    {
        if (m_leftMenu == null)
        {
            return;
        }
        // Hiding slides the left panel to local x -400 with the same timing as showing.
        iTween.MoveTo(m_leftMenu, iTween.Hash(
                 "x", -400f,
                 "time", 0.3f,
                 "easetype", iTween.EaseType.linear,

                 "islocal", true
             ));
    }

    protected void ResortShowRight()
    {
        if (m_rightMenu == null)
        {
            return;
        }
        // The right panel slides to local x 0 on show and to x 700 on hide, both over 0.4 s.
        iTween.MoveTo(m_rightMenu, iTween.Hash(
                 "x", 0f,
                 "time", 0.4f,
                 "easetype", iTween.EaseType.linear,

                 "islocal", true
             ));
    }

    protected void ResortHideRight()
    {
        if (m_rightMenu == null)
        {
            return;
        }
        iTween.MoveTo(m_rightMenu, iTween.Hash(
                 "x", 700f,
                 "time", 0.4f,
                 "easetype", iTween.EaseType.linear,

                 "islocal", true
             ));
    }

    public GameObject BottomMenu
    {
        get { return m_bottomMenu; }
    }
    protected void ResortShowBottom(string force="false")
    {
        if (m_bottomMenu == null)
        {
            return;
        }

        // This is a substring test, so any force value containing "false" counts as not forced; in
        // that case the panel only moves once tutorial 18 exists.
        if (force.Contains("false")
            && !ServerDataManager.I.ExistUserTutorial(18))
        {
            return;
        }

        iTween.MoveTo(m_bottomMenu, iTween.Hash(
                 "y", 0f,
                 "time", 0.3f,
                 "easetype", iTween.EaseType.linear,

                 "islocal", true
             ));
    }

    protected void ResortHideBottom()
    {
        if (m_bottomMenu == null)
        {
            return;
        }

        // Hiding slides the bottom panel to local y -220 over 0.3 s, while showing moves it to y
        // 0.
        iTween.MoveTo(m_bottomMenu, iTween.Hash(
                 "y", -220f,
                 "time", 0.3f,
                 "easetype", iTween.EaseType.linear,

                 "islocal", true
             ));
    }

    // リゾート画面展開地にカジノでガチャやった時の情報が管理されていない({ 建物ID: {"count": カウント, "reward": リワード} })
    protected Dictionary<int, Dictionary<string, string>> m_stackReactionCountMap = new Dictionary<int, Dictionary<string, string>>();

    /**
     * リゾート内リアクションオブジェクトにコイン消費リクエスト
     */
    public void StackReactiveObjectCoin(int reactiveObjectId, string reward = null)
    {

        // 該当皇居内リアクションオブジェクトに登録されている情報を記録
        if (m_stackReactionCountMap.ContainsKey(reactiveObjectId))
        {
            // Counts are stored as strings, so each call parses, adds one and writes the count
            // back.
            int _count = int.Parse(m_stackReactionCountMap[reactiveObjectId]["count"]);
            _count += 1;
            m_stackReactionCountMap[reactiveObjectId]["count"] = _count.ToString();

            // コイン以外のものの場合それぞれ
            if (reward != null)
            {
                // A reward is appended with a comma: calling id 1 twice with "money:50" leaves
                // count "2" and reward "money:50,money:50".
                string _reward = m_stackReactionCountMap[reactiveObjectId]["reward"];

                if (_reward == null)
                {
                    _reward = reward;
                }
                else
                {
                    _reward = _reward + "," + reward;
                }

                m_stackReactionCountMap[reactiveObjectId]["reward"] = _reward;
            }
        }
        else
        {
            // The first call for an id creates its entry with count 1 and the given reward, which
            // may be null.
            Dictionary<string, string> _map = new Dictionary<string, string>();
            _map["count"] = "1";
            _map["reward"] = reward;
            m_stackReactionCountMap[reactiveObjectId] = _map;
        }

        if (reward == null)
        {
            return;
        }

        // Only rewards whose type before the colon is "money" are paid at once, parsing the part
        // after it as an int and routing it through StackCollectCoin with building id 0; other
        // rewards are only recorded in the map.
        string[] _rewardArray = reward.Split(':');
        if (_rewardArray[0] == "money")
        {
            this.StackCollectCoin(int.Parse(_rewardArray[1]), 0);
        }
    }

    public void StackCollectCoin(int collectCoin, int userBuildingId)
    {
        // Building id 0 means the coins are added straight to the user's money and status view,
        // with no building involved.
        if (userBuildingId == 0)
        {
            // 皇居からの回収
            ServerDataManager.I.AddLittleMoney(collectCoin);
            this.userStatusView.AddMoney(collectCoin);
        }
        else
        {
            var _userBuilding = ServerDataManager.I.GetUserBuilding(userBuildingId);
            var _info = _userBuilding.GetCollectInfo(Singleton<CasinoApp>.I.resortStats, 0);
            // Coins are converted to seconds of that building's hourly output: 150 coins at 600
            // per hour gives FloorToInt(150 * 3600 / 600) = 900 seconds; an hourly rate of 0 or
            // below gives 0.
            var _timeSec = (_info.hourly > 0
                ? Mathf.FloorToInt((collectCoin * 3600) / _info.hourly)
                : 0);
            ServerDataManager.I.RewindUserBuilding(_userBuilding.id, _timeSec);
        }
    }

    /// <summary>
    /// 激安フロアリアクション（火山リワード）
    /// </summary>
    public void SendCollectVolcanoCoin(int collectCoin, Transform target)
    {
        // Stacks under reactive object 1 with a "money:" reward, so the coins are credited at once
        // through StackCollectCoin.
        this.StackReactiveObjectCoin(1, "money:" + collectCoin);
    }
    
    /// <summary>
    /// サキュバスフロアリアクション（渦巻きリワード）
    /// </summary>
    public void SendCollectUmineko()
    {
        // No reward is given, so only the count for reactive object 9 goes up.
        this.StackReactiveObjectCoin(9);
    }

    /// <summary> 
    /// 施設回収演出生成
    /// </summary> 
    /// <param name="type">コインの滞留度</param>
    /// <param name="num">表示する数値</param>
    /// <param name="collectPos">シャンデリアの始点offset</param>
    public void ShowCollectEffect(UserBuildingCollectEffect.EffectType type, int num, GameObject collectPos, float scale = 1.0f)
    {
        // A zero amount shows no effect at all.
        if (num == 0)
        {
            return;
        }

        var _effect = Instantiate(m_prefabUserBuildingCollectEffect) as UserBuildingCollectEffect;

        _effect.SetIcon(type, num, resortManager.cam3d);
        // The effect is parented to the 2D camera, while the 3D camera passed to SetIcon is used
        // by the effect itself.
        _effect.transform.parent = resortManager.cam2d.transform;
        _effect.transform.localScale = Vector3.one * scale;

        if (collectPos == null)
        {
            _effect.transform.position = Vector3.zero;
        }
        else
        {
            // The effect is placed 0.5 above and 1.0 nearer than the target in world space; with
            // no target it goes to the world origin.
            _effect.transform.position = new Vector3(
                collectPos.transform.position.x,
                collectPos.transform.position.y + 0.5f,
                collectPos.transform.position.z - 1.0f);
        }

        // renderer.material gives each renderer its own material instance, so raising its render
        // queue here leaves the shared prefab material unchanged.
        foreach (var renderer in _effect.transform.GetComponentsInChildren<Renderer>())
        {
            renderer.material.renderQueue = 3001;
        }
        _effect.ShowIcon();
    }

    protected void RequestPutPlaneFerry(int userPlaneFerryId, Action onComplete)
    {
        // The sound plays when the request is sent, before any response arrives.
        Singleton<SoundManager>.I.PlaySound(6, false, false, 1f);
        Singleton<NetworkManager>.I.Post(
            "/ajax/planeFerry/put",
            new string[]
            {
                "userPlaneFerryId", userPlaneFerryId.ToString(),
            },
            null, (_dic) =>
            {
                // Stats, ferry deletions and storage are parsed before the AI manager refreshes,
                // so the refresh sees the new data.
                Singleton<CasinoApp>.I.ParseResortStats(_dic);
                ServerDataManager.I.DeleteUserPlaneFerries(_dic);
                ServerDataManager.I.ParseUserPlaneFerryStorage(_dic);
                this.resortManager.aiManager.Refresh();
                // onComplete is invoked without a null check, so callers must pass a delegate.
                onComplete();
            }, null, NetworkManager.RequestOptions.NONE, 0f);
    }

}

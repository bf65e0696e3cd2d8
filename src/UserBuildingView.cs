/*
 * Drives the on-screen view of one placed resort building from its UserBuilding data. Init records
 * the data, works out whether the plot is at sea and whether the building is large, then calls
 * UpdateImage, which goes through SetImage to SetImageId. SetImageId instantiates a common image
 * prefab and then asynchronously loads the collider, sprite and optional 3D deco model for it.
 * Each frame, Update reads the building state: in-progress states show a countdown and a staged
 * construction image, completion switches to a finished image and icon, and open buildings may
 * show a coin icon. Effect prefabs, the clock, the event view and icons are created lazily and
 * cached in fields; coroutines play timed effect sequences and release waiting guest characters.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UserBuildingView : BuildingViewAbstract
{
	/// <summary>
	/// Sentinel for the cached layer fields below. They start at -1, and DeactiveDoFTarget restores
	/// a layer only when ActiveDoFTarget has replaced the -1 with a real value.
	/// </summary>
	const int INVALID_LAYER = -1;
	[SerializeField] private UserBuilding m_userBuilding = null;
	[SerializeField] private int m_level = 0;
	[SerializeField] private Building m_building = null;
	[SerializeField] private BuildingImageView m_buildingImageView = null;
	/// <summary>
	/// Makes sure the completion message goes through m_gameInformationViewCallback only once per
	/// construction. Update sets it when the message is sent and clears it when the state changes
	/// to Open.
	/// </summary>
	bool isSendGameInformationMessage = false;
	GameInformationView.GameInformationViewCallback m_gameInformationViewCallback;

    #region BuildingViewAbstract
    
    /// <summary>
    /// Sets m_kind so that shared BuildingViewAbstract code can tell this view from a decoration
    /// view. The overrides below follow the same split: userBuildingView returns this and
    /// userDecorationView returns null.
    /// </summary>
    public UserBuildingView()
    {
        m_kind = BuildingViewAbstract.Kind.UserBuildingView;
    }
    
    public override UserBuildingView userBuildingView { 
        get { return this; }
    }        
    
    public override UserDecorationView userDecorationView { 
        get { return null; }
    }
    #endregion
        
	
    public UserBuilding userBuilding  { get { return m_userBuilding; } }
	public int level { get { return m_level; } }
	public Building building { get { return m_building; } }


	bool m_iconEnabled = true;
	public bool iconEnabled {
		get { return m_iconEnabled; }
		set { m_iconEnabled = value; }
	}
	/// <summary>
	/// Set in Init from the partition category at the building's position and passed on to
	/// SetImageWithoutLevel, where it selects the ship crane and hides the construction image.
	/// </summary>
	bool m_sea = false;
	/// <summary>
	/// True only when the building master data has WidthKind.Large. It decides whether a second
	/// crane, the large construction images and the second implosion effect are used.
	/// </summary>
	bool m_large = false;

	Building.Category m_buildingCategory;

	[SerializeField]
	BoxCollider m_collider = null;
	[SerializeField]
	Transform m_buildingBtnRoot = null;
	[SerializeField]
	Transform m_imageRoot = null;
	[SerializeField]
	Transform m_imageAdjust = null;
	[SerializeField]
	string m_imageName = null;
	GameObject m_image = null;
    SpriteRenderer m_imageSprite = null;
    [SerializeField]
	Transform m_shovelRoot = null;

    [SerializeField]
    Transform m_iconRoot = null;

	[SerializeField]
	Transform m_iconCoinRoot = null;

	[SerializeField]
	Transform m_iconRoot2d = null;

    [SerializeField]
    exSpriteFont m_objRemainingTime = null;

	IshidatamiView m_ishidatami;
	[SerializeField]
	GameObject m_ishidatamiRoot = null;

	EventIconView m_icon;

	[SerializeField]
	Transform m_effectRoot = null;
	GameObject m_effectBefore;
	GameObject m_effectShel;
	GameObject m_effectBurst;
	GameObject m_effectAfter;
	GameObject m_effectUpgrade;
	GameObject m_effectCongestion;	// 建設中の煽りエフェクト
	[SerializeField]
	GameObject m_objShovel = null;	// PREFABのGameObject
	[SerializeField]
	GameObject m_objShovelLarge = null;	// 大きい建物用
	GameObject m_objShovelChild = null;	// PREFABを差し替えした後にInstantiateしたGameObject集約用
	[SerializeField]
	ClockView m_clockView = null;
	[SerializeField]
	Transform m_clockViewRoot = null;

	[SerializeField]
	UserBuildingCollectEffect m_prefabUserBuildingCollectEffect = null;

	/// <summary>
	/// Queue filled by SetCollectEffect and emptied from the front by the CollectEffect coroutine,
	/// one entry every 0.8 seconds.
	/// </summary>
	List<UserBuildingCollectEffect> m_userBuildingCollectEffectList = new List<UserBuildingCollectEffect>();

	[SerializeField]
	GameObject m_warningIcon = null;
    [SerializeField]
    SpriteRenderer m_warningIconSpriteRenderer = null;
    [SerializeField]
    Sprite m_warningIconBusstopSprite = null;
    [SerializeField]
    Sprite m_warningIconAirSprite = null;
    [SerializeField]
    Sprite m_warningIconGuestMaxSprite = null;
    [SerializeField]
    AnimatorHelper m_busstopAnimator = null;
    [SerializeField]
    SpriteRenderer m_busstopSpriteRenderer = null;

    
    
	[SerializeField]
	GameObject m_coinIconEffectRoot = null;
	[SerializeField]
	UserBuildingEventView m_userBuildingEventView = null;

	#region UserBuildingEventView
	public UserBuildingEventView userBuildingEventView { 
		get{
			if(m_userBuildingEventView != null){
				return m_userBuildingEventView;
			}
			
			// Created on first access under the parent of the 2D camera, so m_cam2d must already
			// be set through SetCamera. The new view is then bound to this building and both
			// cameras. Later accesses return the cached instance until
			// DestroyUserBuildingEventView clears it.
			Util.GetResourceObject<UserBuildingEventView>(ref m_userBuildingEventView,"prefabs/View/Resort/UserBuildingEventView",m_cam2d.transform.parent, Vector3.zero);	
			m_userBuildingEventView.transform.localScale = Vector3.one;
			m_userBuildingEventView.SetCamera(m_camera, m_cam2d);
			m_userBuildingEventView.SetEventInfo(m_userBuilding,this);
			return m_userBuildingEventView;
		}
	}
        
	public void DestroyUserBuildingEventView()
	{
		if (m_userBuildingEventView != null)
		{
			Destroy(m_userBuildingEventView.gameObject);
			// Clearing the field makes the next access to userBuildingEventView build a fresh
			// instance.
			m_userBuildingEventView = null;
		}
	}
    
    #endregion
	/// <summary>
	/// While this is true, Update adds frame time to m_moneyWaitTime and clears the flag once 7
	/// seconds have passed. Whenever the flag is false, the timer is reset to 0.
	/// </summary>
	[SerializeField] bool m_moneyCharaWait = false;
	float m_moneyWaitTime = 0;

    bool m_headOffice = false;
	bool m_headOfficeComplete = false;

	/// <summary>
	/// Supplied by SetUpgradeKanban. Update shows it only under the tutorial, item and money
	/// conditions it checks.
	/// </summary>
	GameObject m_upgradeKanban = null;

    bool m_myResort = false;

	[SerializeField]
	Transform m_casinoSkillTermRoot = null;
	GameObject m_casinoSkillTerm = null;
	exSpriteFont m_casinoSkillTermFont = null;
	/// <summary>
	/// Stored by SetCamera so that label fonts created later by the asynchronous load in
	/// initCasinoSkillTerm get the current camera.
	/// </summary>
	Camera m_casinoSkillTermCamera = null;

	/// <summary>
	/// Kind of the icon last requested. CreateIcon compares against it so that an icon of the same
	/// kind is reused. The iconKind property reports None whenever the icon is missing or inactive,
	/// whatever this field holds.
	/// </summary>
	[SerializeField]
	IconKind m_currentIcon;

	[SerializeField]
	GameObject m_implosionEffect = null;

	[SerializeField]
	GameObject m_implosionEffect2 = null;

	/// <summary>
	/// Public, static and mutable. It caps how many guest characters may wait at the building
	/// (IsGuestMaxCharaEntry) and the size at which updateMaxGuest starts releasing them.
	/// </summary>
	public static int GUEST_MAX_CHARA_MAX = 3;

	List<ResortCharaView> m_guestMaxCharaList = new List<ResortCharaView>();

	GameObject m_buildingDecoModel;

	int m_cachedImageLayer = INVALID_LAYER;
	int m_cachedBusstopLayer = INVALID_LAYER;
	int m_cachedIconLayer = INVALID_LAYER;
	/// <summary>
	/// Last state seen by Update, so that the actions for entering a state run only on the frame
	/// the state changes.
	/// </summary>
	UserBuilding.State m_cachedUserBuildingState = UserBuilding.State.None;
	public enum IconKind {
		None,
		Coin,
		CompletedBuilding,
	}

	public void SetGameInformationViewCallback(GameInformationView.GameInformationViewCallback callback)
	{
		m_gameInformationViewCallback = callback;
	}

    public override void SelectBuilding()
	{
        base.SelectBuilding();
		if(m_buildingImageView!=null){
			// Accessing .material gives this renderer its own material instance. Queue 3002 draws
			// the selected building after the 3000 used when unselected.
			m_buildingImageView.GetComponent<Renderer>().material.renderQueue = 3002;
		}
	}

	public override void ClearSelectedBuilding()
	{
		base.ClearSelectedBuilding();
		if(m_buildingImageView!=null){
			m_buildingImageView.GetComponent<Renderer>().material.renderQueue = 3000;
		}
	}

	[SerializeField]
	public override BuildingImageView.BuildingWidthKind buildingWidthKind {
		get{ 
			// Derived from m_buildingId on every read rather than stored, so it follows any
			// buildingId that Init assigns.
			return BuildingImageView.GetBuildingWidthKind(m_buildingId);
		}
	}

	protected override void Awake() {
		base.Awake();
		if(m_warningIcon!=null){
			m_warningIcon.SetActive(false);
		}
        // m_objRemainingTime has no null check here, so it must be assigned on the prefab. The
        // countdown stays hidden until SetRemainingTime shows it.
        m_objRemainingTime.gameObject.SetActive(false);
	}

	void Start() {
		// Both implosion objects must be assigned. Init, InitHeadOffice and StopImplosionEffect
		// hide them again, and PlayImplosionAnimation shows them.
		m_implosionEffect.SetActive(false);
		m_implosionEffect2.SetActive(false);
	}

	public GameObject objImage {
		get { return m_image; }
	}

	public Transform iconPos {
		get { return m_iconRoot; }
	}
    
	public Transform iconCoinRoot {
		get { return m_iconCoinRoot; }
	}

	GameObject effectBefore {
		get {
			if (m_effectBefore != null) {
				return m_effectBefore;
			}
            // Loaded once by resource path and cached. Callers use the cached object only as a
            // template and Instantiate copies of it, so the same effect can play many times. The
            // four getters below follow the same pattern.
            Util.GetResource(ref m_effectBefore, "Prefabs/Effect/Building/befor");
			return m_effectBefore;
		}
	}

	GameObject effectBurst {
		get {
			if (m_effectBurst != null) {
				return m_effectBurst;
			}
            Util.GetResource(ref m_effectBurst, "Prefabs/Effect/Building/burst");
			return m_effectBurst;
		}
	}

	GameObject effectAfter {
		get {
			if (m_effectAfter != null) {
				return m_effectAfter;
			}
			Util.GetResource(ref m_effectAfter, "Prefabs/Effect/Building/after");
			return m_effectAfter;
		}
	}

	GameObject effectUpgrade {
		get {
			if (m_effectUpgrade != null) {
				return m_effectUpgrade;
			}
			Util.GetResource(ref m_effectUpgrade, "Prefabs/Effect/Building/after_up");
			return m_effectUpgrade;
		}
	}

	GameObject effectCongestion {
		get {
			if (m_effectCongestion != null) {
				return m_effectCongestion;
			}
			Util.GetResource(ref m_effectCongestion, "Prefabs/Effect/tatemono_eff/tatemono_eff");
			return m_effectCongestion;
		}
	}

	public ClockView clockView {
		get {
			if (m_clockView != null) {
				return m_clockView;
			}
			// Created on first access under m_clockViewRoot with identity rotation and unit scale.
			// SetRemainingTime uses m_clockView directly, so it relies on Init or InitHeadOffice
			// having already created the clock through this property.
			Util.GetResourceObject<ClockView>(
				ref m_clockView,
				"prefabs/View/Common/ClockView",
				m_clockViewRoot,
				Vector3.zero);
			m_clockView.transform.localScale = Vector3.one;
			m_clockView.transform.localRotation = Quaternion.identity;
			return m_clockView;
		}
	}

	public void AddGuestMaxCharaCount(ResortCharaView view){
		// The character's slot number is the list size before adding, so the first waiting
		// character gets 0 and the third gets 2. updateMaxGuest acts only once the list reaches
		// GUEST_MAX_CHARA_MAX.
		view.m_guestMaxNo = m_guestMaxCharaList.Count;
		m_guestMaxCharaList.Add(view);
		StartCoroutine(updateMaxGuest());
	}

	public bool IsGuestMaxCharaEntry(){
		// With the default cap of 3, this returns true while 0, 1 or 2 characters are waiting.
		return m_guestMaxCharaList.Count < GUEST_MAX_CHARA_MAX;
	}

    public void Init(UserBuilding userBuilding, Vector3 pos)
    {
        // True only when the current controller is the Resort controller. Update needs this before
        // it shows the upgrade signboard.
        m_myResort = Singleton<CasinoApp>.I.currentController.controllerName == ControllerName.Resort;
        m_userBuilding = userBuilding;
        m_level = userBuilding.level;

        // 海上配置の判定を行う
        var pid = Singleton<CasinoApp>.I.GetPartitionId(userBuilding.pos);
        Partition partition = Singleton<CasinoApp>.I.GetPartition(pid);
        // Partition lookup by position: m_sea is true only when the building sits on a Sea
        // partition.
        m_sea = partition.category == Partition.Category.Sea;

        m_buildingId = userBuilding.buildingId;
        m_building = Singleton<ServerDataManager>.I.GetBuilding(m_userBuilding.buildingId);
        if (m_building != null)
        {
            // m_large falls back to false when no building master data is found for the id.
            m_large = m_building.widthKind == Building.WidthKind.Large;
        }
        else
        {
            m_large = false;
        }
        
        // Clears the countdown text and resets the clock fill to 0. Reading clockView also creates
        // the clock if it does not exist yet.
        m_objRemainingTime.text = string.Empty;
        clockView.remainingTimeRate = 0.0f;
        // Must run after m_userBuilding, m_sea and m_large are set, because SetImage and
        // SetImageId read all three.
        UpdateImage();
        SetPos(pos);
        
        
        m_buildingCategory = m_building.category;


        // Clears leftover effects, selection tint and icon so that a reused view starts from a
        // neutral state before the casino skill label is rebuilt.
        InitEffect();
        ResetSelectEffect();
        DestroyIcon();
        m_implosionEffect.SetActive(false);
        m_implosionEffect2.SetActive(false);

        initCasinoSkillTerm(userBuilding);
    }

	private void initCasinoSkillTerm(UserBuilding userBuilding)
	{
		// The label is shown only when nextParameters is non-null, the max-level avatar has a
		// casino skill and that skill IsValid. Every other branch destroys any existing label and
		// clears its font reference.
		if(userBuilding.nextParameters!=null){
			Avatar avatar = Singleton<ServerDataManager>.I.GetAvatar(userBuilding.building.maxLevelAvatarId);

			if(avatar.hasCasinoSkill){
				CasinoSkill casinoSkill = Singleton<ServerDataManager>.I.GetCasinoSkill(avatar.casinoSkillId);
				
				if(casinoSkill.IsValid){
	
					Singleton<ResourceManager>.I.LoadAsync<GameObject>(
	                    AssetBundleLabel.Effects__Resort__CasinoSkill.ToString(),
	                    "CasinoSkillTerm",
	                   	(refObj) =>{
							// The label loads asynchronously, so an earlier label may already
							// exist when this callback runs. It is destroyed first so that
							// repeated Init calls never stack two labels.
							if(m_casinoSkillTerm!=null){
								GameObject.Destroy(m_casinoSkillTerm);
								m_casinoSkillTerm = null;
								m_casinoSkillTermFont = null;
							}
							
	                        var term = (GameObject)GameObject.Instantiate(refObj);
	                        term.transform.parent = m_casinoSkillTermRoot;

	                        term.transform.localPosition = Vector3.zero;
	                        term.transform.localEulerAngles = Vector3.zero;
	                        term.transform.localScale = Vector3.one;

	                        m_casinoSkillTerm = term;

	                        // set background image
	                        var spriteRenderers = m_casinoSkillTerm.transform.GetComponentsInChildren<SpriteRenderer>(true);
	                        foreach (var spriteRenderer in spriteRenderers)
	                        {
	                            if (spriteRenderer.name == "Bg")
	                            {
	                                var helper = spriteRenderer.transform.GetOrAddComponent<SpriteRendererHelper>();
	                                helper.SetAssetBundle(
	                                    AssetBundleLabel.Sprites__CasinoSkill__Common,
	                                    casinoSkill.IsStrong ? "skill_emblem_gold" : "skill_emblem_silver" );
	                                break;
	                            }
	                        }
	                        var fonts = m_casinoSkillTerm.transform.GetComponentsInChildren<exSpriteFont>(true);
							foreach (var font in fonts) {
								// Every font gets the stored camera and a shader refresh, but only
								// the font named "Term" is kept and filled with the validity start
								// and end month and day. The loop stops at that font.
								font.renderCamera = m_casinoSkillTermCamera;
								Util.RefreshShader(font.gameObject);
								if (font.name == "Term") {
									m_casinoSkillTermFont = font;
									font.text = string.Format(Util.GetString("CASINO_SKILL_TERM_DISP"),
										casinoSkill.validatedAt.Month,
										casinoSkill.validatedAt.Day,
										casinoSkill.expiredAt.Month,
										casinoSkill.expiredAt.Day);
									break;
								}
							}
	                    },
	                    null,
	                    null,
	                    true,
	                    PosType.TAIL,
	                    true
	                    );
				}else{
					if(m_casinoSkillTerm!=null){
						GameObject.Destroy(m_casinoSkillTerm);
						m_casinoSkillTerm = null;
						m_casinoSkillTermFont = null;
					}
				}
            }else{
				if(m_casinoSkillTerm!=null){
					GameObject.Destroy(m_casinoSkillTerm);
					m_casinoSkillTerm = null;
					m_casinoSkillTermFont = null;
				}
            }
        }else{
			if(m_casinoSkillTerm!=null){
				GameObject.Destroy(m_casinoSkillTerm);
				m_casinoSkillTerm = null;
				m_casinoSkillTermFont = null;
			}
        }
    }
    public void InitHeadOffice()
    {
        // Must be set before the first Update: it makes UpdateImage hide the image and lets Update
        // complete construction once the screen fades or the tutorial is done.
        m_headOffice = true;

        m_objRemainingTime.text = string.Empty;
        clockView.remainingTimeRate = 0.0f;

        // Shows the construction image (id 1) on land and at normal size, whatever m_sea and
        // m_large hold.
        SetImageWithoutLevel(1, m_userBuilding.state == UserBuilding.State.Upgrading, false, false);

		m_implosionEffect.SetActive(false);
		m_implosionEffect2.SetActive(false);
    }

    public void UpdateImage()
    {
        if (!m_headOffice)
        {
            // Open buildings show their own image. Every other state uses construction id 1, which
            // also brings up the crane. For the head office, the image is only hidden.
            if (m_userBuilding.state == UserBuilding.State.Open)
            {
                SetImage(m_buildingId, m_userBuilding.level, false, false, false);
            }
            else
            {
                SetImageWithoutLevel(1, m_userBuilding.state == UserBuilding.State.Upgrading, m_sea, m_large);
            }
        }
        else
        {
            m_image.SetActive(false);
        }
    }

	public IconKind iconKind{ 
		get {
			// Returns None for an inactive icon as well as a missing one, so that Update may
			// request a new coin icon after the current one has been hidden.
			if (m_icon == null || !m_icon.gameObject.activeSelf) {
				return IconKind.None;
			}
			return m_currentIcon;
		}
	}

	public override void ActiveDoFTarget() {
		base.ActiveDoFTarget();

        // Saves the current layers before moving the image, icon and bus-stop sprite to layer 19.
        // m_image and m_busstopSpriteRenderer must not be null here.
        m_cachedImageLayer = m_image.layer;
        m_cachedBusstopLayer = m_busstopSpriteRenderer.gameObject.layer;
		m_image.layer = 19;
		if (m_icon != null) {
			m_cachedIconLayer = m_icon.objIcon.gameObject.layer;
			m_icon.objIcon.gameObject.layer = 19;
        }
        m_busstopSpriteRenderer.gameObject.layer = 19;
	}

	public override void DeactiveDoFTarget() {
		base.DeactiveDoFTarget();

        // Each layer is restored only if it was cached. The cached values are never reset to -1,
        // so a second call restores the same layers again.
        if ( m_cachedBusstopLayer != INVALID_LAYER) {
            m_busstopSpriteRenderer.gameObject.layer = m_cachedBusstopLayer;
        }

        if (m_cachedImageLayer != INVALID_LAYER) {
			m_image.layer = m_cachedImageLayer;
        }

		if (m_icon != null &&  m_cachedIconLayer != INVALID_LAYER) {
			m_icon.objIcon.gameObject.layer = m_cachedIconLayer;
        }
	}
	
    /// <summary>
    /// 建設用の重機を表示する
    /// </summary>
    public void ShowShovel(bool upgrade, bool sea, bool large)
    {
		// The crane is built only while m_objShovel is null. On land it is a single prefab. At sea
		// it is a base object from a bundle with a ship child placed under the base's first child.
		// If either bundle object is missing, the method returns before positioning or activating
		// anything.
		if (m_objShovel == null) {
			if (sea == false) {
				////////// 陸
					m_objShovel = Singleton<ModelResourceManager>.I.Instantiate(
						"Prefabs/Resort/Crane/CranePrefab",
						m_shovelRoot,
						Vector3.zero
						);
			}else {
				////////// 海
				GameObject prefabLandObj = Singleton<AssetBundleManager>.I.Get<GameObject> (AssetBundleLabel.ResortModels__Etc, "CraneShipBuildingView");
				if (prefabLandObj == null) {
					return;
				}
				Util.InstantiateGameObject(ref m_objShovel, prefabLandObj, m_shovelRoot, Vector3.zero);

				GameObject prefabShipObj = Singleton<AssetBundleManager>.I.Get<GameObject> (AssetBundleLabel.ResortModels__Etc, "CraneShip");
				if (prefabShipObj == null) {
					return;
				}
				Util.InstantiateGameObject (ref m_objShovelChild, prefabShipObj, m_objShovel.transform.GetChild(0), Vector3.zero);
				m_objShovelChild.transform.localEulerAngles = Vector3.zero;
				m_objShovelChild.transform.localScale = Vector3.one;
				Util.RefreshShader (m_objShovelChild);

				// Picks the ship texture by purpose: the upgrade texture when upgrading, the build
				// texture otherwise. Every renderer under the ship child receives it.
				string imageName = upgrade ? "crane_ship_upgrade" : "crane_ship_build";
				// テクスチャを差し替える
				var texture = Singleton<AssetBundleManager>.I.Get<Texture>(AssetBundleLabel.Textures__ResortV2, imageName);
				if( texture != null ) {
					// クレーン土台の絵をつくっている重機本体にはテクスチャを設定しない
					var renderList = m_objShovelChild.GetComponentsInChildren<Renderer>(true);
					foreach( var render in renderList ) {
						render.material.mainTexture = texture;
					}
				}
			}
			m_objShovel.transform.localRotation = Quaternion.Euler(Vector3.zero);
			m_objShovel.transform.localScale = Vector3.one;
			// A large building gets this crane at (-1.2, 0, 1.53) and a second one at the mirrored
			// (1.2, 0, -1.53), so the pair sits on opposite corners.
			m_objShovel.transform.localPosition = large ? new Vector3 (-1.2f, 0f, 1.53f) : Vector3.zero;

			Animator[] animator = m_objShovel.GetComponentsInChildren<Animator>(true);
			if (animator != null && animator.Length > 0) {
				// Starts the first animator at a random normalized time so that cranes on
				// different buildings are not in step.
				animator [0].Play ("Take 001", 0 , UnityEngine.Random.Range (0f, 1f));
			}
		}
        // Runs on every call, including when the crane already exists. Upgrade scaffolding is
        // added only on land.
        m_objShovel.SetActive( true );
		if (sea == false && upgrade == true) {
			// 建設中重機にアップグレード用の足場を作る
			Singleton<ModelResourceManager>.I.SetUpgradeCrane (m_objShovel);
		}
		// 大きい建物用
		if (m_objShovelLarge == null && sea == false && large == true) {
			m_objShovelLarge = Singleton<ModelResourceManager>.I.Instantiate(
			"Prefabs/Resort/Crane/CranePrefab",
			m_shovelRoot,
			Vector3.zero
			);
			m_objShovelLarge.transform.localRotation = Quaternion.Euler (Vector3.zero);
			m_objShovelLarge.transform.localScale = Vector3.one;
			m_objShovelLarge.transform.localPosition = large ? new Vector3 (1.2f, 0f, -1.53f) : Vector3.zero;

			// 大きい建物用
			Animator[] animator = m_objShovelLarge.GetComponentsInChildren<Animator>(true);
			if (animator != null && animator.Length > 0) {
				animator[0].Play("Take 001", 0, UnityEngine.Random.Range (0f, 1f));
			}
		}
		// Once the second crane exists, it is reactivated on every later call, whatever large
		// holds.
		if (m_objShovelLarge != null) {
			m_objShovelLarge.SetActive( true );
			if ( upgrade ) {
				Singleton<ModelResourceManager>.I.SetUpgradeCrane (m_objShovelLarge);
			}
		}
    }

    /// <summary>
    /// 建設用の重機を隠す
    /// </summary>
    public void HiddenShovel()
    {
		// The cranes are destroyed rather than hidden, so the next ShowShovel builds them again
		// with its current sea, large and upgrade values.
		if( m_objShovel ) {
			GameObject.Destroy( m_objShovel );
			m_objShovel = null;
		}
		// 大きい建物用
		if( m_objShovelLarge ) {
			GameObject.Destroy( m_objShovelLarge );
			m_objShovelLarge = null;
		}
    }

	/// <summary>
	/// This overload and HideIcon toggle only the icon root, leaving m_icon and m_currentIcon
	/// unchanged.
	/// </summary>
	public void CreateIcon() {
		m_iconRoot.gameObject.SetActive( true );
	}

	public void HideIcon() {
		m_iconRoot.gameObject.SetActive( false );
	}

    public void CreateIcon(IconKind kind)
	{
		// With icons disabled, a request neither creates nor removes an icon.
		if (m_iconEnabled == false) {
			return;
		}

		// 種別が変わらなかったら新しいのを作らずに1つ使い回す
		if (m_currentIcon == kind) {
			if (m_icon != null) {
				if (m_icon.gameObject.activeSelf == false) {
					m_icon.gameObject.SetActive (true);
				}
			}
			return;
		}

		// 必ず破棄してから新しくインスタンスを作る
		DestroyIcon ();

		// 保持しておく
		m_currentIcon = kind;

        switch (kind)
        {
			case IconKind.Coin:
                CoinView coinView = null;
                // The coin sits 5 units forward under the coin root. Its button name carries the
                // building position, so position 12 gives "IconCoin_12".
                Util.GetResourceObject<CoinView>(ref coinView, "Prefabs/Resort/ResortCoinView", m_iconCoinRoot, Vector3.forward*5.0f);
                coinView.SetBtnName("IconCoin_" + m_userBuilding.pos);
                m_icon = coinView;
                break;

			case IconKind.CompletedBuilding:
				Util.GetResourceObject<EventIconView>(
					ref m_icon,
					"Prefabs/Resort/ResortStarView", 
					m_iconRoot, 
					Vector3.zero
					);
				m_icon.GetComponent<Button>().SetBtnName("IconCompletedBuilding_" + m_userBuilding.pos);
				m_icon.transform.parent = m_iconRoot;
				m_icon.transform.localPosition = Vector3.zero;
                break;
		}
        foreach(var render in m_icon.GetComponentsInChildren<Renderer>(true)){
            // sharedMaterial changes the shared material itself, so queue 3001 applies to every
            // renderer that uses it. That puts the icon between the unselected (3000) and selected
            // (3002) building image.
            render.sharedMaterial.renderQueue = 3001;
        }

		// 大きさがおかしくなるのを防止
		m_icon.transform.localScale = Vector3.one;

		m_icon.transform.localEulerAngles = Vector3.zero;

		m_icon.gameObject.SetActive(true);
	}

	public void DestroyIcon()
	{
		// Resets the kind even when no icon exists, so the next CreateIcon of any other kind
		// always builds a new one.
		m_currentIcon = IconKind.None;
		if (m_icon != null)
		{
			Destroy(m_icon.gameObject);
			m_icon = null;
		}
	}

	public void SetCoinColliderScale( Vector3 scale ) {
		// Acts only while a coin icon exists that carries a CoinView component.
		if( m_currentIcon == IconKind.Coin && m_icon != null ) {
            // コインのボタンコライダのスケールを変更
            // ビル間のOHを避けてタッチするため
            CoinView icon = m_icon.GetComponent<CoinView>();
            if( icon != null ) {
            		icon.SetColliderScale( scale );
            }
		}
	}

    public bool IsIconVisible()
    {
        if (m_icon)
        {
            return m_icon.gameObject.activeSelf;
        }
        return false;
    }

    string GetIshidatamiName()
    {
        if (m_buildingImageView == null) {
            return null;
        }

        // 水平線や地下は石畳が表示されない
        if( m_userBuilding != null && Singleton<CasinoApp>.I.GetPartitionPosType( m_userBuilding.pos ) != Building.PosType.Ground ) {
            return null; 
        }
		
        return m_buildingImageView.ishidatamiName;
    }

    public override void SetIshidatamiActive( bool active )
    {
        base.SetIshidatamiActive( active );
        m_ishidatamiRoot.gameObject.SetActive( active );
    }

    public override bool IsIshidatamiActive()
    {
        return m_ishidatamiRoot.gameObject.activeSelf;
    }

    public bool HasIshidatami()
    {
        return !string.IsNullOrEmpty( GetIshidatamiName() );
    }

    // レベルを上げない画像を作る
    public GameObject SetImageWithoutLevel(int buildingId, bool upgrade, bool sea, bool large)
    {
        // Passes level 0. The image choice in SetImage depends on the building id and flags, not
        // on this level.
        return SetImage(buildingId, 0, upgrade, sea, large);
    }

    public override void RefreshIshidatami()
    {
        base.RefreshIshidatami();

        // Rebuilds the paving from the current image view's name and turns it on, or turns it off
        // when GetIshidatamiName gives null or empty.
        if( HasIshidatami() ) {
			SetIshidatami (GetIshidatamiName ());
            SetIshidatamiActive( true );
        }else{
            SetIshidatamiActive( false );
        }
    }

    void RefreshBuildingImageRenderQueue() {
        // Calls SelectBuilding or ClearSelectedBuilding again, base calls included, to reapply the
        // image render queue that matches the current selection after the light changes.
        if( m_selectFlag ) {
            SelectBuilding();
        }else {
            ClearSelectedBuilding();
        }
    }

    public override void ShowSelectingLight() {
        base.ShowSelectingLight();
        RefreshBuildingImageRenderQueue();
    }

    public override void HiddenSelectingLight() {
        base.HiddenSelectingLight();
        RefreshBuildingImageRenderQueue();
    }

    public GameObject SetImage(int buildingId, int level, bool upgrade, bool sea, bool large)
    {
        bool disp = true;
        string imageId = buildingId.ToString();
		// Construction id 1 brings up the crane and uses "00005" for large or "00001" otherwise.
		// It is hidden at sea (disp false). Finished id 4 removes the crane and uses "00006" or
		// "00004". Other ids remove the crane and use the building's imageId when positive, or
		// else the id followed by "01", so id 23 gives "2301".
		if (buildingId == 1) {
			ShowShovel(upgrade, sea, large);
			if (large) {
				imageId = "00005";
			}else {
				imageId = "00001";
			}
			disp = !sea;
		} else if (buildingId == 4) {
			HiddenShovel ();
			if (large) {
				imageId = "00006";
			}else {
				imageId = "00004";
			}
		} else {
			HiddenShovel ();
			if (m_userBuilding != null && m_userBuilding.imageId > 0) {
				imageId = m_userBuilding.imageId.ToString ();
			} else {
				imageId = buildingId + "01";
			}
		}
		return SetImageId (imageId, disp);
    }

	bool m_resetAnimWait = false;

	void resetAnim(){
		// Called every Update. It acts once, after the asynchronous deco model has arrived and is
		// active in the hierarchy. It then restarts every animator at speed 1 from one shared
		// random normalized time and clears the wait flag.
		if( m_resetAnimWait && 
			m_buildingDecoModel != null && 
			m_buildingDecoModel.activeSelf && 
			m_buildingDecoModel.activeInHierarchy
		)
		{
			Animator[] anim = m_buildingDecoModel.GetComponentsInChildren<Animator>(true);
			float startPos = UnityEngine.Random.Range (0f, 1f);
			foreach(var a in anim){
				AnimatorStateInfo state = a.GetCurrentAnimatorStateInfo (0);
				a.speed = 1.0f;
				a.Play (state.nameHash, 0, startPos);
			}
			m_resetAnimWait = false;
		}
	}

    // texture.BuildingColliderに画像とコライダがPrefabで入っていて、取ってくるだけ
    public GameObject SetImageId(string imageId, bool disp = true)
    {
        // Returns null when the id is unchanged, so calling UpdateImage every frame does not
        // reload anything. Callers must expect null on repeated calls.
        if (m_imageName == imageId) {
            return null;
        }
        m_imageName = imageId;

        // The old image is destroyed and a fresh common prefab is instantiated under m_imageRoot.
        // The sprite, collider and deco model are then filled in asynchronously.
        if (m_image != null) {
            GameObject.Destroy(m_image);
            m_image = null;
            m_imageSprite = null;
        }

        string loadPath = "Prefabs/BuildingImages/BuildingImageCommon";
		Util.GetResourceGameObject(ref m_image,loadPath);

        m_image.transform.parent = m_imageRoot.transform;
        m_image.transform.localPosition = Vector3.zero;
        m_image.transform.localEulerAngles = Vector3.zero;
        m_image.transform.localScale = Vector3.one;
        m_imageSprite = m_image.GetComponent<SpriteRenderer>();
        string loadingImageId = imageId;
		// 本社とデパートの場合、00x4か00x6
		if (m_imageName == "00004" || m_imageName == "00006") {
			// For a normal building, id "00004" or "00006" is remapped by category. Category 2
			// with "00004" gives "00024". m_imageName keeps the unmapped id, and that is what the
			// guard above compares against.
			if (m_userBuilding != null && m_headOffice == false) {
				Building building = Singleton<ServerDataManager>.I.GetBuilding (m_userBuilding.buildingId);
				bool height4 = m_imageName == "00004";
				imageId = "000" + ((int)building.category).ToString() + (height4 ? "4" : "6");
			}
		}
        // SetBuildingName destroys any current icon, so changing the image always removes the icon
        // as well.
        SetBuildingName(m_userBuilding.pos);
        // 建物タッチ時、通常は502
        SetSoundName("502");

        m_collider = m_image.GetComponent<BoxCollider>();
        m_buildingImageView = m_image.GetComponent<BuildingImageView>();
        // The collider and image view come from the new image. The paving kind is set from the
        // building's floor type before RefreshIshidatami reads it.
        m_buildingImageView.SetIshidatamiKind(m_userBuilding.floorType);
        RefreshIshidatami();

		// デコアセットバンドル
		m_buildingDecoModel = null;
		string decoBundleName = PartialAssetBundleLabel.BuildingDecoModels__.ToString() + imageId.ToString();

		if( Singleton<AssetBundleManifestManager>.I.Contains(decoBundleName) ){
			// 3Dモデルアセットバンドルが存在する
			Singleton<AssetBundleManager>.I.InstantiateGameObjectAsync(decoBundleName, imageId,
				(instantiatedObject) => {
					InitMaterialDecoModel (instantiatedObject);
					instantiatedObject.transform.localPosition = Vector3.zero;
					instantiatedObject.transform.localEulerAngles = Vector3.zero;
					instantiatedObject.transform.localScale = Vector3.one;
					MeshRenderer[] meshRenderers = instantiatedObject.GetComponentsInChildren<MeshRenderer>(true);
					foreach (var meshRenderer in meshRenderers) {
						meshRenderer.gameObject.AddComponent<ResortObjectView>();
					}
					// アニメーションはresetAnimで再開するまで止めておく
					Animator[] animator = instantiatedObject.GetComponentsInChildren<Animator>(true);
					foreach( var a in animator){
						// Animators stay frozen at speed 0 until resetAnim restarts them together.
						a.speed = 0.0f;
					}

					m_buildingDecoModel = instantiatedObject;
					m_resetAnimWait = true;
				},
				(NetworkErrorCode failedCode) => {
					// 失敗しても画像を表示しない
				},
				m_image.transform,
				Vector3.zero,
				false,
				PosType.TAIL
			);
		}

		// The loading indicator stays on and the sprite stays hidden until a sprite load succeeds.
		// If both loads fail, the indicator stays on.
		SetLoadingObjActive(true);

		m_imageSprite.gameObject.SetActive( false );
		string bloadPath = PartialAssetBundleLabel.Sprites__BuildingLearge__.ToString() + imageId.ToString();
		Singleton<ResourceManager>.I.LoadAsync<GameObject>(
			bloadPath,
			imageId + "Prefab",
			(loadedObject) => {
				// position, コライダはPrefabのものを使用する
				Vector3 pos = loadedObject.transform.localPosition;
				BoxCollider boxCol = loadedObject.GetComponent<BoxCollider>();
				
				// The loaded prefab is used only as a data source: its local position and box
				// collider center and size are copied onto the live image.
				m_image.transform.localPosition = pos;
				m_collider.center = boxCol.center;
				m_collider.size = boxCol.size;

				// デコバンドルに画像が在るかみる
				if( Singleton<AssetBundleManifestManager>.I.Contains(decoBundleName) ){
					// The deco bundle's sprite is tried first. If that load fails, or there is no
					// deco bundle, the sprite comes from the large-sprite bundle through
					// loadImageSprite.
					Singleton<ResourceManager>.I.LoadAsync<Sprite>(
						decoBundleName,
						imageId,
						(loadedSprite) => {
							m_imageSprite.sprite = loadedSprite;
							m_imageSprite.gameObject.SetActive(true);
							SetLoadingObjActive(false);
						},
						(NetworkErrorCode failedCode) => {
							loadImageSprite(bloadPath,imageId);
						},
						null,
						false,
						PosType.TAIL,
						true
					);
				}else{
					// バンドルに画像が無かったら他バンドルの画像で対応する
					loadImageSprite(bloadPath,imageId);
				}
			}, 
			(NetworkErrorCode failedCode) => {
			},
			null,
			false,
			PosType.TAIL,
			true
		);

        // Hides the renderer immediately when disp is false, as for the construction image at sea.
        // The method still returns the image object.
        m_image.renderer.enabled = disp;
        return m_image;
    }

	void loadImageSprite(string bloadPath, string imageId){
		// Fallback sprite load. On success it shows the sprite and hides the loading indicator. On
		// failure it does nothing.
		Singleton<ResourceManager>.I.LoadAsync<Sprite>(
			bloadPath,
			imageId,
			(loadedSprite) => {
				m_imageSprite.sprite = loadedSprite;
				m_imageSprite.gameObject.SetActive(true);
				SetLoadingObjActive(false);
			},
			(NetworkErrorCode failedCode) => {
			},
			null,
			false,
			PosType.TAIL,
			true
		);
	}

	/// <summary>
	/// Gives every renderer its own material with the albedo shader. If a texture is given, it
	/// becomes the main texture first.
	/// </summary>
	void InitMaterial(GameObject instantiatedObject, Texture texture = null){
		// 素材板
		Shader albedoShader   = Singleton<MaterialManager>.I.albedoShader;
		Renderer[] renderers = instantiatedObject.transform.GetComponentsInChildren<Renderer>(true);

		foreach(var r in renderers){
			if(texture){
				r.material.mainTexture = texture;
			}
			r.material.shader = albedoShader;
		}
	}

	/// <summary>
	/// Same as InitMaterial but with the deco-model shader. SetImageId calls it with no texture, so
	/// only the shader changes.
	/// </summary>
	void InitMaterialDecoModel(GameObject instantiatedObject, Texture texture = null){
		// 素材板
		Shader decoModelShader   = Singleton<MaterialManager>.I.buildingDecoModelShader;
		Renderer[] renderers = instantiatedObject.transform.GetComponentsInChildren<Renderer>(true);

		foreach(var r in renderers){
			if(texture){
				r.material.mainTexture = texture;
			}
			r.material.shader = decoModelShader;
		}
	}
	
	/// <summary>
	/// タッチ(ボタン機能)の情報をセットする
	/// </summary>
	public void SetBuildingName(int pos)
	{
        // The paving is refreshed before the null checks, so it updates even when there is no
        // image or button.
        RefreshIshidatami();

		if (m_image == null) {
			return;
		}
		Button btn = m_image.GetComponent<Button>();
		if (btn == null) {
			return;
		}
		
		DestroyIcon();

		// Button name is derived from the position, for example position 7 gives "UserBuilding_7".
		btn.SetBtnName("UserBuilding_" + pos);

		if (m_icon == null) {
			return;
		}

		// 作り直したiconを再設定する
		switch(m_currentIcon ) {
		case IconKind.Coin:
			CoinView image = m_icon.GetCoinView();
			image.SetBtnName("IconCoin_" + pos);
			break;
		case IconKind.CompletedBuilding:
			m_icon.GetComponent<Button>().SetBtnName("IconCompletedBuilding_" + m_userBuilding.pos);
			break;
		default:
			break;
		}
	}

	public void SetSoundName(string soundName)
	{
		// Assumes m_image exists and has a Button, as it does right after SetImageId creates the
		// image.
		m_image.GetComponent<Button>().SetSoundName(soundName);
	}

	public void SetIshidatami(string materialName) {
        // A null name leaves any existing paving untouched.
        if (materialName == null) {
            return;
        }
        if (m_ishidatami != null) {
            GameObject.Destroy(m_ishidatami);
		}
        Util.GetResourceObject<IshidatamiView>( ref m_ishidatami, "Prefabs/Resort/IshidatamiView", m_ishidatamiRoot.transform, Vector3.zero);
		m_ishidatami.SetMaterial (materialName);
        // Uses the large paving size only for the Learge width kind. Every other width gets the
        // small size.
        m_ishidatami.SetSize( buildingWidthKind == BuildingImageView.BuildingWidthKind.Learge ? IshidatamiView.Size.Learge : IshidatamiView.Size.Small );
	}

	public override void SetCamera(Camera camera, Camera camera2d) {
		base.SetCamera (camera, camera2d);
        // The countdown font and casino skill label font follow the new 3D camera. The camera is
        // also stored for labels that are still loading.
        m_objRemainingTime.renderCamera = camera;

		if (m_camera != null) {
			LookAtTarget ();
		}
        
		if (m_casinoSkillTermFont != null) {
			m_casinoSkillTermFont.renderCamera = camera;
		}

		m_casinoSkillTermCamera = camera;
	}

    void LookAtTarget()
    {
    }

    void SetRemainingTime(int remainingTime, int completeTime)
    {
        m_objRemainingTime.gameObject.SetActive(true);
        m_objRemainingTime.text = Util.FormatTime( remainingTime );
        // Fraction of the build time already elapsed, so 30 seconds remaining of 120 gives 1 -
        // 30/120 = 0.75 for the clock fill.
        float rate = 1.0f - (float)remainingTime / (float)completeTime;

        m_clockView.remainingTimeRate = rate;
        var pos = m_clockViewRoot.transform.localPosition;
        // Keeps the clock 0.66 units left of the countdown text's bounding rect, so it follows the
        // text as its width changes.
        pos.x = m_objRemainingTime.boundingRect.x - 0.66f;
        m_clockViewRoot.transform.localPosition = pos;
	}

	public void BuildComplete()
    {
        m_objRemainingTime.gameObject.SetActive(false);
        // Switches to finished id 4, which also removes the crane. Repeat calls are cheap: the
        // image id guard returns early, the same icon kind is reused, and ShowEffectBefore returns
        // while its effect still exists.
        SetImageWithoutLevel(4, m_userBuilding.state == UserBuilding.State.Upgrading, m_sea, m_large);
        CreateIcon(IconKind.CompletedBuilding);
        ShowEffectBefore();
        DestroyUserBuildingEventView();
	}
	
    protected override void Update() {

        base.Update();

		// Runs before the state checks so that a deco model that has finished loading starts
		// animating on the first frame it becomes active.
		resetAnim ();

        if (m_camera != null) {
            LookAtTarget();
        }

        if (m_selectFlag) {
            ShowSelectEffect();
        }

		if (m_moneyCharaWait) {
			m_moneyWaitTime += Time.deltaTime;
			if (m_moneyWaitTime >= 7) {
				m_moneyCharaWait = false;
				m_moneyWaitTime = 0;
			}
		} else {
			m_moneyWaitTime = 0;
		}

		// 本社のみ特殊対応
		if( m_headOffice ) {
			// 画面が暗くなった後か、チュートリアルが終了しているなら、本社建設
			if( Singleton<TutorialManager>.I.GetCameraMgr().IsFade() ||
				Singleton<ServerDataManager>.I.ExistUserTutorial((int)TutorialId.SendMailToOwl)
			) {
				if( !m_headOfficeComplete ) {
					BuildComplete();
					m_headOfficeComplete = true;
					return;
				}
			}
		}
        
		// ServerDataIgnoreExceptionで取得した場合の対応
		if (m_userBuilding == null || m_userBuilding.id <= 0) {
            return;
        }

		// Actions tied to a state change run only on the frame the state changes. Entering Open
		// re-arms the completion message and refreshes the paving.
		if (m_cachedUserBuildingState != m_userBuilding.state) {
			switch (m_userBuilding.state) {
			case UserBuilding.State.Building:
			case UserBuilding.State.Upgrading:
			case UserBuilding.State.ReBuilding:
				break;
			case UserBuilding.State.Open:
                // 建物発展アニメーションは、画像の生成処理が行われるので、ここに記載しない
				isSendGameInformationMessage = false;
				RefreshIshidatami();
				break;
			default:
				break;
			}
		}

		m_cachedUserBuildingState = m_userBuilding.state;

		switch (m_userBuilding.state) {
		case UserBuilding.State.Building:
		case UserBuilding.State.Upgrading:
		case UserBuilding.State.ReBuilding:
			if (m_userBuilding.IsCompleted()) {
				BuildComplete();
				// The completion message is sent only once per construction and only when a
				// callback is set. It is formatted with the building's name.
				if(!isSendGameInformationMessage && m_gameInformationViewCallback != null){
					isSendGameInformationMessage = true;
					Building building = Singleton<ServerDataManager>.I.GetBuilding(m_userBuilding.buildingId);
					m_gameInformationViewCallback.Invoke(string.Format(Util.GetString("RESORT_INFORMATION_TEXT_BUILDING_COMPLETED"), building.name), GameInformationView.IconType.None, 0);
				}
			}
			else {
				DestroyIcon();
				// Seconds left until completingAt. The total duration comes from the master build
				// time, or from upgradeTime or rebuildTime for those states.
				int remainingTime = (int)(userBuilding.completingAt - Util.UnixTimestamp);
				int completeTime = m_building.buildTime;
				switch (m_userBuilding.state) {
				case UserBuilding.State.Upgrading:
					completeTime = m_userBuilding.upgradeTime;
					break;
				case UserBuilding.State.ReBuilding:
					completeTime = m_userBuilding.rebuildTime;
					break;
				}
				SetRemainingTime(remainingTime, completeTime);
				m_clockView.DeactiveEventIcon();
				m_clockView.SetBtnName("Clock_" + m_userBuilding.id);
				// 建物建設中は画像更新を行わないので、FREEZEは一方通行
				float rate = 1.0f - (float)remainingTime / (float)completeTime;
				// 0.0～2.9999…の値を0～2に変換
				int count = Mathf.FloorToInt(rate * 3.0f);
				// 0～2を1～3に変換
				count++;
				// As written, only a count of 4 (rate of 1 or more) survives, and any other value
				// becomes 1. With 30 of 120 seconds left, the rate is 0.75, floor(2.25) + 1 gives
				// 3, and the image id passed is 1.
				if (count >= 4) {
					count = 4;
				}
				else {
                    count = 1;
				}
				SetImageWithoutLevel(count, m_userBuilding.state == UserBuilding.State.Upgrading, m_sea, m_large);
			}
			// Both the paving and the cursor are hidden every frame while the building is in
			// progress.
			if (m_ishidatami) {
                // ID=4 FREEZE時には石畳を表示しない．
				m_ishidatami.gameObject.SetActive(false);
			}

            if( m_userBuildingCursorView ) {
            	// ID=4 FREEZE時はカーソルを表示しない．
                m_userBuildingCursorView.gameObject.SetActive( false );
            }
			break;
		case UserBuilding.State.Open:
            m_objRemainingTime.gameObject.SetActive(false);
			// Only these six categories can show a coin. A coin needs at least 20 collected, at
			// least 120 seconds since the last collection, and more than 2% of the maximum. With a
			// maximum of 2000, the current value must exceed 40.
			if (m_iconEnabled) {
				switch (m_buildingCategory) {
				case Building.Category.Hotel:
				case Building.Category.Casino:
				case Building.Category.Shop:
				case Building.Category.Food:
				case Building.Category.Leisure:
				case Building.Category.Skill:
					// アイコンの表示判定処理(iconKindのものがないときのみ)
					if (iconKind == IconKind.None) {
						UserBuilding.CollectInfo info = m_userBuilding.GetCollectInfo(Singleton<CasinoApp>.I.resortStats, 0);
						if (info != null) {
							long diffUnixtime = Util.UnixTimestamp - m_userBuilding.collectedAt;
							// 現在値が20以上、前回回収から120秒以上経過し、最大値の2%より大きい場合コイン表示
							if (info.current >= 20 && diffUnixtime >= 120 && info.current > info.max * 0.02f) {
								CreateIcon(IconKind.Coin);
							}

							// エフェクトを出す場合
							if ( m_icon != null) {
								// When the stored amount has reached its maximum, the icon's
								// effect is played; otherwise it is hidden. Both apply to any
								// existing icon.
								if( info.current >= info.max ) {
									m_icon.ShowEffect();
								}else {
									m_icon.HideEffect();
								}
							}
						}
					}
					break;
				}
			}
			break;
		}

		// 最大人数待ちのキャラリストを解除
		if (m_guestMaxCharaList.Count > 0) {
			ResortStats resortStats = Singleton<CasinoApp>.I.resortStats;
			// 最大人数でなくなったら
			if( resortStats.IsMaxGuest( userBuilding ) == false ) {
				foreach( var view in m_guestMaxCharaList ) {
					view.MoveStop2 ();
				}
				m_guestMaxCharaList.Clear ();
			}
		}

		// 建物アップグレードのチュートリアルの場合、お金が足りれば看板を表示する
		if( m_upgradeKanban != null && 
			m_myResort == true &&
			m_userBuilding != null &&
			m_userBuilding.state == UserBuilding.State.Open &&
			m_userBuilding.nextParameters != null &&
			Singleton<ServerDataManager>.I.ExistUserTutorial((int)Singleton<TutorialManager>.I.GetEndTutorialId()) == true 
		) {
			// アイテムチェックを行う
			foreach( var item in m_userBuilding.upgradeItems ) {
				UserItem userItem = Singleton<CasinoApp>.I.GetUserItem (item.itemId);
				if (userItem.count < item.count) {
					// アイテムが足りない場合、看板を表示しない
					m_upgradeKanban.SetActive(false);
					// Returning here skips the money check for this frame.
					return;
				}
			}

			// 看板の表示可否を切り替えれば、ボタンコライダがなくなって、ボタンを消さなくても良い
			m_upgradeKanban.SetActive( Singleton<ServerDataManager>.I.user.money >= m_userBuilding.upgradeCost );
		} else if (m_upgradeKanban != null) {
			m_upgradeKanban.SetActive(false);
		}
    }

	void InitEffect() {
		// Clears the tracked appearance effect and destroys every child of the effect root.
		// Destruction takes effect at the end of the frame.
		if (m_effectShel != null) {
			GameObject.Destroy(m_effectShel);
			m_effectShel = null;
		}

		foreach(Transform t in m_effectRoot)
		{
			GameObject.Destroy (t.gameObject);
		}
	}

	void RefreshEffectMaterial (GameObject obj){
		// Swaps the mobile additive particle shader for the custom always-on-top version, then
		// puts every renderer at queue 3010, after the building queues of 3000 to 3002.
		Shader additionalShader = Shader.Find("Custom/Particles/Additive (ZTestAlways)");
		Renderer[] renderers = obj.GetComponentsInChildren<Renderer> (true);
		foreach( var r in renderers ) {
			if (r.material.shader.name == "Mobile/Particles/Additive") {
				r.material.shader = additionalShader;
			}
			// カメラは建物との距離に影響するので、できれば建物を書く前に描画したい
			// Particleは3000番台じゃないと建物の影に入ってしまう
			// 3000～4000のどこかが良いぽ
			r.material.renderQueue = 3010;
		}
	}

	/// <summary>
	/// 建物が建設された時の出現Effect
	/// </summary>
    void ShowEffectBefore() {
		// Only one appearance effect exists at a time. InitEffect must clear m_effectShel before
		// another can be created.
		if (m_effectShel != null) {
			return;
		}

		GameObject effect = (GameObject)Instantiate(effectBefore);

		// Assigning a parent keeps world position, so the prefab's own local offset and angle are
		// saved first and then reapplied under the effect root.
		Vector3 effectBeforePos = effect.transform.localPosition;
		Vector3 effectBeforeAngle = effect.transform.localEulerAngles;
		effect.transform.parent = m_effectRoot.transform;
		effect.transform.localPosition = effectBeforePos;
		effect.transform.localEulerAngles = effectBeforeAngle;

		m_effectShel = effect;
		RefreshEffectMaterial (effect);
	}
    
	/// <summary>
	/// 建物建設完了(発展)エフェクトを行う
	/// </summary>
	public void ShowEffectBuilding(ResortController controller) {
		// Clears current effects, then runs the burst, completion effect and collect effect
		// sequence in a coroutine.
		InitEffect();
		StartCoroutine(ShowEffectAfter(controller));
	}
    
	/// <summary>
	/// ShowEffectBuildingから呼ばれるコルーチン。
	/// </summary>
	IEnumerator ShowEffectAfter(ResortController controller) {

		// Waits one physics step, shows the burst, after 0.6 s adds the lasting effect, and after
		// another 2.5 s clears both and starts the collect effects.
		yield return new WaitForFixedUpdate ();

		// 削除するEFFECT
		GameObject objBurst = (GameObject)Instantiate(effectBurst);

		Vector3 shelPos = objBurst.transform.localPosition;
		Vector3 shelAngle = objBurst.transform.localEulerAngles;

		objBurst.transform.parent = m_effectRoot.transform;
		objBurst.transform.localPosition = shelPos;
		objBurst.transform.localEulerAngles = shelAngle;

		RefreshEffectMaterial (objBurst);

		yield return new WaitForSeconds(0.6f);

		GameObject objAfter = (GameObject)Instantiate(effectAfter);

		// 削除しないEFFECT
		shelPos = objAfter.transform.localPosition;
		shelAngle = objAfter.transform.localEulerAngles;

		objAfter.transform.parent = m_effectRoot.transform;
		objAfter.transform.localPosition = shelPos;
		objAfter.transform.localEulerAngles = shelAngle;

		RefreshEffectMaterial (objAfter);

		yield return new WaitForSeconds(2.5f);
		InitEffect();

		// エフェクト待機終了時に呼ぶ
		ShowCollectEffect( controller );
	}

	/// <summary>
	/// 建設中の煽り用エフェクト
	/// </summary>
	public void ShowEffectCongestion() {
		// Replaces all current effects with a single congestion effect. Unlike the other effects,
		// its materials are not passed through RefreshEffectMaterial.
		InitEffect();
		
		GameObject effect = (GameObject)Instantiate(effectCongestion);
		
		Vector3 effectPos = effect.transform.localPosition;
		Vector3 effectAngle = effect.transform.localEulerAngles;
		effect.transform.parent = m_effectRoot.transform;
		effect.transform.localPosition = effectPos;
		effect.transform.localEulerAngles = effectAngle;
	}
	
	/// <summary>
	/// 建物アップグレード時エフェクト
	/// </summary>
	public void ShowEffectUpgrade(ResortController controller) {
		// Same sequence as ShowEffectBuilding but with the upgrade effect in place of the
		// completion effect.
		InitEffect();
		StartCoroutine(ShowEffectAfterUpgrade(controller));
	}
	
	
	/// <summary>
	/// ShowEffectUpgradeから呼ばれるコルーチン。
	/// </summary>
	IEnumerator ShowEffectAfterUpgrade(ResortController controller) {
		// Starts the burst immediately, with no initial physics-step wait, then follows the same
		// 0.6 s and 2.5 s timing.
		GameObject objBurst = (GameObject)Instantiate(effectBurst);
		
		Vector3 shelPos = objBurst.transform.localPosition;
		Vector3 shelAngle = objBurst.transform.localEulerAngles;
		
		objBurst.transform.parent = m_effectRoot.transform;
		objBurst.transform.localPosition = shelPos;
		objBurst.transform.localEulerAngles = shelAngle;
		
		RefreshEffectMaterial (objBurst);

		yield return new WaitForSeconds(0.6f);
		
		GameObject objUpgrade = (GameObject)Instantiate(effectUpgrade);
		
		// 削除しないEFFECT
		shelPos = objUpgrade.transform.localPosition;
		shelAngle = objUpgrade.transform.localEulerAngles;
		
		objUpgrade.transform.parent = m_effectRoot.transform;
		objUpgrade.transform.localPosition = shelPos;
		objUpgrade.transform.localEulerAngles = shelAngle;

		RefreshEffectMaterial (objUpgrade);

		yield return new WaitForSeconds(2.5f);

		InitEffect();

		// エフェクト待機終了時に呼ぶ
		ShowCollectEffect( controller );
	}


	/// <summary>
	/// ShowCollectEffectにて表示するリストにタイプ毎にデータを追加する
	/// </summary>
	public void SetCollectEffect (UserBuildingCollectEffect.EffectType type, int num)
	{
		// A count of 0 creates nothing. Other values create an effect that stays queued until
		// ShowCollectEffect plays it.
		if (num == 0) {
			return;
		}

		UserBuildingCollectEffect effect = (UserBuildingCollectEffect)GameObject.Instantiate(m_prefabUserBuildingCollectEffect);
		effect.SetIcon (type, num, m_camera, false);
		effect.transform.parent = m_imageRoot;
		switch (type) {
		case UserBuildingCollectEffect.EffectType.Coin:
			// Coin effects sit higher (y 4) than all other types (y 2), so two queued effects do
			// not overlap.
			effect.transform.localPosition = new Vector3 (0, 4.0f, -1);
			break;
		default:
			effect.transform.localPosition = new Vector3 (0, 2.0f, -1);
			break;
		}
		m_userBuildingCollectEffectList.Add (effect);
	}

	/// <summary>
	/// コイン回収エフェクト
	/// </summary>
	public void ShowCollectEffect(ResortController controller = null) {
		StartCoroutine(CollectEffect(controller));
	}
	
	/// <summary>
	/// ShowCollectEffectから呼ばれるコルーチン。
	/// </summary>
	IEnumerator CollectEffect(ResortController controller) {
		// The controller's effect counter goes down as soon as the coroutine starts, before any
		// icon appears.
		if (controller != null) {
			controller.SubEffectEntryCount ();
		}
		// Plays one effect per pass with 0.8 s between them, so three queued effects appear at 0,
		// 0.8 and 1.6 seconds. An empty queue ends the loop at once, and a final 2 s wait follows.
		while (true) {
			if (m_userBuildingCollectEffectList.Count > 0) {
				// 先頭のエフェクトを表示
				m_userBuildingCollectEffectList [0].ShowIcon ();
				m_userBuildingCollectEffectList.RemoveAt (0);
			}

			if (m_userBuildingCollectEffectList.Count == 0) {
				break;
			} else {
				yield return new WaitForSeconds (0.8f);
			}
		}
		yield return new WaitForSeconds (2f);
	}

	bool m_switchFlag = true;
	float m_selectColor = 1.0f;
    
	/// <summary>
	/// 建物のセレクトエフェクト
	/// </summary>
	void ShowSelectEffect() {
        if (m_image == null) {
            return;
        }
        // The tint value moves one unit per second between 1.0 and 0.5 and bounces at each end, so
        // a full pulse takes about one second.
        if (m_switchFlag) {
            m_selectColor -= Time.deltaTime;
            if (m_selectColor <= 0.5f) {
                m_selectColor = 0.5f;
                m_switchFlag = false;
            }
        } else {
            m_selectColor += Time.deltaTime;
            if (m_selectColor >= 1.0f) {
                m_selectColor = 1.0f;
                m_switchFlag = true;
            }
        }
        // A red selection light keeps the red channel at 1 and dims only green and blue. Otherwise
        // all three channels dim.
        if (m_selectingLightColor == BuildingViewAbstract.SelectingLightColor.Red) {
            Color buildingColor = new Color(1, m_selectColor, m_selectColor);
            m_imageSprite.color = buildingColor;
            setDecoModelColor(buildingColor);
        } else {
            Color buildingColor = new Color(m_selectColor, m_selectColor, m_selectColor);
            m_imageSprite.color = buildingColor;
            setDecoModelColor(buildingColor);
        }
    }

	public override void ResetSelectEffect() {
        base.ResetSelectEffect();

		if(m_image == null){
			return;
		}
		// Puts the image and deco model back to white and removes the event view. The base reset
		// runs first even when there is no image.
		m_image.GetComponent<SpriteRenderer>().color = Color.white;
        setDecoModelColor(Color.white);
		DestroyUserBuildingEventView();
	}
    
    void setDecoModelColor(Color color) {
        if (m_buildingDecoModel != null) {
			MeshRenderer[] meshRenderers = m_buildingDecoModel.GetComponentsInChildren< MeshRenderer >(true);
			foreach( var meshRenderer in meshRenderers )
            {
				// Each mesh gets its own material instance tinted to the new RGB. Its existing
				// alpha is kept, so transparency set elsewhere survives.
				meshRenderer.material.color = new Color (color.r,color.g, color.b, meshRenderer.material.color.a);
            }
			SkinnedMeshRenderer[] skinnedMeshRenderers = m_buildingDecoModel.GetComponentsInChildren< SkinnedMeshRenderer >(true);
			foreach( var skinnedMeshRenderer in skinnedMeshRenderers )
            {
				skinnedMeshRenderer.material.color = new Color (color.r,color.g, color.b, skinnedMeshRenderer.material.color.a);
			}
        }
    }

	public override void ShowWarningIcon(WarningIconKind kind)
	{
    }

    public override void HiddenWarningIcon()
	{
		base.HiddenWarningIcon ();
		if (m_warningIcon != null) {
			m_warningIcon.SetActive(false);
		}
	}

	public void HiddenComboIcon()
	{
    }

	public void ShowComboUpIcon()
	{
    }

	public void ShowComboDownIcon()
	{
    }

	public void PlayImplosionEffect(Building.WidthKind widthKind)
	{
		// タッチをできなくする
		m_collider.enabled = false;
	}

	/// <summary>
	/// 取り壊しのエフェクト. 大きい建物は2つ目も出す
	/// </summary>
	public void PlayImplosionAnimation()
	{
		m_implosionEffect.SetActive(true);
		// The second implosion object is shown only for large buildings and hidden otherwise.
		m_implosionEffect2.SetActive(m_large);
	}

	/// <summary>
	/// 建物の画像のアニメーター
	/// </summary>
	public Animator imageAnimator
	{
		// Looked up on every access, so it follows image replacement by SetImageId.
		get { return m_image != null ? m_image.GetComponent<Animator>() : null; }
	}

	/// <summary>
	/// 建物の名前のアニメーション
	/// </summary>
	public void PlayBuildingTextAnimation()
	{
		if (imageAnimator != null)
		{
			imageAnimator.Play("BuildingText", -1, 0f);
		}
	}

	/// <summary>
	/// タッチできるようにする
	/// </summary>
	public void SetCollider()
	{
		m_collider.enabled = true;
	}

	float m_alphaMax = 1f;

	/// <summary>
	/// SetAlphaで付けられる透明度の上限
	/// </summary>
	public void SetAlphaMax(float alphaMax)
	{
		m_alphaMax = alphaMax;
	}

	public void SetAlpha(float alpha)
	{
		if (m_imageSprite == null)
		{
			return;
		}
		Color color = m_imageSprite.color;
		// Alpha is capped at the limit, so with a limit of 0.5 a request for 0.8 gives 0.5. It
		// does nothing before the sprite renderer exists.
		color.a = Mathf.Min(alpha, m_alphaMax);
		m_imageSprite.color = color;
	}

	/// <summary>
	/// 配置前の建物の画像. 大きさは建物のマスタから
	/// </summary>
	public GameObject SetImage(int buildingId, int level)
	{
		// For a building not yet placed, the large flag comes from the building id's width kind,
		// and land is always assumed.
		return SetImage(buildingId, level, false, false, BuildingImageView.GetBuildingWidthKind(buildingId) == BuildingImageView.BuildingWidthKind.Learge);
	}

	public void StopImplosionEffect()
	{
		m_implosionEffect.SetActive(false);
		m_implosionEffect2.SetActive(false);
	}
    
	/// <summary>
	/// 引数で渡されたカウント+1の場所に座標を取得
	/// </summary>
	public Vector3 GetCharaMoveEndPos()
    {
        ResortStats resortStats = Singleton<CasinoApp>.I.resortStats;
        // A building at maximum guests gives the next free slot, equal to the number of characters
        // already waiting. Otherwise it gives -1, the spot in front of the building.
        int count = resortStats.IsMaxGuest(userBuilding) ? m_guestMaxCharaList.Count : -1;
        return GetCharaMoveEndPos(count);
    }

    public Vector3 GetCharaMoveEndPos(int count)
    {
        // Values below -1 are raised to -1. Position x = x + 1.4 * (count + 1), plus 0.1 for
        // waiting slots, always 1.5 in front. A count of -1 gives x + 0, and a count of 2 gives x
        // + 4.3.
        count = Mathf.Max(count, -1);
        // 最大数を超えていたら奥行きをズラして座席を獲得する
        float z = (count >= 0 ? 0.1f : 0.0f);

        Vector3 pos = new Vector3(
			transform.position.x + 1.4f * (count + 1) + z,
			transform.position.y,
			transform.position.z - 1.5f
		);

		return pos;
	}

	IEnumerator updateMaxGuest(){
		if (m_guestMaxCharaList.Count >= GUEST_MAX_CHARA_MAX) {
			// Integer Random.Range(0, 3) gives 0 to 2, so the wait is 2, 3 or 4 seconds. Then
			// every waiting character is released but only the first is removed from the list.
			float seconds = (float)(UnityEngine.Random.Range (0, 3) + 2);
			yield return new WaitForSeconds (seconds);
			foreach (var view in m_guestMaxCharaList) {
				view.MoveStop2 ();
			}
			if (m_guestMaxCharaList.Count > 0) {
				m_guestMaxCharaList.RemoveAt (0);
			}
		}
	}

	public void SetMoneyCharaWait(bool moneyCharaWait) {
		m_moneyCharaWait = moneyCharaWait;
	}

	public bool IsMoneryCharaWait() {
		return m_moneyCharaWait;
	}


    IEnumerator delayPlayTouchAnimation(float waitTime)
    {
        // Waits the given time and then plays the base touch animation.
        yield return new WaitForSeconds(waitTime);
        PlayTouchAnimation();
    }

    public void DelayPlayTouchAnimation(float waitTime)
    {
        StartCoroutine(delayPlayTouchAnimation(waitTime));
    }

	public CollectEffectView GetCollectEffectView()
	{
		if( m_icon != null ) {
			// Returns null whenever no icon exists, as well as when the icon has no
			// CollectEffectView.
			return m_icon.GetComponent<CollectEffectView> ();
		}
		// 存在しない場合もあるのでnullが返る
		return null;
	}

	public void SetUpgradeKanban(GameObject kanban)
	{
		m_upgradeKanban = kanban;
		// Hidden right away. Update decides each frame whether to show it.
		m_upgradeKanban.SetActive (false);
	}

	void OnDestroy()
	{
		// 参照されているものを開放しておく
		m_effectBefore = null;
		m_effectBurst = null;
		m_effectAfter = null;
		m_effectUpgrade = null;
		m_effectCongestion = null;
		m_clockView = null;
		m_userBuildingEventView = null;
		m_prefabUserBuildingCollectEffect = null;
		m_objShovel = null;
		m_objShovelLarge = null;
		m_objShovelChild = null;
		m_icon = null;
		m_image = null;
		m_imageSprite = null;

		DestroyIcon ();

		m_buildingDecoModel = null;
	}
}

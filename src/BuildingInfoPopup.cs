/*
 * Shows the details of a building, either a master building through Show or a stored user building
 * through ShowBuildingStorage. Both fill m_info and call Open, which calls SetBuildingData.
 * SetBuildingData loads the images asynchronously, parses the level parameters into guest, hourly
 * and stock figures, shows the max-level avatar if there is one, and rebuilds the rarity icons.
 * Init must run first: it records the building image's scale for async scaling and the camera for
 * button raycasts.
 */
using UnityEngine;
using System.Collections.Generic;

// 施設情報のポップアップ表示
// 施設の説明文,groupアイコン等はここで実装する

public class BuildingInfoPopup : PopupAbstract 
{
	[SerializeField] protected UILabel			m_buildingName;				// 施設名
	
	[SerializeField] protected UI2DSprite		m_groupIcon;					// カテゴリアイコン
	[SerializeField] protected UILabel			m_islandVisitorsLabel;				// 島への呼び込み人数
	
	[SerializeField] protected UILabel			m_levelText;				// レベル
	[SerializeField] protected UILabel			m_guestText;				// ゲストの最大貯蓄数
	[SerializeField] protected UILabel			m_guestMaxCount;				// ゲストの最大貯蓄数
	[SerializeField] protected UILabel			m_unitPriceText;				// 一時間あたりのゲスト数
	[SerializeField] protected UILabel			m_unitPriceMaxCount;				// 一時間あたりのゲスト数
	[SerializeField] protected UILabel			m_stockMoneyText;				// 施設の最大貯蓄金額
	[SerializeField] protected UILabel			m_stockMoneyMaxCount;				// 施設の最大貯蓄金額
	[SerializeField] protected UILabel			m_buildingTimeText;				// 建てている時間
	[SerializeField] protected UILabel			m_buildingTimeLabel;				// 建てている時間
	
	[SerializeField] protected UI2DSprite		m_positionImage;				// 建物の配置場所画像
	
	[SerializeField] protected UILabel			m_lvMaxBonusText;				// 最大レベルボーナス
	[SerializeField] protected UILabel			m_avatarText;				// アバター表示テキスト
	
	[SerializeField] protected UILabel			m_moneyTimeText;				// 施設の最大貯蓄金額になるまで時間
	
	[SerializeField] protected UI2DSprite		m_buildingImg;				// 施設画像
	[SerializeField] protected UI2DSprite		m_avatarImg;				// アバター画像
	
	
	
	protected Camera							m_cam;
	
	/// <summary>
	/// Info is a struct held in a field. Its Init is called on m_info itself, so that field's copy
	/// is the one updated.
	/// </summary>
	protected struct Info
	{
		private Building		m_building;					// 施設情報
		private string			m_imageId;					// 施設表示用画像ID
		private int				m_level;					// 施設レべル
		private List<string>	m_levelParameters;			// 施設の効果
		private int				m_buildTime;				// 建てている時間
		private int				m_attractGuest;				// 増加する客の数
		private	int				m_rarity;					// レア度
		
		public void Init(Building building, string imageId, int level, int buildTime, List<string> levelParameters, int attractGuest, int rarity )
		{
			m_building = building;
			m_imageId = imageId;
			m_level = level;
			m_buildTime = buildTime;
			m_levelParameters = levelParameters;
			m_attractGuest = attractGuest;
			m_rarity = rarity;
		}
		public Building building
		{
			get {
				return m_building;
			}
		}
		public string imageId
		{
			get {
				return m_imageId;
			}
		}
		public int level
		{
			get {
				return m_level;
			}
		}
		
		public List<string> levelParameters
		{
			get {
				return m_levelParameters;
			}
		}
		
		public int buildTime
		{
			get {
				return m_buildTime;
			}
		}
		
		public int attractGuest
		{
			get {
				return m_attractGuest;
			}
		}
		
		public int rarity{
			get
			{
				return m_rarity;
			}
		}
	}
	
	/// <summary>
	/// Holds the data from the last Show or ShowBuildingStorage until Open reads it through
	/// SetBuildingData.
	/// </summary>
	protected Info m_info = new Info();
	

	
	[SerializeField] protected GameObject		m_objRarityIcon;				// レア度アイコン
	[SerializeField] protected Transform		m_transRarity;				// レア度トランスフォーム
	protected List<Transform>					m_listRarity = new List<Transform>();				// レア度トランスフォームリスト
	
	/// パラメータ文の文章列.
	[SerializeField] protected List<string>		m_levelParameter;
	
	/// <summary>
	/// Captured in Init before any image loads, so each async image is scaled from the widget's
	/// original scale, not from a previous building's.
	/// </summary>
	protected Vector3 defScale;
	
	/// 初期化
	public void Init(Camera cam)
	{
		defScale = m_buildingImg.transform.localScale;
		
		m_cam = cam;
	}
	
	public void ShowBuildingStorage(int userBuildingStorageId)
	{
		UserBuildingStorage storage = Singleton<ServerDataManager>.I.GetUserBuildingStorage(userBuildingStorageId);
		if( storage == null )
		{
			return;
		}

		Building building= Singleton<ServerDataManager>.I.GetBuilding(storage.buildingId);
		if( building == null )
		{
			return;
		}

		// A stored building uses its own image id, level, rebuild time, parameters, visitors and
		// rarity rather than the master values.
		m_info.Init( building, storage.imageId.ToString(), storage.level, storage.rebuildTime, storage.parameters, storage.attractGuest, storage.rarity );
		
		Open();
	}

	/// 施設情報の設定
	public void Show(int buidingId)
	{
		Building building = Singleton<ServerDataManager>.I.GetBuilding(buidingId);
		
		if(building == null)
		{
			return;
		}

		// A master building is shown at level 1. Its image id is the building id with "01"
		// appended, so id 12 gives "1201".
		m_info.Init( building, ((building.id).ToString())+"01", 1, building.buildTime, building.levelParameters, building.attractGuest, building.rarity );
		
		Open();
	}

	// ポップアップを開く.
	public override bool Open()
	{
		if (!base.Open())
		{
			return false;
		}
		
		// Runs only if base.Open succeeds; otherwise the labels keep their earlier data.
		SetBuildingData();

		return true;
	}
	
	// ポップアップを閉じる.
	public override bool Close()
	{
		if (!base.Close())
		{
			return false;
		}
		
		return true;
	}
	
	//各データにそった情報を表示
	public void SetBuildingData()
	{
		m_groupIcon.sprite2D = m_info.building.LoadCategorySprite();
		ResourceImage.SetAsyncImage(
			PartialAssetBundleLabel.Sprites__BuildingLearge__.ToString(),
			m_info.imageId,
			m_buildingImg,
			() => 
			{
				ResourceImage.SetMiddleImageScale3D( m_buildingImg.transform, m_buildingImg, defScale );
			}
		);
		
		m_positionImage.sprite2D = m_info.building.LoadPositionSprite();

		m_buildingName.text = m_info.building.name;
		
		// The figures below all come from this one parse of the level parameter strings.
		Building.CollectParams collectParams = Building.CollectParams.Parse( m_info.levelParameters );

		m_guestMaxCount.text = collectParams.maxGuest.ToString();
		m_unitPriceMaxCount.text = collectParams.hourly.ToString();
		m_stockMoneyMaxCount.text = Util.FormatNumber( collectParams.max );
		m_buildingTimeLabel.text = Util.FormatTime(m_info.buildTime);
		m_islandVisitorsLabel.text = Util.GetString("UNIT_PLUS") + m_info.attractGuest.ToString();
		m_moneyTimeText.text = Util.FormatTime(collectParams.maxSeconds);

		m_levelText.text = Util.GetString("LEVEL") + m_info.level.ToString();
		m_guestText.text = Util.GetString("BUILDING_GUEST_MAX_TITLE");
		m_unitPriceText.text = Util.GetString("BUILDING_UNIT_PRICE_TITLE");
        m_stockMoneyText.text = Util.GetString("BUILDING_STOCK_MONEY_MAX_TITLE");
        m_buildingTimeText.text = Util.GetString("BUILDING_TIME_TITLE");
        
		// The bonus title is filled with the fixed text "5".
		m_lvMaxBonusText.text = string.Format( Util.GetString("BUILDING_MAXLEVEL_BONUS_TITLE"), "5" );
		// The avatar area is hidden and the text set to none first, so a building without an
		// avatar, or one whose image has not arrived yet, shows none.
		m_avatarImg.transform.parent.gameObject.SetActive(false);
		
		
		m_avatarText.text = Util.GetString("AVATAR_NONE");
		
		int m_maxLvAvatarId = m_info.building.maxLevelAvatarId;
		
		int avatarModelId = Singleton<ServerDataManager>.I.GetAvatarModelId(m_maxLvAvatarId);
		
		// A model id of 0 is treated as no avatar, and nothing is loaded.
		if(avatarModelId != 0) 
		{
			ResourceImage.SetAsyncImage(
				PartialAssetBundleLabel.Sprites__AvatarThumbnail__.ToString(),
				avatarModelId.ToString(),
				m_avatarImg,
				() => 
				{
					Sprite sprite = m_avatarImg.sprite2D;
					m_avatarImg.SetDimensions((int)sprite.bounds.size.x,(int)sprite.bounds.size.y);
					m_avatarImg.transform.localPosition = Vector3.up;
					m_avatarImg.transform.parent.gameObject.SetActive(true);
					m_avatarText.text = string.Format( Util.GetString("AVATAR_NO"), m_maxLvAvatarId );
				}
			);
			
			
			// The tint is set at once, before the image loads: white if the user owns the avatar,
			// dark grey if not.
			if(Singleton<ServerDataManager>.I.ExistUserAvatar(m_maxLvAvatarId))
			{
				m_avatarImg.color = Color.white;
			}
			else
			{
				m_avatarImg.color = new Color32(70,70,70,255);
			}
		} 
		

		
		// Old icons are destroyed and the list replaced on every call, so reopening does not stack
		// icons.
		foreach(Transform tran in m_listRarity)
		{
			Destroy(tran.gameObject);
		}
		m_listRarity = new List<Transform>();
		
		// Makes rarity minus one icons. For rarity 3 there are two icons, at x 30 and 60, because
		// the position uses the count after Add. Rarity 1 or less makes none.
		for(int i= 1; i<m_info.rarity; i++)
		{
			GameObject rarityIcon = (GameObject)Instantiate(m_objRarityIcon);
			rarityIcon.transform.parent = m_transRarity;
			// The scale is reset after reparenting so the icon is not carried over with another
			// scale.
			rarityIcon.transform.localScale = Vector3.one;
			
			m_listRarity.Add(rarityIcon.transform);
			rarityIcon.transform.localPosition = Vector3.right * 30.0f * m_listRarity.Count;
		}
	}
	
	/// タッチイベント
	public override bool HandleTouchEvent()
	{
		if( base.HandleTouchEvent() )
		{
			return true;
		}
		
		// Touch判定.
		if( Input.GetMouseButtonDown(0) )
		{
	        if( Singleton<ButtonManager>.I.Raycast(Input.mousePosition, m_cam) != null )
			{
			
			}
		}
	    if(Input.GetMouseButtonUp(0))
	    {
	        Button hitButton = Singleton<ButtonManager>.I.hitButton;
	        if( hitButton != null )
			{
		        string[] command = hitButton.btnName.Split('_');
		        switch( command[0] )
				{
		        	case "BtnClose":
					{
						Close();
						return true;
					}
		        	// OK and Close both close the popup and consume the touch.
		        	case "BtnOK":
					{
						Close();
						return true;
					}
					
		        }
			}
	    }
	    return false;
	}
}

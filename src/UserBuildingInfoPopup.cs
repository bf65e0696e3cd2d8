/*
 * Shows details of one user-placed building in a popup: name, image, level, category and position
 * icons, guest count, rarity icons, and the avatar tied to max level. SetUserBuilding resets the
 * labels through Init, looks up the building definition by id and fills every field, loading the
 * building and avatar images asynchronously. Update then refreshes stored money, the progress bar
 * and remaining time once per CALCULATION_INTERVAL for the revenue categories. Close also runs
 * Init, so the popup reopens from default text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class UserBuildingInfoPopup : PopupAbstract
{
	protected const float CALCULATION_INTERVAL = 1;
	[SerializeField] protected UI2DSprite m_groupIcon;
	[SerializeField] protected UILabel m_buildingName;
	[SerializeField] protected UI2DSprite m_positionImage;
	[SerializeField] protected UILabel m_levelText;
	[SerializeField] protected UILabel m_guestText;
	[SerializeField] protected UILabel m_guestCount;
	[SerializeField] protected UILabel m_islandVisitorsLabel;
	[SerializeField] protected UILabel m_stockMoneyText;
	[SerializeField] protected UILabel m_stockMoneyCount;
	[SerializeField] protected UILabel m_lvMaxBonusText;
	[SerializeField] protected GameObject m_avatarGet;
	[SerializeField] protected UILabel m_avatarText;
	[SerializeField] protected UI2DSprite m_buildingImg;
	[SerializeField] protected UI2DSprite m_avatarImg;

	protected Building m_building;
	protected UserBuilding m_userBuilding;
	protected float m_updateTime = 0;

	[SerializeField] protected GameObject m_objRarityIcon;
	[SerializeField] protected Transform m_transRarity;	//レアリィアイコンを格納するオブジェクトの親
	protected List<Transform> m_listRarity = new List<Transform>();

	[SerializeField] protected UILabel m_timerText;
	[SerializeField] protected BarView m_moneyBar;
	protected Vector3 m_spriteScale;
	protected bool m_spriteScaleInit = false;

	/// <summary>
	/// Countdown to the next refresh; a value of 0 makes Update refresh on its next frame.
	/// </summary>
	protected float m_caluculationTimer = 0;

	void Start() 
	{
	}
	
	public override bool Open()
	{
		if (!base.Open())
		{
			return false;
		}

		return true;
	}

	public override bool Close()
	{
		if (!base.Close())
		{
			return false;
		}
		
		Init();
		return true;
	}

	protected void Init()
	{
		// The building image's prefab scale is captured only once, before any async load rescales
		// it, so later resets return to the original size.
		if (!m_spriteScaleInit)
		{
			m_spriteScale = m_buildingImg.transform.localScale;
			m_spriteScaleInit = true;
		}

		m_guestText.text = Util.GetString("BUILDING_GUEST_TITLE");
		m_stockMoneyText.text = Util.GetString("BUILDING_STOCK_MONEY_TITLE");
		
		m_lvMaxBonusText.text = string.Format(Util.GetString("BUILDING_MAXLEVEL_BONUS_TITLE"), "5");
		m_avatarGet.SetActive(false);

		// Dark grey marks an avatar the user does not own, and SetUserBuilding whitens it when
		// owned. The avatar block stays hidden until its thumbnail loads.
		m_avatarImg.color = new Color32(70, 70, 70, 255);
		m_avatarText.text = Util.GetString("AVATAR_NONE");
		m_avatarImg.transform.parent.gameObject.SetActive(false);
	}

	protected void UpdateGuest(int guest, int maxGuest)
	{
		m_guestCount.text = guest + "/" + maxGuest;
	}

	public virtual void SetUserBuilding(UserBuilding userBuilding)
	{
		Init();

		m_userBuilding = userBuilding;
		m_building = Singleton<ServerDataManager>.I.GetBuilding(m_userBuilding.buildingId);

		m_buildingName.text = m_building.name;

		// The image is hidden and its scale reset while the new sprite loads, so the previous
		// building never shows at the wrong size. The callback then sizes it to the sprite and
		// rescales it.
		m_buildingImg.gameObject.SetActive(false);
		ResourceImage.SetMiddleImageScaleReset (m_buildingImg.transform, m_spriteScale);
		ResourceImage.SetAsyncImage(PartialAssetBundleLabel.Sprites__BuildingLearge__.ToString(), userBuilding.imageId.ToString(), m_buildingImg,
			() =>
			{
				m_buildingImg.gameObject.SetActive(true);
				Util.AdjustUI2DSpriteSize(m_buildingImg);
				ResourceImage.SetMiddleImageScale3D(m_buildingImg.transform, m_buildingImg, m_spriteScale);
			}
		);					

		var resortStats = Singleton<CasinoApp>.I.resortStats;
		// Current guests at this building's position, read from the resort-wide stats.
		int nowGuest = resortStats.GetPosGuest(userBuilding.pos);
		switch (m_building.category)
		{
			case Building.Category.Hotel:
			case Building.Category.Casino:
			case Building.Category.Shop:
			case Building.Category.Food:
			case Building.Category.Leisure:
			case Building.Category.Skill:
				var buildingParam = Building.CollectParams.Parse(m_userBuilding.parameters);
				// The guest and visitor labels change only when the stored parameters parse;
				// otherwise they keep their prior text.
				if (buildingParam != null)
				{
					UpdateGuest(nowGuest, buildingParam.maxGuest);			
					m_islandVisitorsLabel.text = Util.GetString("UNIT_PLUS") + m_userBuilding.attractGuest.ToString();

					var collectInfo = m_userBuilding.GetCollectInfo(resortStats, 0);
				}
				break;
		}

		//強化値
		m_levelText.text = Util.GetString("LEVEL") + m_userBuilding.level.ToString();

		//カテゴリーアイコン・位置タイプアイコン画像
		m_groupIcon.sprite2D = m_building.LoadCategorySprite();
		m_positionImage.sprite2D = m_building.LoadPositionSprite();
		int maxLevelAvatarId = m_building.maxLevelAvatarId;

		int avatarModelId = Singleton<ServerDataManager>.I.GetAvatarModelId(maxLevelAvatarId);
		// An avatar model id of 0 skips the thumbnail, which leaves the avatar block hidden and
		// the AVATAR_NONE text set by Init.
		if (avatarModelId != 0)
		{
			ResourceImage.SetAsyncImage(PartialAssetBundleLabel.Sprites__AvatarThumbnail__.ToString(), avatarModelId.ToString(), m_avatarImg,
				() =>
				{
					var tmpSprite = m_avatarImg.sprite2D;
					// Sizes the widget to the loaded sprite's bounds, truncated to whole units.
					m_avatarImg.SetDimensions((int)tmpSprite.bounds.size.x, (int)tmpSprite.bounds.size.y);
					m_avatarImg.transform.localPosition = Vector3.up;
					m_avatarImg.transform.parent.gameObject.SetActive(true);
					m_avatarText.text = string.Format(Util.GetString("AVATAR_NO"), maxLevelAvatarId);
				}
			);

			if (Singleton<ServerDataManager>.I.ExistUserAvatar(maxLevelAvatarId))
			{
				m_avatarImg.color = Color.white;
				m_avatarGet.SetActive(true);
			}
		}

		//レアリティアイコンを作り直して横に並べる
		foreach (var transLevel in m_listRarity)
		{
			Destroy(transLevel.gameObject);
		}
		m_listRarity = new List<Transform>();

		// Rarity icons are rebuilt on each call, one fewer than the rarity value, spaced 30 apart
		// starting at 30. Rarity 3 gives icons at x 30 and 60, and rarity 1 or less gives none.
		for (int i = 1; i < m_userBuilding.rarity; i++)
		{
			GameObject rarityInstance = (GameObject)Instantiate(m_objRarityIcon);
			rarityInstance.transform.parent = m_transRarity;
			rarityInstance.transform.localScale = Vector3.one;
			m_listRarity.Add(rarityInstance.transform);
			rarityInstance.transform.localPosition = Vector3.right * (30 * m_listRarity.Count);
		}
		
		// Forces Update to recompute money on the next frame instead of waiting out the old
		// interval.
		m_caluculationTimer = 0;
	}
	
	protected void Update()
	{
		// Counts down with frame time and skips the refresh until the interval elapses.
		if (m_caluculationTimer > 0)
		{
			m_caluculationTimer -= Time.deltaTime;
			return;
		}
		
		m_caluculationTimer = CALCULATION_INTERVAL;
		
		if (m_building != null)
		{
			switch (m_building.category)
			{
				case Building.Category.Hotel:
				case Building.Category.Casino:
				case Building.Category.Shop:
				case Building.Category.Food:
				case Building.Category.Leisure:
				case Building.Category.Skill:
					var resortStats = Singleton<CasinoApp>.I.resortStats;
					var collectInfo = m_userBuilding.GetCollectInfo(resortStats, 0);
					var buildingParam = Building.CollectParams.Parse(m_userBuilding.parameters);
					if (collectInfo != null)
					{
						m_stockMoneyCount.text = Util.FormatNumber(collectInfo.current) + "/" + Util.FormatNumber(collectInfo.max);
						m_moneyBar.SetRate((float)collectInfo.current / (float)collectInfo.max);
						// Seconds left until storage fills are maxSeconds minus the time since the
						// last collection. For example, 3600 with a collection 600 seconds ago
						// leaves 3000, and a negative result shows the max text.
						int leftSec = buildingParam.maxSeconds - ((int)Util.UnixTimestamp - m_userBuilding.collectedAt);
						if (leftSec >= 0)
			{
						m_timerText.text = Util.GetString("EVENT_SCHEDULE_REMAIN_TITLE") + Util.FormatTime(leftSec);
			}
			else
			{
						m_timerText.text = Util.GetString("MAX_TEXT");
						}
					}
					break;
			}
		}
	}
}

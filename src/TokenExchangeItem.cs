/*
 * Displays one token exchange reward. SetToken stores the reward and its limited group and fills
 * the name, category, plate, rarity and skill icons for the reward type. It then shows either a
 * lock state with "???" texts or the normal chip costs, buttons and new mark. OnVisible loads the
 * reward picture asynchronously and places it per type; it reads the reward stored by SetToken, so
 * it must run after SetToken. When the item becomes visible, its new mark is removed from local
 * data.
 */
using System;
using UnityEngine;

public class TokenExchangeItem : MonoBehaviour
{
	/// <summary>
	/// Holds the camera given to SetCamera, which is assigned as the render camera of the text
	/// labels.
	/// </summary>
	protected Camera m_cam;

	[SerializeField]
	protected Transform m_tranTokenImage;

	[SerializeField]
	protected exSpriteFont m_textTokenName;

	[SerializeField]
	protected exSpriteFont m_textTokenRequiredChip;

	[SerializeField]
	protected exSpriteFont m_textNextTokenRequiredChip;

	[SerializeField]
	protected exSpriteFont m_textNextText;

	[SerializeField]
	protected GameObject m_objNextLock;

	[SerializeField]
	protected exSpriteFont m_textNextOpenRewardInfo;

	[SerializeField]
	protected exSpriteFont m_textNextOpenRewardTutorial;

	[SerializeField]
	protected exSpriteFont m_textNextOpenRewardNumber;

	protected GameObject m_image;

	[SerializeField]
	protected SpriteRenderer m_imageSprite;

	[SerializeField]
	protected SpriteRenderer m_categorySprite;

	[SerializeField]
	protected Sprite m_categorySpriteHotel;

	[SerializeField]
	protected Sprite m_categorySpriteCasino;

	[SerializeField]
	protected Sprite m_categorySpriteFood;

	[SerializeField]
	protected Sprite m_categorySpriteShop;

	[SerializeField]
	protected Sprite m_categorySpriteLeisure;

	[SerializeField]
	protected Sprite m_categorySpriteSkill;

	[SerializeField]
	protected Sprite m_categorySpriteDecoration;

	[SerializeField]
	protected Sprite m_categorySpriteItem;

	[SerializeField]
	protected Sprite m_categorySpriteAvatar;

	[SerializeField]
	protected Sprite m_categorySpriteBus;

	[SerializeField]
	protected Sprite m_categorySpriteFerry;

	[SerializeField]
	protected Sprite m_categorySpriteAirplane;

	[SerializeField]
	protected SpriteRenderer m_plateSprite;

	[SerializeField]
	protected Sprite m_plateSpriteHotel;

	[SerializeField]
	protected Sprite m_plateSpriteCasino;

	[SerializeField]
	protected Sprite m_plateSpriteFood;

	[SerializeField]
	protected Sprite m_plateSpriteShop;

	[SerializeField]
	protected Sprite m_plateSpriteLeisure;

	[SerializeField]
	protected Sprite m_plateSpriteSkill;

	[SerializeField]
	protected Sprite m_plateSpriteDecoration;

	[SerializeField]
	protected Sprite m_plateSpriteTransport;

	[SerializeField]
	protected Sprite m_plateSpriteItem;

	[SerializeField]
	protected Button m_button;

	[SerializeField]
	protected GameObject m_need2PosIcon;

	[SerializeField]
	protected Button m_btnRewardInfo;

	[SerializeField]
	protected GameObject m_objNewIcon;

	[SerializeField]
	protected GameObject m_objRarityIcon;

	[SerializeField]
	protected Transform m_parentRarityIcon;

	[SerializeField]
	protected GameObject m_objMoveIcon;

	[SerializeField]
	protected Transform m_transSkillIcon;

	/// <summary>
	/// Skill effect, created on demand in _createRewardImage and kept for later calls, which only
	/// toggle it.
	/// </summary>
	protected GameObject m_objSkillIcon;

	[SerializeField]
	protected SpriteRenderer m_plateSpritePedestal;

	[SerializeField]
	protected SpriteRenderer m_plateSpriteLabel;

	/// <summary>
	/// Stays -1 until SetToken runs; OnBecameVisible checks for it to skip new-mark handling.
	/// </summary>
	protected int m_casinoRewardId = -1;

	protected CasinoReward m_casinoReward;

	protected CasinoRewardLimitedGroup m_casinoRewardLimitedGroup;

	/// <summary>
	/// Sets the shared labels; SetCamera calls this and then also sets the next-required-chip
	/// label.
	/// </summary>
	protected void _SetCamera(Camera camera)
	{
		m_cam = camera;
		m_textTokenName.renderCamera = m_cam;
		m_textTokenRequiredChip.renderCamera = m_cam;
		m_textNextOpenRewardInfo.renderCamera = m_cam;
		m_textNextOpenRewardNumber.renderCamera = m_cam;
		m_textNextOpenRewardTutorial.renderCamera = m_cam;
		m_textNextText.renderCamera = m_cam;
	}

	public virtual void SetCamera(Camera camera)
	{
		_SetCamera(camera);
		m_textNextTokenRequiredChip.renderCamera = m_cam;
	}

	protected virtual void OnVisible()
	{
		// Each case loads the picture for one reward type; reward types not listed load nothing.
		switch (m_casinoReward.type)
		{
		case Reward.Type.Building:
		{
			Building building = Singleton<ServerDataManager>.I.GetBuilding(m_casinoReward.itemId);
			ResourceImage.SetAsyncMiddleImage(building.id, m_imageSprite, delegate
			{
				// Position and scale are applied once the sprite has loaded.
				m_imageSprite.transform.localPosition = new Vector3(40f, 60f, -3f);
				m_imageSprite.transform.localEulerAngles = Vector3.zero;
				// Building pictures are scaled to 0.6 times a per-sprite factor; this runs in the
				// callback so that the factor reads the loaded sprite.
				m_imageSprite.transform.localScale = Vector3.one * 0.6f * ResourceImage.GetMiddleImageScale(m_imageSprite.sprite);
			});
			break;
		}
		case Reward.Type.Decoration:
		{
			Decoration decoration = Singleton<CasinoApp>.I.GetDecoration(m_casinoReward.itemId);
			ResourceImage.SetAsyncImage(PartialAssetBundleLabel.Sprites__Deco__.ToString(), decoration.id.ToString(), m_imageSprite, delegate
			{
				m_imageSprite.transform.localPosition = new Vector3(35f, 53f, -3f);
				m_imageSprite.transform.localEulerAngles = Vector3.zero;
				m_imageSprite.transform.localScale = Vector3.one * 0.6f;
			});
			break;
		}
		case Reward.Type.Bus:
		{
			Bus bus = Singleton<CasinoApp>.I.GetBus(m_casinoReward.itemId);
			ResourceImage.SetAsyncImage(PartialAssetBundleLabel.Sprites__Traffic__.ToString(), bus.modelId.ToString(), m_imageSprite, delegate
			{
				m_imageSprite.transform.localPosition = new Vector3(35f, 98f, -3f);
				m_imageSprite.transform.localEulerAngles = Vector3.zero;
				m_imageSprite.transform.localScale = Vector3.one * 0.6f;
			});
			break;
		}
		case Reward.Type.Item:
		{
			UserItem userItem = Singleton<CasinoApp>.I.GetUserItem(m_casinoReward.itemId);
			// Items are loaded synchronously as a new SpriteRenderer under m_tranTokenImage,
			// rather than into m_imageSprite.
			SpriteRenderer spriteRenderer = Util.InstantiateSpriteRenderer("Sprites/Items/" + userItem.itemId);
			spriteRenderer.transform.parent = m_tranTokenImage;
			spriteRenderer.transform.localPosition = new Vector3(0f, 44f, 0f);
			spriteRenderer.transform.localEulerAngles = Vector3.zero;
			spriteRenderer.transform.localScale = Vector3.one * 0.5f;
			break;
		}
		case Reward.Type.Avatar:
		{
			int avatarModelId = Singleton<ServerDataManager>.I.GetAvatarModelId(m_casinoReward.itemId);
			ResourceImage.SetAsyncImage(PartialAssetBundleLabel.Sprites__AvatarSnapshot__.ToString(), avatarModelId.ToString(), m_imageSprite, delegate
			{
			});
			// Avatar, plane and ferry placement is set right away, not in the load callback, so it
			// applies before the sprite arrives.
			m_imageSprite.transform.localPosition = new Vector3(40f, 55f, -3f);
			m_imageSprite.transform.localEulerAngles = Vector3.zero;
			m_imageSprite.transform.localScale = Vector3.one * 0.8f;
			break;
		}
		case Reward.Type.PlaneFerry:
		{
			PlaneFerry planeFerry = Singleton<ServerDataManager>.I.GetPlaneFerry(m_casinoReward.itemId);
			ResourceImage.SetAsyncImage(PartialAssetBundleLabel.Sprites__Traffic__.ToString(), planeFerry.modelId.ToString(), m_imageSprite, delegate
			{
			});
			// Airplanes sit higher, at y 124; every other category sits at 98.
			float y = (planeFerry.category == PlaneFerry.Category.AirPlane) ? 124f : 98f;
			m_imageSprite.transform.localPosition = new Vector3(35f, y, -3f);
			m_imageSprite.transform.localEulerAngles = Vector3.zero;
			m_imageSprite.transform.localScale = Vector3.one * 0.6f;
			break;
		}
		}
	}

	protected void _createRewardImage(CasinoReward casinoReward)
	{
		m_casinoRewardId = casinoReward.id;
		// The info button starts out visible only when the user has the end tutorial. The
		// Decoration and Avatar cases override this below, and SetToken may override it again.
		m_btnRewardInfo.gameObject.SetActive(Singleton<ServerDataManager>.I.ExistUserTutorial((int)Singleton<TutorialManager>.I.GetEndTutorialId()));
		// All optional icons start hidden, so each reward type turns on only the ones that apply.
		m_need2PosIcon.SetActive(false);
		m_objNextLock.gameObject.SetActive(false);
		m_objRarityIcon.SetActive(false);
		m_objMoveIcon.SetActive(false);
		switch (casinoReward.type)
		{
		case Reward.Type.Building:
		{
			Building building = Singleton<ServerDataManager>.I.GetBuilding(casinoReward.itemId);
			if (building.widthKind == Building.WidthKind.Large)
			{
				m_need2PosIcon.SetActive(true);
			}
			// Activated before cloning so that the copies are active too; the original plus the
			// rarity minus one clones gives one icon per rarity point.
			m_objRarityIcon.SetActive(true);
			for (int k = 1; k < building.rarity; k++)
			{
				GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(m_objRarityIcon);
				gameObject.transform.parent = m_parentRarityIcon.transform;
				gameObject.transform.localScale = Vector3.one;
				// Places five icons per row, 41 units apart. For rarity 7, k runs from 1 to 6: k 4
				// lands at (164, 0), k 5 wraps to (0, 41) and k 6 lands at (41, 41).
				gameObject.transform.localPosition = Vector3.right * (k % 5) * 41f + Vector3.up * (k / 5) * 41f;
			}
			m_textTokenName.text = building.name;
			// Categories not listed here keep whatever category and plate sprites are already set.
			switch (building.category)
			{
			case Building.Category.Hotel:
				m_categorySprite.sprite = m_categorySpriteHotel;
				m_plateSprite.sprite = m_plateSpriteHotel;
				break;
			case Building.Category.Casino:
				m_categorySprite.sprite = m_categorySpriteCasino;
				m_plateSprite.sprite = m_plateSpriteCasino;
				break;
			case Building.Category.Shop:
				m_categorySprite.sprite = m_categorySpriteShop;
				m_plateSprite.sprite = m_plateSpriteShop;
				break;
			case Building.Category.Food:
				m_categorySprite.sprite = m_categorySpriteFood;
				m_plateSprite.sprite = m_plateSpriteFood;
				break;
			case Building.Category.Leisure:
				m_categorySprite.sprite = m_categorySpriteLeisure;
				m_plateSprite.sprite = m_plateSpriteLeisure;
				break;
			case Building.Category.Skill:
				m_categorySprite.sprite = m_categorySpriteSkill;
				m_plateSprite.sprite = m_plateSpriteSkill;
				break;
			}
			// The skill icon depends on the building's max-level avatar, not on the building
			// itself.
			Avatar avatar = Singleton<ServerDataManager>.I.GetAvatar(building.maxLevelAvatarId);
			// Created only once per item; later calls reuse it and just switch it on or off.
			if (m_objSkillIcon == null && m_transSkillIcon != null && avatar.hasCasinoSkill)
			{
				CasinoSkill casinoSkill = Singleton<ServerDataManager>.I.GetCasinoSkill(avatar.casinoSkillId);
				// The effect prefab is chosen by skill rarity; for example, rarity 3 loads
				// skill_icon_active_3.
				GameObject original = Singleton<AssetBundleManager>.I.Get<GameObject>(AssetBundleLabel.Effects__LimitedCasinoSkill__OutGame, "skill_icon_active_" + casinoSkill.rarity);
				m_objSkillIcon = Util.GetInstantiateGameObject(original);
				Util.RefreshShader(m_objSkillIcon);
				m_objSkillIcon.transform.Initialize(m_transSkillIcon);
				// Shrinks the effect to 80% of its scale after Initialize with m_transSkillIcon.
				m_objSkillIcon.transform.localScale *= 0.8f;
				ParticleScaleHelper particleScaleHelper = m_objSkillIcon.GetOrAddComponent<ParticleScaleHelper>();
			}
			if (m_objSkillIcon != null)
			{
				m_objSkillIcon.SetActive(avatar.hasCasinoSkill);
			}
			break;
		}
		case Reward.Type.Decoration:
		{
			Decoration decoration = Singleton<CasinoApp>.I.GetDecoration(casinoReward.itemId);
			m_textTokenName.text = decoration.name;
			m_categorySprite.sprite = m_categorySpriteDecoration;
			m_plateSprite.sprite = m_plateSpriteDecoration;
			m_objMoveIcon.SetActive(decoration.move);
			// Decorations never show the info button, whatever the tutorial check above decided.
			m_btnRewardInfo.gameObject.SetActive(value: false);
			break;
		}
		case Reward.Type.Bus:
		{
			Bus bus = Singleton<CasinoApp>.I.GetBus(casinoReward.itemId);
			m_textTokenName.text = bus.name;
			m_categorySprite.sprite = m_categorySpriteBus;
			m_plateSprite.sprite = m_plateSpriteTransport;
			break;
		}
		case Reward.Type.Item:
		{
			UserItem userItem = Singleton<CasinoApp>.I.GetUserItem(casinoReward.itemId);
			m_textTokenName.text = userItem.name;
			m_categorySprite.sprite = m_categorySpriteItem;
			m_plateSprite.sprite = m_plateSpriteItem;
			break;
		}
		case Reward.Type.Avatar:
		{
			int avatarId = casinoReward.itemId;
			// The label is the localized AVATAR_NO format string filled with the avatar id.
			m_textTokenName.text = string.Format(Util.GetString("AVATAR_NO"), avatarId);
			m_categorySprite.sprite = m_categorySpriteAvatar;
			m_plateSprite.sprite = m_plateSpriteItem;
			Avatar avatar2 = Singleton<ServerDataManager>.I.GetAvatar(avatarId);
			if (m_objSkillIcon == null && m_transSkillIcon != null && avatar2.hasCasinoSkill)
			{
				CasinoSkill casinoSkill2 = Singleton<ServerDataManager>.I.GetCasinoSkill(avatar2.casinoSkillId);
				GameObject original2 = Singleton<AssetBundleManager>.I.Get<GameObject>(AssetBundleLabel.Effects__LimitedCasinoSkill__OutGame, "skill_icon_active_" + casinoSkill2.rarity);
				m_objSkillIcon = Util.GetInstantiateGameObject(original2);
				Util.RefreshShader(m_objSkillIcon);
				m_objSkillIcon.transform.Initialize(m_transSkillIcon);
				m_objSkillIcon.transform.localScale *= 0.8f;
				ParticleScaleHelper particleScaleHelper2 = m_objSkillIcon.GetOrAddComponent<ParticleScaleHelper>();
			}
			if (m_objSkillIcon != null)
			{
				m_objSkillIcon.SetActive(avatar2.hasCasinoSkill);
			}
			// For avatars, the info button follows the skill, replacing the tutorial-based value
			// set above.
			m_btnRewardInfo.gameObject.SetActive(avatar2.hasCasinoSkill);
			break;
		}
		case Reward.Type.PlaneFerry:
		{
			PlaneFerry planeFerry = Singleton<ServerDataManager>.I.GetPlaneFerry(casinoReward.itemId);
			m_textTokenName.text = planeFerry.name;
			// Only AirPlane and Ferry set a category sprite; the plate is the transport plate in
			// every case.
			switch (planeFerry.category)
			{
			case PlaneFerry.Category.AirPlane:
				m_categorySprite.sprite = m_categorySpriteAirplane;
				break;
			case PlaneFerry.Category.Ferry:
				m_categorySprite.sprite = m_categorySpriteFerry;
				break;
			}
			m_plateSprite.sprite = m_plateSpriteTransport;
			break;
		}
		}
	}

	public virtual void SetToken(CasinoReward casinoReward, CasinoRewardLimitedGroup casinoRewardLimitedGroup)
	{
		// Kept in fields because OnVisible reads m_casinoReward later.
		m_casinoReward = casinoReward;
		m_casinoRewardLimitedGroup = casinoRewardLimitedGroup;
		// Runs before the branches below so that their "???" texts, lock icon and info-button
		// state override what it set.
		_createRewardImage(casinoReward);
		if (casinoReward.isNextOpen)
		{
			// Not-yet-open reward: it is locked and darkened, and shows its game type and
			// remaining play count.
			m_objNextLock.gameObject.SetActive(true);
			// Color32 70 of 255 multiplies the sprite to about 27% brightness. Child renderers,
			// inactive ones included, are darkened the same way.
			m_imageSprite.color = new Color32(70, 70, 70, byte.MaxValue);
			SpriteRenderer[] componentsInChildren = m_imageSprite.GetComponentsInChildren<SpriteRenderer>(includeInactive: true);
			foreach (SpriteRenderer spriteRenderer in componentsInChildren)
			{
				spriteRenderer.color = new Color32(70, 70, 70, byte.MaxValue);
			}
			// The key is ONLINE_GAME_TYPE_ followed by casinoReward.game as text.
			string str = string.Format("ONLINE_GAME_TYPE_{0}", casinoReward.game);
			m_textNextOpenRewardInfo.text = Util.GetString(str);
			m_textNextOpenRewardNumber.text = casinoReward.remainingPlayCount.ToString();
			m_textNextOpenRewardTutorial.gameObject.SetActive(false);
			m_textTokenName.text = "???";
			m_textTokenRequiredChip.text = "???";
			m_textNextTokenRequiredChip.text = "???";
			m_btnRewardInfo.gameObject.SetActive(false);
			m_objNewIcon.SetActive(false);
		}
		else if (!Singleton<ServerDataManager>.I.ExistUserTutorial(32) && casinoReward.type == Reward.Type.Item && casinoReward.itemId >= 1 && casinoReward.itemId <= 3)
		{
			// Reached for Item rewards with ids 1 to 3 while the user lacks tutorial 32. It locks
			// the item like the branch above, but shows the tutorial message in place of the game
			// info.
			m_objNextLock.gameObject.SetActive(true);
			m_imageSprite.color = new Color32(70, 70, 70, byte.MaxValue);
			SpriteRenderer[] componentsInChildren2 = m_imageSprite.GetComponentsInChildren<SpriteRenderer>(includeInactive: true);
			foreach (SpriteRenderer spriteRenderer2 in componentsInChildren2)
			{
				spriteRenderer2.color = new Color32(70, 70, 70, byte.MaxValue);
			}
			m_textNextOpenRewardInfo.gameObject.SetActive(false);
			// Literal backslash-n sequences in the localized text become real line breaks.
			m_textNextOpenRewardTutorial.text = Util.GetString("REWARD_NEXT_OPEN_TUTORIAL").Replace("\\n", Environment.NewLine);
			m_textTokenName.text = "???";
			m_textTokenRequiredChip.text = "???";
			m_textNextTokenRequiredChip.text = "???";
			m_btnRewardInfo.gameObject.SetActive(false);
			m_objNewIcon.SetActive(false);
		}
		else
		{
			// Button names carry the reward id, for example CasinoReward_12 and BtnRewardInfo_12.
			m_button.SetBtnName("CasinoReward_" + m_casinoRewardId);
			m_btnRewardInfo.SetBtnName("BtnRewardInfo_" + m_casinoRewardId);
			m_textTokenRequiredChip.text = Util.FormatNumber(casinoReward.requiredChip);
			m_textNextTokenRequiredChip.text = Util.FormatNumber(casinoReward.nextRequiredChip);
			// Info-button visibility is decided again here from the reward alone, replacing the
			// value set in _createRewardImage.
			m_btnRewardInfo.gameObject.SetActive(InfoButtonUtil.IsCasinoRewardInfoButtonActive(casinoReward));
			if (Singleton<LocalDataManager>.I.IsNewTokenExchange(m_casinoRewardId))
			{
				m_objNewIcon.SetActive(true);
				// Adding a SpriteRenderer gives this object a renderer, which Unity needs before
				// it will call OnBecameVisible.
				base.gameObject.AddComponent<SpriteRenderer>();
			}
			else
			{
				m_objNewIcon.SetActive(false);
			}
		}
	}

	private void OnBecameVisible()
	{
		base.enabled = true;
		// Each time a set reward becomes visible, its new mark is cleared from local data and the
		// renderer added in SetToken is disabled.
		if (m_casinoRewardId != -1)
		{
			Singleton<LocalDataManager>.I.RemoveNewTokenExchange(m_casinoRewardId);
			base.gameObject.GetComponent<SpriteRenderer>().enabled = false;
		}
	}

	/// <summary>
	/// Drops sprite references from the renderers and from the serialized category and plate fields
	/// when the object is destroyed.
	/// </summary>
	protected virtual void OnDestroy()
	{
		if (m_imageSprite != null)
		{
			m_imageSprite.sprite = null;
		}
		if (m_categorySprite != null)
		{
			m_categorySprite.sprite = null;
		}
		if (m_plateSprite != null)
		{
			m_plateSprite.sprite = null;
		}
		m_categorySpriteHotel = null;
		m_categorySpriteCasino = null;
		m_categorySpriteFood = null;
		m_categorySpriteShop = null;
		m_categorySpriteLeisure = null;
		m_categorySpriteDecoration = null;
		m_categorySpriteItem = null;
		m_categorySpriteBus = null;
		m_categorySpriteFerry = null;
		m_categorySpriteAirplane = null;
		m_plateSpriteHotel = null;
		m_plateSpriteCasino = null;
		m_plateSpriteFood = null;
		m_plateSpriteShop = null;
		m_plateSpriteLeisure = null;
		m_plateSpriteDecoration = null;
		m_plateSpriteTransport = null;
		m_plateSpriteItem = null;
	}
}

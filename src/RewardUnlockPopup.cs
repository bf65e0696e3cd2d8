/*
 * Shows a popup for a casino reward that the player unlocks by playing a game a set number of
 * times. Init looks up the reward's definition by its type, through ServerDataManager or
 * CasinoApp, and fills the name, image, category icon and plate. It writes the unlock text from
 * the game index and the required play count, calls OnOpen, and plays the open animation. The
 * button's collider stays disabled until the open animation ends. Close plays the animation
 * backwards, calls OnClose when it finishes, and clears m_isOpen one second later. OnOpen and
 * OnClose must be set before Init or Close for their callbacks to fire.
 */
using UnityEngine;
using System.Collections;

public class RewardUnlockPopup : MonoBehaviour
{

    [SerializeField]
    private UILabel m_title = null;
    [SerializeField]
    private UILabel m_info = null;
    [SerializeField]
    private GameObject m_child = null;

    [SerializeField]
    private UILabel m_name = null;
    [SerializeField]
    private UI2DSprite m_sprite = null;
    [SerializeField]
    private UI2DSprite m_categorySprite = null;
    /// <summary>
    /// Indexed by CATEGORY_TYPE values, so entries must follow that enum's order; the same holds
    /// for m_plateTable.
    /// </summary>
    [SerializeField]
    private Sprite[] m_categorySpriteTable = null;
    [SerializeField]
    private GameObject m_need2Pos = null;
    [SerializeField]
    private UI2DSprite m_plate = null;
    [SerializeField]
    private Sprite[] m_plateTable = null;
    [SerializeField]
    private Button m_button = null;

    System.Action m_onOpen;
    System.Action m_onClose;

    public System.Action OnOpen
    {
        set
        {
            m_onOpen = value;
        }
    }
    public System.Action OnClose
    {
        set
        {
            m_onClose = value;
        }
    }

    /// <summary>
    /// True from Init until one second after Close starts, whatever the length of the close
    /// animation.
    /// </summary>
    public bool m_isOpen = false;

    private Vector3 m_spriteScale = Vector3.one;

    /// <summary>
    /// Localization keys indexed by casinoReward.game - 1, so game 1 picks the first key; game must
    /// be between 1 and 9 or the lookup in Init throws.
    /// </summary>
    private string[] INFO_TEXT_TABLE = new string[]
    {
        "REWARD_UNLOCK_ROULETTE",
        "REWARD_UNLOCK_DRAWPOKER",
        "REWARD_UNLOCK_SLOT",
        "REWARD_UNLOCK_BACCARAT",
        "REWARD_UNLOCK_REVERSI",
        "REWARD_UNLOCK_PUTTERGOLF",
        "REWARD_UNLOCK_BLACKJACK",
        "REWARD_UNLOCK_TEXASHOLDEM",
        "REWARD_UNLOCK_FIVEREELS",
    };

    /// <summary>
    /// The order of these values is the index into both sprite tables.
    /// </summary>
    private enum CATEGORY_TYPE
    {
        HOTEL,
        CASINO,
        FOOD,
        SHOP,
        LEISURE,
        DECO,
        TICKET,
        BUS,
        FERRY,
        AIRPLANE,
        AVATAR
    };

    private void Start()
    {
        m_title.text = Util.GetString("REWARD_UNLOCK_TITLE");
    }

    public void Init(CasinoReward casinoReward)
    {
        switch (casinoReward.type)
        {
            case Reward.Type.Building:
                Building building = Singleton<ServerDataManager>.I.GetBuilding(casinoReward.itemId);
                m_name.text = building.name;
                // Cleared first so the previous reward's image is not shown while the new one
                // loads into this reused popup.
                m_sprite.sprite2D = null;
                ResourceImage.SetAsyncMiddleImage(building.id, m_sprite, () =>
                {
                    Util.AdjustUI2DSpriteSize(m_sprite, 0.6f);
                    ResourceImage.SetMiddleImageScale(m_sprite.transform, m_sprite.sprite2D, m_spriteScale);
                });
                // The building category is shifted down by one, e.g. category value 2 gives index
                // 1, the CASINO slot of both tables.
                int index = (int)building.category - 1;
                m_categorySprite.sprite2D = m_categorySpriteTable[index];
                Util.AdjustUI2DSpriteSize(m_categorySprite, 1f);
                m_plate.sprite2D = m_plateTable[index];
                // Large buildings show the m_need2Pos marker; all others hide it.
                if (building.widthKind == Building.WidthKind.Large)
                {
                    m_need2Pos.SetActive(true);
                }
                else
                {
                    m_need2Pos.SetActive(false);
                }
                break;

            case Reward.Type.Decoration:
                Decoration decoration = Singleton<CasinoApp>.I.GetDecoration(casinoReward.itemId);
                m_name.text = decoration.name;
                m_sprite.sprite2D = null;
                ResourceImage.SetAsyncImage(PartialAssetBundleLabel.Sprites__Deco__.ToString(), decoration.id.ToString(), m_sprite, () =>
                {
                    Util.AdjustUI2DSpriteSize(m_sprite, 0.6f);
                    ResourceImage.SetMiddleImageScaleReset(m_sprite.transform, m_spriteScale);
                });
                m_categorySprite.sprite2D = m_categorySpriteTable[(int)CATEGORY_TYPE.DECO];
                Util.AdjustUI2DSpriteSize(m_categorySprite, 1f);
                m_plate.sprite2D = m_plateTable[(int)CATEGORY_TYPE.DECO];
                break;

            case Reward.Type.Bus:
                Bus bus = Singleton<CasinoApp>.I.GetBus(casinoReward.itemId);
                m_name.text = bus.name;
                m_sprite.sprite2D = null;
                ResourceImage.SetAsyncImage(PartialAssetBundleLabel.Sprites__Traffic__.ToString(), bus.modelId.ToString(), m_sprite, () =>
                {
                    Util.AdjustUI2DSpriteSize(m_sprite, 0.6f);
                    ResourceImage.SetMiddleImageScaleReset(m_sprite.transform, m_spriteScale);
                });
                m_categorySprite.sprite2D = m_categorySpriteTable[(int)CATEGORY_TYPE.BUS];
                Util.AdjustUI2DSpriteSize(m_categorySprite, 1f);
                m_plate.sprite2D = m_plateTable[(int)CATEGORY_TYPE.BUS];
                break;

            case Reward.Type.PlaneFerry:
                PlaneFerry planeFerry = Singleton<ServerDataManager>.I.GetPlaneFerry(casinoReward.itemId);
                m_name.text = planeFerry.name;
                m_sprite.sprite2D = null;
                ResourceImage.SetAsyncImage(PartialAssetBundleLabel.Sprites__Traffic__.ToString(), planeFerry.modelId.ToString(), m_sprite, () =>
                {
                    Util.AdjustUI2DSpriteSize(m_sprite, 0.6f);
                    ResourceImage.SetMiddleImageScaleReset(m_sprite.transform, m_spriteScale);
                });
                // AIRPLANE is the fallback for any category other than AirPlane or Ferry.
                var planeFerrycategory = CATEGORY_TYPE.AIRPLANE;
                switch (planeFerry.category)
                {
                    case PlaneFerry.Category.AirPlane:
                        planeFerrycategory = CATEGORY_TYPE.AIRPLANE;
                        break;
                    case PlaneFerry.Category.Ferry:
                        planeFerrycategory = CATEGORY_TYPE.FERRY;
                        break;
                }
                m_categorySprite.sprite2D = m_categorySpriteTable[(int)planeFerrycategory];
                Util.AdjustUI2DSpriteSize(m_categorySprite, 1f);
                m_plate.sprite2D = m_plateTable[(int)planeFerrycategory];
                break;

            case Reward.Type.Item:
                UserItem userItem = Singleton<CasinoApp>.I.GetUserItem(casinoReward.itemId);
                m_name.text = userItem.name;
                m_sprite.sprite2D = null;
                // Items load synchronously from Resources using the user item's itemId, so no load
                // callback is needed; the scale is reset before the size is adjusted.
                m_sprite.sprite2D = Resources.Load<Sprite>("Sprites/Items/" + userItem.itemId);
                ResourceImage.SetMiddleImageScaleReset(m_sprite.transform, m_spriteScale);
                Util.AdjustUI2DSpriteSize(m_sprite, 0.5f);
                m_categorySprite.sprite2D = m_categorySpriteTable[(int)CATEGORY_TYPE.TICKET];
                Util.AdjustUI2DSpriteSize(m_categorySprite, 1f);
                m_plate.sprite2D = m_plateTable[(int)CATEGORY_TYPE.TICKET];
                break;

            case Reward.Type.Avatar:
                // This branch neither clears m_sprite nor sets the plate, so the plate keeps
                // whatever the last reward set; the category icon is only set once the snapshot
                // has loaded.
                int avatarId = casinoReward.itemId;
                int modelId = Singleton<ServerDataManager>.I.GetAvatarModelId(avatarId);
                m_name.text = string.Format(Util.GetString("AVATAR_NO"), avatarId);
                ResourceImage.SetAsyncImage(PartialAssetBundleLabel.Sprites__AvatarSnapshot__.ToString(), modelId.ToString(), m_sprite, () =>
                {
                    var spr = m_sprite.sprite2D;
                    // Sets the widget size from the sprite's bounds, cut to whole numbers, before
                    // scaling it down to 0.6.
                    m_sprite.SetDimensions((int)spr.bounds.size.x, (int)spr.bounds.size.y);
                    Util.AdjustUI2DSpriteSize(m_sprite, 0.6f);
                    m_categorySprite.sprite2D = m_categorySpriteTable[(int)CATEGORY_TYPE.AVATAR];
                    ResourceImage.SetMiddleImageScaleReset(m_sprite.transform, m_spriteScale);
                });
                break;
        }
        // The localized text is a format string that receives the required play count.
        m_info.text = string.Format(Util.GetString(INFO_TEXT_TABLE[casinoReward.game - 1]), casinoReward.requiredPlayCount);
        if (m_onOpen != null)
        {
            m_onOpen();
        }
        m_isOpen = true;
        // The button cannot be pressed during the open animation; the collider comes back in the
        // animation's completion callback.
        m_button.collider.enabled = false;
        Util.PlayAnimation(m_child.animation, () =>
        {
             m_button.collider.enabled = true;
        });
    }

    /// <summary>
    /// Waits one second before marking the popup closed, separately from the close animation.
    /// </summary>
    IEnumerator waitClose()
    {
        yield return new WaitForSeconds(1f);
        m_isOpen = false;
    }

    public void Close()
    {
        Util.PlayBackAnimation(m_child.animation, () => 
        {
            if (m_onClose != null)
            {
                m_onClose();
            }
        });
        StartCoroutine(waitClose());
        // The collider stays off after closing until the next Init turns it on again at the end of
        // its open animation.
        m_button.collider.enabled = false;
    }
}

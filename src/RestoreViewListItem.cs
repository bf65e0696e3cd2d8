/*
 * Shows one restorable item (a building, bus, decoration, plane or ferry, or avatar) as a cell in
 * a scrolling list, built from a RestoreModelWrapper that turns the model into common fields.
 * CreateRestoreViewListItem loads the prefab and attaches the wrapper, and Start hides every
 * marker. Update then checks visibility each frame until the cell first enters its panel's clip
 * area. At that point OnVisible branches on itemType: it starts the async image load into
 * LoadSpriteCallback, sets the category icon and level, and shows a built or selected badge.
 * Because the image is only requested once the cell is on screen, cells that are never scrolled
 * into view never load it. Select, UnSelect, Focus and Reset switch the focus, restore and
 * animator objects, and isRestorable depends on whether the badge is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RestoreViewListItem : MonoBehaviour
{
    [SerializeField]
    CasinoUI2DSprite m_bgImage;
    [SerializeField]
    CasinoUI2DSprite m_iconImage;
    [SerializeField]
    List<IconSprite> m_iconSprites;

    [SerializeField]
    CasinoUILabel m_levelLabel;
    [SerializeField]
    CasinoUI2DSprite m_itemImage;
    [SerializeField]
    CasinoUILabel m_amountLabel;
    /// <summary>
    /// Badge image: ActiveSelectImage turns it on, and while it is on, isRestorable is false.
    /// </summary>
    [SerializeField]
    CasinoUI2DSprite m_usedImage;

    /// <summary>
    /// One of these two sprites is put on m_usedImage by ActiveSelectImage, depending on
    /// SelectType.
    /// </summary>
    [SerializeField]
    Sprite m_builtSprite;
    [SerializeField]
    Sprite m_selectSprite;

    [SerializeField]
    GameObject m_animatorRoot;
    [SerializeField]
    GameObject m_forcusObj;
    [SerializeField]
    GameObject m_restoreObj;

    [SerializeField]
    RestoreModelWrapper m_modelWrapper;
    
    /// <summary>
    /// Set at the end of OnVisible so the visibility check and image request happen once per cell;
    /// nothing shown here clears it.
    /// </summary>
    bool m_isLoaded = false;
    /// <summary>
    /// Flipped by Select only; UnSelect and Reset leave it as it is.
    /// </summary>
    bool m_isSelected = false;

    /// <summary>
    /// RestoreModelWrapper's constructor picks one of these from the model's runtime type; None
    /// stays when the model matches none of the checked types, and OnVisible then only fills the
    /// amount label.
    /// </summary>
    public enum ItemType
    {
        None,
        Building,
        UserBuilding,
        UserBuildingStorage,

        UserBus,

        Decoration,
        UserDecoration,
        
        UserPlaneFerry,
        UserPlaneFerryStorage,

        UserAvatar
    }

    /// <summary>
    /// Chooses which sprite the badge shows: m_builtSprite or m_selectSprite.
    /// </summary>
    enum SelectType
    {
        Built,
        Select,
    }

    public GameObject cachedGameObject { get; private set; }

    public RestoreModelWrapper modelWrapper
    {
        get
        {
            return m_modelWrapper;
        }
    }

    public bool isSelected
    {
        get
        {
            return m_isSelected;
        }
    }

    /// <summary>
    /// Items already marked Built or Select cannot be restored; Start disables the badge so every
    /// cell starts out restorable.
    /// </summary>
    public bool isRestorable
    {
        get
        {
            return !m_usedImage.enabled;
        }
    }

    /// <summary>
    /// The loaded item image is scaled to fit inside this 130 by 130 box and then moved 15 units
    /// down by imageOffset.
    /// </summary>
    readonly Vector2 maxImageSize = new Vector2(130f, 130f);
    readonly Vector3 imageOffset = Vector3.down * 15f;

    /// <summary>
    /// Loads the list item prefab through Util.GetResourceObject, then Init attaches it under
    /// parent and stores the wrapper that OnVisible reads later.
    /// </summary>
    public static RestoreViewListItem CreateRestoreViewListItem(Transform parent, RestoreModelWrapper modelWrapper)
    {
        RestoreViewListItem retval = null;
        Util.GetResourceObject(ref retval, "Prefabs/View/Casino/Restore/RestoreViewListItem");
        retval.Init(parent, modelWrapper);
        return retval;
    }

    void Init(Transform parent, RestoreModelWrapper modelWrapper)
    {
        transform.Initialize(parent);
        m_modelWrapper = modelWrapper;
        // Keeps the cell's GameObject so callers can use it without going through the gameObject
        // property.
        cachedGameObject = gameObject;
    }

    protected virtual void Start()
    {
        // Clears focus and restore state; the badge and level label stay hidden until OnVisible
        // decides whether this item type needs them.
        Reset();
        m_usedImage.enabled = false;
        m_levelLabel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Runs every frame; once loaded, all it does is check the flag, and until then the cell waits
    /// to become visible before it requests any image.
    /// </summary>
    protected virtual void Update()
    {
        if (m_isLoaded)
        {
            return;
        }

        if (!IsVisible())
        {
            return;
        }

        OnVisible();
    }

    /// <summary>
    /// Passes the background sprite's four world corners to its panel's clip test; a cell with no
    /// panel counts as not visible.
    /// </summary>
    public bool IsVisible()
    {
        var panel = m_bgImage.panel;

        if (panel != null)
        {
            var corners = m_bgImage.worldCorners;
            return panel.IsVisible(corners[0], corners[1], corners[2], corners[3]);
        }

        return false;
    }

    /// <summary>
    /// Checks only the lowest y of the panel and of the background, so it is true when the cell's
    /// bottom edge lies above the panel's bottom edge, e.g. panel bottom -2 and cell bottom -1.5
    /// gives true; the top and sides are not tested.
    /// </summary>
    public bool IsVisibleAll()
    {
        var panel = m_bgImage.panel;

        if (panel != null)
        {
            var parentCorners = panel.worldCorners;
            var parentY = Mathf.Min(parentCorners[0].y, parentCorners[1].y, parentCorners[2].y, parentCorners[3].y);
            var corners = m_bgImage.worldCorners;
            var spriteY = Mathf.Min(corners[0].y, corners[1].y, corners[2].y, corners[3].y);
            return parentY < spriteY;
        }

        return false;
    }

    void OnVisible()
    {
        // The model is cast back to the concrete type that matches itemType, so itemType and model
        // must agree, which the wrapper constructor ensures.
        switch (modelWrapper.itemType)
        {
            case ItemType.Building:
            case ItemType.UserBuilding:
            case ItemType.UserBuildingStorage:
                ActiveTypeBuilding();
                break;
            case ItemType.UserBus:
                var userBus = (UserBus)modelWrapper.model;
                var bus = userBus.bus;
                bus.LoadAsyncImage(LoadSpriteCallback);
                m_iconImage.sprite2D = GetIconSprite(IconSprite.IconType.Bus);

                // A bus gets the Built badge only when it is marked available.
                if (userBus.available)
                {
                    ActiveSelectImage(SelectType.Built);
                }
                break;
            case ItemType.Decoration:
            case ItemType.UserDecoration:
                ActiveTypeDecoration();
                break;
            case ItemType.UserPlaneFerry:
            case ItemType.UserPlaneFerryStorage:
                ActiveTypePlaneFerry();
                break;
            case ItemType.UserAvatar:
                var userAvatar = (UserAvatar)modelWrapper.model;
                var avatar = userAvatar.avatar;
                avatar.LoadAsyncSnapShotImage(LoadSpriteCallback);
                // The avatar the user currently has set gets the Select badge; avatars get no
                // category icon in this switch.
                if (Singleton<ServerDataManager>.I.user.avatarId == avatar.id)
                {
                    ActiveSelectImage(SelectType.Select);
                }
                break;
        }

        // Runs for every type, None included, so the amount is always shown and the cell is marked
        // loaded even when no image was requested.
        m_amountLabel.text = Util.FormatNumber(modelWrapper.amount);
        m_isLoaded = true;
    }

    void ActiveTypeBuilding()
    {
        // Plain Building entries have no level of their own, so the label shows level 1 for them.
        int level = 1;
        Building building;

        switch (modelWrapper.itemType)
        {
            case ItemType.UserBuilding:
                var userBuilding = (UserBuilding)modelWrapper.model;
                level = userBuilding.level;
                userBuilding.LoadAsyncImage(LoadSpriteCallback);
                building = userBuilding.building;
                // Only a placed UserBuilding gets the Built badge; stored buildings and plain
                // definitions stay restorable.
                ActiveSelectImage(SelectType.Built);
                break;
            case ItemType.UserBuildingStorage:
                var userBuildingStorage = (UserBuildingStorage)modelWrapper.model;
                level = userBuildingStorage.level;
                userBuildingStorage.LoadAsyncImage(LoadSpriteCallback);
                building = userBuildingStorage.building;
                break;
            default:
                building = (Building)modelWrapper.model;
                building.LoadAsyncImage(LoadSpriteCallback);
                break;
        }

        // Buildings take their icon from their own category sprite, not from m_iconSprites.
        m_iconImage.sprite2D = building.LoadCategorySprite();
        // The localized LEVEL text and the number are joined with no separator, e.g. the LEVEL
        // text followed by 3.
        m_levelLabel.text = string.Format("{0}{1}", Util.GetString("LEVEL"), level);
        m_levelLabel.gameObject.SetActive(true);
    }

    void ActiveTypeDecoration()
    {
        Decoration decoration;

        switch (modelWrapper.itemType)
        {
            // A placed UserDecoration is marked Built; a plain Decoration definition is not.
            case ItemType.UserDecoration:
                var userDecoration = (UserDecoration)modelWrapper.model;
                decoration = userDecoration.decoration;
                ActiveSelectImage(SelectType.Built);
                break;
            default:
                decoration = (Decoration)modelWrapper.model;
                break;
        }

        decoration.LoadAsyncImage(LoadSpriteCallback);
        m_iconImage.sprite2D = GetIconSprite(IconSprite.IconType.Decoration);
    }

    void ActiveTypePlaneFerry()
    {
        PlaneFerry planeFerry;

        switch (modelWrapper.itemType)
        {
            // Stored planes and ferries load their image from the storage record and never get a
            // badge.
            case ItemType.UserPlaneFerryStorage:
                var userPlaneFerryStorage = (UserPlaneFerryStorage)modelWrapper.model;
                planeFerry = userPlaneFerryStorage.planeFerry;
                userPlaneFerryStorage.LoadAsyncImage(LoadSpriteCallback);
                break;
            default:
                var userPlaneFerry = (UserPlaneFerry)modelWrapper.model;
                planeFerry = userPlaneFerry.planeFerry;
                userPlaneFerry.LoadAsyncImage(LoadSpriteCallback);

                // Any UserPlaneFerry with a level above zero is marked Built.
                if (0 < userPlaneFerry.level)
                {
                    ActiveSelectImage(SelectType.Built);
                }
                break;
        }

        // Categories other than AirPlane and Ferry leave the icon unchanged.
        switch (planeFerry.category)
        {
            case PlaneFerry.Category.AirPlane:
                m_iconImage.sprite2D = GetIconSprite(IconSprite.IconType.AirPlane);
                break;
            case PlaneFerry.Category.Ferry:
                m_iconImage.sprite2D = GetIconSprite(IconSprite.IconType.Ferry);
                break;
        }
    }

    void LoadSpriteCallback(Sprite sprite)
    {
        m_itemImage.sprite2D = sprite;
        // MakePixelPerfect sizes the widget to the sprite's native pixels, then the uniform scale
        // below brings its longer side down to 130, e.g. a 260 by 200 sprite gets min(0.5, 0.65) =
        // 0.5 and shows at 130 by 100.
        m_itemImage.MakePixelPerfect();
        var trans = m_itemImage.transform;
        var ratio = Mathf.Min(maxImageSize.x / sprite.rect.width, maxImageSize.y / sprite.rect.height);
        trans.localScale = Vector3.one * ratio;
        // When the sprite's pivot is not at its vertical center, the image is raised by half the
        // bounds center converted to pixels, e.g. center 0.5 units, 100 pixels per unit and ratio
        // 0.5 give 12.5 up, and the -15 offset below then gives -2.5.
        if (sprite.bounds.center.y != 0f)
        {
            trans.localPosition = Vector3.up * sprite.bounds.center.y / 2f * ratio * sprite.pixelsPerUnit;
        }
        trans.localPosition += imageOffset;
    }

    Sprite GetIconSprite(IconSprite.IconType iconType)
    {
        return m_iconSprites.Where(x => x.iconType == iconType).Select(x => x.sprite).FirstOrDefault();
    }

    /// <summary>
    /// Sets the badge sprite for the type and shows the badge, which also makes isRestorable false.
    /// </summary>
    void ActiveSelectImage(SelectType type)
    {
        switch (type)
        {
            case SelectType.Built:
                m_usedImage.sprite2D = m_builtSprite;
                break;
            case SelectType.Select:
                m_usedImage.sprite2D = m_selectSprite;
                break;
        }

        m_usedImage.enabled = true;
    }

    /// <summary>
    /// Shows the focus marker and starts the animator root; this does not change the selected
    /// state.
    /// </summary>
    public void Focus()
    {
        m_forcusObj.SetActive(true);
        m_animatorRoot.SetActive(true);
    }

    public void Select()
    {
        // Toggles, so a second call deselects and hides the restore marker, but Focus still runs
        // and the focus marker stays on.
        m_isSelected = !m_isSelected;
        m_restoreObj.SetActive(isSelected);
        Focus();
    }

    public void UnSelect()
    {
        m_forcusObj.SetActive(false);
        // The animator root stays active only while the restore marker is shown, so a selected
        // cell keeps animating after losing focus.
        m_animatorRoot.SetActive(m_restoreObj.activeSelf);
    }

    public void Reset()
    {
        m_forcusObj.SetActive(false);
        m_restoreObj.SetActive(false);
        m_animatorRoot.SetActive(false);
    }

    /// <summary>
    /// Drops the sprite references held by the list and the badge sprite fields.
    /// </summary>
    protected virtual void OnDestroy()
    {
        m_iconSprites.Clear();
        m_builtSprite = null;
        m_selectSprite = null;
    }

    /// <summary>
    /// Collects the fields the list needs from any supported model; the original model is kept as
    /// object and cast back by the list item according to itemType.
    /// </summary>
    [Serializable]
    public class RestoreModelWrapper
    {
        public object model { get; private set; }

        public int id
        {
            get; private set;
        }

        public ItemType itemType
        {
            get; private set;
        }

        public int amount
        {
            get; private set;
        }

        public string itemName
        {
            get; private set;
        }

        public bool isLimited
        {
            get; private set;
        }

        /// <summary>
        /// Gives the request parameter name for this item type's ids; UserBuilding, UserDecoration
        /// and None get an empty string.
        /// </summary>
        public string requestKey
        {
            get
            {
                switch (itemType)
                {
                    case ItemType.Building:
                        return "buildingIds";
                    case ItemType.UserBuildingStorage:
                        return "userBuildingIds";
                    case ItemType.UserBus:
                        return "userBusIds";
                    case ItemType.Decoration:
                        return "decorationIds";
                    case ItemType.UserPlaneFerry:
                        return "userPlaneFerryIds";
                    case ItemType.UserPlaneFerryStorage:
                        return "userPlaneFerryStorageIds";
                    case ItemType.UserAvatar:
                        return "avatarIds";
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Type checks run in order and the first match wins. Amount, name and the limited flag
        /// always come from the master definition. The id comes from a different place for each
        /// type: the definition id for Building and Decoration, the user record id for
        /// UserBuilding, UserBus, UserDecoration and UserPlaneFerry, userBuildingId or
        /// userPlaneFerryId for the storage records, and avatarId for avatars.
        /// </summary>
        public RestoreModelWrapper(object model)
        {
            this.model = model;

            if (model is Building)
            {
                itemType = ItemType.Building;
                var building = (Building)model;
                id = building.id;
                amount = building.amount;
                itemName = building.name;
                isLimited = (building.casinoRewardType == CasinoReward.CasinoRewardType.Limited);
            }
            else if (model is UserBuilding)
            {
                itemType = ItemType.UserBuilding;
                var userBuilding = (UserBuilding)model;
                var building = userBuilding.building;
                id = userBuilding.id;
                amount = building.amount;
                itemName = building.name;
                isLimited = (building.casinoRewardType == CasinoReward.CasinoRewardType.Limited);
            }
            else if (model is UserBuildingStorage)
            {
                itemType = ItemType.UserBuildingStorage;
                var userBuildingStorage = (UserBuildingStorage)model;
                var building = userBuildingStorage.building;
                id = userBuildingStorage.userBuildingId;
                amount = building.amount;
                itemName = building.name;
                isLimited = (building.casinoRewardType == CasinoReward.CasinoRewardType.Limited);
            }
            else if (model is UserBus)
            {
                itemType = ItemType.UserBus;
                var userBus = (UserBus)model;
                var bus = userBus.bus;
                id = userBus.id;
                amount = bus.amount;
                itemName = bus.name;
                isLimited = (bus.casinoRewardType == CasinoReward.CasinoRewardType.Limited);
            }
            else if (model is Decoration)
            {
                itemType = ItemType.Decoration;
                var decoration = (Decoration)model;
                id = decoration.id;
                amount = decoration.amount;
                itemName = decoration.name;
                isLimited = (decoration.casinoRewardType == CasinoReward.CasinoRewardType.Limited);
            }
            else if (model is UserDecoration)
            {
                itemType = ItemType.UserDecoration;
                var userDecoration = (UserDecoration)model;
                var decoration = userDecoration.decoration;
                id = userDecoration.id;
                amount = decoration.amount;
                itemName = decoration.name;
                isLimited = (decoration.casinoRewardType == CasinoReward.CasinoRewardType.Limited);
            }
            else if (model is UserPlaneFerry)
            {
                itemType = ItemType.UserPlaneFerry;
                var userPlaneFerry = (UserPlaneFerry)model;
                var planeFerry = userPlaneFerry.planeFerry;
                id = userPlaneFerry.id;
                amount = planeFerry.amount;
                itemName = planeFerry.name;
                isLimited = (planeFerry.casinoRewardType == CasinoReward.CasinoRewardType.Limited);
            }
            else if (model is UserPlaneFerryStorage)
            {
                itemType = ItemType.UserPlaneFerryStorage;
                var userPlaneFerryStorage = (UserPlaneFerryStorage)model;
                var planeFerry = userPlaneFerryStorage.planeFerry;
                id = userPlaneFerryStorage.userPlaneFerryId;
                amount = planeFerry.amount;
                itemName = planeFerry.name;
                isLimited = (planeFerry.casinoRewardType == CasinoReward.CasinoRewardType.Limited);
            }
            else if (model is UserAvatar)
            {
                itemType = ItemType.UserAvatar;
                var userAvatar = (UserAvatar)model;
                var avatar = userAvatar.avatar;
                id = userAvatar.avatarId;
                amount = avatar.amount;
                itemName = avatar.name;
                isLimited = (avatar.casinoRewardType == CasinoReward.CasinoRewardType.Limited);
            }
        }
    }

    /// <summary>
    /// Inspector entry for m_iconSprites linking an icon type to its sprite.
    /// </summary>
    [Serializable]
    class IconSprite
    {
        public enum IconType
        {
            None,
            Decoration,
            Bus,
            AirPlane,
            Ferry,
            Avatar
        }

        public IconType iconType;
        public Sprite sprite;
    }

}

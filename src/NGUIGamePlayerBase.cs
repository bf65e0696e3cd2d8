/*
 * One player seat in an online game view: avatar thumbnail, name, chip count, league background,
 * frame and division icon, plus optional loading, appear and skill effect objects. Awake calls
 * SetEmpty so a seat starts blank; SetPlayer fills it from an OnlinePlayer and SetEmpty clears it
 * again. The chip value lives in m_currentChips and is mirrored to the label, with AddChip and
 * ReduceChip able to animate the label while the value changes at once. Effect objects are built
 * lazily on first show under the enclosing UIPanel, with depth synced above the division icon, and
 * are reused on later shows.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class NGUIGamePlayerBase : MonoBehaviour, ISkillGamePlayer
{
    [SerializeField]
    protected ModelThumbnailView m_Avatar;
    [SerializeField]
    protected UILabel m_NameLabel;
    [SerializeField]
    protected UILabel m_ChipsLabel;
    [SerializeField]
    protected CasinoUI2DSprite m_avatarFrame;
    [SerializeField]
    protected CasinoUI2DSprite m_avatarBackground;
    [SerializeField]
    protected CasinoUI2DSprite m_divisionIcon;
    
    [SerializeField]
    protected Transform m_skillTrans;
   
    [SerializeField]
    private Transform m_chipIconTrans;
    [SerializeField]
    private GameObject m_activeObject;
    [SerializeField]
    private GameObject m_emptyImage;
    [SerializeField]
    private GameObject m_appearEffectPrefab;
    /// <summary>
    /// Built on first ShowAppearEffect and destroyed by SetEmpty.
    /// </summary>
    private GameObject m_appearEffect;
    [SerializeField]
    private GameObject m_charaMask;

    /// <summary>
    /// Always holds the final chip value; the label can lag behind it while a count-up animation
    /// runs.
    /// </summary>
    protected long m_currentChips;
    protected OnlinePlayer m_OnlinePlayer;
    [SerializeField]
    private GameObject m_LoadingPrefab;
    private GameObject m_Loading;
    private GameObject m_activeSkill;
    private GameObject m_deactiveSkill;
    private Transform m_thumbnailTrans;
    /// <summary>
    /// Set by SetUiCamera and updated by ShowDifferentCamera, which needs it as the starting
    /// camera.
    /// </summary>
    private Camera m_currentCamera;

    public Vector3 cachedLocalPosition
    {
        get;
        private set;
    }

    public Camera UiCamera
    {
        get
        {
            if (m_Avatar != null)
            {
                return m_Avatar.UiCamera;
            }

            return null;
        }
    }

    public OnlinePlayer OnlinePlayer
    {
        get
        {
            return this.m_OnlinePlayer;
        }
    }

    public ModelThumbnailView avatar
    {
        get
        {
            return this.m_Avatar;
        }
    }

    public long Chip
    {
        get
        {
            return m_currentChips;
        }
    }

    public Transform chipIconTrans
    {
        get
        {
            return this.m_chipIconTrans;
        }
    }

    public Transform SkillTrans
    {
        get { return m_skillTrans; }
    }

    /// <summary>
    /// Falls back to this object's own transform and caches it on first access.
    /// </summary>
    public Transform ThumbnailTrans
    {
        get
        {
            if (m_thumbnailTrans == null)
            {
                m_thumbnailTrans = transform;
            }
            return m_thumbnailTrans;
        }
    }

    protected virtual void Awake()
    {
        this.SetEmpty();
    }

    protected virtual void Start()
    {
        // Captured once in Start, after layout has placed the seat.
        this.cachedLocalPosition = base.transform.localPosition;
    }

    public bool IsEmpty()
    {
        // A seat counts as empty when it has no player or the player's number is 0.
        return this.OnlinePlayer == null || this.OnlinePlayer.number == 0;
    }

    public void SetUiCamera(Camera camera)
    {
        this.m_currentCamera = camera;
        this.m_Avatar.SetUiCamera(camera);
    }

    /// <summary>
    /// With noSetChip true the current chip value and label are kept, and only name, avatar and
    /// league visuals are refreshed.
    /// </summary>
    public virtual void SetPlayer(OnlinePlayer onlinePlayer, bool noSetChip = false)
    {
        base.gameObject.SetActive(true);
        if (this.m_activeObject != null)
        {
            m_activeObject.SetActive(true);
        }
        this.m_NameLabel.text = onlinePlayer.name;
        if (!noSetChip)
        {
            this.m_currentChips = onlinePlayer.Chip;
            this.SetChip(onlinePlayer.Chip);
        }

        // OnlinePlayer still holds the previous player here because m_OnlinePlayer is only
        // assigned at the end, so the avatar is rebuilt only when the id is valid and differs.
        // Moving that assignment earlier would compare the player with itself and skip every
        // reload.
        if (CharaModelView.IsValidCharaId(onlinePlayer.AvatarId) && (OnlinePlayer == null || OnlinePlayer.AvatarId != onlinePlayer.AvatarId))
        {
            ShowLoadingEffect();
            // When the avatar has been recreated the loading effect is destroyed and the appear
            // effect takes its place.
            m_Avatar.ReCreate(onlinePlayer.AvatarId, () =>
            {
                if (m_Loading != null)
                {
                    Destroy(m_Loading);
                }
                ShowAppearEffect();
            });
        }
        SetLeagueBackground(onlinePlayer.rank1);
        if (m_avatarFrame != null)
        {
            Util.LoadAvatarFrame(onlinePlayer.rank1, (sprite) =>
            {
                if (this != null)
                {
                    m_avatarFrame.sprite2D = sprite;
                }
            });
        }

        if (m_divisionIcon != null)
        {
            // チュートリアル完了までは自分のリーグは表示しない
            if (onlinePlayer.UserId != Singleton<ServerDataManager>.I.user.id || Singleton<ServerDataManager>.I.ExistUserTutorial((int)TutorialServerDataWrapper.TutorialType.inaugural_league))
            {
                Util.LoadLeagueFont(onlinePlayer.rank1, (sprite) =>
                {
                    if (this != null)
                    {
                        m_divisionIcon.gameObject.SetActive(true);
                        m_divisionIcon.sprite2D = sprite;
                        // The icon widget is sized to the sprite's bounds, truncated to whole
                        // units.
                        m_divisionIcon.SetDimensions((int)sprite.bounds.size.x, (int)sprite.bounds.size.y);
                    }
                });
            }
            else
            {
                m_divisionIcon.gameObject.SetActive(false);
            }
        }
        if (this.m_emptyImage != null)
        {
            this.m_emptyImage.SetActive(false);
        }
        EnableCharaMask(false);

        this.m_OnlinePlayer = onlinePlayer;
    }

    /// <summary>
    /// Created once and parented to the avatar; if no UIPanel is found above this seat nothing is
    /// created or shown. The depth target is the division icon's depth plus 10, or 0 without an
    /// icon.
    /// </summary>
    public void ShowAppearEffect()
    {
        if (m_appearEffect == null)
        {
            var panel = UIPanel.Find(transform);
            if (panel != null)
            {
                m_appearEffect = Instantiate(m_appearEffectPrefab) as GameObject;
                m_appearEffect.transform.Initialize(m_Avatar.transform);
                var helper = m_appearEffect.GetOrAddComponent<SyncNGUIDepthHelper>();
                helper.SetTarget(panel, m_divisionIcon != null ? m_divisionIcon.depth + 10 : 0);
                m_appearEffect.GetOrAddComponent<ParticleScaleHelper>();
            }
        }

        if (m_appearEffect != null)
        {
            m_appearEffect.SetActive(true);
        }
    }

    /// <summary>
    /// Same lazy creation as the appear effect, scaled to 0.8 of the prefab size.
    /// </summary>
    public void ShowLoadingEffect()
    {
        if (m_Loading == null)
        {
            var panel = UIPanel.Find(transform);
            if (panel != null)
            {
                m_Loading = Instantiate(m_LoadingPrefab) as GameObject;
                m_Loading.transform.Initialize(m_Avatar.transform);
                m_Loading.transform.localScale *= 0.8f;
                var helper = m_Loading.GetOrAddComponent<SyncNGUIDepthHelper>();
                helper.SetTarget(panel, m_divisionIcon != null ? m_divisionIcon.depth + 10 : 0);
            }
        }

        if (m_Loading != null)
        {
            m_Loading.SetActive(true);
        }
    }

    /// <summary>
    /// The asset name carries the skill's rarity, but the effect is only built on the first call,
    /// so later calls reuse it whatever rarity they pass. Nothing is created when either
    /// m_skillTrans or a parent UIPanel is missing.
    /// </summary>
    public void ShowActiveSkillEffect(CasinoSkill casinoSkill)
    {
        if (m_activeSkill == null)
        {
            var panel = UIPanel.Find(transform);
            if (m_skillTrans != null && panel != null)
            {
                var skillEffect = Singleton<AssetBundleManager>.I.Get<GameObject>(AssetBundleLabel.Effects__LimitedCasinoSkill__InGame, "skill_icon_active_" + casinoSkill.rarity);
                m_activeSkill = Util.GetInstantiateGameObject(skillEffect);
                Util.RefreshShader(m_activeSkill);
                m_activeSkill.transform.Initialize(SkillTrans);
                m_activeSkill.transform.localScale *= 0.8f;
                var helper = m_activeSkill.GetOrAddComponent<SyncNGUIDepthHelper>();
                helper.SetTarget(panel, m_divisionIcon != null ? m_divisionIcon.depth + 10 : 0);
            }
        }

        if (m_activeSkill != null)
        {
            m_activeSkill.SetActive(true);
        }
    }

    public void HideActiveSkillEffect()
    {
        if (m_activeSkill != null)
        {
            m_activeSkill.SetActive(false);
        }
    }

    /// <summary>
    /// Same lazy pattern as the active skill effect with a single fixed asset.
    /// </summary>
    public void ShowDeactiveSkillEffect()
    {
        if (m_deactiveSkill == null)
        {
            var panel = UIPanel.Find(transform);
            if (m_skillTrans != null && panel != null)
            {
                var skillEffect = Singleton<AssetBundleManager>.I.Get<GameObject>(AssetBundleLabel.Effects__LimitedCasinoSkill__InGame, "skill_icon_deactive");
                m_deactiveSkill = Util.GetInstantiateGameObject(skillEffect);
                Util.RefreshShader(m_deactiveSkill);
                m_deactiveSkill.transform.Initialize(SkillTrans);
                m_deactiveSkill.transform.localScale *= 0.8f;
                var helper = m_deactiveSkill.GetOrAddComponent<SyncNGUIDepthHelper>();
                helper.SetTarget(panel, m_divisionIcon != null ? m_divisionIcon.depth + 10 : 0);
            }
        }

        if (m_deactiveSkill != null)
        {
            m_deactiveSkill.SetActive(true);
        }
    }

    public void HideDeactiveSkillEffect()
    {
        if (m_deactiveSkill != null)
        {
            m_deactiveSkill.SetActive(false);
        }
    }

    protected virtual void SetLeagueBackground(string leagueRank)
    {
        if (this.m_avatarBackground != null)
        {
            Util.LoadAvatarBg(leagueRank, (sprite) =>
            {
                if (this != null)
                {
                    this.m_avatarBackground.sprite2D = sprite;
                }
            });
        }
    }

    /// <summary>
    /// Destroys the avatar and the appear and skill effects, but only hides the loading effect so
    /// it can be reused. League background and frame fall back to rank "G".
    /// </summary>
    public virtual void SetEmpty()
    {
        this.SetChip(0);
        this.m_NameLabel.text = string.Empty;
        if (m_Avatar != null)
        {
            m_Avatar.Destroy();
        }
        if (m_divisionIcon != null)
        {
            m_divisionIcon.gameObject.SetActive(false);
        }
        if (m_appearEffect != null)
        {
            Destroy(m_appearEffect);
        }

        if (m_activeSkill != null)
        {
            Destroy(m_activeSkill);
        }

        if (m_deactiveSkill != null)
        {
            Destroy(m_deactiveSkill);
        }

        if (m_Loading != null)
        {
            m_Loading.SetActive(false);
        }

        if (this.m_emptyImage != null)
        {
            this.m_emptyImage.SetActive(true);
        }

        if (this.m_activeObject != null)
        {
            m_activeObject.SetActive(false);
        }

        SetLeagueBackground("G");
        if (m_avatarFrame != null)
        {
            Util.LoadAvatarFrame("G", (sprite) =>
            {
                if (this != null)
                {
                    m_avatarFrame.sprite2D = sprite;
                }
            });
        }

        EnableCharaMask(false);
        // Clearing the player makes the next SetPlayer reload the avatar whatever its id.
        m_OnlinePlayer = null;
    }

    public void SetChipText(string value)
    {
        if (m_ChipsLabel != null)
        {
            m_ChipsLabel.text = value;
        }
    }

    public void SetChipValue(long value)
    {
        if (m_ChipsLabel != null)
        {
            m_ChipsLabel.text = Util.FormatNumber(value);
        }
    }

    /// <summary>
    /// Updates the stored value and the label at once, with no animation.
    /// </summary>
    public virtual void SetChip(long chip)
    {
        m_currentChips = chip;
        SetChipValue(m_currentChips);
    }

    /// <summary>
    /// The stored value jumps to its final value before any animation: adding 500 to 1000 over 1
    /// second makes Chip return 1500 immediately while the label counts from 1000 to 1500.
    /// Callbacks skip the label when this seat is destroyed or inactive.
    /// </summary>
    public virtual void AddChip(long amount, float duration = 0)
    {
        var current = Chip;
        var dest = Chip + amount;
        m_currentChips = dest;
        if (duration <= 0)
        {
            SetChipValue(dest);
        }
        else
        {
            Util.CountUpNumber(gameObject, current, dest, duration, (value) =>
            {
                if (this != null && gameObject.activeSelf)
                {
                    SetChipValue(value);
                }
            }, () =>
            {
                if (this != null && gameObject.activeSelf)
                {
                    SetChipValue(dest);
                }
            });
        }
    }

    /// <summary>
    /// Refuses with false and changes nothing when the player holds fewer chips than asked: Chip
    /// 300 and amount 500 returns false, while an equal amount succeeds and leaves 0.
    /// </summary>
    public virtual bool ReduceChip(long amount, float duration = 0)
    {
        if (Chip < amount)
        {
            return false;
        }
        var current = Chip;
        var dest = Chip - amount;
        m_currentChips = dest;
        if (duration <= 0)
        {
            SetChipValue(dest);
        }
        else
        {
            Util.CountUpNumber(gameObject, current, dest, duration, (value) =>
            {
                SetChipValue(value);
            }, () =>
            {
                SetChipValue(dest);
            });
        }
        return true;
    }

    public Camera currentCamera
    {
        get
        {
            return m_currentCamera;
        }
    }

    public void ShowDifferentCamera(Camera dest)
    {
        // Moves this seat's transform between the two cameras through Util.CameraToCamera, then
        // records dest as the current camera.
        Util.CameraToCamera(transform, m_currentCamera, dest);
        m_currentCamera = dest;
    }

    public void EnableCharaMask(bool enable)
    {
        if (m_charaMask != null)
        {
            m_charaMask.gameObject.SetActive(enable);
        }
    }
    
    /// <summary>
    /// Drops the prefab references once the seat is destroyed.
    /// </summary>
    protected virtual void OnDestroy()
    {
        m_LoadingPrefab = null;
        m_appearEffectPrefab = null;
    }
}

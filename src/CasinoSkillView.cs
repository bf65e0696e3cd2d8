/*
 * Fills a skill card from a CasinoSkill and initialises the nested Option each time a skill is
 * set. The icon, name, game types, chip limit and description each go to their widget only when
 * that widget is assigned. Option owns two things: an extra icon, created once from an asset
 * bundle under a UI anchor, and a pair of objects that SetMask switches to show a masked or
 * unmasked state. SetMask does not depend on a skill having been set.
 */
using UnityEngine;

public class CasinoSkillView : MonoBehaviour
{
    protected CasinoSkill m_casinoSkill;

    [SerializeField]
    protected CasinoUI2DSprite m_iconSprite;
    [SerializeField]
    protected UILabel m_nameLabel;
    [SerializeField]
    protected UILabel m_gameTypeLabel;
    [SerializeField]
    protected UILabel m_limitLabel;
    [SerializeField]
    protected UILabel m_descLabel;

    [SerializeField]
    protected Option m_option = new Option();


    public CasinoSkill CasinoSkill { get { return m_casinoSkill; } }

    public bool HasCasinoSkill { get { return !(m_casinoSkill == null); } }

    /// <summary>
    /// A null skill returns at once and leaves the previous skill and widget texts in place, so
    /// HasCasinoSkill stays false until a non-null skill arrives.
    /// </summary>
    public virtual void SetCasinoSkill(CasinoSkill casinoSkill)
    {
        if (casinoSkill == null)
        {
            return;
        }

        m_casinoSkill = casinoSkill;

        if (m_iconSprite != null && casinoSkill != null)
        {
            m_iconSprite.SetAssetName(casinoSkill.GetSkillIconName(), false);
        }

        if (m_nameLabel != null)
        {
            m_nameLabel.text = casinoSkill.name;
        }

        if (m_gameTypeLabel != null)
        {
            // The label is cleared first so that repeated calls don't pile up text. Each game type
            // id maps to a localized key, and the results are joined with no separator: types {1,
            // 3} give the text for ONLINE_GAME_TYPE_1 followed by the text for ONLINE_GAME_TYPE_3.
            m_gameTypeLabel.text = string.Empty;
            foreach (int gameType in casinoSkill.gameTypes)
            {
                m_gameTypeLabel.text += Util.GetString("ONLINE_GAME_TYPE_" + gameType);
            }
        }

        if (m_limitLabel != null)
        {
            m_limitLabel.text = casinoSkill.limit.ToString() + "チップ";
        }

        if (m_descLabel != null)
        {
            m_descLabel.text = casinoSkill.description;
        }

        if (m_option != null)
        {
            // Init runs on every SetCasinoSkill call, but it creates the icon only the first time
            // its conditions are met.
            m_option.Init();
        }
    }

    public void SetMask(bool isMask) 
    {
        if (m_option != null)
        {
            m_option.SetMask(isMask);
        }
    }


    [System.Serializable]
    protected class Option
    {
        [SerializeField]
        protected Transform m_assetIconTrans;
        /// <summary>
        /// This field is not serialized. It caches the spawned icon so that Init does not
        /// instantiate it again.
        /// </summary>
        private GameObject m_assetIcon;
        [SerializeField]
        protected string m_iconAssetLabel;
        [SerializeField]
        protected string m_iconAssetName;

        [SerializeField]
        protected GameObject m_maskObject;
        [SerializeField]
        protected GameObject m_unmaskObject;


        public void Init()
        {
            if (m_assetIcon == null && m_assetIconTrans != null && m_iconAssetLabel != null && m_iconAssetName != null)
            {
                // Without an enclosing UIPanel, nothing is created and m_assetIcon stays null, so
                // the next Init call tries again.
                UIPanel panel = UIPanel.Find(m_assetIconTrans);
                if (m_assetIconTrans != null && panel != null)
                {                    
                    GameObject _iconPrefab = Singleton<AssetBundleManager>.I.Get<GameObject>(m_iconAssetLabel, m_iconAssetName);
                    m_assetIcon = Util.GetInstantiateGameObject(_iconPrefab);
                    Util.RefreshShader(m_assetIcon);    // シェーダーがレンダリングキュー順にならない事象が発生したため再割当

                    // The spawned icon is parented to the anchor and gets a particle scale helper.
                    // Its depth is tied to the found panel before it is shown.
                    m_assetIcon.transform.Initialize(m_assetIconTrans);
                    ParticleScaleHelper particleScaleHelper = m_assetIcon.GetOrAddComponent<ParticleScaleHelper>();
                    SyncNGUIDepthHelper syncNGUIDepthHelper = m_assetIcon.GetOrAddComponent<SyncNGUIDepthHelper>();
                    syncNGUIDepthHelper.SetTarget(panel, 0);
                    m_assetIcon.SetActive(true);
                }
            }
        }

        /// <summary>
        /// The two objects are always set to opposite states, and either one may be left
        /// unassigned.
        /// </summary>
        public void SetMask(bool isMasked)
        {
            if (m_maskObject != null)
            {
                m_maskObject.SetActive(isMasked);
            }
            
            if (m_unmaskObject != null)
            {
                m_unmaskObject.SetActive(!isMasked);
            }
        }
    }
}

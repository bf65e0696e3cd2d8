/*
 * Restyles a settings popup's option indicators by toggling check marks and swapping sprites on
 * toggle images. Init sets the starting state: each check group shows its last mark, each on/off
 * group's first image gets the active "on" sprite, and the casino/resort group's first image gets
 * the active casino sprite. Each control method restyles one group when a choice is made. The
 * chosen entry gets the active sprite of the picked side, and the other entries get the inactive
 * sprite of the opposite side.
 */
using UnityEngine;

public class SettingPopup : MonoBehaviour {

    //! 시제품 디버깅 버튼
    [SerializeField]
    private GameObject m_debugBtn;

    /// <summary>
    /// One group of check marks; checkboxControlle leaves only the mark at its index visible.
    /// </summary>
    [System.Serializable]
    class CheckBtnList
    {
        [SerializeField]
        public Transform[] m_transCheckMark;
    }

    [System.Serializable]
    class OnOffBtnList
    {
        [SerializeField]
        public UI2DSprite[] m_transOnOffMark;
    }

    [SerializeField]
    CheckBtnList[] m_checkBtnList;

    [SerializeField]
    OnOffBtnList[] m_onOffBtnList;

    [SerializeField]
    OnOffBtnList m_casinoResortBtnList;

    [SerializeField]
    public Sprite m_onActive;

    [SerializeField]
    public Sprite m_onNoActive;

    [SerializeField]
    public Sprite m_offActive;

    [SerializeField]
    public Sprite m_offNoActive;

    [SerializeField]
    public Sprite m_casinoActive;

    [SerializeField]
    public Sprite m_casinoNoActive;

    [SerializeField]
    public Sprite m_resortActive;

    [SerializeField]
    public Sprite m_resortNoActive;



/// <summary>
/// Needs every group to have at least one entry, or the index 0 or Length - 1 lookups throw; only
/// element 0 of each on/off group is restyled here.
/// </summary>
public void Init()
    {
        for (int i = 0; i < m_checkBtnList.Length; ++i)
        {
            m_checkBtnList[i].m_transCheckMark[m_checkBtnList[i].m_transCheckMark.Length - 1].gameObject.SetActive(true);
        }

        for (int i = 0; i < m_onOffBtnList.Length; ++i)
        {
            m_onOffBtnList[i].m_transOnOffMark[0].sprite2D = m_onActive; 
        }

        m_casinoResortBtnList.m_transOnOffMark[0].sprite2D = m_casinoActive;
    }

    public void Show()
    {
        if (m_debugBtn != null)
            m_debugBtn.SetActive(true);
    }

    /// <summary>
    /// For type 0 and index 2, every non-null mark in group 0 is hidden and then the third is
    /// shown, so that mark must be non-null and in range.
    /// </summary>
    public void checkboxControlle(int type , int index)
    {
        for (int i = 0; i < m_checkBtnList[type].m_transCheckMark.Length; ++i)
        {
            if (m_checkBtnList[type].m_transCheckMark[i] != null)
                m_checkBtnList[type].m_transCheckMark[i].gameObject.SetActive(false);
        }

        m_checkBtnList[type].m_transCheckMark[index].gameObject.SetActive(true);
    }

    /// <summary>
    /// With three images and index 1, image 1 gets m_onActive and images 0 and 2 get m_offNoActive;
    /// null images keep their sprite.
    /// </summary>
    public void onControlle(int type , int index)
    {
        for (int i = 0; i < m_onOffBtnList[type].m_transOnOffMark.Length; ++i)
        {
            if (m_onOffBtnList[type].m_transOnOffMark[i] != null)
            {
                if (i == index)
                    m_onOffBtnList[type].m_transOnOffMark[i].sprite2D = m_onActive;
                else
                    m_onOffBtnList[type].m_transOnOffMark[i].sprite2D = m_offNoActive;
            }
        }
    }

    /// <summary>
    /// Mirrors onControlle: the chosen image gets m_offActive and the rest get m_onNoActive.
    /// </summary>
    public void offControlle(int type, int index)
    {
        for (int i = 0; i < m_onOffBtnList[type].m_transOnOffMark.Length; ++i)
        {
            if (m_onOffBtnList[type].m_transOnOffMark[i] != null)
            {
                if (i == index)
                    m_onOffBtnList[type].m_transOnOffMark[i].sprite2D = m_offActive;
                else
                    m_onOffBtnList[type].m_transOnOffMark[i].sprite2D = m_onNoActive;
            }
        }
    }

    /// <summary>
    /// The chosen image gets m_casinoActive and every other non-null image gets m_resortNoActive.
    /// </summary>
    public void casinoControlle(int index)
    {
        for (int i = 0; i < m_casinoResortBtnList.m_transOnOffMark.Length; ++i)
        {
            if (m_casinoResortBtnList.m_transOnOffMark[i] != null)
            {
                if (i == index)
                    m_casinoResortBtnList.m_transOnOffMark[i].sprite2D = m_casinoActive;
                else
                    m_casinoResortBtnList.m_transOnOffMark[i].sprite2D = m_resortNoActive;
            }
        }
    }

    /// <summary>
    /// The chosen image gets m_resortActive and every other non-null image gets m_casinoNoActive.
    /// </summary>
    public void resortControlle(int index)
    {
        for (int i = 0; i < m_casinoResortBtnList.m_transOnOffMark.Length; ++i)
        {
            if (m_casinoResortBtnList.m_transOnOffMark[i] != null)
            {
                if (i == index)
                    m_casinoResortBtnList.m_transOnOffMark[i].sprite2D = m_resortActive;
                else
                    m_casinoResortBtnList.m_transOnOffMark[i].sprite2D = m_casinoNoActive;
            }
        }
    }
}

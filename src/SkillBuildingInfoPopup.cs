/*
 * Extends the building info popup with a casino skill section. Open runs the base Open first and
 * stops if it fails; otherwise it fills the building data and then the skill's term, description
 * and icon.
 */
using UnityEngine;

public class SkillBuildingInfoPopup : BuildingInfoPopup 
{
    [SerializeField]
    protected UILabel          m_termLabel;

    [SerializeField]
    protected UILabel          m_descLabel;

    [SerializeField]
    protected CasinoUI2DSprite m_skillIcon;

    public override bool Open() 
    {
        if (!base.Open())
        {
            return false;
        }

        SetBuildingData();
        SetSkillData();

        return true;
    }

    protected void SetSkillData()
    {
        // The skill is found through the avatar given by the building's maxLevelAvatarId. If no
        // skill matches, the labels keep their previous content.
        Avatar avatar = Singleton<ServerDataManager>.I.GetAvatar(m_info.building.maxLevelAvatarId);
        CasinoSkill casinoSkill = Singleton<ServerDataManager>.I.GetCasinoSkill(avatar.casinoSkillId);
        if (casinoSkill == null)
        {
            return;
        }

        if (m_termLabel != null && m_termLabel != null)
        {
            if(casinoSkill.IsValid){
                // A valid skill shows its start and end dates formatted as "MM/dd(ddd)" in ja-JP
                // culture and joined by '〜'. An invalid skill shows the term-ended string.
                System.Globalization.CultureInfo jpCulture = new System.Globalization.CultureInfo("ja-JP");
                m_termLabel.text = string.Format("{0}〜{1}", casinoSkill.validatedAt.ToString("MM/dd(ddd)", jpCulture), casinoSkill.expiredAt.ToString("MM/dd(ddd)", jpCulture));
            }else{
                m_termLabel.text = Util.GetString("EVENT_SKILL_TERM_END");
            }
        }

        if(m_descLabel != null){
            m_descLabel.text = casinoSkill.description;
        }

        if (m_skillIcon != null)
        {
            string iconName = casinoSkill.GetSkillIconName();
			m_skillIcon.SetAssetName(iconName);
        }
    }
}

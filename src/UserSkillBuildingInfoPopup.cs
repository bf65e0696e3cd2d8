/*
 * Adds a casino skill's term, description and icon to the building info popup, using the skill of
 * the avatar tied to the building's max level.
 */
using UnityEngine;
using System.Globalization;

public class UserSkillBuildingInfoPopup : UserBuildingInfoPopup {

	[SerializeField]
	protected UILabel m_termLabel;
	[SerializeField]
	protected UILabel m_descLabel;
	[SerializeField]
	protected CasinoUI2DSprite m_skillIcon;

	public override void SetUserBuilding(UserBuilding userBuilding) {
		base.SetUserBuilding(userBuilding);

		Avatar avatar = Singleton<ServerDataManager>.I.GetAvatar(userBuilding.building.maxLevelAvatarId);
		CasinoSkill skill = Singleton<ServerDataManager>.I.GetCasinoSkill(avatar.casinoSkillId);

		// Without a skill, the popup keeps only what the base class set.
		if (skill == null)
			return;

		if (m_termLabel != null && m_termLabel != null) {
			if (skill.IsValid) {
				// Japanese culture makes ddd print the weekday as a Japanese abbreviation in the
				// term range.
				CultureInfo ci = new CultureInfo("ja-JP");
				m_termLabel.text = string.Format("{0}〜{1}", skill.validatedAt.ToString("MM/dd(ddd)", ci), skill.expiredAt.ToString("MM/dd(ddd)", ci));
			} else {
				m_termLabel.text = Util.GetString("EVENT_SKILL_TERM_END");
			}
		}

		if (m_descLabel != null) {
			m_descLabel.text = skill.description;
		}

		if (m_skillIcon != null) {
			m_skillIcon.SetAssetName(skill.GetSkillIconName());
		}
	}
}

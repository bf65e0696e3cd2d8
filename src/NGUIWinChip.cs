/*
 * Shows a won chip amount as formatted text, with two side icons showing the same skill icon only
 * when a valid skill is given and hidden otherwise.
 */
using UnityEngine;

public class NGUIWinChip : MonoBehaviour {
	[SerializeField] private UILabel m_text;
	
	[SerializeField] private CasinoUI2DSprite m_skillIconL;
	[SerializeField] private CasinoUI2DSprite m_skillIconR;

	public void SetWinChip( long winChip, CasinoSkill casinoSkill )
	{
		m_text.text = Util.FormatNumber(winChip);

		if ( casinoSkill != null && casinoSkill.IsValid ) {
			m_skillIconL.SetAssetName( casinoSkill.GetSkillIconName() , false );
			m_skillIconR.SetAssetName( casinoSkill.GetSkillIconName() , false );
			m_skillIconL.gameObject.SetActive( true );
			m_skillIconR.gameObject.SetActive( true );
		} else {
			m_skillIconL.gameObject.SetActive( false );
			m_skillIconR.gameObject.SetActive( false );
		}
	}
}

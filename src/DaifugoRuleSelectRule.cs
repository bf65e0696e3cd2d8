/*
 * One rule tile. SetRule loads the text sprite for a rule, and SetActive hides the cover sprite
 * for rules in play and shows it otherwise.
 */
using UnityEngine;

public class DaifugoRuleSelectRule : MonoBehaviour
{
	private DaifugoRule m_rule;

	[SerializeField]
	private UI2DSprite m_ruleText;
	[SerializeField]
	private UI2DSprite m_coverSprite;
	

	public DaifugoRule rule { get { return m_rule; } }


	public void SetRule(DaifugoRule rule) 
	{
		m_rule = rule;
		// The sprite name is built from the rule's integer value, so rule 3 loads "rule_moji_3".
		// The bundle must already be loaded when this runs.
		m_ruleText.sprite2D = Singleton<AssetBundleManager>.I.Get<Sprite> (AssetBundleLabel.Sprites__OnlineCasino__DaifugoRuleSelect, "rule_moji_" + (int)rule);
        m_ruleText.MakePixelPerfect();
    }

	public void SetActive(bool isActive) 
	{
		if (isActive)
		{
			m_coverSprite.enabled = false;
		}
		else 
		{
			m_coverSprite.enabled = true;
		}
	}
}

/*
 * Renders one online game as a room card. It sets the card's button name, numbered title sprite
 * and background colour, plus a row of eight rule tiles in which the rules the game does not use
 * are covered.
 */
using UnityEngine;
using System.Collections.Generic;

public class DaifugoRuleSelectRoom : MonoBehaviour
{
	[SerializeField]
	private Button m_button;
	[SerializeField]
	private CasinoUI2DSprite m_name;
	[SerializeField]
	private CasinoUI2DSprite m_bg;
	[SerializeField]
	private DaifugoRuleSelectRule m_ruleOriginal;
	[SerializeField]
	private UIGrid m_ruleGrid;
	

	private List<DaifugoRuleSelectRule> m_objRules = new List<DaifugoRuleSelectRule>();


	public void SetOnlineGame(int index, OnlineGame onlineGame)
	{
		// The "BtnPlayGame_<id>" name is split on '_' by DaifugoRuleSelectView.HandleTouchEvent to
		// find the game to start.
		m_button.SetBtnName ("BtnPlayGame_" + onlineGame.id);
		m_name.SetAssetName ("rule_select" + (index + 1));
		m_bg.color = Util.ConvertToColor(onlineGame.parameters ["bgColor"] as string);

		string rulesStr = onlineGame.parameters ["rules"] as string;
		HashSet<DaifugoRule> rules = new HashSet<DaifugoRule> ();
		// The rules parameter is a '_'-separated list of integer rule ids: "2_5" yields rules 2
		// and 5. A non-numeric part makes int.Parse throw.
		foreach (string ruleStr in rulesStr.Split('_'))
			rules.Add ((DaifugoRule)int.Parse (ruleStr));
			
		// Tiles are built only on the first call. The template itself becomes tile 0 and takes the
		// first rule, and clones under the grid take the other seven. Later calls only cover or
		// uncover the existing tiles.
		if (m_objRules.Count <= 0) {
			DaifugoRule[] rule_ls = new DaifugoRule[] {
				DaifugoRule.Kakumei,
				DaifugoRule.KinshiAgari,
				DaifugoRule.HachiGiri,
				DaifugoRule.ElevenBack,
				DaifugoRule.LockSuit,
				DaifugoRule.LockNumber,
				DaifugoRule.SpadeThree,
				DaifugoRule.MiyakoOchi
			};

			m_objRules.Add (m_ruleOriginal);
			for (int i = 0; i < rule_ls.Length; ++i) {
				if (i >= m_objRules.Count) {
					var obj = Util.GetInstantiateObject<DaifugoRuleSelectRule> (m_ruleOriginal, m_ruleGrid.transform);
					m_objRules.Add (obj);
				}
					m_objRules [i].SetRule (rule_ls [i]);
			}
		}
		foreach (DaifugoRuleSelectRule rule in m_objRules)
			rule.SetActive (rules.Contains (rule.rule));
		m_ruleGrid.repositionNow = true;
	}
	
}

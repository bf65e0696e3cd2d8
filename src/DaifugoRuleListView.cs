using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// List of every daifugo rule at the table, the ones in play lit and the others greyed out.
/// </summary>
public class DaifugoRuleListView : MonoBehaviour
{
	[SerializeField]
	private DaifugoRuleSelectRule m_ruleOriginal;

	[SerializeField]
	private UIGrid m_ruleGrid;

	private List<DaifugoRuleSelectRule> m_rules = new List<DaifugoRuleSelectRule>();

	private bool m_isOpen = false;

	public bool isOpen { get { return m_isOpen; } }

	public void Init()
	{
		// The original row in the scene is reused for the first rule.
		m_rules.Add(m_ruleOriginal);
		foreach (DaifugoRule rule in Enum.GetValues(typeof(DaifugoRule)))
		{
			if (m_rules.Count <= (int)rule - 1)
			{
				m_rules.Add(Util.GetInstantiateObject(m_ruleOriginal, m_ruleGrid.transform, null));
			}
			m_rules[(int)rule - 1].SetRule(rule);
		}
		m_ruleGrid.Reposition();
		Hide();
	}

	public void ActivateRules(List<DaifugoRule> activeRules)
	{
		foreach (var rule in m_rules)
		{
			rule.SetActive(activeRules.Contains(rule.rule));
		}
	}

	public void Show()
	{
		m_isOpen = true;
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		m_isOpen = false;
		gameObject.SetActive(false);
	}
}

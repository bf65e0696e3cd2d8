using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Score balloon beside a blackjack hand: every possible total, a soft hand as "7/17".
/// </summary>
public class BlackjackScoreView : MonoBehaviour
{
	public enum Type
	{
		Player,
		Dealer,
	}

	[SerializeField]
	private UILabel m_scoreLabel;

	[SerializeField]
	private GameObject m_playerBackground;

	[SerializeField]
	private GameObject m_dealerBackground;

	public void Init(Type type)
	{
		m_playerBackground.SetActive(type == Type.Player);
		m_dealerBackground.SetActive(type == Type.Dealer);
		m_scoreLabel.text = string.Empty;
	}

	public void SetScores(List<int> scores)
	{
		m_scoreLabel.text = string.Join("/", scores);
	}
}

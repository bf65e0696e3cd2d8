using System;
using System.Collections.Generic;

/// <summary>
/// A blackjack seat's round: the chips bet and the scores of the hand, as the server sends them.
/// </summary>
[Serializable]
public class BlackjackPlayer : IComparable<BlackjackPlayer>
{
	public long bet;

	/// <summary>The hand's possible totals, lowest first; a soft hand has two.</summary>
	public List<int> scores = new List<int>();

	public void Clear()
	{
		bet = 0;
		scores.Clear();
	}

	/// <summary>Best total that does not bust, or the lowest total when all of them do.</summary>
	private int BestScore
	{
		get
		{
			int best = 0;
			foreach (int score in scores)
			{
				if (score <= 21 && best < score)
				{
					best = score;
				}
			}
			return (best == 0 && 0 < scores.Count) ? scores[0] : best;
		}
	}

	/// <summary>Higher hands come first.</summary>
	public int CompareTo(BlackjackPlayer other)
	{
		return other.BestScore.CompareTo(BestScore);
	}
}

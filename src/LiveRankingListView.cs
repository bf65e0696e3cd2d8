using UnityEngine;
using System.Collections.Generic;

public class LiveRankingListView : GameRankingListViewBase
{
	// 賞金
	[SerializeField]
	private UILabel m_totalRewardLabel;
	private long m_showTotalPayChips;

	public override void Reset()
	{
		base.Reset();

		m_showTotalPayChips = 0;
		m_totalRewardLabel.text = Util.GetString("LIVE_RANKING_BLANK");
	}

	public override void UpdateView(Dictionary<string, object> response, List<RankingPlayerModelBase> models, bool isSlideIn = true)
	{
		base.UpdateView(response, models, isSlideIn);

		// Zero, negative or missing totals show the blank text instead of a number.
		long payChips = Util.ParseInt(response, "totalPayChips", 0);
		if (payChips <= 0)
		{
			m_showTotalPayChips = 0;
			m_totalRewardLabel.text = Util.GetString("LIVE_RANKING_BLANK");
		}
		else
		{
			// The count starts from the last value shown and is skipped when the total has not
			// changed; the stored value follows the count and is cleared when the label is blanked.
			if (m_showTotalPayChips != payChips)
			{
				Util.CountUpNumber(m_totalRewardLabel.gameObject,
					m_showTotalPayChips,
					payChips,
					duration: 1.0f,
					onUpdate: (long value) =>
					{
						m_showTotalPayChips = value;
						m_totalRewardLabel.text = Util.FormatNumber(value);
					});
			}
		}
	}
}

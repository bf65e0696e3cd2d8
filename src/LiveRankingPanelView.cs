/*
 * Updates the live ranking panel from a lobby response after the base class has handled it. The
 * timer is set from time and eventInterval only when both keys exist, and the total prize label
 * shows the formatted totalPayChips or the blank text. Clear resets the prize label to the blank
 * text.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// リアルタイムランキングのpanel
/// </summary>
public class LiveRankingPanelView : RankingPanelViewBase
{
	/// <summary>
	/// 獲得賞金
	/// </summary>
	[SerializeField]
	private CasinoUILabel m_totalRewardLabel;

	/// <summary>
	/// 状態のクリア
	/// </summary>
	public override void Clear()
	{
		base.Clear();

		m_totalRewardLabel.text = Util.GetString("LIVE_RANKING_BLANK");
	}

	/// <summary>
	/// 表示の更新
	/// </summary>
	/// <param name="response">ロビから得たレスポンス</param>
	public override void UpdateView(Dictionary<string, object> response)
	{
		base.UpdateView(response);

		// 残り時間
		if (response.ContainsKey("time") && response.ContainsKey("eventInterval"))
		{
			SetTimer(Util.ParseInt(response, "time"), Util.ParseInt(response, "eventInterval"));
		}
		else
		{
			m_timerLabel.text = Util.GetString("LIVE_RANKING_TIME_BLANK");
		}

		// 獲得賞金
		if (response.ContainsKey("totalPayChips"))
		{
			m_totalRewardLabel.text = Util.FormatNumber(Util.ParseInt(response, "totalPayChips"));
		}
		else
		{
			m_totalRewardLabel.text = Util.GetString("LIVE_RANKING_BLANK");
		}
	}
}

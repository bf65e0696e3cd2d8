using UnityEngine;

/// <summary>
/// One row of the grand prix top ranking; the player's own row is framed.
/// </summary>
public class WinRankingViewItem : CasinoScrollViewItemBase<WinRankingViewItemModel>
{
	[SerializeField] private UILabel m_userNameLabel;
	[SerializeField] private UILabel m_rankingLabel;
	[SerializeField] private UILabel m_scoreLabel;
	[SerializeField] private GameObject m_myFrame;

	public override void Set(WinRankingViewItemModel model)
	{
		base.Set(model);
		m_userNameLabel.text = model.userName;
		m_rankingLabel.text = string.Format("{0}位", model.ranking);
		m_scoreLabel.text = Util.GetStringFormat("LIVE_RANKING_POINT_UNIT", model.score);
		m_myFrame.SetActive(Singleton<ServerDataManager>.I.user.id == model.userId);
	}
}

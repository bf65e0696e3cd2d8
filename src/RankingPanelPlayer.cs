/*
 * Draws one ranking panel entry on top of the shared base: it swaps the window and number
 * backgrounds for the logged-in user versus others, and for casino GP entries hides the
 * reward-chips group and shows points in place of the score.
 */
using UnityEngine;

public class RankingPanelPlayer : RankingPlayerBase
{
	#region unity func
	[SerializeField] private GameObject m_rewardChipsRoot = null;

	[SerializeField]
	private UI2DSprite m_Background;

	[SerializeField]
	private UI2DSprite m_RankingBackground;
	#endregion

	#region public voids
	public override void SetRankingPlayer(RankingPlayerModelBase playerModel)
	{
		base.SetRankingPlayer(playerModel);

		bool isMyPlayer = (playerModel.userId == Singleton<ServerDataManager>.I.user.id);

		// Both background sprites must be assigned; if either is missing, the row keeps its prefab
		// art.
		if (m_Background != null && m_RankingBackground != null) {
			SetBackground(isMyPlayer);
		}

		if (isMyPlayer && m_divisionIcon != null) {
			m_divisionIcon.gameObject.SetActive(ServerDataManager.I.ExistUserTutorial(45));
		}
	}
	#endregion

	#region private voids
	private void SetBackground(bool isMyPlayer)
	{
		if (isMyPlayer) {
			m_Background.sprite2D = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineCasino__GameRanking, "player_window");
			m_RankingBackground.sprite2D = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineCasino__GameRanking, "player_number");
		} else {
			m_Background.sprite2D = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineCasino__GameRanking, "other_window");
			m_RankingBackground.sprite2D = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineCasino__GameRanking, "other_number");
		}
	}
	#endregion

	#region RankingPlayerBase methods
	protected override void SetRewardChips(RankingPlayerModelBase model)
	{
		// Casino GP entries have no payout, so the whole chips group is hidden rather than just
		// its label.
		if (!model.isCasinoGp) {
			base.SetRewardChips(model);
			m_rewardChipsRoot.SetActive(true);
		} else {
			m_rewardChipsRoot.SetActive(false);
		}
	}

	protected override void SetScore(RankingPlayerModelBase model)
	{
		if (!model.isCasinoGp) {
			base.SetScore(model);
		} else {
			// Uses the point unit string instead of the base's live point unit.
			m_scoreLabel.text = Util.GetStringFormat("WIN_RANKING_POINT_UNIT", model.score);
		}
	}
	#endregion
}

/*
 * Draws one ranking list row: after the base fills the labels, it picks a background bar by rank
 * and by whether the row is the logged-in user, and adapts the rank, score and chips labels for
 * casino GP entries. Awake records the rank label's start position, which SetRanking offsets from,
 * so Awake must run before the first SetRankingPlayer call.
 */
using UnityEngine;

public class RankingListViewPlayer : RankingPlayerBase
{
	#region getter setter
	#endregion

	#region field
	#endregion

	#region unity func
	[SerializeField]
	private UI2DSprite m_background;

	protected Vector3 m_defaultRankingPosition = Vector3.zero;

	protected override void Awake()
	{
		base.Awake();
		m_defaultRankingPosition = m_rankingLabel.transform.localPosition;
	}
	#endregion

	#region proc func
	public override void SetRankingPlayer(RankingPlayerModelBase model)
	{
		base.SetRankingPlayer(model);

		bool isMyPlayer = Singleton<ServerDataManager>.I.user.id == model.userId;

		// Ranks 1 to 3 get their own bar; any other rank, zero or negative included, uses bar 4,
		// so the user at rank 7 gets my_rank_bar4.
		switch (model.ranking) {
		case 1: {
				m_background.sprite2D = isMyPlayer ?
							Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineCasino__GameRanking, "my_rank_bar1") :
							Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineCasino__GameRanking, "other_rank_bar1");
			}
			break;

		case 2: {
				m_background.sprite2D = isMyPlayer ?
							Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineCasino__GameRanking, "my_rank_bar2") :
							Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineCasino__GameRanking, "other_rank_bar2");
			}
			break;

		case 3: {
				m_background.sprite2D = isMyPlayer ?
							Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineCasino__GameRanking, "my_rank_bar3") :
							Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineCasino__GameRanking, "other_rank_bar3");
			}
			break;

		default: {
				m_background.sprite2D = isMyPlayer ?
							Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineCasino__GameRanking, "my_rank_bar4") :
							Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineCasino__GameRanking, "other_rank_bar4");
			}
			break;
		}


		// Only the user's own row touches the division icon, showing it when ExistUserTutorial(45)
		// holds.
		if (isMyPlayer && m_divisionIcon != null) {
			m_divisionIcon.gameObject.SetActive(ServerDataManager.I.ExistUserTutorial(45));
		}
	}

	protected override void SetRewardChips(RankingPlayerModelBase model)
	{
		if (!model.isCasinoGp) {
			base.SetRewardChips(model);
			m_scoreLabel.gameObject.SetActive(true);
		} else {
			m_scoreLabel.gameObject.SetActive(false);
		}
	}

	protected override void SetRanking(RankingPlayerModelBase model)
	{
		base.SetRanking(model);
		// Shifts the label 15 units right in the same cases where the base writes "#"; otherwise
		// it goes back to the recorded position, so shifts never add up across calls.
		if (model.isCasinoGp && model.score == 0) {
			m_rankingLabel.transform.localPosition = m_defaultRankingPosition + Vector3.right * 15;
		} else if (!model.isCasinoGp && 1000 <= model.ranking) {
			m_rankingLabel.transform.localPosition = m_defaultRankingPosition + Vector3.right * 15;
		} else {
			m_rankingLabel.transform.localPosition = m_defaultRankingPosition;
		}
	}

	protected override void SetScore(RankingPlayerModelBase model)
	{
		if (!model.isCasinoGp) {
			base.SetScore(model);
		} else {
			// Casino GP points go into the reward-chips label because SetRewardChips, which the
			// base calls after this, hides the score label.
			m_rewardChipsLabel.text = Util.GetStringFormat("WIN_RANKING_POINT_UNIT", model.score);
		}
	}
	#endregion
}

/*
 * Shared base for one ranking row: SetRankingPlayer fills the name, then calls the overridable
 * SetRanking, SetScore and SetRewardChips in that order, and loads avatar, frame and division art.
 * It keeps the last model it was given and reloads images only when the avatar id or rank1 differs
 * from it, so refreshing a row with the same player does not refetch sprites.
 */
using UnityEngine;

public class RankingPlayerBase : MonoBehaviour
{
	#region getter setter
	public RankingPlayerModelBase Model{ get; private set; }
	#endregion

	#region field
	#endregion

	#region unity func
	[SerializeField]
	protected UI2DSprite m_avatarImage = null;

	[SerializeField]
	protected UILabel m_rankingLabel = null;

	[SerializeField]
	protected UILabel m_rewardChipsLabel = null;

	[SerializeField]
	protected UILabel m_userNameLabel = null;

	[SerializeField]
	protected UILabel m_scoreLabel = null;

	protected int m_showScoreValue;

	[SerializeField]
	protected UI2DSprite m_avatarFrame;

	[SerializeField]
	protected UI2DSprite m_divisionIcon;

	protected virtual void Awake()
	{
	}
	#endregion

	public virtual void SetRankingPlayer(RankingPlayerModelBase playerModel)
	{
		// Model is replaced only at the end, so the checks below compare against the previous
		// player.
		RankingPlayerModelBase lastModel = Model;

		m_userNameLabel.text = playerModel.userName;
		SetRanking(playerModel);
		SetScore(playerModel);
		SetRewardChips(playerModel);

		if (m_avatarImage != null) {
			if (lastModel == null || lastModel.avatarId != playerModel.avatarId) {
				ResourceImage.SetAsyncImage(PartialAssetBundleLabel.Sprites__AvatarThumbnail__.ToString(), playerModel.avatarId.ToString(), m_avatarImage, () => {
					Sprite s = m_avatarImage.sprite2D;
					m_avatarImage.SetDimensions((int)s.bounds.size.x, (int)s.bounds.size.y);
					m_avatarImage.transform.localPosition = Vector3.up;
				});
			}
		}

		if (lastModel == null || lastModel.rank1 != playerModel.rank1) {
			if (m_avatarFrame != null) {
				Util.LoadAvatarFrame(playerModel.rank1, (Sprite sprite) => {
					// Frame and division sprites arrive by callback; the row may have been
					// destroyed by then, which Unity's null check on this detects.
					if (this != null) {
						m_avatarFrame.sprite2D = sprite;
					}
				});
			}

			if (m_divisionIcon != null) {
				Util.LoadLeagueFont(playerModel.rank1, (Sprite sprite) => {
					if (this != null) {
						m_divisionIcon.sprite2D = sprite;
						m_divisionIcon.SetDimensions((int)sprite.bounds.size.x, (int)sprite.bounds.size.y);
					}
				});
			}


		}

		Model = playerModel;
	}

	protected virtual void SetRanking(RankingPlayerModelBase model)
	{
		// "#" stands in for a rank in two cases: a casino GP entry with zero score, or a non-GP
		// entry with ranking 1000 or more.
		if (model.isCasinoGp && model.score == 0) {
			m_rankingLabel.text = "#";
		} else if (!model.isCasinoGp && 1000 <= model.ranking) {
			m_rankingLabel.text = "#";
		} else {
			m_rankingLabel.text = string.Format("{0}位", model.ranking);
		}
		m_rankingLabel.color = GetRankingLabelColor(model.ranking);
	}

	public static Color32 GetRankingLabelColor(int ranking)
	{
		// Ranks 1, 2 and 3 each have their own colour; every other value, zero or negative
		// included, gets the fourth.
		switch (ranking) {
		case 1:
			return new Color32(255, 232, 032, 255);

		case 2:
			return new Color32(255, 255, 255, 255);

		case 3:
			return new Color32(242, 121, 013, 255);

		default:
			return new Color32(213, 183, 138, 255);
		}
	}

	protected virtual void SetRewardChips(RankingPlayerModelBase model)
	{
		m_rewardChipsLabel.text = Util.FormatNumber(model.rewardChips);
	}

	protected virtual void SetScore(RankingPlayerModelBase model)
	{
		m_scoreLabel.text = Util.GetStringFormat("LIVE_RANKING_POINT_UNIT", model.score);
	}

	#region MonoBehaviour methods
	protected virtual void OnDestroy()
	{
	}
	#endregion
}

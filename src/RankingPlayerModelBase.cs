/*
 * Holds one player's ranking entry, read from a server dictionary and then exposed read-only,
 * except that SetRanking may change the rank.
 */
using System.Collections.Generic;
using UnityEngine;

public class RankingPlayerModelBase
{
	private RankingPlayerModelBase()
	{
	}

	public RankingPlayerModelBase(Dictionary<string, object> response)
	{
		m_userId = Util.ParseInt(response, "userId");
		// The avatar id from the server is mapped through ServerDataManager before it is stored.
		m_avatarId = ServerDataManager.I.GetAvatarModelId(Util.ParseInt(response, "avatarId"));
		m_ranking = Util.ParseInt(response, "userRank");
		m_userName = Util.ParseString(response, "userName");

		// Score comes from userPoint when present, otherwise from userWinChip.
		if (response.ContainsKey("userPoint")) {
			m_score = Util.ParseLong(response, "userPoint");
		} else {
			m_score = Util.ParseLong(response, "userWinChip");
		}

		// A missing userPayChip leaves int.MinValue, which isCasinoGp later reads as a casino GP
		// entry.
		if (response.ContainsKey("userPayChip")) {
			m_rewardChips = Util.ParseInt(response, "userPayChip");
		} else {
			m_rewardChips = int.MinValue;
		}
		m_rank1 = Util.ParseString(response, "rank1");
	}

	private int m_userId = int.MinValue;
	public int userId
	{
		get { return m_userId; }
	}

	private int m_avatarId = int.MinValue;
	public int avatarId
	{
		get { return m_avatarId; }
	}

	private int m_ranking = int.MinValue;
	public int ranking
	{
		get { return m_ranking; }
	}

	private int m_rewardChips = int.MinValue;
	public int rewardChips
	{
		get { return m_rewardChips; }
	}

	private string m_userName = string.Empty;
	public string userName
	{
		get { return m_userName; }
	}

	private long m_score = long.MinValue;
	public long score
	{
		get { return m_score; }
	}

	private string m_rank1 = string.Empty;
	public string rank1
	{
		get { return m_rank1; }
	}

	public bool isCasinoGp
	{
		// Any negative payout counts, not only the int.MinValue marker.
		get { return rewardChips<0; }
	}

	public void SetRanking(int ranking)
	{
		m_ranking = ranking;
	}

	public RankingPlayerModelBase Clone()
	{
		// Copies every field through the private constructor; being inside the class, the
		// initializer can set the private fields directly.
		return new RankingPlayerModelBase() {
			m_userId = this.userId,
			m_avatarId = this.avatarId,
			m_ranking = this.ranking,
			m_userName = this.userName,
			m_score = this.score,
			m_rewardChips = this.rewardChips,
			m_rank1 = this.rank1
		};
	}
}

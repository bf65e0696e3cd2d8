/*
 * Builds one row of the grand prix top ranking from a server dictionary; the server's userRank and
 * userPoint keys become ranking and score.
 */
using System.Collections.Generic;

/// <summary>
/// One row of the grand prix top ranking: who, their place and their points.
/// </summary>
public class WinRankingViewItemModel : CasinoScrollViewItemModelBase
{
	private int m_userId;
	private int m_ranking;
	private string m_userName = string.Empty;
	private int m_avatarId;
	private long m_score;

	public int userId
	{
		get { return m_userId; }
	}

	public int ranking
	{
		get { return m_ranking; }
	}

	public string userName
	{
		get { return m_userName; }
	}

	public int avatarId
	{
		get { return m_avatarId; }
	}

	public long score
	{
		get { return m_score; }
	}

	public static WinRankingViewItemModel ParseWinRankingViewItemModel(Dictionary<string, object> rankData)
	{
		var model = new WinRankingViewItemModel();
		model.m_userId = Util.ParseInt(rankData, "userId");
		model.m_ranking = Util.ParseInt(rankData, "userRank");
		// A missing name becomes an empty string, so userName is never null, matching the field's
		// initial value.
		model.m_userName = Util.ParseString(rankData, "userName") ?? string.Empty;
		model.m_avatarId = Util.ParseInt(rankData, "avatarId");
		model.m_score = Util.ParseLong(rankData, "userPoint");
		return model;
	}
}

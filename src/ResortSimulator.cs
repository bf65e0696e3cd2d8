/*
 * Singleton that totals money and result counts between EnterResort and LeaveResort. On leaving it
 * stores the stay length and the money made. GetLeavingElapsedMoney then estimates offline
 * earnings at the same rate per second, for at most one hour away. All times are
 * Util.UnixTimestamp seconds.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// リゾートの来場者の結果と売上を集計し、リゾートを離れていた間の売上を見積もる
/// </summary>
public class ResortSimulator : Singleton<ResortSimulator>
{
	public enum Result
	{
		Good,
		Great,
		Bad,
		SharkBad,
	}

	/// <summary>
	/// 離れていた間の売上を見積もる時間の上限(秒)
	/// </summary>
	const long LEAVE_TIME_MAX = 60 * 60;

	/// <summary>
	/// True only between EnterResort and LeaveResort.
	/// </summary>
	bool m_playSimulate = false;
	long m_enterTime;
	long m_leaveTime;
	long m_stayTime;
	int m_money;
	int m_leaveMoney;
	Dictionary<Result, int> m_resultCounts = new Dictionary<Result, int>();

	public bool playSimulate { get { return m_playSimulate; } }

	/// <summary>
	/// リゾートに入ってからの秒数
	/// </summary>
	public long NowStayTime { get { return m_playSimulate ? Util.UnixTimestamp - m_enterTime : 0; } }

	/// <summary>
	/// リゾートを離れてからの秒数
	/// </summary>
	public long elapsedLeaveResortTime { get { return m_leaveTime > 0 ? Util.UnixTimestamp - m_leaveTime : 0; } }

	public int GetResultCount(Result result)
	{
		int count;
		// A result never counted reads as 0.
		m_resultCounts.TryGetValue(result, out count);
		return count;
	}

	public void EnterResort()
	{
		m_playSimulate = true;
		m_enterTime = Util.UnixTimestamp;
		m_money = 0;
		// Counts and money restart on each entry; the last leave time and money are kept until the
		// next leave.
		m_resultCounts.Clear();
	}

	/// <summary>
	/// リゾートを離れる. いた間の売上を覚えておく
	/// </summary>
	public void LeaveResort()
	{
		// Does nothing unless a visit is in progress, so a second call cannot overwrite the stored
		// stay.
		if (!m_playSimulate)
		{
			return;
		}
		m_playSimulate = false;
		m_leaveTime = Util.UnixTimestamp;
		m_stayTime = m_leaveTime - m_enterTime;
		m_leaveMoney = m_money;
	}

	public void AddMoney(int money)
	{
		m_money += money;
	}

	public void AddResultCount(Result result)
	{
		// Adds one, starting from 0 for a new result.
		m_resultCounts[result] = GetResultCount(result) + 1;
	}

	/// <summary>
	/// いた間の1秒あたりの売上で、離れていた間(上限1時間)の売上を見積もる
	/// </summary>
	public int GetLeavingElapsedMoney()
	{
		// Guards against dividing by a zero stay and against never having left.
		if (m_stayTime <= 0 || m_leaveTime <= 0)
		{
			return 0;
		}
		long elapsed = System.Math.Min(elapsedLeaveResortTime, LEAVE_TIME_MAX);
		// The long multiply runs before the divide: 600 made over a 300-second stay, left 7200
		// seconds ago, is capped to 3600, giving 600*3600/300 = 7200.
		return (int)(m_leaveMoney * elapsed / m_stayTime);
	}
}

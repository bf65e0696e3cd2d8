using System;
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable 1591

/// <summary>
/// カジノチップ延長タイムセール情報モデル.
/// </summary>
[Serializable]
public class CasinoChipExtensionInfo : ModelInterface<CasinoChipExtensionInfo>
{
	#region パブリック

	/// <summary>
	/// サーバーから取得したリフレッシュ残り時間を格納, カジノチップ倍タイムセールに使用する.
	/// </summary>
	[SerializeField]
	private float m_refreshingAt;

	/// <summary>
	/// サーバーからデータを最後に取得した時のサーバー時刻.
	/// </summary>
	private int m_lastServerTime;

	#region プロパティ
	/// <summary>
	/// リフレッシュ残り時間を返す. (単位: 変更無し, サーバーのレスポンスそのままを返す)
	/// </summary>
	/// <value>The refreshing at.</value>
	public float refreshingAt { get { return m_refreshingAt; } }

	/// <summary>
	/// リフレッシュ残り時間を格納する.
	/// </summary>
	/// <param name="remainingSec">Remaining sec.</param>
	public void SetRefreshingAt(int remainingSec)
	{
		// Negative remaining time is clamped to 0.
		if (remainingSec > 0)
		{
			m_refreshingAt = remainingSec;
		}
		else
		{
			m_refreshingAt = 0;
		}
	}

	/// <summary>
	/// サーバーからデータを最後に取得したサーバー時刻を返す. (単位: 秒)
	/// </summary>
	/// <value>The last server time.</value>
	public int lastServerTime { get { return m_lastServerTime; } }

	/// <summary>
	/// サーバーからデータを最後に取得できた時刻を格納する.
	/// 通信に成功した場合だけこの処理を呼ぶ.
	/// </summary>
	/// <param name="lastServerTime">Server time.</param>
	public void SetLastServerTime(int lastServerTime)
	{
		m_lastServerTime = lastServerTime;
	}

	/// <summary>
	/// 最後に受け取った情報から，現在の残り時間を取得する.
	/// </summary>
	/// <value>The limit time.</value>
	public int limitTime
	{
		get
		{
			// Remaining time minus seconds elapsed since the last fetch; e.g. 600 remaining,
			// fetched at 1000, now 1100 gives 500. It can go negative.
			return (int)(refreshingAt - (Singleton<ServerDataManager>.I.serverNow - lastServerTime));
		}
	}

	#endregion
	#endregion

	#region ModelInterface

	/// <summary>
	/// Single-instance model; the key is always 0 and Parse reads nothing, so values come only from
	/// the setters.
	/// </summary>
	public int primaryKey { get { return 0; } }

	public int ParsePrimaryKey(Dictionary<string, object> dic)
	{
		return 0;
	}

	public void Parse(Dictionary<string, object> dic)
	{
	}

	#endregion
}

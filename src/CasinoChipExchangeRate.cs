using System;
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable 1591

[Serializable]
public class CasinoChipExchangeRate
{
	/// <summary>
	/// デフォルトのチップ交換レート(通常のカジノチップタイムセールが実施されていない場合はコレが使われる).
	/// </summary>
	public const int DEFAULT_CHIP_EXCHANGE_RATE = 100;

	#region 交換レート

	/// <summary>
	/// チップ交換レート(100 or 150 or 200).
	/// </summary>
	[SerializeField]
	private int m_exchangeRate;

	/// <summary>
	/// 開始時刻(unixtime).
	/// </summary>
	[SerializeField]
	private int m_startAt;

	/// <summary>
	/// 終了時刻(unixtime).
	/// </summary>
	[SerializeField]
	private int m_endAt;

	#endregion
	#region プロパティ
	public int exchangeRate { get { return m_exchangeRate; } }

	public int startAt { get { return m_startAt; } }

	public int endAt { get { return m_endAt; } }
	#endregion

	/// <summary>
	/// コピー処理.
	/// </summary>
	/// <param name="exRate">Ex rate.</param>
	public void Copy(CasinoChipExchangeRate exRate)
	{
		m_exchangeRate = exRate.exchangeRate;
		m_startAt = exRate.startAt;
		m_endAt = exRate.endAt;
	}

	/// <summary>
	/// 初期データを返す.
	/// </summary>
	/// <returns>The default.</returns>
	public static CasinoChipExchangeRate getDefault()
	{
		// Default rate, valid from 0 to int.MaxValue, so it always applies.
		return new CasinoChipExchangeRate(DEFAULT_CHIP_EXCHANGE_RATE, 0, int.MaxValue);
	}

	/// <summary>
	/// ディクショナリをパースしてカジノチップ交換レートを作成.
	/// </summary>
	/// <returns>The dictionary.</returns>
	/// <param name="dic">Dic.</param>
	public static CasinoChipExchangeRate ParseDictionary(Dictionary<string, object> dic)
	{
		// A missing rate parses as 0, which is returned during the sale window.
		int exchangeRate = Util.ParseInt(dic, "r", 0);

		int startAt = 0;
		if (dic.ContainsKey("stAt"))
		{
			startAt = Util.ParseInt(dic, "stAt", 0);
		}

		// Without "edAt" the sale never ends; without "stAt" it has already started.
		int endAt = Int32.MaxValue;
		if (dic.ContainsKey("edAt"))
		{
			endAt = Util.ParseInt(dic, "edAt", 0);
		}

		return new CasinoChipExchangeRate(exchangeRate, startAt, endAt);
	}

	/// <summary>
	/// ネットワークから取得したタイムセール情報から，現在のサーバー時刻に応じて, チップ交換レートを取得する.
	/// </summary>
	/// <returns>The chip exchange rate.</returns>
	public int getChipExchangeRate()
	{
		long timestamp = Util.UnixTimestamp;
		// Both bounds are inclusive, so a timestamp equal to startAt or endAt uses the sale rate.
		if (timestamp < startAt || endAt < timestamp)
		{
			// セール時間外.
			return DEFAULT_CHIP_EXCHANGE_RATE;
		}

		// セール時間内.
		return exchangeRate;
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="CasinoChipExchangeRate"/> class.
	/// </summary>
	/// <param name="exchangeRate">Exchange rate.</param>
	/// <param name="startAt">Start at.</param>
	/// <param name="endAt">End at.</param>
	private CasinoChipExchangeRate(int exchangeRate, int startAt, int endAt)
	{
		m_exchangeRate = exchangeRate;
		m_startAt = startAt;
		m_endAt = endAt;
	}
}

using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// A playing card. The table servers write cards as the poker table reads them: two characters a
/// card, its suit letter then its number as one hex digit, back to back. "s1hDx0" is the ace of
/// spades, the king of hearts and a joker.
/// </summary>
public class Trump
{
	public enum Suit
	{
		None = 0,
		Spade,
		Heart,
		Diamond,
		Club,
		Joker,
		Back,
		Unknown,
	}

	public enum Number
	{
		ACE = 1,
		TEN = 10,
	}

	static readonly Dictionary<Suit, string> SUIT_STRINGS = new Dictionary<Suit, string>
	{
		{ Suit.None, "n" },
		{ Suit.Spade, "s" },
		{ Suit.Heart, "h" },
		{ Suit.Diamond, "d" },
		{ Suit.Club, "c" },
		{ Suit.Joker, "x" },
		{ Suit.Back, "b" },
	};

	Suit m_suit;
	int m_number;

	public Suit suit { get { return m_suit; } }
	public int number { get { return m_number; } }

	/// <summary>
	/// The card's baccarat points: tens and picture cards count 0.
	/// </summary>
	public int BaccaratNumber { get { return m_number >= (int)Number.TEN ? 0 : m_number; } }

	public Trump(Suit suit, int number)
	{
		m_suit = suit;
		m_number = number;
	}

	/// <summary>
	/// A letter that names no suit gives Unknown.
	/// </summary>
	public static Suit StringToSuit(string str)
	{
		foreach (var pair in SUIT_STRINGS)
		{
			if (pair.Value == (str ?? "").ToLower()) { return pair.Key; }
		}
		return Suit.Unknown;
	}

	/// <summary>
	/// A null or empty string gives an empty hand; a trailing odd character is ignored.
	/// </summary>
	public static List<Trump> ParseTrumps(string str)
	{
		var trumps = new List<Trump>();
		if (string.IsNullOrEmpty(str)) { return trumps; }
		for (int i = 0; i + 1 < str.Length; i += 2)
		{
			trumps.Add(new Trump(StringToSuit(str.Substring(i, 1)), Convert.ToInt32(str.Substring(i + 1, 1), 16)));
		}
		return trumps;
	}

	public static string StringfyTrumps(List<Trump> trumps)
	{
		var builder = new StringBuilder();
		foreach (var trump in trumps)
		{
			builder.Append(trump.ToString());
		}
		return builder.ToString();
	}

	public override string ToString()
	{
		string suit;
		if (!SUIT_STRINGS.TryGetValue(m_suit, out suit)) { suit = "?"; }
		return suit + m_number.ToString("X");
	}

	/// <summary>
	/// Two cards of one suit and number are the same card (the daifugo hand finds the cards a play
	/// names by it).
	/// </summary>
	public override bool Equals(object obj)
	{
		Trump trump = obj as Trump;
		return trump != null && trump.m_suit == m_suit && trump.m_number == m_number;
	}

	public override int GetHashCode()
	{
		return (int)m_suit * 16 + m_number;
	}
}

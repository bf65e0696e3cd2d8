using System;
using System.Collections.Generic;
using Xunit;

/// <summary>
/// The poker screen cuts the dealt "trumps" into two-character codes and reads each with
/// OnlinePokerCardInfo: the suit, then the rank as one hex digit.
/// </summary>
public class PokerTests
{
	[Fact]
	public void DealtTrumpsAreReadAsSuitAndRank()
	{
		string trumps = "s1hDcAd9x0";
		var cards = new List<OnlinePokerCardInfo>();
		for (int i = 0; i < 5; i++)
		{
			cards.Add(new OnlinePokerCardInfo(trumps.Substring(i * 2, 2)));
		}

		Assert.Equal(new[] { "s", "h", "c", "d", "x" }, cards.ConvertAll(x => x.cardSuit));
		Assert.Equal(new[] { 1, 13, 10, 9, 0 }, cards.ConvertAll(x => x.cardNum));
		Assert.Equal("hD", cards[1].cardInfo);
	}

	[Fact]
	public void MalformedCardCodeThrows()
	{
		Assert.Throws<ArgumentOutOfRangeException>(() => new OnlinePokerCardInfo("s"));
		Assert.Throws<FormatException>(() => new OnlinePokerCardInfo("sZ"));
	}
}

using System.Collections.Generic;
using Xunit;

/// <summary>
/// The card tables read the cards the server deals with Trump.ParseTrumps and send the cards a
/// player plays with Trump.StringfyTrumps.
/// </summary>
public class TrumpTests
{
	[Fact]
	public void HandIsParsedAndPrintedBack()
	{
		List<Trump> hand = Trump.ParseTrumps("s1hDx0c9");

		Assert.Equal(new[] { Trump.Suit.Spade, Trump.Suit.Heart, Trump.Suit.Joker, Trump.Suit.Club }, hand.ConvertAll(x => x.suit));
		Assert.Equal(new[] { 1, 13, 0, 9 }, hand.ConvertAll(x => x.number));
		Assert.Equal("s1hDx0c9", Trump.StringfyTrumps(hand));
		Assert.Empty(Trump.ParseTrumps(null));
	}

	[Fact]
	public void BaccaratCountsPictureCardsAsZero()
	{
		Assert.Equal(new[] { 1, 0, 0, 9 }, Trump.ParseTrumps("s1hDdAc9").ConvertAll(x => x.BaccaratNumber));
	}

	[Fact]
	public void SuitLettersOfTheLockedSuits()
	{
		Assert.Equal(Trump.Suit.Diamond, Trump.StringToSuit("d"));
		Assert.Equal(Trump.Suit.Unknown, Trump.StringToSuit("q"));
	}
}

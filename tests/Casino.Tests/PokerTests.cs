using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>
/// Video poker played by taps: five cards dealt for the bet, two held and the rest changed, the
/// hand paid by the server stand-in. The screen cuts the dealt "trumps" into two-character codes
/// and reads each with OnlinePokerCardInfo: the suit, then the rank as one hex digit. A bet over
/// the chips held is refused.
/// </summary>
[Collection("GameStart")]
public class PokerTests
{
	readonly GameStartFixture m_game;

	public PokerTests(GameStartFixture game)
	{
		m_game = game;
	}

	[Fact]
	public void DealtHandIsHeldChangedAndPaid()
	{
		NewUser.IntoResort(m_game);
		Player.SwitchTo(ControllerName.OnlinePoker);
		Assert.True(m_game.RunUntil(() => CasinoApp.I.currentController is OnlinePokerController && CasinoApp.I.currentController.ready, 1800));
		Player.Settle();
		var poker = (OnlinePokerController)CasinoApp.I.currentController;
		var chips = TableScene.Field<UserChipView>(poker, "m_objUserChipView");
		long chip = TableScene.Field<long>(chips, "m_chip");

		// The bet of 2, the deal; the first two cards held, the other three changed
		Player.Do("tap Bet");
		Player.Do("tap Deal");
		// The pay table opens over the hand, turns its page and closes
		Player.Do("tap PayTable");
		Assert.Contains("(OnlinePokerInfoView): \"1/2\"", Player.Do("look"));
		Player.Do("tap InfoNext");
		Assert.Contains("(OnlinePokerInfoView): \"2/2\"", Player.Do("look"));
		Player.Do("tap PayTable");
		Assert.DoesNotContain("OnlinePokerInfoView", Player.Do("look"));
		var cards = TableScene.Field<Dictionary<int, OnlinePokerCardInfo>>(poker, "m_cardMap");
		Assert.Equal(5, cards.Count);
		string held = cards[0].cardInfo + cards[1].cardInfo;
		Player.Do("tap m_cardParent0/ChangeImage_0");
		Player.Do("tap m_cardParent1/ChangeImage_1");
		Assert.Equal(new[] { 2, 3, 4 }, TableScene.Field<Dictionary<int, OnlinePokerCardInfo>>(poker, "m_changeCard").Keys);
		Player.Do("tap ChangeEnter");

		cards = TableScene.Field<Dictionary<int, OnlinePokerCardInfo>>(poker, "m_cardMap");
		Assert.Equal(held, cards[0].cardInfo + cards[1].cardInfo);
		string hand = TableScene.Field<exSpriteFont>(poker, "m_handText").text;
		Assert.NotEqual("", hand);
		string winText = TableScene.Field<exSpriteFont>(poker, "m_winText").text;
		long win = hand == "No Pair" ? 0 : long.Parse(winText);
		Assert.Equal(chip - 2 + win, TableScene.Field<long>(chips, "m_chip"));

		// Home: the floor asks for the user's chips anew and shows what the hand left
		int asked = m_game.server.requests.Count;
		Assert.Contains("controller OnlineCasino", Player.Do("tap Home"));
		Assert.Contains("GET /ajax/user/my", m_game.server.requests.Skip(asked));
		Assert.Contains("m_userChipView (UserChipView): \"" + Util.FormatNumber(chip - 2 + win) + "\"", Player.Do("look"));

		// The floor's first talk tapped through; then at fewer chips than the bet (4 of 5) the deal
		// takes nothing, and the game shows the server's refusal
		Player.TalkThrough();
		m_game.userData["my"]["chip"] = 4L;
		Player.SwitchTo(ControllerName.OnlinePoker);
		Assert.True(m_game.RunUntil(() => CasinoApp.I.currentController is OnlinePokerController && CasinoApp.I.currentController.ready, 1800));
		Player.Settle();
		for (int i = 0; i < 4; i++)
		{
			Player.Do("tap Bet");
		}
		Player.Do("tap Deal");
		Assert.Equal(4L, (long)m_game.userData["my"]["chip"]);
		Assert.Contains("CommonUIManager (CommonUIManager): \"Short chip\"", Player.Do("look"));
	}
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

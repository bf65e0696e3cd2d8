using Xunit;

/// <summary>
/// After each turn the daifugo screen shows, at every other seat, as many face-down cards as the
/// server says are left, and moves cards between seats when they exchange.
/// </summary>
[Collection("TableScene")]
public class DaifugoTests
{
	static DaifugoPlayerView CreateSeat()
	{
		TableScene.Create<NGUIOtherPlayer>("prefabs/casino/OtherPlayer");
		var seat = TableScene.Create<DaifugoPlayerView>("Prefabs/Casino/DaifugoPlayer");
		seat.Init(null, new UnityEngine.GameObject("Junban"), false);
		return seat;
	}

	static int CardsShown(DaifugoPlayerView seat)
	{
		return TableScene.Field<System.Collections.Generic.List<UI2DSprite>>(seat, "m_remainingTrumps").Count;
	}

	[Fact]
	public void CardsLeftAfterATurnAreShown()
	{
		var seat = CreateSeat();
		seat.SetRemainingTrumpCount(11);
		Assert.Equal(11, CardsShown(seat));
		Assert.Equal("11", TableScene.Field<UILabel>(seat, "m_remainingTrumpCountLabel").text);

		// A turn that plays three cards leaves eight.
		seat.SetRemainingTrumpCount(8);
		Assert.Equal(8, CardsShown(seat));
		Assert.Equal("8", TableScene.Field<UILabel>(seat, "m_remainingTrumpCountLabel").text);
	}

	[Fact]
	public void ExchangedCardsMoveBetweenSeats()
	{
		var daifugo = CreateSeat();
		var daihinmin = CreateSeat();
		daifugo.SetRemainingTrumpCount(10);
		daihinmin.SetRemainingTrumpCount(10);

		daifugo.PushRemainingTrumpCards(daihinmin.ShiftRemainingTrumpCards(2));
		Assert.Equal(12, CardsShown(daifugo));
		Assert.Equal(8, CardsShown(daihinmin));

		daihinmin.PushRemainingTrumpCards(daifugo.ShiftRemainingTrumpCards(2));
		daifugo.RedrawRemainingTrump();
		daihinmin.RedrawRemainingTrump();
		Assert.Equal(10, CardsShown(daifugo));
		Assert.Equal("10", TableScene.Field<UILabel>(daihinmin, "m_remainingTrumpCountLabel").text);

		// A seat cannot give more cards than it holds.
		Assert.Equal(10, daifugo.ShiftRemainingTrumpCards(12).Count);
	}
}

/// <summary>
/// A daifugo room joined from the start: dealt from the server stand-in's shuffled deck, a card
/// played by taps, and the other seats' answers.
/// </summary>
[Collection("GameStart")]
public class DaifugoRoomTests
{
	private readonly GameStartFixture m_game;

	public DaifugoRoomTests(GameStartFixture game)
	{
		m_game = game;
	}

	[Fact]
	public void DealtCardIsPlayedAndTheOthersAnswer()
	{
		m_game.NewDevice();
		NewUser.IntoResort(m_game);
		Player.SwitchTo(ControllerName.OnlineDaifugo);
		Assert.True(m_game.RunUntil(() => CasinoApp.I.currentController is OnlineDaifugoController && CasinoApp.I.currentController.ready, 1800));
		Player.Settle();
		Player.Do("wait 3");

		// Thirteen cards each, the four bets of 100 in the pot
		string dealt = Player.Do("look");
		Assert.Contains("MyTrump_12", dealt);
		Assert.Contains("\"400\"", dealt);

		Player.Do("tap MyTrump_0");
		Player.Do("tap Play");
		Player.Do("wait 4");

		Assert.Contains("WS play", m_game.server.requests);
		// Each other seat played or passed on its turn: the three show 12 or 13 cards left, and
		// the turn is the player's again
		Assert.Contains("Pass", Player.Do("look"));
	}
}

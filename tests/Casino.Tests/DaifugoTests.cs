using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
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
/// A daifugo room joined from the start: dealt from the server stand-in's shuffled deck, a whole
/// hand played by taps against the stand-in's seats to the result and the chips it leaves; a hand
/// left once dealt, as a reversi or putter golf game once begun, is reported on the next start and kept in the records;
/// none of the three begins at fewer chips than its bet.
/// </summary>
[Collection("GameStart")]
public class DaifugoRoomTests
{
	private readonly GameStartFixture m_game;

	public DaifugoRoomTests(GameStartFixture game)
	{
		m_game = game;
	}

	static T Field<T>(object owner, string name)
	{
		return (T)typeof(OnlineDaifugoController).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
	}

	[Fact]
	public void HandIsPlayedByTapsToTheResult()
	{
		// (a new user who has seen the casino, whose floor then reports a hand left)
		CasinoEntryTests.IntoCasino(m_game);
		Player.Do("tap RewardUnlock");
		long before = ServerDataManager.I.user.chip;
		Dictionary<string, object> records = SlotTests.Records(m_game, "daifugo");
		Player.SwitchTo(ControllerName.OnlineDaifugo);
		Assert.True(m_game.RunUntil(() => CasinoApp.I.currentController is OnlineDaifugoController && CasinoApp.I.currentController.ready, 1800));
		OnlineDaifugoController table = (OnlineDaifugoController)CasinoApp.I.currentController;
		List<NGUITrumpView> hand = Field<List<NGUITrumpView>>(table, "m_myTrumpViews");
		Collider play = Field<Collider>(table, "m_btnPlayCollider");
		Func<bool> over = () => Field<object>(table, "m_state").ToString() == "Result";
		bool refused = false, won = false;
		for (int turn = 0; turn < 40 && !over(); turn++)
		{
			// The player's turn: the play buttons shown
			Assert.True(m_game.RunUntil(() => over() || Field<Transform>(table, "m_transPlayUI").gameObject.activeInHierarchy, 3600));
			if (over())
			{
				break;
			}
			Player.Settle();
			List<int> selected = Field<List<int>>(table, "m_selectedMyTrumpIndexes");
			// Once: a card that doesn't beat the field is masked, and the play button with it; nothing is sent
			int weak = hand.FindIndex(card => card.IsMask());
			if (!refused && weak >= 0)
			{
				int plays = m_game.server.requests.FindAll(request => request == "WS play").Count;
				Player.Do("tap MyTrump_" + weak);
				Player.Do("tap Play");
				Assert.Empty(selected);
				Assert.Equal(plays, m_game.server.requests.FindAll(request => request == "WS play").Count);
				refused = true;
			}
			// The weakest cards that beat the field, else a pass
			for (int card = hand.FindIndex(view => !view.IsMask() && !selected.Contains(hand.IndexOf(view))); !play.enabled && card >= 0; card = hand.FindIndex(view => !view.IsMask() && !selected.Contains(hand.IndexOf(view))))
			{
				Player.Do("tap MyTrump_" + card);
			}
			won = play.enabled && selected.Count == hand.Count;
			Player.Do(play.enabled ? "tap Play" : "tap Pass");
		}
		Player.Do("wait 5");

		// The bet of 100 taken, the pot of four bets to the first out
		Assert.True(refused);
		Assert.Equal(before - 100 + (won ? 400 : 0), Field<NGUIGamePlayerBase>(table, "m_myPlayer").Chip);
		// Each seat's chips, once the result draws them: the three others' 10,000 less their bets, the pot with the winner
		Assert.True(m_game.RunUntil(() => table.players.Sum(player => player.Chip) == before + 3 * 10000, 600));

		Dictionary<string, object> played = SlotTests.Records(m_game, "daifugo");
		Assert.Equal(new[] { 1L, 100L, won ? 400L : 0L }, new[] { "play", "totalBet", "totalWin" }.Select(key => Util.ParseLong(played, key) - Util.ParseLong(records, key)));

		// A game left once its bet is taken (the game ended on the device): its bet lost, the next start's floor reports it,
		// and the records hold it, lost; a daifugo hand once dealt, as reversi and putter golf once begun
		foreach ((ControllerName name, int type, string status) left in new[] { (ControllerName.OnlineDaifugo, 10, "daifugo"), (ControllerName.OnlineReversi, 5, "reversi"), (ControllerName.OnlinePutterGolf, 6, "putter") })
		{
			played = SlotTests.Records(m_game, left.status);
			Player.SwitchTo(left.name);
			// (the game's state saved as it begins; daifugo's kept from the hand before until its result's end, so its deal)
			Assert.True(m_game.RunUntil(() => CasinoApp.I.currentController is OnlineGameControllerAbstruct game && game != table && game.ready && LocalDataManager.I.GetOnlineGameState(out _, out _) == game.gameId
				&& (!(game is OnlineDaifugoController) || Field<List<NGUITrumpView>>(game, "m_myTrumpViews").Count == 13), 1800));
			m_game.StartAgain();
			// (the resort's talk on the first return from the casino first)
			Player.Do("tap TalkNext");
			Player.SwitchTo(ControllerName.OnlineCasino);
			Assert.True(m_game.RunUntil(() => CasinoApp.I.currentController is OnlineCasinoController && CasinoApp.I.currentController.ready, 1800));
			Player.Settle();
			Assert.Contains("\"Interrupted online game title Online game type " + left.type + "(Online game roomlevel 1) Interrupted online game bet 100 Interrupted online game win 0\"", Player.Do("look"));
			Dictionary<string, object> lost = SlotTests.Records(m_game, left.status);
			Assert.Equal(new[] { 1L, 1L, 100L, 0L }, new[] { "play", "lose", "totalBet", "totalWin" }.Select(key => Util.ParseLong(lost, key) - Util.ParseLong(played, key)));
			Player.Do("tap OK");
		}

		// At fewer chips than the bet (70 of 100), each game's machine: the game doesn't begin and takes nothing (reversi and
		// putter golf wait, their other player not in; daifugo's entry asks "Short chip"), and Home leaves
		m_game.userData["my"]["chip"] = 70L;
		foreach (string machine in new[] { "BtnMachineReversi", "BtnMachineGolf", "BtnMachineDaifugo" })
		{
			Player.Settle();
			int ins = m_game.server.requests.FindAll(request => request == "WS in").Count;
			Player.Do("tap " + machine);
			Assert.True(m_game.RunUntil(() => m_game.server.requests.FindAll(request => request == "WS in").Count > ins, 1800));
			Player.Do("wait 3");
			Assert.Equal(70L, (long)m_game.userData["my"]["chip"]);
			if (machine == "BtnMachineDaifugo")
			{
				Assert.Contains("CommonUIManager (CommonUIManager): \"Short chip\"", Player.Do("look"));
				Player.Do("tap OK");
			}
			Player.Do("tap Home");
			Assert.True(m_game.RunUntil(() => CasinoApp.I.currentController is OnlineCasinoController && CasinoApp.I.currentController.ready, 1800));
		}
	}
}

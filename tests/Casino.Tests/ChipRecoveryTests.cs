using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>
/// At roulette, another player's seat opens its commu, and the table's exchange is set by its slider.
/// A user who loses every chip at a table and goes home is given chips back: the server stand-in
/// recovers them (only while none are held), and the chip recovery screen's talk shows before the floor;
/// a slot's Home whose count says none while chips are held is refused and goes to the floor.
/// A game's recovery answer becomes the RecoveryResult that screen spins and pays out.
/// </summary>
[Collection("GameStart")]
public class ChipRecoveryTests
{
	private readonly GameStartFixture m_game;

	public ChipRecoveryTests(GameStartFixture game)
	{
		m_game = game;
	}

	[Fact]
	public void LosingEveryChipAtRouletteBringsTheRecoveryOnGoingHome()
	{
		// The wheel may land on 17 (1 in 38 a round, 1 in 19 over a user's two): then a new user tries again
		for (int attempt = 0; attempt < 6 && !LoseEveryChipAtRoulette(); attempt++)
		{
		}

		var table = (OnlineRouletteController)CasinoApp.I.currentController;
		Assert.Equal(0, TableScene.Field<NGUIBetGamePlayer>(table, "m_myGamePlayer").Chip);

		// While the round takes bets, a bet with no chip asks to exchange: the exchange's slider drawn to its left end
		// offers none, and its OK sends nothing; each step up a chip more, for its money
		Player.Do("tap n_17");
		Player.Do("tap OK");
		Player.Do("drag BtnExchangeSlider ExchangeDown");
		Assert.Matches("\\(SimpleExchangePoupView\\): \"0 / [0-9,]+\" \"0\"", Player.Do("look"));
		int sent = m_game.server.requests.Count;
		Player.Do("tap ExchangeOK");
		Player.Do("tap ExchangeUp");
		Player.Do("tap ExchangeUp");
		Assert.Matches("\\(SimpleExchangePoupView\\): \"200 / [0-9,]+\" \"2\"", Player.Do("look"));
		Assert.DoesNotContain("POST /ajax/user/addchip", m_game.server.requests.Skip(sent));
		Player.Do("tap GoToExchangeClose");

		// Another user, Rosa, sits beside: a tap on her seat opens her commu, whose info shows her status and whose applause
		// goes to the table
		Player.Do("tap m_playersGrid/BetGamePlayer(Clone)/Player");
		Player.Do("tap BtnUserBuildingInfo");
		Assert.Contains("\"Rosa\" \"Welcome to my resort!\"", Player.Do("look"));
		Player.Do("tap BtnClose");
		Player.Do("tap m_playersGrid/BetGamePlayer(Clone)/Player");
		sent = m_game.server.requests.Count;
		Player.Do("tap BtnUserBuildingCommuCrap");
		Assert.Contains("WS commu", m_game.server.requests.Skip(sent));

		sent = m_game.server.requests.Count;
		string said = Player.Do("tap Home");
		Assert.Contains("controller ChipRecovery", said);
		Assert.Contains("POST /ajax/userrecovery/addchip", m_game.server.requests.GetRange(sent, m_game.server.requests.Count - sent));
		// (its talk, a tap a line)
		Player.Do("wait 2");
		Player.TalkThrough();
		Assert.True(m_game.RunUntil(() => CasinoApp.I.currentController is OnlineCasinoController && CasinoApp.I.currentController.ready, 1800));
		Assert.Equal(1000, ServerDataManager.I.user.chip);

		// At slot 2, 100 on 3 lines until a spin is refused, then 2 chips exchanged: the slot's count of its chips (the
		// exchange's answer already holds its bets) says none, so its Home asks for the recovery, which the server refuses
		// as the game reads a refusal, and the floor shows the chips held, with no pop-up
		Player.SwitchTo(ControllerName.OnlineSlot2);
		Assert.True(m_game.RunUntil(() => CasinoApp.I.currentController is OnlineSlot2Controller && CasinoApp.I.currentController.ready, 1800));
		Player.Settle();
		var slot = CasinoApp.I.currentController;
		Player.Do("tap BtnChipBet");
		Player.Do("tap BtnChipBet");
		for (int spin = 0; spin < 20 && !Player.Do("look").Contains("Short chip Go to exchange"); spin++)
		{
			Player.Do("tap Spin");
			Assert.True(m_game.RunUntil(() => TableScene.Field<SlotResult>(slot, "m_Result") != null && TableScene.Field<object>(slot, "m_SpinState").ToString() == "Stop" && TableScene.Field<UnityEngine.GameObject>(slot, "m_SpinButton").activeInHierarchy, 1800));
		}
		// (its exchange closed and opened again at once, by the refused spin's ask, within the half second the close takes,
		// stays open)
		foreach (string tap in new[] { "tap OK", "tap GoToExchangeClose 0.1", "tap Spin 0.1", "tap OK" })
		{
			Player.Do(tap);
		}
		Assert.Contains("(SimpleExchangePoupView)", Player.Do("look"));
		foreach (string tap in new[] { "drag BtnExchangeSlider ExchangeDown", "tap ExchangeUp", "tap ExchangeUp", "tap ExchangeOK", "tap OK" })
		{
			Player.Do(tap);
		}
		long held = ServerDataManager.I.user.chip;
		sent = m_game.server.requests.Count;
		Player.Do("tap Home");
		Assert.True(m_game.RunUntil(() => CasinoApp.I.currentController is OnlineCasinoController && CasinoApp.I.currentController.ready, 1800));
		Player.Settle();
		Assert.Contains("POST /ajax/userrecovery/addchip", m_game.server.requests.Skip(sent));
		Assert.DoesNotContain("(CommonUIManager)", Player.Do("look"));
		Assert.Equal(held, ServerDataManager.I.user.chip);
	}

	// A new user at roulette: whether every chip is lost
	private bool LoseEveryChipAtRoulette()
	{
		CasinoEntryTests.IntoCasino(m_game);
		Player.Do("tap RewardUnlock");
		Player.Do("tap BtnMachineRoulette");
		Player.Do("tap Cancel");
		Assert.True(m_game.RunUntil(() => CasinoApp.I.currentController is OnlineRouletteController && CasinoApp.I.currentController.ready, 1800));
		var table = (OnlineRouletteController)CasinoApp.I.currentController;
		var me = TableScene.Field<NGUIBetGamePlayer>(table, "m_myGamePlayer");
		// The chip of 100 picked in a stroke, as a user does, so the round joined keeps its time for bets
		foreach (string bet in new[] { "SelectBet_5", "SelectBet_10", "SelectBet_50", "SelectBet_100" })
		{
			Player.Do("tap " + bet + " 0.2");
		}
		Assert.Equal(100, TableScene.Field<NGUIBetUI>(table, "m_betUi").selectBet);

		// All on 17, the room's most (300) a round (three taps, with the time for them), until no chip
		// is left when the next round opens; a round won leaves more than the user came with, and this user gives up
		NGUITimeGauge gauge = TableScene.Field<NGUITimeGauge>(table, "m_timeGauge");
		long came = me.Chip;
		for (int round = 0; round < 6; round++)
		{
			Assert.True(m_game.RunUntil(() => TableScene.Field<object>(table, "m_touchEventState").ToString() == "Bet" && gauge.CurrentTime >= 12f, 1800));
			if (me.Chip == 0 || me.Chip > came)
			{
				break;
			}
			Player.Do("tap n_17");
			Player.Do("tap n_17");
			Player.Do("tap n_17");
			m_game.RunUntil(() => TableScene.Field<object>(table, "m_touchEventState").ToString() != "Bet", 1800);
		}
		return me.Chip == 0;
	}

	[Fact]
	public void AddChipAnswerGivesTheWinTheBoardAndTheGame()
	{
		var result = new RecoveryResult(12, new Dictionary<string, object> {
			{ "recoveried", 0L },
			{ "result", 3000L },
			{ "totalCount", 4L },
			{ "roulette", new List<object> { 500L, 1000L, 3000L, 0L } },
		});

		Assert.Equal(3000, result.winChip);
		Assert.Equal(4, result.totalCount);
		Assert.Equal(12, result.fromGameId);
		// One round: the board the wheel is built from, and where it stops.
		Assert.Equal(new List<int> { 500, 1000, 3000, 0 }, result.RouletteBoards[0]);
		Assert.Equal(new List<int> { 3000 }, result.RouletteResults);

		// No answer: nothing won, nothing to spin.
		var none = new RecoveryResult(12, null);
		Assert.Equal(0, none.winChip);
		Assert.Empty(none.RouletteBoards);
	}
}

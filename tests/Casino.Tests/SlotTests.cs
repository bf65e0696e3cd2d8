using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit;

/// <summary>
/// The slot screens hand each spin response to SlotResult and play what it reads: a spin, slot 302's rush, and a
/// spin left mid-spin, reported on the next start's floor.
/// </summary>
[Collection("GameStart")]
public class SlotTests
{
	private readonly GameStartFixture m_game;

	public SlotTests(GameStartFixture game)
	{
		m_game = game;
	}

	/// <summary>
	/// The user's records of a game in total, as the status popup's casino tab gets them.
	/// </summary>
	public static Dictionary<string, object> Records(GameStartFixture game, string name)
	{
		Dictionary<string, object> status = null;
		Singleton<NetworkManager>.I.Post("/ajax/userstatus/casino/", new[] { "userId", ServerDataManager.I.user.id.ToString() }, null, res => status = res);
		Assert.True(game.RunUntil(() => status != null, 600));
		return Util.ParseDictionary(Util.ParseDictionary(Util.ParseDictionary(status, "casinostatus"), name), "total");
	}

	[Fact]
	public void SpinTakesTheBetAndPaysWhatTheServerDrew()
	{
		// (a new user who has seen the casino, whose floor then reports a game left in play)
		CasinoEntryTests.IntoCasino(m_game);
		Player.Do("tap RewardUnlock");
		Player.SwitchTo(ControllerName.OnlineSlot2);
		Assert.True(m_game.RunUntil(() => CasinoApp.I.currentController is OnlineSlot2Controller && CasinoApp.I.currentController.ready, 1800));
		Player.Settle();
		OnlineSlot2Controller slot = (OnlineSlot2Controller)CasinoApp.I.currentController;
		NGUIGamePlayerBase player = (NGUIGamePlayerBase)typeof(OnlineSlotControllerAbstruct).GetField("m_GamePlayer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(slot);
		long before = player.Chip;

		Player.Do("tap BtnChipBet");
		Player.Do("tap Spin");
		// The reels stopped and the spin's result shown: a reach or a win takes longer than a plain stop
		Assert.True(m_game.RunUntil(() => TableScene.Field<SlotResult>(slot, "m_Result") != null && TableScene.Field<object>(slot, "m_SpinState").ToString() == "Stop", 1800));

		// 50 on each of 3 lines taken from the chips held, the win the server drew paid back
		SlotResult result = TableScene.Field<SlotResult>(slot, "m_Result");
		Assert.Equal(150L, result.bets);
		Assert.Equal(before - 150L + result.winChip, result.chips);
		Assert.Equal(result.chips, player.Chip);
		Assert.Contains("\"150\"", Player.Do("look"));

		// Slot 302: the user's first spin there brings the rush; five taps break its figure, and its bonus (the
		// spin's whole bet, 10 on 3 lines) and its five prizes of the line bet are paid
		Player.SwitchTo(ControllerName.OnlineSlot302);
		Assert.True(m_game.RunUntil(() => CasinoApp.I.currentController is OnlineSlot302Controller && CasinoApp.I.currentController.ready, 1800));
		Player.Settle();
		OnlineSlot302Controller rushSlot = (OnlineSlot302Controller)CasinoApp.I.currentController;
		player = TableScene.Field<NGUIGamePlayerBase>(rushSlot, "m_GamePlayer");
		before = player.Chip;
		Dictionary<string, object> records = Records(m_game, "slot");
		Player.Do("tap Spin");
		Assert.True(m_game.RunUntil(() => TableScene.Field<SlotRegularAbstractView>(rushSlot, "m_SlotRegularView") is SlotRushView rush && TableScene.Field<object>(rush, "m_State").ToString() == "Tap", 1800));
		long won = TableScene.Field<SlotResult>(rushSlot, "m_Result").winChip;
		for (int tap = 0; tap < 5; tap++)
		{
			Player.Do("tap Rush");
		}
		Assert.Contains("POST /ajax/slot302/rush", m_game.server.requests);
		Assert.True(m_game.RunUntil(() => TableScene.Field<object>(rushSlot, "m_SpinState").ToString() == "Stop", 1800));
		Assert.Equal(before - 30 + won + 30 + 50, player.Chip);
		// The rush's pay is recorded with the spin it came on: won, and the spin counted a win
		Dictionary<string, object> rushed = Records(m_game, "slot");
		Assert.Equal(Util.ParseLong(records, "totalWin") + won + 80, Util.ParseLong(rushed, "totalWin"));
		Assert.Equal(new[] { 1L, 1L, 1L }, new[] { "play", "win", "rush" }.Select(key => Util.ParseLong(rushed, key) - Util.ParseLong(records, key)));

		// A spin there left mid-spin (the game ended on the device): the next start's floor asks for the game left
		// in play and reports it, named by its game type, with its bet and win
		int asked = m_game.server.requests.Count;
		Assert.True(m_game.RunUntil(() => TableScene.Field<UnityEngine.GameObject>(rushSlot, "m_SpinButton").activeInHierarchy, 900));
		Player.Do("tap Spin 0.1");
		Assert.True(m_game.RunUntil(() => m_game.server.requests.Skip(asked).Contains("POST /ajax/slot302/spin"), 300));
		m_game.StartAgain();
		// (the resort's talk on the return from the casino first)
		Player.Do("tap TalkNext");
		Player.SwitchTo(ControllerName.OnlineCasino);
		Assert.True(m_game.RunUntil(() => CasinoApp.I.currentController is OnlineCasinoController && CasinoApp.I.currentController.ready, 1800));
		Player.Settle();
		Assert.Contains("GET /ajax/onlinegameapp/gameresult", m_game.server.requests.Skip(asked));
		Assert.Matches("\\(CommonUIManager\\): \"Interrupted online game title Online game type 3\\(Online game roomlevel 1\\) Interrupted online game bet 30 Interrupted online game win [0-9,]+\"", Player.Do("look"));
		Player.Do("tap OK");
		Assert.DoesNotContain("Interrupted online game", Player.Do("look"));
	}

	static Dictionary<string, object> WinLine(long line, long count, long symbol)
	{
		return new Dictionary<string, object> { { "line", line }, { "cnt", count }, { "symbol", symbol } };
	}

	[Fact]
	public void SpinResponseGivesWinLinesBonusAndStops()
	{
		var response = new Dictionary<string, object> {
			{ "winChip", 300L },
			{ "winLines", new List<object> { WinLine(2, 3, 5), WinLine(0, 3, 4) } },
			{ "bonus", 1L },
			{ "bonusCount", 10L },
			{ "stop", new List<object> { 4L, 0L, 17L } },
			{ "bets", 100L },
			{ "chips", 5200L },
			{ "preNotice", 2L },
		};

		var result = new SlotResult(response);

		Assert.True(result.IsWin());
		Assert.Equal(300L, result.winChip);
		Assert.Equal(new[] { 2, 0 }, result.slotWinLines.ConvertAll(x => x.lineIndex));
		Assert.Equal(5, result.slotWinLines[0].symbolId);
		Assert.Equal(SlotResult.BonusType.BigBonus, result.Bonus);
		Assert.True(result.IsBonusGame());
		Assert.Equal(new List<int> { 4, 0, 17 }, result.StopIndexs);
		Assert.Equal(100L, result.bets);
		Assert.Equal(5200L, result.chips);
		Assert.Equal(2, result.PreNoticeInt);
		Assert.False(result.IsRegular());
	}

	[Fact]
	public void EmptyOrMissingFieldsReadAsNoWin()
	{
		foreach (var response in new[] { null, new Dictionary<string, object>() })
		{
			var result = new SlotResult(response);
			Assert.False(result.IsWin());
			Assert.False(result.IsBonusGame());
			Assert.False(result.IsRegular());
			Assert.Empty(result.StopIndexs);
			// The default jackpots stand until a response brings its own.
			Assert.Equal(3, result.JackpotList.Count);
		}

		var line = new SlotResult(new Dictionary<string, object> { { "winLines", new List<object> { new Dictionary<string, object>() } } }).slotWinLines[0];
		Assert.Equal(0, line.lineIndex);
		Assert.Equal(0, line.winCount);
	}

	[Fact]
	public void RouletteOrRushMakesTheResultRegular()
	{
		var roulette = new SlotResult(new Dictionary<string, object> {
			{ "roulette", new List<object> { 50L, 30L } },
			{ "board", new List<object> { new List<object> { 10L, 50L, 100L } } },
		});
		Assert.True(roulette.IsRegular());
		Assert.Equal(new List<long> { 50, 30 }, roulette.RouletteResults);
		Assert.Equal(new List<long> { 10, 50, 100 }, roulette.RouletteBoards[0]);

		var rush = new SlotResult(new Dictionary<string, object> { { "bonus", 6L }, { "rush", new Dictionary<string, object> { { "1", 200L } } } });
		Assert.Equal(SlotResult.BonusType.Rush, rush.Bonus);
		Assert.True(rush.IsRegular());

		// The empty result a slot puts in place when its regular view closes lets the spin end.
		Assert.False(new SlotResult(0, 0).IsRegular());
	}
}

using System.Collections.Generic;
using System.Reflection;
using Xunit;

/// <summary>
/// The five-reel slot joined from the start: a spin by taps, its five video reels stopped at the
/// symbols the server stand-in drew, and the payout kept as the user's chips.
/// </summary>
[Collection("GameStart")]
public class FiveReelsTests
{
	private readonly GameStartFixture m_game;

	public FiveReelsTests(GameStartFixture game)
	{
		m_game = game;
	}

	static T Field<T>(object owner, string name)
	{
		return (T)typeof(OnlineSlotControllerAbstruct).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
	}

	[Fact]
	public void SpinStopsTheFiveReelsAtTheDrawnSymbolsAndPaysTheLines()
	{
		NewUser.IntoResort(m_game);
		Player.SwitchTo(ControllerName.OnlineFiveReels);
		Assert.True(m_game.RunUntil(() => CasinoApp.I.currentController is OnlineFiveReelsController && CasinoApp.I.currentController.ready, 1800));
		Player.Settle();
		OnlineFiveReelsController slot = (OnlineFiveReelsController)CasinoApp.I.currentController;
		NGUIGamePlayerBase player = Field<NGUIGamePlayerBase>(slot, "m_GamePlayer");
		long before = player.Chip;

		// All 5 lines at first, then 1, then 2
		Player.Do("tap BtnChipLine");
		Player.Do("tap BtnChipLine");
		Player.Do("tap Spin");
		Assert.True(m_game.RunUntil(() => Field<SlotResult>(slot, "m_Result") != null && slot.ready && Field<object>(slot, "m_SpinState").ToString() == "Stop", 1800));

		// 10 on each of the 2 lines taken, the win drawn paid back and kept
		SlotResult result = Field<SlotResult>(slot, "m_Result");
		Assert.Equal(20L, result.bets);
		Assert.Equal(before - 20L + result.winChip, result.chips);
		Assert.Equal(result.chips, player.Chip);
		// Each reel shows the symbols the server packed in its stop, a digit a row
		List<ReelAbstract> reels = Field<List<ReelAbstract>>(slot, "m_SlotReels");
		for (int reel = 0; reel < 5; reel++)
		{
			for (int row = 0, stop = result.StopIndexs[reel]; row < 3; row++, stop /= 10)
			{
				Assert.Equal(stop % 10, reels[reel].GetSymbolId(row));
			}
		}
		Assert.Contains("\"20\"", Player.Do("look"));
	}
}

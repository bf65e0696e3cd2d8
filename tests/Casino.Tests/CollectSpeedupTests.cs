using System.Collections.Generic;
using Xunit;

/// <summary>
/// The resort's collect speed-ups: its button's popup picks the time, an hour a step up to what the
/// open buildings can still fill, or the casino floor's jump flag opens the popup of 1, 3 or 6
/// hours; each shows its gold by the master's tiers and brings their income forward for it; more
/// gold than held is refused.
/// </summary>
[Collection("GameStart")]
public class CollectSpeedupTests
{
	private readonly GameStartFixture m_game;

	public CollectSpeedupTests(GameStartFixture game)
	{
		m_game = game;
	}

	[Fact]
	public void CustomSpeedupBringsTheIncomeForwardForItsGold()
	{
		NewUser.IntoResort(m_game);
		FerryAndPlaneTests.BuildThreeOpen();
		Assert.Equal(7, Singleton<CasinoApp>.I.gold);

		// An hour for each of the three: three hours, 3 gold the first and 2 each the next two
		Assert.Equal("", Player.Do("tap CollectSpeedup"));
		Assert.Matches("\\(CollectSpeedupCustomPopup\\): \"1Unit hour 0Unit second\" \"[0-9,]+\" \"7\"", Player.Do("look"));
		// Up to the longest a building can still fill (the hotel's and the casino's two hours, less the
		// seconds since): 9 gold, more than held
		Player.Do("tap BtnPlus");
		Player.Do("tap BtnPlus");
		Assert.Matches("\\(CollectSpeedupCustomPopup\\): \"1Unit hour 5[0-9]Unit minute\" \"[0-9,]+\" \"9\"", Player.Do("look"));
		ShortOfGold("BtnOK", "/ajax/building/collectspeedupcustom");

		// Back to the hour: sent and paid
		Player.Do("tap BtnMinus");
		PaidAndAnHourOn("BtnOK", "CollectSpeedupCustomPopup");
	}

	[Fact]
	public void JumpFlagLeadsToTheSpeedupByHours()
	{
		NewUser.IntoResort(m_game);
		FerryAndPlaneTests.BuildThreeOpen();
		Player.IntoCasino();
		Assert.True(m_game.RunUntil(() => CasinoApp.I.currentController is OnlineCasinoController && CasinoApp.I.currentController.ready, 1800));
		Player.Do("tap RewardUnlock");

		// The floor's flag takes the user to the resort, where the return talk shows first, then the popup: an hour for
		// each of the three 7 gold, three hours 9
		Assert.StartsWith("controller Resort", Player.Do("tap BtnGoToResort_1"));
		Assert.True(m_game.RunUntil(() => CasinoApp.I.currentController is ResortController && CasinoApp.I.currentController.ready, 1800));
		Player.Do("tap TalkNext");
		Assert.Matches("\\(CollectSpeedupPopup\\): \"[0-9,]+\" \"7\" \"[0-9,]+\" \"9\"", Player.Do("look"));
		ShortOfGold("BtnHour_3", "/ajax/building/collectspeedup");
		PaidAndAnHourOn("BtnHour_1", "CollectSpeedupPopup");
	}

	/// <summary>
	/// The popup's button asks more gold than held: the game offers the shop, whose Close goes back, and sends nothing.
	/// </summary>
	private void ShortOfGold(string button, string path)
	{
		Player.Do("tap " + button);
		Assert.Contains("\"Gold shortage move shop\"", Player.Do("look"));
		Player.Do("tap Close");
		Assert.DoesNotContain("POST " + path, m_game.server.requests);
	}

	/// <summary>
	/// The popup's button sends the hour: the 7 gold held are paid, the popup closes, and each open building's
	/// income is an hour further on (less the seconds since it opened, where it fills within the hour).
	/// </summary>
	private void PaidAndAnHourOn(string button, string popup)
	{
		List<UserBuilding> buildings = Singleton<ServerDataManager>.I.userBuildings;
		Dictionary<int, long> collectedAt = new Dictionary<int, long>();
		buildings.ForEach(building => collectedAt[building.id] = building.collectedAt);
		Assert.Equal("", Player.Do("tap " + button));
		Assert.True(m_game.RunUntil(() => Singleton<CasinoApp>.I.gold == 0, 300));
		Assert.DoesNotContain(popup + "(Clone)", Player.Do("look"));
		buildings.ForEach(building => Assert.InRange(collectedAt[building.id] - building.collectedAt, 3500, 3600));
	}
}

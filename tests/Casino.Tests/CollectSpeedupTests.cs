using System.Collections.Generic;
using Xunit;

/// <summary>
/// The resort's collect speed-up: its button's popup picks the time, an hour a step up to what the
/// open buildings can still fill, shows its gold by the master's tiers, and brings their income
/// forward for it; more gold than held is refused.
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
		Player.Do("tap BtnOK");
		Assert.Contains("\"Gold shortage move shop\"", Player.Do("look"));
		Player.Do("tap Close");
		Assert.DoesNotContain("POST /ajax/building/collectspeedupcustom", m_game.server.requests);

		// Back to the hour: sent, paid, each building's income an hour further on
		Player.Do("tap BtnMinus");
		List<UserBuilding> buildings = Singleton<ServerDataManager>.I.userBuildings;
		Dictionary<int, long> collectedAt = new Dictionary<int, long>();
		buildings.ForEach(building => collectedAt[building.id] = building.collectedAt);
		Assert.Equal("", Player.Do("tap BtnOK"));
		Assert.True(m_game.RunUntil(() => Singleton<CasinoApp>.I.gold == 0, 300));
		Assert.DoesNotContain("CollectSpeedupCustomPopup", Player.Do("look"));
		buildings.ForEach(building => Assert.InRange(collectedAt[building.id] - building.collectedAt, 3500, 3600));
	}
}

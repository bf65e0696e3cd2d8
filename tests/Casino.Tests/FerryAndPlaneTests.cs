using Xunit;

/// <summary>
/// A plane and a ferry bought from the building list's tabs by taps, once the resort has the
/// three open buildings the list asks for (fewer lock them, as the first run's rule).
/// </summary>
[Collection("GameStart")]
public class FerryAndPlaneTests
{
	private readonly GameStartFixture m_game;

	public FerryAndPlaneTests(GameStartFixture game)
	{
		m_game = game;
	}

	/// <summary>
	/// A building at the first free place of the first partition, open.
	/// </summary>
	private void Open(ResortController resort, int buildingId)
	{
		int pos = CasinoApp.I.GetPartition(1).poses.Find(free => !Singleton<ServerDataManager>.I.ExistsUserBuildingPos(free));
		resort.SendCreateUserBuilding(buildingId, pos);
		Assert.True(m_game.RunUntil(() => Singleton<ServerDataManager>.I.GetUserBuildingByPos(pos) != null, 300));
		resort.SendSpeedupUserBuilding(Singleton<ServerDataManager>.I.GetUserBuildingByPos(pos).id);
		Assert.True(m_game.RunUntil(() => Singleton<ServerDataManager>.I.GetUserBuildingByPos(pos).state == UserBuilding.State.Open, 300));
	}

	private static void Tap(string name)
	{
		Assert.Equal("", Player.Do("tap " + name));
	}

	[Fact]
	public void PlaneAndFerryAreBoughtFromTheirTabs()
	{
		ResortController resort = NewUser.IntoResort(m_game);
		Open(resort, 401);
		Open(resort, 401);
		Open(resort, 101);
		Player.Do("wait 2");

		// The plane's tab: the jet bought for its price; then the ferry's tab and its ferry
		long money = Singleton<ServerDataManager>.I.user.money;
		Tap("BtnUserBuildingAirplane");
		Tap("PlaneFerryList_1");
		Tap("OK");
		Assert.True(m_game.RunUntil(() => Singleton<ServerDataManager>.I.GetUserPlaneFerryById(1) != null, 300));
		Assert.Equal(money - 500, Singleton<ServerDataManager>.I.user.money);
		Player.Do("wait 2");
		Assert.Contains("AirPlane_1", Player.Do("look"));

		Tap("BtnUserBuildingFerry");
		Tap("PlaneFerryList_2");
		Tap("OK");
		Assert.True(m_game.RunUntil(() => Singleton<ServerDataManager>.I.GetUserPlaneFerryById(2) != null, 300));
		Assert.Equal(money - 500 - 400, Singleton<ServerDataManager>.I.user.money);
	}
}

using Xunit;

/// <summary>
/// A bus bought from the building list's bus tab by taps opens the route editor; the server sells
/// only the buses of the user's list.
/// </summary>
[Collection("GameStart")]
public class BusRouteTests
{
	private readonly GameStartFixture m_game;

	public BusRouteTests(GameStartFixture game)
	{
		m_game = game;
	}

	private static void Tap(string name)
	{
		Assert.Equal("", Player.Do("tap " + name));
	}

	[Fact]
	public void BusIsBoughtFromItsTabAndItsRouteEditorOpens()
	{
		// A bus is sold once a plane stands, and a plane once three buildings are open
		ResortController resort = NewUser.IntoResort(m_game);
		foreach (int building in new[] { 401, 401, 101 })
		{
			int pos = CasinoApp.I.GetPartition(1).poses.Find(free => !Singleton<ServerDataManager>.I.ExistsUserBuildingPos(free));
			resort.SendCreateUserBuilding(building, pos);
			Assert.True(m_game.RunUntil(() => Singleton<ServerDataManager>.I.GetUserBuildingByPos(pos) != null, 300));
			resort.SendSpeedupUserBuilding(Singleton<ServerDataManager>.I.GetUserBuildingByPos(pos).id);
			Assert.True(m_game.RunUntil(() => Singleton<ServerDataManager>.I.GetUserBuildingByPos(pos).state == UserBuilding.State.Open, 300));
		}
		resort.buildingListView.SendCreatePlaneFerry(1);
		Assert.True(m_game.RunUntil(() => Singleton<ServerDataManager>.I.GetUserPlaneFerryById(1) != null, 300));
		Player.Do("wait 2");

		long money = Singleton<ServerDataManager>.I.user.money;
		Tap("BtnUserBuildingBusstop");
		Tap("BusList_1");
		Tap("OK");
		Assert.True(m_game.RunUntil(() => Singleton<ServerDataManager>.I.userBuses.Count == 1, 300));
		Assert.Equal(money - 300, Singleton<ServerDataManager>.I.user.money);
		// The route editor opens on the bought bus
		Player.Do("wait 2");
		Assert.Contains("ResortEditMapView(Clone) (ResortEditMapView): \"Edit bus route title1\"", Player.Do("look"));
		// The route starts at a bus stop of the open partition, tapped on the editor's map
		Tap("BtnBusstop_2305");
		Assert.Equal("2305", string.Join(",", resort.editMapViewFactory.editMapView.mapView.currentRoute));

		// A bus the user's list lacks is refused, and the user keeps the one bus
		string refused = null;
		Singleton<ServerDataManager>.I.SyncAndPost("/ajax/bus/create", new[] { "busId", "9" }, null, dic => { }, (error, dic) => refused = error);
		Assert.True(m_game.RunUntil(() => refused != null, 300));
		Assert.Equal("unknown id", refused);
		Assert.Single(Singleton<ServerDataManager>.I.userBuses);
	}
}

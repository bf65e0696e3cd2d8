using UnityEngine;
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
		// The secretary's talk that a tutorial met the first time brings (the first building built or opened, a level-up, …)
		Player.TalkThrough();
	}

	/// <summary>
	/// The three open buildings a plane asks for (two cafes and a hotel), built and sped up by the resort's own calls.
	/// </summary>
	internal static void OpenThree(GameStartFixture game, ResortController resort)
	{
		foreach (int building in new[] { 401, 401, 101 })
		{
			int pos = CasinoApp.I.GetPartition(1).poses.Find(free => !Singleton<ServerDataManager>.I.ExistsUserBuildingPos(free));
			resort.SendCreateUserBuilding(building, pos);
			Assert.True(game.RunUntil(() => Singleton<ServerDataManager>.I.GetUserBuildingByPos(pos) != null, 300));
			resort.SendSpeedupUserBuilding(Singleton<ServerDataManager>.I.GetUserBuildingByPos(pos).id);
			Assert.True(game.RunUntil(() => Singleton<ServerDataManager>.I.GetUserBuildingByPos(pos).state == UserBuilding.State.Open, 300));
		}
	}

	/// <summary>
	/// A new user's bus bought from its tab by taps (a bus is sold once a plane or a ferry stands,
	/// and a plane once three buildings are open); the route editor opens on it.
	/// </summary>
	private ResortController BusBought()
	{
		ResortController resort = NewUser.IntoResort(m_game);
		OpenThree(m_game, resort);
		resort.buildingListView.SendCreatePlaneFerry(1);
		Assert.True(m_game.RunUntil(() => Singleton<ServerDataManager>.I.GetUserPlaneFerryById(1) != null, 300));
		Player.Do("wait 2");
		// The secretary's talk on the first building built
		Player.TalkThrough();

		long money = Singleton<ServerDataManager>.I.user.money;
		Tap("BtnUserBuildingBusstop");
		Tap("BusList_1");
		Tap("OK");
		Assert.True(m_game.RunUntil(() => Singleton<ServerDataManager>.I.userBuses.Count == 1, 300));
		Assert.Equal(money - 300, Singleton<ServerDataManager>.I.user.money);
		Player.Do("wait 2");
		return resort;
	}

	[Fact]
	public void BusIsBoughtFromItsTabAndItsRouteEditorOpens()
	{
		ResortController resort = BusBought();
		// The route editor opens on the bought bus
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

	[Fact]
	public void RouteThroughTwoStopsIsSavedAndTheBusRunsIt()
	{
		ResortController resort = BusBought();
		// The start at one stop, then the next stop down the road; the decide button sends it
		Tap("BtnBusstop_2305");
		Tap("BtnBusstop_2505");
		Assert.Equal("2305,2505", string.Join(",", resort.editMapViewFactory.editMapView.mapView.currentRoute));
		Tap("BtnEditMapNext");
		UserBus userBus = Singleton<ServerDataManager>.I.userBuses[0];
		Assert.True(m_game.RunUntil(() => Singleton<ServerDataManager>.I.GetUserBus(userBus.id).routesInt.Count >= 2, 300));
		Assert.Contains("Bus route enter", Player.Do("look"));
		Assert.Equal("", Player.Do("tap OK"));
		Assert.StartsWith("2305,2505", Singleton<ServerDataManager>.I.GetUserBus(userBus.id).routes);
		// The first route decided: the secretary's talk (tutorial 35)
		Assert.Contains("Tutorial resort bus route reset 1", Player.Do("wait 1") + Player.Do("look"));
		Player.Do("tap TalkNext");

		// The bus runs its route on the map
		CarView bus = resort.resortManager.carManager.GetCarView(userBus.id);
		Vector3 start = bus.transform.position;
		Player.Do("wait 3");
		Assert.NotEqual(start, bus.transform.position);

		// The camera follows the first bus, and the map takes no taps, until it reaches its stop: then the secretary's
		// talk (tutorial 13), and once it is tapped through the map takes taps again
		Assert.True(m_game.RunUntil(() => Singleton<TutorialManager>.I.openedId == TutorialId.ResortBusMoveEnd, 1800));
		Assert.Contains("Tutorial resort bus move end 1", Player.Do("wait 1") + Player.Do("look"));
		Player.TalkThrough();
		Tap("BtnUserBuildingDeco");
		Assert.Contains("DecorationBuy_1011", Player.Do("look"));
		Tap("BtnClose");

		// A second bus of the list, bought the same way: its route can't start at a stop of a closed area (2506)
		Tap("BtnUserBuildingBusstop");
		Tap("BusList_2");
		Tap("OK");
		Assert.True(m_game.RunUntil(() => Singleton<ServerDataManager>.I.userBuses.Count == 2, 300));
		UserBus second = Singleton<ServerDataManager>.I.userBuses[1];
		ResortEditMapView editor = resort.editMapViewFactory.editMapView;
		Player.Do("wait 2");
		Tap("BtnBusstop_2506");
		Assert.Empty(editor.mapView.currentRoute);
		Tap("BtnBusstop_2305");
		Tap("BtnBusstop_2505");
		Tap("BtnEditMapNext");
		Assert.True(m_game.RunUntil(() => Singleton<ServerDataManager>.I.GetUserBus(second.id).available, 300));
		Tap("OK");
		// The bottom menu's route button opens the editor on the first bus, the strip's next on the second: its route drawn
		// on, the reset, and the next stop tapped starts it anew, the other way
		Tap("BtnBusRoute");
		Assert.Equal(userBus.id, editor.editUserBusId);
		Tap("BtnSelectBusNext");
		Assert.Equal(second.id, editor.editUserBusId);
		Assert.Contains("BtnSelectBusBack", Player.Do("look"));
		Tap("BtnBusstop_2305");
		Tap("BtnBusstop_2505");
		Tap("BtnEditMapBack");
		Tap("BtnBusstop_2505");
		Assert.Equal("2505", string.Join(",", editor.mapView.currentRoute));
		Tap("BtnBusstop_2305");
		Tap("BtnEditMapNext");
		Assert.True(m_game.RunUntil(() => Singleton<ServerDataManager>.I.GetUserBus(second.id).routes.StartsWith("2505,2305"), 300));
		Tap("OK");

		// Started again, the camera follows no bus: the bus is tapped: its info popup, closed by its close button, and the
		// resort takes taps again
		m_game.StartAgain();
		FerryAndPlaneTests.InfoPopupIsClosedByItsCloseButton("Bus_" + userBus.id, "BusInfoPopup", "Shuttle");
	}
}

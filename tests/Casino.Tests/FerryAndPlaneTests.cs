using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// A plane and a ferry bought from the building list's tabs by taps, once the resort has the
/// three open buildings the list asks for (fewer lock them, as the first run's rule); the plane's
/// and the ferry's info popups, opened and closed.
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
	/// The three open buildings, built from the list by taps (on its buildings' tab: it opens on the last one open, the first
	/// run's decorations): the cafe opens at once, the hotel and the casino once sped up.
	/// </summary>
	internal static void BuildThreeOpen()
	{
		foreach (string name in new[] { "BtnUserBuildingBuild", "BuildingCategory_5", "Building_401", "BtnUserBuildingOK", "UserBuilding_3",
			"BtnUserBuildingBuild", "Building_101", "BtnUserBuildingOK", "UserBuilding_2", "BtnUserBuildingSpeedup", "Gold", "UserBuilding_2",
			"BtnUserBuildingBuild", "Building_201", "BtnUserBuildingOK", "UserBuilding_1", "BtnUserBuildingSpeedup", "Gold", "UserBuilding_1" })
		{
			Tap(name);
		}
		Assert.Equal(3, Singleton<ServerDataManager>.I.userBuildings.FindAll(building => building.state == UserBuilding.State.Open).Count);
		Player.Do("wait 2");
	}

	private static void Tap(string name)
	{
		Assert.Equal("", Player.Do("tap " + name));
		// The secretary's talk that a tutorial met the first time brings (the first building built or opened, a level-up, …)
		Player.TalkThrough();
	}

	[Fact]
	public void PlaneAndFerryAreBoughtFromTheirTabs()
	{
		NewUser.IntoResort(m_game);
		BuildThreeOpen();

		// The plane's tab: the jet bought for its price; then the ferry's tab and its ferry
		long money = Singleton<ServerDataManager>.I.user.money;
		Tap("BtnUserBuildingAirplane");
		Tap("PlaneFerryList_1");
		Tap("OK");
		Assert.True(m_game.RunUntil(() => Singleton<ServerDataManager>.I.GetUserPlaneFerryById(1) != null, 300));
		Assert.Equal(money - 500, Singleton<ServerDataManager>.I.user.money);
		Player.Do("wait 2");
		Assert.Contains("AirPlane_1", Player.Do("look"));

		// Its row's upgrade in the airport's traffic list: the popup shows the next level's guests and cost, its submit pays
		// it; the top level offers none
		Tap("BtnAirport");
		Tap("BtnTrafficListPlane");
		Tap("UpgradeAirplane_1");
		Assert.Contains("\"Update title 1 2\" \"Update message Jet 2\" \"Island visitors\" \"+5%\" \"+10%\" \"600\"", Player.Do("look"));
		Tap("BtnSubmit");
		Assert.True(m_game.RunUntil(() => Singleton<ServerDataManager>.I.GetUserPlaneFerryById(1).level == 2, 300));
		Assert.Equal(money - 500 - 600, Singleton<ServerDataManager>.I.user.money);
		Assert.Equal(13, Singleton<ServerDataManager>.I.GetUserPlaneFerryById(1).modelId);
		Assert.False(Singleton<ServerDataManager>.I.GetUserPlaneFerryById(1).isUpgradable);
		Player.Do("wait 2");

		// A tap on the plane shows its info button, whose popup its close button closes; the resort takes taps again
		InfoPopupIsClosedByItsCloseButton("AirPlane_1", "PlaneFerryInfoPopup", "Jet");

		Tap("BtnUserBuildingFerry");
		Tap("PlaneFerryList_2");
		Tap("OK");
		Assert.True(m_game.RunUntil(() => Singleton<ServerDataManager>.I.GetUserPlaneFerryById(2) != null, 300));
		Assert.Equal(money - 500 - 600 - 400, Singleton<ServerDataManager>.I.user.money);

		// The ferry port, now at its next level, still opens; its traffic list's close takes the list off the screen
		Tap("BtnFerryPort");
		Tap("BtnTrafficListFerry");
		Assert.Contains("(TrafficPopupView): \"Traffic list title ferry\" \"Ferry\"", Player.Do("look"));
		Tap("BtnTrafficPopupClose");
		Assert.DoesNotContain("TrafficPopupView", Player.Do("look"));

		// The ferry's bubble's upgrade costs more than is held: the game refuses it and sends nothing
		string ferry = "Ferry_" + Singleton<ServerDataManager>.I.GetUserPlaneFerryById(2).id;
		Tap(ferry);
		Tap("BtnUserBuildingUpgrade");
		Tap("BtnSubmit");
		Assert.Contains("\"Short money\"", Player.Do("look"));
		Tap("OK");
		Assert.Equal(1, Singleton<ServerDataManager>.I.GetUserPlaneFerryById(2).level);
		Assert.Single(m_game.server.requests, request => request == "POST /ajax/planeferry/upgrade");

		// The ferry, paused while its bubble and popup were up, sails on as after the popup's close
		Assert.True(m_game.RunUntil(() => !Player.Do("look").Contains(ferry), 300));
	}

	/// <summary>
	/// A tap on a plane, ferry or bus shows its info button, whose popup shows its name; the popup's
	/// close button closes it, and the resort takes taps again (a building's tap shows its bubble).
	/// </summary>
	internal static void InfoPopupIsClosedByItsCloseButton(string vehicle, string popup, string name)
	{
		Tap(vehicle);
		Tap("BtnUserBuildingInfo");
		Assert.Contains(popup + "(Clone) (" + popup + "): \"" + name + "\"", Player.Do("look"));
		Tap("BtnClose");
		Assert.DoesNotContain(popup, Player.Do("look"));
		Tap("UserBuilding_1");
		Assert.Contains("UserBuildingInfo(Clone) (UserBuildingInfoView)", Player.Do("look"));
	}

	[Fact]
	public void CasinoRewardPlaneIsPutAwayAndSetUpAgain()
	{
		// The seaplane won at the casino's token exchange for 100 chips waits at level 0 in the plane tab
		CasinoEntryTests.IntoCasino(m_game);
		Player.Do("tap RewardUnlock");
		Player.Do("wait 2");
		Player.Do("tap TokenExchange");
		// Its first opening: the secretary's line on it (tutorial 36)
		Assert.Contains("Tutorial casino gift explain 1", Player.Do("wait 2") + Player.Do("look"));
		Player.Do("tap TalkNext");
		Player.Do("tap CasinoReward_403");
		Player.Do("wait 1");
		Player.Do("tap BtnOK");
		Player.Do("wait 3");
		Assert.Contains("GiftGetPopup(Clone) (GiftGetPopup): \"Seaplane\"", Player.Do("look"));
		Player.Do("tap GiftGetPopup(Clone)/BtnOK");
		Player.Do("tap TokenExchangeView(Clone)/BtnClose");
		// It is offered once the game loads the user's data again: back at the title, the cache cleared, started anew
		foreach (string line in new[] { "tap BtnMenu", "tap BtnSetting", "tap BtnBackTitle", "tap OK", "tap BtnClearCache", "tap OK", "tap OK", "tap TitleStart" })
		{
			Player.Do(line);
		}
		Assert.True(m_game.RunUntil(() => CasinoApp.I.currentController is ResortController && CasinoApp.I.currentController.ready, 1800));
		// Back in the resort its return talk (tutorial 8) shows first and takes the first tap, wherever it lands
		Assert.Contains("Tutorial resort return 1", Player.Do("look"));
		Tap("TalkNext");
		BuildThreeOpen();
		Tap("BtnUserBuildingAirplane");
		Player.Do("wait 2");
		Tap("PlaneFerryList_3");
		Tap("OK");
		Player.Do("wait 3");

		// A tap on it offers Put; put away, it waits in storage and is set up again from the tab
		Tap("AirPlane_3");
		Player.Do("wait 2");
		Tap("BtnUserBuildingPut");
		Player.Do("wait 2");
		Assert.Contains("\"Put away car Seaplane\"", Player.Do("look"));
		Tap("OK");
		Assert.True(m_game.RunUntil(() => Singleton<ServerDataManager>.I.userPlaneFerryStorages.Count == 1, 300));
		Assert.Null(Singleton<ServerDataManager>.I.GetUserPlaneFerryById(3));
		int stored = Singleton<ServerDataManager>.I.userPlaneFerryStorages[0].userPlaneFerryId;
		Player.Do("wait 2");
		// The put-away's connecting showed the loading view, and none of its loading panel
		Assert.DoesNotContain("Nowloading", Player.Do("look"));
		Tap("BtnUserBuildingAirplane");
		Player.Do("wait 2");
		// Listed once, by its storage row: set up, it was no longer offered
		Assert.Single(Regex.Matches(Player.Do("look"), "\"Seaplane\""));
		Tap("UserPlaneFerryStorageList_" + stored);
		Tap("OK");
		Assert.True(m_game.RunUntil(() => Singleton<ServerDataManager>.I.GetUserPlaneFerryById(3) != null, 300));
		Assert.Empty(Singleton<ServerDataManager>.I.userPlaneFerryStorages);
		Player.Do("wait 3");

		// One plane may stand (mpfc): with the seaplane up, the jet is locked and can't be bought
		Tap("BtnUserBuildingAirplane");
		Player.Do("wait 2");
		Assert.Contains("\"Jet\" \"500\" \"Plane ferry max setup text\"", Player.Do("look"));
		Assert.StartsWith("nothing to tap", Player.Do("tap PlaneFerryList_1"));
	}
}

using Xunit;

/// <summary>
/// A friend's resort, visited from a new user's resort as the start's `Other` does: it loads the
/// friend's data from the server and is shown with the friend's building and the friend standing in it;
/// its left menu leads to video poker and the old slot, and its back button to where the visit came from; her
/// shark and trash pay the visitor, and the stay's earnings while away are paid on coming home.
/// </summary>
[Collection("GameStart")]
public class FriendResortTests
{
	private readonly GameStartFixture m_game;

	public FriendResortTests(GameStartFixture game)
	{
		m_game = game;
	}

	[Fact]
	public void FriendsResortBecomesReadyAndShowsTheFriendsBuilding()
	{
		NewUser.IntoResort(m_game);
		Player.SwitchTo(ControllerName.Other);
		Assert.True(m_game.RunUntil(() => CasinoApp.I.currentController is OtherResortController && Player.IsUp(), 1800));

		// The friend's name and level, the building of the server's state tapped by its place,
		// and the friend standing in the resort
		string look = Player.Do("look");
		Assert.Contains("\"Rosa\" \"5\"", look);
		Assert.Contains("UserBuilding_1", look);
		Assert.Contains("Chara_", look);
		Assert.DoesNotContain("Unit second", look);
		Assert.Contains("POST /ajax/visitor/visit", m_game.server.requests);
		// No build menu of her resort; her bar follows her and stops following
		Assert.DoesNotContain("BtnUserBuildingBuild", look);
		Assert.Contains("\"Friend follow\"", Player.Do("tap BtnFollow") + Player.Do("look"));
		Player.Do("tap OK");
		Assert.Contains("\"Friend unfollow\"", Player.Do("tap BtnRemove") + Player.Do("look"));
		Player.Do("tap OK");

		// A tap on her building opens its info, and the game logs no fault to the server
		int logged = m_game.server.requests.FindAll(request => request == "POST /ajax/applicationlog/log").Count;
		Player.Do("tap UserBuilding_1");
		Player.Do("wait 1");
		Assert.Contains("UserBuildingInfo(Clone) (UserBuildingInfoView): \"Grade 2\" \"Hotel\"", Player.Do("look"));
		Assert.Equal(logged, m_game.server.requests.FindAll(request => request == "POST /ajax/applicationlog/log").Count);

		// Her shark (two hits) and a piece of her trash pay the visitor their rewards (200, 50), had from the server
		// back home
		long money = Singleton<ServerDataManager>.I.user.money;
		Player.Do("tap BtnShark_0");
		Player.Do("tap BtnShark_0");
		Player.Do("tap BtnTrash_1_50");
		Assert.Contains("POST /ajax/communication/pickuptrash", m_game.server.requests);

		// Visited from the resort, her back button goes home to it; her resort again from the resort's friend list
		Assert.DoesNotContain("BtnBackCasino", look);
		Assert.Contains("controller Resort (", Player.Do("tap BtnBackResort"));
		Assert.True(m_game.RunUntil(() => Singleton<ServerDataManager>.I.user.money == money + 250, 300));
		Player.Do("tap BtnFriendList");
		Player.Do("tap BtnFriendResort_1");

		// The left menu's old slot (the rival's talk first, the first time): after a spin, Home shows the
		// result (with no avatar drawn: a new user has none before the casino's first visit) and goes to the casino
		Player.Do("tap BtnMenuLeft1");
		Player.Do("wait 2");
		Player.TalkThrough();
		Assert.True(m_game.RunUntil(() => CasinoApp.I.currentController is OnlineSlotController, 1800));
		Player.Do("tap Spin");
		Assert.Contains("POST /ajax/slot/spin", m_game.server.requests);
		Player.Do("wait 8");
		Assert.Contains("controller OnlineCasino", Player.Do("tap Home"));

		// The casino's first talk, then back at her resort, the left menu's video poker, whose Home goes to the casino
		Player.Do("tap TalkNext");
		Player.Do("tap TalkNext");
		Player.SwitchTo(ControllerName.Other);
		Assert.True(m_game.RunUntil(() => CasinoApp.I.currentController is OtherResortController && Player.IsUp(), 1800));
		Assert.Contains("controller OnlinePoker", Player.Do("tap BtnMenuLeft2"));
		Assert.Contains("controller OnlineCasino", Player.Do("tap Home"));

		// The avatar chosen and its talk, then visited from the casino's friend list, her back button goes back to the casino
		Player.Do("tap BtnEnter");
		Player.Do("tap TalkNext");
		Player.Do("tap RewardUnlock");
		Player.Do("tap BtnFriendList");
		Player.Do("tap BtnFriendResort_1");
		Assert.DoesNotContain("BtnBackResort", Player.Do("look"));
		Assert.Contains("controller OnlineCasino", Player.Do("tap BtnBackCasino"));
	}

	[Fact]
	public void TheGuestsCoinsOfTheStayArePaidOnComingHome()
	{
		// A new user's three open buildings, a jet and a ferry (two passengers each) and a bus on its route by the
		// open area's two stops
		ResortController resort = NewUser.IntoResort(m_game);
		BusRouteTests.OpenThree(m_game, resort);
		resort.buildingListView.SendCreatePlaneFerry(1);
		resort.buildingListView.SendCreatePlaneFerry(2);
		Assert.True(m_game.RunUntil(() => Singleton<ServerDataManager>.I.userPlaneFerries.Count == 2, 300));
		Player.Do("wait 2");
		Player.TalkThrough();
		foreach (string name in new[] { "BtnUserBuildingBusstop", "BusList_1", "OK", "BtnBusstop_2305", "BtnBusstop_2505", "BtnEditMapNext", "OK" })
		{
			Player.Do("tap " + name);
			Player.TalkThrough();
		}
		Assert.True(m_game.RunUntil(() => Singleton<ServerDataManager>.I.userBuses[0].routesInt.Count >= 2, 300));

		// Loaded again, the resort has a guest in a building by the route, who comes out and brings its coins; the
		// user stays a while, visits the friend and comes back: the stay's earnings while away are the user's, and told
		m_game.StartAgain();
		Player.Do("wait 10");
		// (the ferry's guests step ashore and head for the ferry port's bus stop)
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<ResortCharaView>(), guest => guest.towardBusstopModelPosId == ResortBgView.FERRY_PORT_BUSSTOP_MODEL_POS_ID);
		Player.Do("tap BtnFriendList");
		Assert.Contains("controller OtherResort (", Player.Do("tap BtnFriendResort_1"));
		long money = Singleton<ServerDataManager>.I.user.money;
		Player.Do("wait 5");
		Assert.Contains("controller Resort (", Player.Do("tap BtnBackResort"));
		Assert.Contains("POST /ajax/user/addbonusmoney", m_game.server.requests);
		Assert.True(Singleton<ServerDataManager>.I.user.money > money);
		// (told after the alerts of the user's own kraken and shark, which the resort's load queues first)
		Assert.True(m_game.RunUntil(() => TableScene.Field<UILabel>(UnityEngine.Object.FindObjectOfType<GameInformationView>(), "m_messageLabel").text.StartsWith("Get resort bonus"), 900));
	}

	[Fact]
	public void AReturningUsersHomeFromTheOldSlotGoesToTheCasino()
	{
		// Started again on the device, no table's socket opened since: Home from her resort's old slot,
		// after a spin, still goes to the casino
		NewUser.IntoResort(m_game);
		m_game.StartAgain();
		Player.Do("tap BtnFriendList");
		Assert.Contains("controller OtherResort", Player.Do("tap BtnFriendResort_1"));
		Assert.True(m_game.RunUntil(Player.IsUp, 1800));
		// (the rival's talk first, the first time, a tap a line)
		Player.Do("tap BtnMenuLeft1");
		Player.Do("wait 2");
		Player.TalkThrough();
		Assert.True(m_game.RunUntil(() => CasinoApp.I.currentController is OnlineSlotController, 1800));
		Player.Do("tap Spin");
		Player.Do("wait 8");
		Assert.Contains("controller OnlineCasino", Player.Do("tap Home"));
	}
}

using System;
using System.Collections.Generic;
using Xunit;

/// <summary>
/// The resort of a new user, as the start leads into it (registered by typing, the first run's
/// talks tapped through, the news the resort shows first closed), on the Player's scene.
/// </summary>
[Collection("GameStart")]
public class ResortTests
{
	// A building of the stand-in's master data that takes no time to build, and one that takes a minute
	private const int CAFE = 401;
	private const int HOTEL = 101;

	private readonly GameStartFixture m_game;

	public ResortTests(GameStartFixture game)
	{
		m_game = game;
	}

	/// <summary>
	/// A new user's resort; where the tests do not start from an empty resort, the one that is up.
	/// </summary>
	private ResortController IntoResort(bool empty = false)
	{
		if (!empty && CasinoApp.I.currentController is ResortController && Singleton<ServerDataManager>.I.user != null)
		{
			return CasinoApp.I.currentController as ResortController;
		}
		m_game.NewDevice();
		return NewUser.IntoResort(m_game);
	}

	/// <summary>
	/// A user's tap: the name must be there to tap.
	/// </summary>
	private static void Tap(string name)
	{
		Assert.Equal("", Player.Do("tap " + name));
		// The secretary's talk that a tutorial met the first time brings (the first building built or opened, a level-up, …)
		Player.TalkThrough();
	}

	private bool RunUntil(Func<bool> condition)
	{
		return m_game.RunUntil(condition, 300);
	}

	private static UserBuilding Built(int buildingId)
	{
		return Singleton<ServerDataManager>.I.userBuildings.Find(building => building.buildingId == buildingId);
	}

	/// <summary>
	/// The bottom menu's build button, the buildings' tab (the list opens on the last one open, the first run's
	/// decorations), the building in the list, OK where the list puts it.
	/// </summary>
	private void Build(int buildingId)
	{
		Tap("BtnUserBuildingBuild");
		Tap("BuildingCategory_5");
		Tap("Building_" + buildingId);
		Tap("BtnUserBuildingOK");
		Assert.True(RunUntil(() => Built(buildingId) != null));
	}

	/// <summary>
	/// The server's entry of the list with the id, or null.
	/// </summary>
	private Dictionary<string, object> ServerItem(string list, int id)
	{
		Dictionary<string, object> user = null;
		Singleton<NetworkManager>.I.Get("/ajax/user/refresh", null, null, res => user = res);
		m_game.RunUntil(() => user != null, 300);
		return Util.ParseListDictionary(user, list).Find(item => Util.ParseInt(item, "id") == id);
	}

	/// <summary>
	/// Whether the server refuses the request (answers it with an error message).
	/// </summary>
	private bool Refused(string path, params string[] data)
	{
		string refused = null;
		Singleton<NetworkManager>.I.Post(path, data, null, res => refused = "", (message, res) => refused = message, NetworkManager.RequestOptions.NO_ERROR_POPUP);
		return RunUntil(() => refused != null) && refused != "";
	}

	[Fact]
	public void TwoBuildingsAreBuiltMovedSpedUpAndUpgradedByTaps()
	{
		IntoResort(true);
		Build(CAFE);
		Build(HOTEL);
		UserBuilding cafe = Built(CAFE);
		UserBuilding hotel = Built(HOTEL);
		// (less the first run's palm)
		Assert.Equal(3000 - 100 - 200 - 300, Singleton<ServerDataManager>.I.user.money);

		// The cafe, built at once, opens at a tap; the next tap selects it: its info popup closes at
		// any tap, and the next selects it again; its arrow onto the hotel's place offers the swap, whose
		// popup's yes trades their places; the map's arrow over the free first place (there is none over
		// a taken place) moves it there
		int hotelPos = hotel.pos;
		int cafePos = cafe.pos;
		Tap("UserBuilding_" + cafe.pos);
		Assert.True(RunUntil(() => cafe.state == UserBuilding.State.Open));
		Tap("UserBuilding_" + cafe.pos);
		Tap("BtnUserBuildingInfo");
		Assert.Contains("UserBuildingInfoPopup(Clone) (UserBuildingInfoPopup): \"Cafe\"", Player.Do("look"));
		Tap("UserBuilding_" + cafe.pos);
		Assert.DoesNotContain("UserBuildingInfoPopup", Player.Do("look"));
		Tap("UserBuilding_" + cafe.pos);
		Tap("BtnMove");
		Tap("BtnBuildingCursorLeft");
		Tap("BtnUserBuildingChange");
		Tap("BtnChangeYes");
		Assert.True(RunUntil(() => cafe.pos == hotelPos && hotel.pos == cafePos));
		Assert.Equal(hotelPos, Util.ParseInt(ServerItem("userBuildings", cafe.id), "pos"));
		Tap("UserBuilding_" + cafe.pos);
		Tap("BtnMove");
		Assert.DoesNotContain("BtnBuildingArrow_" + hotel.pos, Player.Do("look"));
		Tap("BtnBuildingArrow_1");
		Tap("BtnUserBuildingOK");
		Assert.True(RunUntil(() => cafe.pos == 1));
		Assert.Equal(1, Util.ParseInt(ServerItem("userBuildings", cafe.id), "pos"));

		// The hotel, a minute from done, is sped up for gold
		Tap("UserBuilding_" + hotel.pos);
		Tap("BtnUserBuildingSpeedup");
		Tap("Gold");
		Assert.True(RunUntil(() => hotel.state == UserBuilding.State.Open));

		// The cafe goes up a level, sped up too
		Tap("UserBuilding_1");
		Tap("BtnUserBuildingUpgrade");
		Tap("BtnSubmit");
		Assert.True(RunUntil(() => Built(CAFE).state == UserBuilding.State.Upgrading));
		Tap("UserBuilding_1");
		Tap("BtnUserBuildingSpeedup");
		Tap("Gold");
		Assert.True(RunUntil(() => Built(CAFE).level == 2));
		Assert.Equal(3000 - 100 - 200 - 300 - 400, Singleton<ServerDataManager>.I.user.money);
		// (at its top level it gives its avatar, whose popup, once its OK shows, the next tap closes)
		Assert.True(m_game.RunUntilAvatarPopupOK());
		Tap("BtnYes");

		// The beach shop's places are all in the closed beach: no free place, a popup, nothing sent
		int creates = m_game.server.requests.FindAll(request => request == "POST /ajax/building/create").Count;
		Tap("BtnUserBuildingBuild");
		Tap("Building_301");
		Assert.True(Singleton<CommonUIManager>.I.IsActive());
		Assert.Equal(creates, m_game.server.requests.FindAll(request => request == "POST /ajax/building/create").Count);
		Assert.Null(Built(301));
	}

	[Fact]
	public void SecondBuildingWhileTheOnlyBuilderIsBusyOffersTheBuilderExtension()
	{
		ResortController resort = IntoResort(true);
		// The hotel, a minute from done, keeps the one builder
		Build(HOTEL);

		// The casino finds no builder: the game's popup offers the extension, and its button the shop (the master's
		// builder for 30 gold)
		Tap("BtnUserBuildingBuild");
		Tap("Building_201");
		Assert.True(Singleton<CommonUIManager>.I.IsActive());
		Tap("OK");
		Assert.True(resort.menu.IsOpenBuilderExtensionShopView());

		// A new user's 10 gold is short: the buy asks nothing of the server and offers the gold shop instead
		Tap("BtnOK");
		Assert.True(Singleton<CommonUIManager>.I.IsActive());
		Assert.DoesNotContain(m_game.server.requests, request => request.EndsWith("/ajax/builderextension/create"));
		Tap("Close");
		Tap("BtnClose");
		Assert.False(resort.menu.IsOpenBuilderExtensionShopView());
		Assert.Equal(1, Singleton<ServerDataManager>.I.user.builder);
		Assert.Null(Built(201));
	}

	[Fact]
	public void IncomeIsCollectedByATapOnItsCoin()
	{
		IntoResort(true);
		// The volcano erupts at the fifth tap, with 5 to 10 coins; the next request that spends money, or the resort's
		// frame once 5 seconds have passed since the last report, reports the reaction, which the server counts
		int rewinds = m_game.server.requests.FindAll(request => request == "POST /ajax/building/rewind").Count;
		for (int tap = 0; tap < 5; tap++)
		{
			Tap("BtnVolcano");
		}
		Assert.InRange(Singleton<ServerDataManager>.I.user.money, 2905, 2910);
		Build(CAFE);
		Assert.True(RunUntil(() => m_game.server.requests.FindAll(request => request == "POST /ajax/building/rewind").Count > rewinds));
		Dictionary<string, object> user = null;
		Singleton<NetworkManager>.I.Get("/ajax/user/refresh", null, null, res => user = res);
		Assert.True(RunUntil(() => user != null));
		Assert.Equal(1, Util.ParseInt(Util.ParseDictionary(user, "reactionCounts"), "1"));
		UserBuilding cafe = Built(CAFE);
		Tap("UserBuilding_" + cafe.pos);
		Assert.True(RunUntil(() => cafe.state == UserBuilding.State.Open));
		long money = Singleton<ServerDataManager>.I.user.money;

		// The coin shows two minutes after the opening (300 an hour for each of its 2 guests: 20 by then), on the
		// clock: the device's frames keep to it meanwhile
		UnityEngine.Engine.HoldPace(150f);
		Assert.True(m_game.RunUntil(() => UnityEngine.Object.FindObjectOfType<CoinView>() != null, 4500));
		// Meanwhile the secretary's talk on the first building opened (tutorial 9) has shown
		Assert.Equal(TutorialId.ResortHotel, Singleton<TutorialManager>.I.openedId);
		Player.TalkThrough();
		int syncs = m_game.server.requests.FindAll(request => request == "POST /ajax/building/sync").Count;
		Tap("IconCoin_" + cafe.pos);
		Assert.InRange(Singleton<ServerDataManager>.I.user.money - money, 20, 25);

		// The next sync (at most 20 seconds on) hands it to the server
		Assert.True(m_game.RunUntil(() => m_game.server.requests.FindAll(request => request == "POST /ajax/building/sync").Count > syncs, 900));
		Assert.Equal(cafe.collectedAt, Util.ParseInt(ServerItem("userBuildings", cafe.id), "colAt"));
	}

	[Fact]
	public void BuildingIsStoredAndPutBackByTaps()
	{
		IntoResort(true);
		// The hotel, alone and a minute from done: its move's put is refused, as the last building stays
		Build(HOTEL);
		UserBuilding hotel = Built(HOTEL);
		Tap("UserBuilding_" + hotel.pos);
		Tap("BtnMove");
		Tap("BtnUserBuildingPut");
		Assert.True(Singleton<CommonUIManager>.I.IsActive());
		Tap("OK");
		Tap("BtnUserBuildingCancel");
		Assert.DoesNotContain("POST /ajax/building/house", m_game.server.requests);

		// Sped up, it frees the builder for the casino, five minutes from done, which its move's put and the popup's yes store
		Tap("UserBuilding_" + hotel.pos);
		Tap("BtnUserBuildingSpeedup");
		Tap("Gold");
		Assert.True(RunUntil(() => Built(HOTEL).state == UserBuilding.State.Open));
		Build(201);
		UserBuilding casino = Built(201);
		Tap("UserBuilding_" + casino.pos);
		Tap("BtnMove");
		Tap("BtnUserBuildingPut");
		// The popup tells the time it will take to build again
		Assert.Contains("\"House message 5Unit minute 0Unit second\"", Player.Do("look"));
		Tap("BtnHouseYes");
		Assert.True(RunUntil(() => Built(201) == null));
		Assert.True(Singleton<ServerDataManager>.I.userBuildingStorages.Exists(stored => stored.buildingId == 201));
		Assert.Null(ServerItem("userBuildings", casino.id));

		// Put back on a taken place (the hotel's, which the game itself offers no OK for) the server refuses it
		Assert.True(Refused("/ajax/building/rebuild", "ubId", casino.id.ToString(), "pos", hotel.pos.ToString()));

		// Put back by the storage tab's entry and OK on its own place: it stands there, built again in its stored time
		// (the casino's five minutes), and the storage is empty
		Tap("BtnUserBuildingStorage");
		// (its entry's info first: the stored casino's details)
		Tap("BuildingStorageInfo_" + casino.id);
		Assert.Contains("BuildingInfoPopup(Clone) (BuildingInfoPopup): \"Casino\"", Player.Do("look"));
		Tap("BtnOK");
		Tap("UserBuildingStorage_" + casino.id);
		Tap("BtnUserBuildingOK");
		Assert.True(RunUntil(() => Built(201) != null));
		Assert.Equal(casino.pos, Built(201).pos);
		Assert.Equal(UserBuilding.State.ReBuilding, Built(201).state);
		Assert.Empty(Singleton<ServerDataManager>.I.userBuildingStorages);
		Dictionary<string, object> rebuilt = ServerItem("userBuildings", casino.id);
		Assert.Equal(casino.pos, Util.ParseInt(rebuilt, "pos"));
		Assert.Equal((int)UserBuilding.State.ReBuilding, Util.ParseInt(rebuilt, "state"));
		Assert.InRange(Util.ParseInt(rebuilt, "compAt") - Util.UnixTimestamp, 290, 301);
	}

	[Fact]
	public void PartitionIsOpenedByTapsTheUserGoesUpALevelAndTheBeachShopStandsThere()
	{
		ResortController resort = IntoResort(true);
		Assert.Equal(Partition.State.Close, CasinoApp.I.GetPartition(2).state);
		// The user past the talk on the areas, met at the first guest reward (TotalGuestRewardTests), as its end clears it
		Singleton<TutorialManager>.I.SendClearTutorial(TutorialId.ResortArea);
		Assert.True(RunUntil(() => Singleton<ServerDataManager>.I.ExistUserTutorial(31)));

		// The beach's signboard opens the area's popup; its submit starts the work, for 1000
		Tap("BtnPartition_2");
		Tap("BtnSubmit");
		Assert.True(RunUntil(() => CasinoApp.I.GetPartition(2).state == Partition.State.Upgrading));
		Assert.Equal(3000 - 100 - 1000, Singleton<ServerDataManager>.I.user.money);

		// Ten minutes of work, sped up for 3 gold (one for each four minutes left): the partition's clock, its speed-up button, the gold popup
		Tap("ClockPartition_2");
		Tap("BtnUserBuildingSpeedup");
		Tap("Gold");
		Assert.True(RunUntil(() => CasinoApp.I.GetPartition(2).state == Partition.State.Open));
		Assert.Equal(10 - 3, CasinoApp.I.gold);
		Assert.Equal((int)Partition.State.Open, Util.ParseInt(ServerItem("partitions", 2), "state"));

		// The area's opening effect, then the secretary's talk on the first area opened (tutorial 32), tapped through
		Assert.True(RunUntil(Singleton<TutorialManager>.I.IsOpened));
		Assert.Contains("Tutorial resort area open 1", Player.Do("wait 2") + Player.Do("look"));
		Player.TalkThrough();

		// The area's 100 experience (one for each 10 it cost) is level 1's worth: the level-up popup shows the beach shop
		// that level 2 opens, and its OK closes it
		Assert.True(RunUntil(resort.IsOpenLevelupPopup));
		Assert.Equal(2, Singleton<ServerDataManager>.I.user.level);
		Assert.Contains("\"Beach Shop\"", Player.Do("wait 2") + Player.Do("look"));
		// Its OK shows the exchange limit raised by the level's 1,000, the next closes it
		Tap("BtnOK");
		Assert.Equal(5000 + 1000, Singleton<ServerDataManager>.I.user.exchangeChip);
		Assert.Contains("\"5000\" \"6000\"", Player.Do("look"));
		Tap("BtnOK");
		Assert.False(resort.IsOpenLevelupPopup());

		// The beach's places (10001, 10002) take the beach shop now
		Build(301);
		Assert.InRange(Built(301).pos, 10001, 10002);
	}

	[Fact]
	public void TwoDecorationsAreBoughtByTaps()
	{
		IntoResort(true);
		// The first run's palm (the decorations' tutorial's, bought from the whole building list), then the bottom menu's
		// decoration button opens the list on its tab; a decoration none of which is held is bought from the shop, at the
		// free place the list puts it
		foreach (int decoration in new[] { 1021 })
		{
			Tap("BtnUserBuildingDeco");
			Tap("DecorationBuy_" + decoration);
			Tap("BtnUserBuildingOK");
			Assert.True(RunUntil(() => CasinoApp.I.userDecorations.Exists(placed => placed.decorationId == decoration)));
		}
		Assert.Equal(3000 - 100 - 150, Singleton<ServerDataManager>.I.user.money);
		Assert.Equal(1, CasinoApp.I.GetDecoration(1011).count);
		Assert.NotEqual(CasinoApp.I.userDecorations[0].pos, CasinoApp.I.userDecorations[1].pos);
		Assert.NotNull(ServerItem("userDecorations", CasinoApp.I.userDecorations[1].id));
	}

	/// <summary>
	/// The count on a building list tab's badge of new items, or null where the badge is hidden.
	/// </summary>
	private static string NewCount(BuildingListView.TabInfo tab)
	{
		CasinoUILabel count = UnityEngine.Object.FindObjectOfType<BuildingListTabInfo>().newBuildingCountText[(int)tab];
		return count.transform.parent.gameObject.activeSelf ? count.text : null;
	}

	[Fact]
	public void DecorationIsMovedAndSoldByTaps()
	{
		// The first run's palm
		IntoResort(true);
		Assert.True(RunUntil(() => CasinoApp.I.userDecorations.Count == 1));
		UserDecoration palm = CasinoApp.I.userDecorations[0];
		Assert.Equal(40002, palm.pos);

		// Its bubble's info popup closes at any tap, and the next shows the bubble again; its move:
		// the arrows set it on its place, then on the next place to the left
		Tap("UserDecoration_40002");
		Tap("BtnUserBuildingInfo");
		Assert.Contains("DecorationInfoPopup(Clone) (DecorationInfoPopup): \"Palm\" \"+1%\" \"A palm that shades the guests\"", Player.Do("look"));
		Tap("UserDecoration_40002");
		Assert.DoesNotContain("DecorationInfoPopup", Player.Do("look"));
		Tap("UserDecoration_40002");
		Tap("BtnMove");
		Tap("BtnBuildingCursorBottom");
		Tap("BtnBuildingCursorLeft");
		Tap("BtnUserBuildingOK");
		Assert.True(RunUntil(() => CasinoApp.I.userDecorations[0].pos == 40001));
		Assert.Equal(40001, Util.ParseInt(ServerItem("userDecorations", palm.id), "pos"));

		// The fountain, bought at the free 40002, turned and carried onto the palm's place: the swap
		// trades their places, the fountain facing as turned
		Tap("BtnUserBuildingDeco");
		Tap("DecorationBuy_1021");
		Tap("BtnUserBuildingOK");
		Assert.True(RunUntil(() => CasinoApp.I.userDecorations.Count == 2));
		UserDecoration fountain = CasinoApp.I.userDecorations.Find(placed => placed.decorationId == 1021);
		Tap("UserDecoration_40002");
		Tap("BtnMove");
		Tap("BtnBuildingCursorBottom");
		Tap("BtnBuildingCursorLeft");
		Tap("BtnUserBuildingRotate");
		Tap("BtnUserBuildingChange");
		Assert.True(RunUntil(() => fountain.pos == 40001 && palm.pos == 40002));
		Assert.Equal(1, fountain.direction);
		Assert.Equal(40001, Util.ParseInt(ServerItem("userDecorations", fountain.id), "pos"));

		// A swap from a place that holds none of the user's decorations (the closed beach's 40003) the server refuses
		Assert.True(Refused("/ajax/decoration/change", "beforePos", "40003", "afterPos", "40001", "dir", "0"));

		// The palm's bubble's put sells it off the map: still held, so it is placed again
		Tap("UserDecoration_40002");
		Tap("BtnUserBuildingPut");
		Assert.True(RunUntil(() => CasinoApp.I.userDecorations.Count == 1));
		Assert.Null(ServerItem("userDecorations", palm.id));
		// Placed once, it is no new one when the resort loads again
		Player.Do("tap BtnFriendList");
		Player.Do("tap BtnFriendResort_1");
		Assert.Contains("controller Resort (", Player.Do("tap BtnBackResort"));
		Tap("BtnUserBuildingDeco");
		Assert.Null(NewCount(BuildingListView.TabInfo.Decoration));
		// its items come over some frames, with their pictures loaded before
		Player.Do("wait 1");
		Tap("Decoration_1011");
		Tap("BtnUserBuildingOK");
		Assert.True(RunUntil(() => CasinoApp.I.userDecorations.Count == 2));
	}

	[Fact]
	public void BuildingListIsClosedByItsCloseButton()
	{
		ResortController resort = IntoResort();
		Tap("BtnUserBuildingBuild");
		// The hotels' tab: a hotel's details before it is built, closed by their OK; the gold shop from the list's gold
		Tap("BuildingCategory_7");
		Tap("BuildingInfo_101");
		Assert.Contains("BuildingInfoPopup(Clone) (BuildingInfoPopup): \"Hotel\"", Player.Do("look"));
		Tap("BtnOK");
		Tap("DiaShop");
		Assert.Contains("DiaShop(Clone) (DiaShopView)", Player.Do("look"));
		Tap("DiaShop(Clone)/BtnClose");
		// The hotels' tab shows its filter, sort and order by their texts, not their keys
		Tap("BuildingCategory_7");
		Assert.Contains("\"Resort list filter all\" \"Resort list sort get\" \"Resort list order ascend\"", Player.Do("look"));
		// Its sort steps on to the guests the buildings attract, the master's seventh level parameter
		Tap("BtnSort");
		Tap("BtnSort");
		Tap("BtnSort");
		Assert.Contains("\"Resort list sort attract\"", Player.Do("look"));
		Tap("BtnClose");
		Assert.False(resort.buildingListView.isOpen);

		// The closed list's close is out of reach: the settings' close is the one a tap finds, and then none is left
		Tap("BtnMenu");
		Tap("BtnSetting");
		Tap("BtnClose");
		Assert.DoesNotContain("BtnClose", Player.Do("look"));

		// The ferry's tab closes the same; the build button opens the list again on the tab last shown
		Tap("BtnUserBuildingFerry");
		Tap("BtnClose");
		Assert.False(resort.buildingListView.isOpen);
		Tap("BtnUserBuildingBuild");
		Assert.Contains("(BuildingListView): \"Ferry\" \"400\"", Player.Do("look"));

		// A shopping tab's last tile goes to the casino's token exchange
		Tap("BuildingCategory_5");
		Assert.Contains("controller OnlineCasino", Player.Do("tap MoveToTokenExchange"));
	}

	[Fact]
	public void PlaneIsPutAwayAndSetUpAgain()
	{
		ResortController resort = IntoResort();
		resort.buildingListView.SendCreatePlaneFerry(1);
		Assert.True(RunUntil(() => Singleton<ServerDataManager>.I.GetUserPlaneFerryById(1) != null));
		int id = Singleton<ServerDataManager>.I.GetUserPlaneFerryById(1).id;

		bool putAway = false;
		resort.SendPutPlaneFerry(id, () => putAway = true);
		Assert.True(RunUntil(() => putAway));
		Assert.False(Singleton<ServerDataManager>.I.ExistUserPlaneFerry(id));
		Assert.True(Singleton<ServerDataManager>.I.ExistUserPlaneFerryStorage(id));

		resort.buildingListView.SendSetupPlaneFerry(id);
		Assert.True(RunUntil(() => Singleton<ServerDataManager>.I.ExistUserPlaneFerry(id)));
		Assert.False(Singleton<ServerDataManager>.I.ExistUserPlaneFerryStorage(id));
		Assert.NotNull(ServerItem("userPlaneFerries", id));
	}

	[Fact]
	public void SeaCreaturesAreBeatenTrashPickedUpAndAVisitorsCoinTakenByTaps()
	{
		// After the first run the server stand-in's new user has a shark (at 2, reward 300), three pieces of trash, a
		// kraken (three hits, 1000) and Rosa visiting on the beach (her coin: 100)
		IntoResort(true);
		User user = Singleton<ServerDataManager>.I.user;
		long money = user.money;
		int exp = user.experience;
		int beaten = m_game.server.requests.FindAll(request => request == "POST /ajax/communication/beatshark").Count;

		// The shark takes two hits; the second beats it, and only then is the server told
		Tap("BtnShark_1");
		Assert.Equal(beaten, m_game.server.requests.FindAll(request => request == "POST /ajax/communication/beatshark").Count);
		Tap("BtnShark_1");
		Assert.Equal(beaten + 1, m_game.server.requests.FindAll(request => request == "POST /ajax/communication/beatshark").Count);

		// A piece of trash gives a point of experience, handed on with its request, whose answer brings the shark's reward
		Tap("BtnTrash_1_10");
		Assert.True(RunUntil(() => Singleton<ServerDataManager>.I.user.money == money + 300));
		Assert.Equal(exp + 1, Singleton<ServerDataManager>.I.user.experience);
		Assert.DoesNotContain("BtnTrash_1_10", Player.Do("look"));

		// The kraken, beaten by its third hit (its coins shown four seconds on), and the visitor's coin: its answer
		// has the money with all three rewards
		Tap("BtnKraken_1");
		Tap("BtnKraken_1");
		Tap("BtnKraken_1");
		Assert.Contains("POST /ajax/communication/beatkraken", m_game.server.requests);
		Player.Do("wait 2");
		Tap("VisitorCoin_1_0");
		Assert.Equal(money + 1400, Singleton<ServerDataManager>.I.user.money);
		Assert.DoesNotContain("VisitorCoin_1_0", Player.Do("look"));
	}

	[Fact]
	public void TreasureChestIsOpenedByATapAndItsPresentWaitsInTheBox()
	{
		// After the first run a chest waits in the new user's sea: a tap opens it, its popup names the present
		// (500 money), which goes to the present box, and OK closes it
		IntoResort(true);
		int presents = Singleton<ServerDataManager>.I.presentCount;
		Tap("Takarabako_" + Singleton<ServerDataManager>.I.user.id);
		Player.Do("wait 3");
		Assert.Contains("(TakarabakoGetPopup): \"500Unit money\"", Player.Do("look"));
		Assert.Equal(presents + 1, Singleton<ServerDataManager>.I.presentCount);
		Tap("BtnOK");
		string look = Player.Do("look");
		Assert.DoesNotContain("TakarabakoGetPopup", look);
		Assert.DoesNotContain("Takarabako_", look);

		// Once opened, it is gone: the server opens no second
		Assert.True(Refused("/ajax/treasure/open"));
	}
}

using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The casino floor is laid out from its background model: tappable machines, cashier and exit,
/// the seats and walking nodes of the guests; the server's casino data picks the tables and what
/// each machine's icon offers.
/// </summary>
[Collection("TableScene")]
public class CasinoFloorTests
{
	static Transform Node(string name, Transform parent, Vector3 position = default(Vector3))
	{
		var node = new GameObject(name).transform;
		node.parent = parent;
		node.localPosition = position;
		return node;
	}

	static GameObject FloorModel()
	{
		Transform bg = new GameObject("CasinoBgPrefab").transform;
		Transform bg00 = Node("BG_v00", bg);
		Node("hansha", bg00);
		Node("ba_GP2", bg00);
		Node("fugo_GP01", bg00);
		Node("bakara_01", bg);
		Node("ru_01", bg);
		Transform seats = Node("SittingPos", bg);
		Node("ru1", seats);
		Node("ru2", seats);
		Node("ba1", seats);
		Transform walking = Node("WalkingNode", bg);
		Node("node1", walking);
		Node("node2", walking);
		Node("ru1", Node("DealerPos", bg));
		Node("PlayerStartPos", bg, new Vector3(3f, 0f, -2f));
		return bg.gameObject;
	}

	/// <summary>
	/// Removes the managers made for the test, so that a game started later finds its own.
	/// </summary>
	static void Drop(GameObject managers)
	{
		if (managers.GetComponent<ServerDataManager>() != null) Singleton<ServerDataManager>.Destroy();
		if (managers.GetComponent<TutorialManager>() != null) Singleton<TutorialManager>.Destroy();
		if (managers.GetComponent<CasinoApp>() != null) Singleton<CasinoApp>.Destroy();
		if (managers.GetComponent<MaterialManager>() != null) Singleton<MaterialManager>.Destroy();
		Object.Destroy(managers);
		TableScene.Run(0.1f);
	}

	[Fact]
	public void FloorIsLaidOutFromTheModelAndTheServerData()
	{
		// Managers the floor asks that no started game holds are made for the test and go with it.
		var managers = new GameObject("CasinoFloorManagers");
		try
		{
			ServerDataManager data = Singleton<ServerDataManager>.I ?? managers.AddComponent<ServerDataManager>();
			if (Singleton<TutorialManager>.I == null) managers.AddComponent<TutorialManager>();
			if (Singleton<CasinoApp>.I == null)
			{
				// The app only answers questions here; it does not start the game.
				managers.AddComponent<MaterialManager>();
				managers.AddComponent<CasinoApp>().enabled = false;
			}
			data.ParseOnlineGameMenu(new Dictionary<string, object> { { "onlineGames", new Dictionary<string, object> { { "menu", new List<object> {
				new Dictionary<string, object> { { "id", 40L }, { "type", (long)OnlineGame.Type.Baccarat } },
			} } } } });
			data.ParseCasinoReward(new Dictionary<string, object> { { "casinoRewards", new List<object> {
				new Dictionary<string, object> { { "id", 90101L }, { "game", (long)OnlineGame.Type.Baccarat }, { "type", (long)Reward.Type.PlaneFerry }, { "itemId", 99999L }, { "reqPlayCount", 10L }, { "playCount", 4L }, { "nextOpen", true } },
			} } });
			TableScene.LoadBundle(AssetBundleLabel.CasinoModels__Bg.ToString(), FloorModel(), new GameObject("CasinoLightPrefab"));
			Resources.RegisterPrefab("Prefabs/View/Casino/CasinoMachineIconView", typeof(CasinoMachineIconViewV2));
			Resources.RegisterPrefab("Prefabs/Casino/ExchangeChipIcon", typeof(Transform));
			Resources.RegisterPrefab("Prefabs/Casino/ResortIcon", typeof(Transform));
			Camera camera = new GameObject("Camera").AddComponent<Camera>();

			CasinoBgView floor = TableScene.Create<CasinoBgView>("Prefabs/View/Casino/CasinoBgView");
			floor.Init(camera, camera, camera);

			// Each machine, the cashier and the exit answer a tap with their own button.
			var buttons = new List<string>();
			foreach (Button button in floor.GetComponentsInChildren<Button>(true))
			{
				buttons.Add(button.btnName);
			}
			Assert.Contains("BtnMachineBakara", buttons);
			Assert.Contains("BtnMachineRoulette", buttons);
			Assert.Contains("Btn3DObjectCach", buttons);
			Assert.Contains("Btn3DObjectResort", buttons);
			// Guests sit at their game's seats and walk between the nodes; the player starts at its mark.
			Assert.Equal(new List<string> { "ru1", "ru2" }, floor.GetcasinoMachinePlayerNode(OnlineGame.Type.Roulette).ConvertAll(x => x.name));
			Assert.Equal(2, floor.GetcasinoMachinePlayerNode(OnlineGame.Type.None).Count);
			Assert.Equal("DealerPos", floor.dealerPoses[0].parent.name);
			Assert.Equal(new Vector3(3f, 0f, -2f), floor.GetPlayerStartPos());

			// The server's daifugo flag puts its table in place of the baccarat one.
			floor.DaifugoEnable(true);
			Assert.True(floor.m_daifugoTableObject.activeSelf);
			Assert.False(floor.m_baccaratTableObject.activeSelf);

			// Walking up to the baccarat machine shows the listed game's icon with the plays left to
			// open its reward; the roulette, which the server does not list, shows none.
			Casino3DObjectView baccarat = floor.casino3dObjectViews.Find(x => x.transform.parent.name == "bakara_01");
			Casino3DObjectView roulette = floor.casino3dObjectViews.Find(x => x.transform.parent.name == "ru_01");
			baccarat.SetIconActive(true);
			roulette.SetIconActive(true);
			TableScene.Run(0.1f);
			Assert.True(baccarat.IsIconActive());
			Assert.Equal("BtnMachineBakara", baccarat.GetBtnName());
			Assert.Contains(camera.GetComponentsInChildren<CasinoUILabel>(true), x => x.text == "6");
			Assert.False(roulette.IsIconActive());
		}
		finally
		{
			Drop(managers);
		}
	}

	[Fact]
	public void AGolferOnTheFloorPlaysOnAfterBeingHiddenAndShownAgain()
	{
		var golfer = TableScene.Create<CasinoCharaView>();
		// The model InitAsync would load, as a golfer's.
		var model = new GameObject("Model").AddComponent<CharaModelView>();
		model.transform.parent = golfer.transform;
		TableScene.SetField(golfer, "m_model", model);
		var animator = model.SetAnimator<PutterGolfCharaAnimator>();
		golfer.PlayGolf();
		// Into the second putt (a putt takes 9.3 s), then hidden and shown again.
		TableScene.Run(10f);
		Assert.Equal("Wait", TableScene.Field<string>(animator, "m_currentState"));
		golfer.gameObject.SetActive(false);
		TableScene.Run(0.1f);
		golfer.gameObject.SetActive(true);
		TableScene.Run(0.5f);
		Assert.Equal("Swing", TableScene.Field<string>(animator, "m_currentState"));
		Object.Destroy(golfer.gameObject);
	}
}

/// <summary>
/// The floor's event schedule lists the server's daily events: those on now, with the time left,
/// and the others at their next time; OK closes it. An event room on now is on the event block's game list.
/// </summary>
[Collection("GameStart")]
public class EventScheduleTests
{
	private readonly GameStartFixture m_game;

	public EventScheduleTests(GameStartFixture game)
	{
		m_game = game;
	}

	[Fact]
	public void ScheduleListsTheEventsOnNowAndNext()
	{
		CasinoEntryTests.IntoCasino(m_game);
		Player.Do("tap RewardUnlock");
		Player.Do("wait 2");

		// The all-day event is on now; the roulette hour is listed at its time, now or next.
		Player.Do("tap Schedule");
		Player.Do("wait 2");
		string schedule = Player.Do("look");
		Assert.Contains("(EventScheduleListView): \"00:00\" \"00:00\" \"Event schedule remain open title\"", schedule);
		Assert.Contains("\"21:00\" \"22:00\"", schedule);
		Player.Do("tap EventScheduleListView(Clone)/OK");
		Player.Do("wait 1");
		Assert.DoesNotContain("EventScheduleListView", Player.Do("look"));

		// The event on now leads to its game: the floor again, its game list open on it
		Player.Do("tap Schedule");
		Assert.Contains("controller OnlineCasino", Player.Do("tap GoToGame_401"));
		Assert.Contains("\"Game list tips1\"", Player.Do("look"));

		// The event room (baccarat's, its event all day) is on the event block's own list: one room, opened by a tap
		Player.Do("tap BtnCloseGameList");
		Player.Do("tap BtnMenuLeft1Event");
		Assert.Contains("controller OnlineBaccarat", Player.Do("tap BtnGame_0"));
		Assert.Equal(402, ((OnlineGameControllerAbstruct)CasinoApp.I.currentController).gameId);

		// Taking part in its event, the user is told its talk back on the floor, and at the token exchange
		Assert.True(m_game.RunUntil(() => CasinoApp.I.currentController.ready, 1800));
		Player.Do("tap Home");
		Assert.True(m_game.RunUntil(() => CasinoApp.I.currentController is OnlineCasinoController && CasinoApp.I.currentController.ready, 1800));
		Player.Do("wait 3");
		Assert.Contains("\"[64321E]Welcome to the event room! Its table is open all day.\"", Player.Do("look"));
		Player.TalkThrough();
		Player.Do("tap TokenExchange");
		Player.Do("wait 2");
		string exchange = Player.Do("look");
		Assert.Contains("(TokenExchangeView)", exchange);
		Assert.Contains("\"[64321E]Welcome to the event room! Its table is open all day.\"", exchange);
	}
}

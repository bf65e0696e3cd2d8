using System.Collections.Generic;
using System.Text.Json.Nodes;
using Xunit;

/// <summary>
/// The VIP room's door in the casino hall: a user not yet let into the VIP room is turned away by
/// the guard, who comes to talk, and stays on the floor; Rosa, whom the server holds as a VIP, is
/// let in, opens each machine's VIP game and plays the VIP roulette.
/// </summary>
[Collection("GameStart")]
public class VipRoomTests
{
	private readonly GameStartFixture m_game;

	public VipRoomTests(GameStartFixture game)
	{
		m_game = game;
	}

	[Fact]
	public void GuardTurnsANewUserAwayAtTheDoor()
	{
		CasinoEntryTests.IntoCasino(m_game);
		Player.Do("tap RewardUnlock");
		int sent = m_game.server.requests.Count;
		Player.Do("tap BtnMachineVip");
		Player.Do("wait 2");
		// (the guard's two lines, a tap each)
		Player.TalkThrough();

		// The guard's model is brought for the talk, and the user is still on the floor
		Assert.Contains("GET /assets/464/a/CharaPrefabs__1160100.unity3d", m_game.server.requests.GetRange(sent, m_game.server.requests.Count - sent));
		Assert.IsType<OnlineCasinoController>(CasinoApp.I.currentController);
		Player.Do("tap BtnMenuLeft1");
		Assert.Contains("Game list tips1", Player.Do("look"));
	}

	/// <summary>
	/// Rosa's account taken over on a new device, and from her resort onto the casino floor.
	/// </summary>
	public static void RosaIntoCasino(GameStartFixture game)
	{
		game.NewDevice();
		Player.Do("tap BtnAuthAccount");
		Player.Do("type m_uiInputAccount rosa@example.com");
		Player.Do("type m_uiInputPassword rosa1234");
		Player.Do("tap AuthAccount");
		Assert.True(game.RunUntil(() => CasinoApp.I.currentController is ResortController, 900));
		Player.Settle();
		// The news shown on a new device
		Player.Do("tap BtnWebViewClose");
		Player.Do("tap BtnHeadOffice");
		Player.Do("tap BtnHeadOfficeCasino");
		Assert.True(game.RunUntil(() => CasinoApp.I.currentController is OnlineCasinoController && CasinoApp.I.currentController.ready, 1800));
		Player.Do("wait 2");
	}

	[Fact]
	public void RosaIsLetInAndTheVipRouletteGetsARound()
	{
		// A league term has ended since she was last seen: coming onto the floor shows her term's result (her place in the VIP
		// league, 1 of 1), whose OK closes it; the league's top players stand as statues in the hall
		JsonObject rosa = m_game.state["users"]["friend-pt"]["data"].AsObject();
		rosa["leagueTerm"] = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 86400 / 7 - 1;
		RosaIntoCasino(m_game);
		Assert.Contains("(LeagueRankingResultPopup): \"0\" \"1/1\"", Player.Do("look"));
		Player.Do("tap OK");
		string floor = Player.Do("look");
		Assert.DoesNotContain("LeagueRankingResultPopup", floor);
		Assert.Contains("BtnMachineStatueGold", floor);
		Player.Do("tap BtnMachineStatueGold");
		Assert.Contains("(UserStatusPopup)", Player.Do("look"));
		Player.Do("tap BtnClose");
		Assert.DoesNotContain("(UserStatusPopup)", Player.Do("look"));

		// The chip the server dropped waits on the floor: she walks into it and its 10 chips are hers
		long dropped = ServerDataManager.I.user.chip;
		Player.Do("drag CasinoPlayerView DropChipView(Clone)");
		Player.Do("wait 2");
		Assert.Equal(dropped + 10, ServerDataManager.I.user.chip);
		Assert.DoesNotContain("DropChipView", Player.Do("look"));
		// A poll that fails (the server busy) is asked again five minutes on (the server's clock moved on), and the next
		// poll drops her another chip
		m_game.server.AnswerError("/ajax/userpolling/list", "The server is busy.");
		System.Func<int> polls = () => m_game.server.requests.FindAll(request => request == "GET /ajax/userpolling/list").Count;
		int polled = polls();
		ServerDataManager.I.ParseServerNow(new Dictionary<string, object> { ["serverNow"] = Util.UnixTimestamp + 301 });
		Assert.True(m_game.RunUntil(() => polls() > polled, 300));
		Player.Do("wait 1");
		m_game.server.AnswerError("/ajax/userpolling/list", null);
		ServerDataManager.I.ParseServerNow(new Dictionary<string, object> { ["serverNow"] = Util.UnixTimestamp + 301 });
		Assert.True(m_game.RunUntil(() => ServerDataManager.I.dropInfos.Count == 1, 300));
		ServerDataManager.I.ParseServerNow(new Dictionary<string, object> { ["serverNow"] = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() });

		// The token exchange's restore lists her seaplane put away, a limited reward: handed back, its 100 chips come back
		long chip = ServerDataManager.I.user.chip;
		Player.Do("tap TokenExchange");
		Player.Do("tap Restore");
		Player.Do("tap RestoreItem");
		Player.Do("tap BtnRestore");
		Assert.Equal(chip + 100, ServerDataManager.I.user.chip);
		Assert.Empty(ServerDataManager.I.userPlaneFerryStorages);
		Player.Do("tap RestoreView(Clone)/BtnClose");
		Player.Do("tap TokenExchangeView(Clone)/BtnClose");

		Assert.Contains("controller OnlineVipRoom", Player.Do("tap BtnMachineVip"));
		// The casino's button goes back to the floor, and the door lets her in again
		Assert.Contains("controller OnlineCasino", Player.Do("tap BtnMenuLeft4"));
		Assert.Contains("controller OnlineVipRoom", Player.Do("tap BtnMachineVip"));
		// The room's own avatar list and achievements, as the floor's
		Player.Do("tap OpenAvatarList");
		Assert.Contains("(AvatarSelectView)", Player.Do("look"));
		Player.Do("tap PopupClose");
		Player.Do("tap BtnSecretary");
		Assert.Contains("(NativeAchievementView)", Player.Do("look"));
		Player.Do("tap BtnClose");

		// Each of the room's machines opens its VIP game (sic bo's after its warp, in its VIP look; draw poker's hand of
		// five), whose Home goes back to the room
		foreach ((string machine, int gameId) in new[] { ("BtnMachinePoker", 1203), ("BtnMachineSlot", 1204), ("BtnMachineBakara", 1205), ("BtnMachineBlackjack", 1206), ("BtnMachineSicBo", 1207), ("BtnMachineFiveReels", 1202) })
		{
			Player.Do("tap " + machine);
			Assert.True(m_game.RunUntil(() => CasinoApp.I.currentController is OnlineGameControllerAbstruct && CasinoApp.I.currentController.ready, 1800), machine);
			OnlineGameControllerAbstruct game = (OnlineGameControllerAbstruct)CasinoApp.I.currentController;
			Assert.Equal(gameId, game.gameId);
			if (game is OnlineSicBoController)
			{
				Assert.Equal(OnlineGameControllerAbstruct.UiType.Vip, TableScene.Field<OnlineGameControllerAbstruct.UiType>(game, "m_uiType"));
			}
			if (game is OnlineDrawPokerController)
			{
				Player.Do("tap OK");
				Dictionary<int, List<NGUITrumpView>> hands = TableScene.Field<Dictionary<int, List<NGUITrumpView>>>(game, "m_trumpViewsMap");
				Assert.True(m_game.RunUntil(() => hands.ContainsKey(1) && hands[1].Count == 5, 300));
			}
			Player.Do("tap Home");
			Assert.True(m_game.RunUntil(() => CasinoApp.I.currentController is OnlineVipRoomController && CasinoApp.I.currentController.ready, 1800), machine);
		}

		// The room's list holds the VIP roulette first, whose table seats her
		Player.Do("tap BtnMenuLeft1");
		Player.Do("tap BtnGame_0");
		Player.Do("tap BtnGame_0");
		Player.Do("tap Cancel");
		Assert.True(m_game.RunUntil(() => CasinoApp.I.currentController is OnlineRouletteController && CasinoApp.I.currentController.ready, 1800));
		OnlineRouletteController table = (OnlineRouletteController)CasinoApp.I.currentController;
		Assert.Equal(1201, table.gameId);

		// A bet on red, and the round's number comes into the history
		Player.Do("wait 2");
		Player.Do("tap red");
		List<NGUIGameHistoryPiece> history = TableScene.Field<List<NGUIGameHistoryPiece>>(TableScene.Field<NGUIGameHistory>(table, "m_gameHistory"), "m_pieces");
		int shown = history.Count;
		Assert.True(m_game.RunUntil(() => history.Count > shown, 1800));
		Assert.DoesNotContain("ROULETTE_WAITING_TEXT", Player.Do("look"));
	}
}

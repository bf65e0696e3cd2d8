using System.Linq;
using Xunit;

/// <summary>
/// A casino quest from its character to its reward: the character given when a building opens walks
/// the floor with its bubble; its popup starts the quest, a round of its game won (paid more than
/// its bet) completes it, and the character's reward goes to the present box; the round won is a
/// grand prix point in its game.
/// </summary>
[Collection("GameStart")]
public class CasinoQuestTests
{
	private readonly GameStartFixture m_game;

	public CasinoQuestTests(GameStartFixture game)
	{
		m_game = game;
	}

	/// <summary>
	/// From the floor, a round of roulette won (the two first dozens, the server's seed 1 draws 8), and home to the floor.
	/// </summary>
	internal static void WinRouletteRound(GameStartFixture game)
	{
		Player.Do("tap BtnMachineRoulette");
		Player.Do("tap Cancel");
		Assert.True(game.RunUntil(() => CasinoApp.I.currentController is OnlineRouletteController && CasinoApp.I.currentController.ready, 1800));
		var table = (OnlineRouletteController)CasinoApp.I.currentController;
		Assert.True(game.RunUntil(() => TableScene.Field<object>(table, "m_touchEventState").ToString() == "Bet", 1800));
		game.DrawsNext(1);
		Player.Do("tap dozen_1 0.2");
		Player.Do("tap dozen_2 0.2");
		Assert.True(game.RunUntil(() => TableScene.Field<object>(table, "m_touchEventState").ToString() != "Bet", 1800));
		Player.Do("wait 3");
		Player.Do("tap Home");
		Assert.True(game.RunUntil(() => CasinoApp.I.currentController is OnlineCasinoController && CasinoApp.I.currentController.ready, 1800));
	}

	[Fact]
	public void QuestCharacterGivesItsRewardOnceItsGameIsWon()
	{
		// The cafe built and opened: the answer gives the quest character
		NewUser.IntoResort(m_game);
		Player.Do("tap BtnUserBuildingBuild");
		Player.Do("tap BuildingCategory_5");
		Player.Do("tap Building_401");
		Player.Do("tap BtnUserBuildingOK");
		// The secretary's talks on the first building built, and a few seconds after it opened
		Player.TalkThrough();
		Player.Do("tap UserBuilding_3");
		Assert.True(m_game.RunUntil(() => ServerDataManager.I.userCasinoQuestCharas.Count == 1, 600));
		Player.Do("wait 3");
		Player.TalkThrough();
		string bubble = "CharaQuest_" + ServerDataManager.I.userCasinoQuestCharas[0].id;
		Player.IntoCasino();
		Assert.True(m_game.RunUntil(() => CasinoApp.I.currentController is OnlineCasinoController && CasinoApp.I.currentController.ready, 1800));
		Player.Do("tap RewardUnlock");

		// Its bubble opens the quest's popup: a roulette win, none yet; BtnYes starts it
		Player.Do("tap " + bubble);
		Player.Do("wait 2");
		// (the character's line first, a tap)
		Player.Do("tap TalkNext");
		Assert.Contains("(CasinoQuestCharaPopup): \"Casino quest text 1 Online game type 1 1\" \"0/1\" \"300\"", Player.Do("look"));
		Player.Do("tap BtnYes");
		Assert.True(m_game.RunUntil(() => ServerDataManager.I.userCasinoQuests.Count == 1, 600));

		// A round of roulette won, and home: the floor's list shows it completed
		WinRouletteRound(m_game);
		Assert.Contains("GET /ajax/casinoquest/list", m_game.server.requests);
		Assert.Equal(UserCasinoQuest.State.Completed, ServerDataManager.I.userCasinoQuests.Single().state);
		Assert.True(m_game.RunUntil(() => ServerDataManager.I.winRankingState?.gameStateList.Exists(game => game.gameId == 101 && game.totalPoint == 1) == true, 600));

		// The character thanks the user and shows the reward, which a tap closes; it waits in the present box
		Player.Do("tap " + bubble);
		Player.Do("wait 2");
		// (the character's line first, a tap)
		Player.Do("tap TalkNext");
		Assert.Contains("(RewardPopup): \"300Unit chip\"", Player.Do("look"));
		Player.Do("tap BtnMyStatus");
		Assert.Empty(ServerDataManager.I.userCasinoQuestCharas);
		Assert.Empty(ServerDataManager.I.userCasinoQuests);
		Player.Do("tap BtnNoticePresent");
		Assert.Contains("(UserPresentTmpView): \"300Unit chip\" \"Casino quest reward\"", Player.Do("look"));
	}
}

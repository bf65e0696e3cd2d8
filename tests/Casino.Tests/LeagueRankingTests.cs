using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// The floor's rankings: the league ranking lists the player's division with the player's place,
/// which the division status shows; the grand prix lists each game with the player's standing, and
/// ranks each game's players on the floor and at its table;
/// a table whose live ranking is on ranks its players on the panel.
/// </summary>
[Collection("GameStart")]
public class LeagueRankingTests
{
	private readonly GameStartFixture m_game;

	public LeagueRankingTests(GameStartFixture game)
	{
		m_game = game;
	}

	[Fact]
	public void DivisionRankingListsThePlayersPlace()
	{
		CasinoEntryTests.IntoCasino(m_game);
		Player.Do("tap RewardUnlock");
		Player.Do("wait 2");

		// The division status shows the place the server gives (rNum); the list shows the player there.
		string place = Regex.Match(Player.Do("look"), "\\(UserDivisionStatusView\\): \"League ranking header rank\" \"([1-9][0-9]*)\"").Groups[1].Value;
		Assert.NotEqual("", place);
		Player.Do("tap DivisionRanking");
		Player.Do("wait 2");
		Assert.Contains("\"Newcomer\" \"" + place + "位\"", Player.Do("look"));
		Player.Do("tap LeagueRankingView(Clone)/OK");
		Player.Do("wait 1");
		Assert.DoesNotContain("LeagueRankingView", Player.Do("look"));
	}

	[Fact]
	public void GrandPrixListsTheGamesStandings()
	{
		CasinoEntryTests.IntoCasino(m_game);
		Player.Do("tap RewardUnlock");
		Player.Do("wait 2");

		// Each game of the menu, none yet with points.
		Player.Do("tap WinRanking");
		Player.Do("wait 2");
		Assert.Contains("(CasinoGrandPrixView): \"Online game type 1(Online game roomlevel 1)\" \"現在\" \"0\" \"Casino gp out of ranking\"", Player.Do("look"));

		// Its Ranking: the first game's (roulette's) players by their points, Rosa's 1200 first, where a user without points holds
		// no place; its close goes back to the list
		int sent = m_game.server.requests.Count;
		Player.Do("tap Ranking");
		Player.Do("wait 2");
		Assert.Contains("POST /ajax/winranking/gettop10rankersplus", m_game.server.requests.Skip(sent));
		Assert.Matches("\\(CasinoGrandPrixRankingView\\): \"1Unit hour\" \"Rosa\" \"1位\" \"Live ranking point unit 1200\"", Player.Do("look"));
		Assert.DoesNotContain("\"Live ranking point unit 0\"", Player.Do("look"));
		// and a tap on another game of its list, daifugo (the 13th), shows daifugo's: Rosa's 800
		Player.Do("tap m_gameListItemsParent/Game:#13");
		Player.Do("wait 2");
		Assert.Matches("\\(CasinoGrandPrixRankingView\\): \"1Unit hour\" \"Rosa\" \"1位\" \"Live ranking point unit 800\"", Player.Do("look"));
		Player.Do("tap RankingClose");
		Player.Do("tap TopClose");
		Assert.DoesNotContain("CasinoGrandPrixView", Player.Do("look"));

		// A round of roulette won: the list's roulette shows the user's rank, the user's place in roulette's ranking (below Rosa's 1200)
		CasinoQuestTests.WinRouletteRound(m_game);
		Assert.True(m_game.RunUntil(() => ServerDataManager.I.winRankingState?.gameStateList.Exists(game => game.gameId == 101 && game.totalPoint == 1) == true, 1800));
		Player.Do("tap WinRanking");
		Player.Do("wait 2");
		string place = Regex.Match(Player.Do("look"), "\"Online game type 1\\(Online game roomlevel 1\\)\" \"現在\" \"1\" \"([0-9]+)\"").Groups[1].Value;
		Player.Do("tap Ranking");
		Player.Do("wait 2");
		Assert.Matches("\\(CasinoGrandPrixRankingView\\): \"1Unit hour\" \"Rosa\" \"1位\" .*\"Newcomer\" \"" + place + "位\" \"Live ranking point unit 1\"", Player.Do("look"));
		Player.Do("tap RankingClose");
		Player.Do("tap TopClose");

		// At a table of a game in the grand prix (daifugo, with no live ranking), its panel and top 30 rank the players by their points in it, each place read "1位"
		// (and the panel shows the user's own row, with no points and so no place: "#")
		Assert.StartsWith("controller OnlineDaifugo", Player.Do("tap BtnMachineDaifugo"));
		Assert.True(m_game.RunUntil(() => CasinoApp.I.currentController.ready, 1800));
		Assert.Contains("GET /ajax/winranking/getpanelstate", m_game.server.requests.Skip(sent));
		Assert.Matches("\\(CasinoGrandPrixPanelView\\): .*\"1位\" \"Rosa\" \"Win ranking point unit 800\" .*\"#\" \"Newcomer\" \"Win ranking point unit 0\"", Player.Do("look"));
		Player.Do("tap Ranking");
		Player.Do("tap Top30");
		Player.Do("wait 1");
		Assert.Contains("GET /ajax/winranking/gettop30rankers", m_game.server.requests.Skip(sent));
		Assert.Matches("\\(CasinoGrandPrixRankingListView\\): .*\"1位\" \"Win ranking point unit 800\" \"Rosa\"", Player.Do("look"));
	}

	[Fact]
	public void LiveRankingPanelListsThePlayersAndItsTop30()
	{
		CasinoEntryTests.IntoCasino(m_game);
		Player.Do("tap RewardUnlock");
		Player.Do("wait 2");

		// Baccarat's all-day event is on: its table's panel ranks the players, the new user among them.
		int sent = m_game.server.requests.Count;
		Assert.StartsWith("controller OnlineBaccarat", Player.Do("tap BtnMachineBakara"));
		Assert.True(m_game.RunUntil(() => CasinoApp.I.currentController.ready, 1800));
		Player.Do("tap Cancel");
		Assert.Contains("GET /ajax/ranking/live", m_game.server.requests.Skip(sent));
		// It asks for its own game's ranking: the scene gives the table its game type
		Assert.Equal(OnlineGame.Type.Baccarat, ((OnlineGameControllerAbstruct)CasinoApp.I.currentController).onlineGameType);
		// (each row with the chips its place pays, so the score in the live ranking's unit)
		string panel = Player.Do("look");
		Assert.Matches("\\(LiveRankingPanelView\\): .*\"Newcomer\".*\"Live ranking point unit " + Util.FormatNumber(ServerDataManager.I.user.chip) + "\"", panel);
		// The prize chips the event pays out (the stand-in's master: 10,000)
		Assert.Matches("\\(LiveRankingPanelView\\): .*\"10,000\"", panel);

		// The panel's Top30 opens the top players' list (live30); its close button closes it, its rows go
		Player.Do("tap Ranking");
		Player.Do("tap Top30");
		Player.Do("wait 1");
		// a row of the list opens that player's status (the top three's first, Rosa's; the users the collection's other
		// tests made stand below)
		Player.Do("tap m_topPlayersParent/RankingListViewPlayer(Clone)/ListViewPlayer");
		Assert.Matches("\\(UserStatusPopup\\): .*\"Rosa\"", Player.Do("look"));
		Player.Do("tap UserStatusPopupView(Clone)/BtnClose");
		Assert.Contains("GET /ajax/ranking/live30", m_game.server.requests.Skip(sent));
		string top30 = Player.Do("look");
		Assert.Matches("\\(LiveRankingListView\\): .*\"Live ranking point unit " + Util.FormatNumber(ServerDataManager.I.user.chip) + "\"", top30);
		Assert.Contains("\"Newcomer\"", top30);
		Assert.DoesNotContain("-2,147,483,648", top30);
		Player.Do("tap GameRankingView(Clone)/m_liveRankingListView/Close");
		Player.Do("wait 1");
		Assert.DoesNotMatch("\\(LiveRankingListView\\): .*\"Newcomer\"", Player.Do("look"));
	}

	[Fact]
	public void LiveRankingResultShowsAfterTheEvent()
	{
		// Rosa took part in baccarat's event (at its table while it was on), which ended an hour ago
		m_game.OnState(state => state["users"]["friend-pt"]["data"]["eventEntries"] = new System.Text.Json.Nodes.JsonArray(new System.Text.Json.Nodes.JsonObject
		{
			["id"] = 1, ["playId"] = 4, ["gameId"] = 401, ["level"] = 1,
			["starttime"] = DateTime.Now.AddHours(-25).ToString("yyyy-MM-dd HH:mm:ss"), ["endtime"] = DateTime.Now.AddHours(-1).ToString("yyyy-MM-dd HH:mm:ss"),
		}), () =>
		{
			// On the floor its result shows: her place (the first, by chips held: "1位") and the chips it pays, put in her present box
			VipRoomTests.RosaIntoCasino(m_game);
			Assert.Matches("\\(LiveRankingResultView\\): \"Online game type 4\" .* \"1位\" \"3,000\" \"1000\" \"3,000\"", Player.Do("look"));
			Player.Do("tap DiaShop");
			Player.Do("tap BtnClose");
			Player.Do("wait 1");
			Assert.DoesNotContain("(LiveRankingResultView)", Player.Do("look"));
			Player.Do("tap BtnNoticePresent");
			Assert.Contains("\"3000Unit chip\" \"Live ranking prize\"", Player.Do("wait 2") + Player.Do("look"));
		});
	}

	[Fact]
	public void LiveRankingStartsWhileTheUserIsSeated()
	{
		// Baccarat's daily event set to start three quarters of a minute from now
		m_game.OnState(state => state["master"]["eventSchedules"][0]["hour"] = (DateTime.Now - DateTime.Today).TotalHours + 45 / 3600.0, () =>
		{
			CasinoEntryTests.IntoCasino(m_game);
			Player.Do("tap RewardUnlock");
			Player.Do("wait 2");
			Assert.StartsWith("controller OnlineBaccarat", Player.Do("tap BtnMachineBakara"));
			Assert.True(m_game.RunUntil(() => CasinoApp.I.currentController.ready, 1800));
			Player.Do("tap Cancel");
			int sent = m_game.server.requests.Count;
			Assert.DoesNotMatch("\\(LiveRankingPanelView\\): .*\"Newcomer\"", Player.Do("look"));
			OnlineGameControllerAbstruct table = (OnlineGameControllerAbstruct)CasinoApp.I.currentController;
			Assert.False(table.IsInOnlineGameEvent);

			// Seated, the event starts: the table's ranking starts, its panel ranking the players,
			for (int waited = 0; waited < 60 && !m_game.server.requests.Skip(sent).Contains("GET /ajax/ranking/live"); waited += 5)
			{
				Player.Do("wait 5");
			}
			Assert.Matches("\\(LiveRankingPanelView\\): .*\"Newcomer\"", Player.Do("wait 1") + Player.Do("look"));
			// and the table is told the event, with its skills (the event message); the user, seated there, takes part in it
			Assert.True(table.IsInOnlineGameEvent);
			Assert.Contains(m_game.userData["eventEntries"].AsArray(), entry => entry["id"].ToString() == "1");
		});
	}
}

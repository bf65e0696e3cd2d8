using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// The floor's rankings: the league ranking lists the player's division with the player's place,
/// which the division status shows; the grand prix lists each game with the player's standing;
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
		Player.Do("tap TopClose");
		Assert.DoesNotContain("CasinoGrandPrixView", Player.Do("look"));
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
		Assert.Matches("\\(LiveRankingPanelView\\): .*\"Newcomer\" \"Win ranking point unit " + Util.FormatNumber(ServerDataManager.I.user.chip) + "\"", Player.Do("look"));

		// The panel's Top30 opens the top players' list (live30); its close button closes it, its rows go
		Player.Do("tap Ranking");
		Player.Do("tap Top30");
		Player.Do("wait 1");
		Assert.Contains("GET /ajax/ranking/live30", m_game.server.requests.Skip(sent));
		string top30 = Player.Do("look");
		Assert.Matches("\\(LiveRankingListView\\): .*\"Win ranking point unit " + Util.FormatNumber(ServerDataManager.I.user.chip) + "\" \"Newcomer\"", top30);
		Assert.DoesNotContain("-2,147,483,648", top30);
		Player.Do("tap GameRankingView(Clone)/m_liveRankingListView/Close");
		Player.Do("wait 1");
		Assert.DoesNotMatch("\\(LiveRankingListView\\): .*\"Newcomer\"", Player.Do("look"));
	}
}

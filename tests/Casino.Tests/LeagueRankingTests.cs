using System.Collections.Generic;
using System.Reflection;
using System.Text.Json.Nodes;
using CasinoServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The league ranking view asks the server for the player's league and lists it: each player in
/// rank order, the promotion and demotion borders, and the player's own place for the division
/// status.
/// </summary>
public class LeagueRankingTests : IClassFixture<GameStartFixture>
{
	private readonly GameStartFixture m_game;

	public LeagueRankingTests(GameStartFixture game)
	{
		m_game = game;
	}

	[Fact]
	public void RankingResponseFillsTheListAndGivesThePlayersPlace()
	{
		ServerDataManager.I.ParseUser(new Dictionary<string, object> { { "my", new Dictionary<string, object> { { "id", 9301L }, { "name", "Tester" } } } });
		var state = (JsonObject)typeof(GameServer).GetField("m_state", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m_game.server);
		state["answers"]["/ajax/ranking/leaguelist"] = JsonNode.Parse(@"{ ""userInfo"": {
			""border"": { ""upper"": 1, ""lower"": 3, ""total"": 3 },
			""myData"": { ""rank"": ""F"" },
			""rankData"": [
				{ ""userId"": 9302, ""ranking"": 1, ""userName"": ""Ace"", ""winChip"": 9000, ""userRank1"": ""F"", ""userRank2"": ""1"" },
				{ ""userId"": 9301, ""ranking"": 2, ""userName"": ""Tester"", ""winChip"": 5000, ""userRank1"": ""F"", ""userRank2"": ""1"" },
				{ ""userId"": 9303, ""ranking"": 3, ""userName"": ""Last"", ""winChip"": 100, ""userRank1"": ""F"", ""userRank2"": ""1"" } ] } }");
		TableScene.LoadBundle(AssetBundleLabel.Sprites__OnlineCasino__LeagueRanking.ToString());

		int myRank = 0;
		LeagueRankingView view = LeagueRankingView.CreateLeagueRankingView(new GameObject("Screen").transform);
		view.rankingCallback = rank => myRank = rank;
		view.Show();

		Assert.True(m_game.RunUntil(() => myRank != 0 && view.GetComponentsInChildren<LeagueRankingListViewItem>(true).Length == 3, 600));
		Assert.Equal(2, myRank);
		Assert.Equal(new[] { "Ace", "Tester", "Last" }, System.Array.ConvertAll(view.GetComponentsInChildren<LeagueRankingListViewItem>(true), x => x.model.UserName));
		Assert.Equal(2, view.GetComponentsInChildren<LeagueRankingBorderListViewItem>(true).Length);
	}
}

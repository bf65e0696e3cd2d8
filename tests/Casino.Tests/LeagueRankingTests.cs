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
[Collection("GameStart")]
public class LeagueRankingTests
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

		// The rows of the list, top down: players by name, and the borders between them.
		UIGrid list = TableScene.Field<UIGrid>(view, "m_itemsParent");
		List<string> Rows()
		{
			var rows = new List<string>();
			foreach (Transform row in list.transform)
			{
				LeagueRankingListViewItem player = row.GetComponent<LeagueRankingListViewItem>();
				rows.Add(player != null ? player.model.UserName : "border");
			}
			return rows;
		}

		Assert.True(m_game.RunUntil(() => Rows().Count == 5, 600));
		// Promotion below the first place, demotion above the last; the player is second.
		Assert.Equal(new List<string> { "Ace", "border", "Tester", "border", "Last" }, Rows());
		Assert.Equal(2, myRank);
	}
}

using System.Collections.Generic;
using System.Reflection;
using System.Text.Json.Nodes;
using CasinoServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The friend list searches players, follows and unfollows them through the server, and lists
/// what the server answers.
/// </summary>
[Collection("GameStart")]
public class FriendListTests
{
	private readonly GameStartFixture m_game;

	public FriendListTests(GameStartFixture game)
	{
		m_game = game;
	}

	void Answer(string path, string json)
	{
		var state = (JsonObject)typeof(GameServer).GetField("m_state", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m_game.server);
		state["answers"][path] = JsonNode.Parse(json);
	}

	[Fact]
	public void SearchFollowAndUnfollowGoThroughTheServer()
	{
		Answer("/ajax/friend/searchbylevel", @"{ ""result"": { ""level"": { ""0"": { ""uid"": 9402, ""status"": 0 }, ""1"": { ""uid"": 9403, ""status"": 0 } }, ""pages"": 1 } }");
		Answer("/ajax/friend/follow", @"{ ""result"": { ""follow"": { ""uid"": 9402, ""status"": 1 } } }");
		Answer("/ajax/friend/unfollow", @"{ ""result"": {} }");
		FriendListView view = null;
		GameObject screen = new GameObject("Screen");
		Util.GetResourceObject(ref view, "prefabs/View/Resort/FriendList2", screen.transform);
		view.SetCamera(screen.AddComponent<Camera>());
		var searched = TableScene.Field<Dictionary<int, UserFriend>>(view, "m_searchList");
		var followed = TableScene.Field<Dictionary<int, UserFriend>>(view, "m_followList");
		Transform searchRows = TableScene.Field<UIScrollView>(view, "m_uiScrollViewSearchUserList").transform;

		// Each player found gets a row whose follow button names them.
		view.GetSearchLevelList(1);
		Assert.True(m_game.RunUntil(() => searchRows.GetComponentsInChildren<FriendTmpView>().Length == 2, 600));
		var buttons = new List<string>();
		foreach (Button button in searchRows.GetComponentsInChildren<Button>(true))
		{
			buttons.Add(button.btnName);
		}
		Assert.Contains("BtnFollowUser_9402", buttons);
		Assert.Contains("BtnFollowUser_9403", buttons);

		// A followed player moves from the search results to the follow list.
		view.SendFollowRequest(9402);
		Assert.True(m_game.RunUntil(() => followed.ContainsKey(9402), 600));
		Assert.Equal(UserFriend.Status.FOLLOW_STATUS_MY_ONEWAY, followed[9402].status);
		Assert.False(searched.ContainsKey(9402));
		Assert.True(searched.ContainsKey(9403));

		// Unfollowing clears the player's unread-message mark as soon as the server answers.
		Singleton<LocalDataManager>.I.AddUnreadMessageUser(9402, "9402");
		view.SendUnfollowRequest(9402);
		Assert.True(m_game.RunUntil(() => !Singleton<LocalDataManager>.I.IsUnreadMessageUser(9402), 600));
		Assert.Contains("POST /ajax/friend/unfollow", m_game.server.requests);

		// The screen goes, as the friend list closes, so the tests after this one start without it.
		Object.Destroy(screen);
		m_game.RunUntil(() => false, 1);
	}
}

using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// The friend list from the casino's menu: the players found at random, one followed and then in
/// the follow list, and a search by name that finds nobody and one that finds the player; that player
/// follows back, writes to the user and removes the user from her followers.
/// </summary>
[Collection("GameStart")]
public class FriendListTests
{
	private readonly GameStartFixture m_game;

	public FriendListTests(GameStartFixture game)
	{
		m_game = game;
	}

	[Fact]
	public void PlayerFoundIsFollowedAndANameNobodyHasFindsNoneAndAMutualFriendWritesAndRemovesTheFollower()
	{
		CasinoEntryTests.IntoCasino(m_game);
		Player.Do("tap RewardUnlock");

		// Rosa (user 1) is among the players found
		Player.Do("tap BtnFriendList");
		Player.Do("tap BtnFollowUser_1");
		Player.Do("tap OK");
		Player.Do("tap Tab_0");
		Assert.Contains("(FriendTmpView): \"1\"", Player.Do("look"));
		Assert.Contains("BtnUnfollowUser_1", Player.Do("look"));

		Player.Do("tap Tab_2");
		Player.Do("tap BtnNameSearch");
		Player.Do("wait 1");
		Player.Do("type m_uiInputSearchPopup Nobody");
		Player.Do("tap BtnSearchOK");
		Assert.Contains("\"Friend no search\" \"Nobody\"", Player.Do("look"));
		Assert.DoesNotContain("(FriendTmpView)", Player.Do("look"));

		Player.Do("tap BtnNameSearch");
		Player.Do("wait 1");
		Player.Do("type m_uiInputSearchPopup Ros");
		Player.Do("tap BtnSearchOK");
		Assert.Contains("(FriendTmpView): \"1\"", Player.Do("look"));
		Player.Do("tap BtnClose");
		Assert.DoesNotContain("(FriendListView)", Player.Do("look"));

		// Rosa, on a device of her own, follows the newcomer back: as mutual friends she writes to the newcomer (telling
		// her age the first time), then removes the newcomer from her followers
		string newcomer = Singleton<ServerDataManager>.I.user.id.ToString();
		m_game.NewDevice();
		Player.Do("tap BtnAuthAccount");
		Player.Do("type m_uiInputAccount rosa@example.com");
		Player.Do("type m_uiInputPassword rosa1234");
		Player.Do("tap AuthAccount");
		Assert.True(m_game.RunUntil(() => CasinoApp.I.currentController is ResortController, 900));
		Player.Settle();
		// The news, shown once on her new device, closed first
		Player.Do("tap BtnWebViewClose");
		Player.Do("tap BtnFriendList");
		Player.Do("tap BtnFollowUser_" + newcomer);
		Player.Do("tap OK");
		Player.Do("tap Tab_3");
		foreach (string line in new[] { "tap BtnMessageUser_" + newcomer, "type m_Yyyy 1990", "type m_Mm 5", "tap SetUserAge", "tap OK", "tap OK", "tap BtnMessageUser_" + newcomer, "tap OK" })
		{
			Player.Do(line);
		}
		Player.Do("type m_input Welcome");
		Player.Do("tap BtnSendMessage");
		Assert.Contains("(FriendMessageView): \"Rosa : Welcome\"", Player.Do("look"));
		Player.Do("tap BtnClose");

		// Her followers, counted of the most she may have, one fewer once she removes the newcomer
		Player.Do("tap Tab_1");
		int followers = Regex.Matches(Player.Do("look"), "\\(FriendTmpView\\)").Count;
		Assert.Contains("\"" + followers + " / 100\"", Player.Do("look"));
		Player.Do("tap BtnUserStatus_" + newcomer);
		Player.Do("tap BtnRemoveFollower");
		Assert.Contains("Friend remove follower", Player.Do("look"));
		Player.Do("tap OK");
		string status = Player.Do("look");
		Assert.DoesNotContain("BtnRemoveFollower", status);
		Assert.DoesNotContain("BtnUserStatus_" + newcomer, status);
		Assert.Contains("\"" + (followers - 1) + " / 100\"", status);
	}
}

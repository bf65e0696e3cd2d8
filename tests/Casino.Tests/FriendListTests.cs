using Xunit;

/// <summary>
/// The friend list from the casino's menu: the players found at random, one followed and then in
/// the follow list, and a search by name that finds nobody and one that finds the player.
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
	public void PlayerFoundIsFollowedAndANameNobodyHasFindsNone()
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
	}
}

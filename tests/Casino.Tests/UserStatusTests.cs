using Xunit;

/// <summary>
/// On the casino floor the menu's status button shows the user's own status popup, whose appeal line
/// the user writes, and the avatar list changes the avatar the user plays with.
/// </summary>
[Collection("GameStart")]
public class UserStatusTests
{
	private readonly GameStartFixture m_game;

	public UserStatusTests(GameStartFixture game)
	{
		m_game = game;
	}

	[Fact]
	public void StatusPopupShowsTheUserAndKeepsTheAppealLineAndTheAvatarListChangesTheAvatar()
	{
		CasinoEntryTests.IntoCasino(m_game);
		Player.Do("tap RewardUnlock");

		// The status shows the user's name and invite code; the appeal line typed is kept by the server, whose status
		// data shows it when the popup opens again
		Player.Do("tap BtnMyStatus");
		Assert.Contains("(UserStatusPopup): \"Newcomer\" \"" + Singleton<ServerDataManager>.I.user.inviteCode + "\"", Player.Do("look"));
		Player.Do("tap BtnAppeal");
		Player.Do("type m_uiInput Come see my cafe");
		Player.Do("tap BtnAppealOK");
		Player.Do("tap BtnClose");
		Assert.DoesNotContain("(UserStatusPopup)", Player.Do("look"));
		Player.Do("tap BtnMyStatus");
		Assert.Contains("(UserStatusPopup): \"Newcomer\" \"Come see my cafe\"", Player.Do("look"));
		Player.Do("tap BtnClose");

		Player.Do("tap OpenAvatarList");
		Player.Do("tap ObjectAvatarList:002");
		Player.Do("tap BtnEnter");
		Assert.Equal(2, Singleton<ServerDataManager>.I.user.avatarId);
		Assert.DoesNotContain("(AvatarSelectView)", Player.Do("look"));
	}
}

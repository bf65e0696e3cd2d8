using Xunit;

/// <summary>
/// On the casino floor the menu's status button shows the user's own status popup, and the avatar
/// list changes the avatar the user plays with.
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
	public void StatusPopupShowsTheUserAndTheAvatarListChangesTheAvatar()
	{
		CasinoEntryTests.IntoCasino(m_game);
		Player.Do("tap RewardUnlock");

		Player.Do("tap BtnMyStatus");
		Assert.Contains("(UserStatusPopup): \"Newcomer\" \"1\"", Player.Do("look"));
		// The name changed from its popup (one letter is refused, the popup stays), the casino and income tabs' today and total
		Player.Do("tap BtnChangeName");
		Player.Do("type m_uiInput B");
		Player.Do("tap BtnChangeNameOK");
		Assert.Contains("ChangeNamePopup(Clone) (ChangeNamePopupView): \"B\"", Player.Do("look"));
		Player.Do("type m_uiInput Bo");
		Player.Do("tap BtnChangeNameOK");
		Assert.Contains("(UserStatusPopup): \"Bo\"", Player.Do("look"));
		Assert.Equal("Bo", Singleton<ServerDataManager>.I.user.name);
		Player.Do("tap BtnTab1");
		foreach (string button in new[] { "BtnCasinoToday", "BtnCasinoTotal" })
		{
			Assert.Equal("", Player.Do("tap " + button));
		}
		Player.Do("tap BtnTab2");
		foreach (string button in new[] { "BtnIncomeToday", "BtnIncomeTotal" })
		{
			Assert.Equal("", Player.Do("tap " + button));
		}
		Player.Do("tap BtnClose");
		Assert.DoesNotContain("(UserStatusPopup)", Player.Do("look"));

		Player.Do("tap OpenAvatarList");
		Player.Do("tap ObjectAvatarList:002");
		Player.Do("tap BtnEnter");
		Assert.Equal(2, Singleton<ServerDataManager>.I.user.avatarId);
		Assert.DoesNotContain("(AvatarSelectView)", Player.Do("look"));
	}
}

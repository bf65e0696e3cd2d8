using Xunit;

[Collection("GameStart")]
public class RegisterTests
{
	private readonly GameStartFixture m_game;

	public RegisterTests(GameStartFixture game)
	{
		m_game = game;
	}

	[Fact]
	public void ATypedNameRegistersAndABlankOneIsRefused()
	{
		m_game.NewDevice();
		Player.Do("tap TitleStart");
		Player.Do("wait 1.5");
		// Without the terms ticked the name board stays shut
		Assert.Contains("Register title not policy", Player.Do("tap PolicyOK") + Player.Do("look"));
		Player.Do("tap OK");
		Player.Do("tap CheckPolicy");
		Player.Do("tap PolicyOK");

		Player.Do("type m_uiInput   ");
		Player.Do("tap OpenNamePopup");
		Assert.DoesNotContain("CreateUser", Player.Do("look"));

		// The brackets become stars and the name is confirmed as typed
		Player.Do("type m_uiInput Bob[1]");
		Player.Do("tap OpenNamePopup");
		Assert.Contains("\"\"Bob*1*\"\"", Player.Do("look"));
		Assert.Contains("controller OnlineSlot2", Player.Do("tap CreateUser"));
		Assert.Equal("Bob*1*", Singleton<ServerDataManager>.I.user.name);
	}

	[Fact]
	public void TheAgeTypedAtTheCasinosChatIsKeptAndOpensTheChat()
	{
		CasinoEntryTests.IntoCasino(m_game);
		Player.Do("tap RewardUnlock");
		// The chat asks the age first
		Player.Do("tap OpenFreeChat");
		Assert.Contains("GET /ajax/userage/my", m_game.server.requests);
		Player.Do("type m_Yyyy 2000");
		Player.Do("type m_Mm 13");
		Assert.Contains("Check age error not right birthday m right", Player.Do("tap SetUserAge") + Player.Do("look"));
		Player.Do("tap OK");
		Player.Do("type m_Mm 12");
		Assert.Contains("Check age confirm 2000 12", Player.Do("tap SetUserAge") + Player.Do("look"));
		Assert.Contains("Check age complete", Player.Do("tap OK") + Player.Do("look"));
		Player.Do("tap OK");

		Player.Do("tap OpenFreeChat");
		Assert.True(((OnlineCasinoController)CasinoApp.I.currentController).freeChatView.isOpen);
	}
}

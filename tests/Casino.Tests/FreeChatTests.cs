using Xunit;

/// <summary>
/// The casino's free chat: a user without a birthday is asked it first (the age dialog); then the
/// chat opens and a line sent comes back to the floor with the sender's name.
/// </summary>
[Collection("GameStart")]
public class FreeChatTests
{
	private readonly GameStartFixture m_game;

	public FreeChatTests(GameStartFixture game)
	{
		m_game = game;
	}

	[Fact]
	public void ChatAsksTheAgeFirstThenSendsALine()
	{
		CasinoEntryTests.IntoCasino(m_game);
		Player.Do("tap RewardUnlock");

		Player.Do("tap OpenFreeChat");
		Player.Do("type m_Yyyy 2000");
		Player.Do("type m_Mm 12");
		Assert.Contains("(AgeDialogView): \"2000\" \"12\"", Player.Do("look"));
		Player.Do("tap SetUserAge");
		Player.Do("tap OK");
		Player.Do("tap OK");

		Player.Do("tap OpenFreeChat");
		Player.Do("type m_input hello floor");
		Player.Do("tap BtnSend");
		Player.Do("wait 1");
		Assert.Contains("(FreeChatView): \"Newcomer : hello floor\"", Player.Do("look"));
		Player.Do("tap BtnClose");
		Assert.DoesNotContain("(FreeChatView)", Player.Do("look"));
	}
}

using Xunit;

/// <summary>
/// The menu's serial codes: a wrong code is refused, the campaign's code gives its present once, and
/// another user's invite code gives the invite present, after which the invite is no more offered.
/// </summary>
[Collection("GameStart")]
public class SerialCodeTests
{
	private readonly GameStartFixture m_game;

	public SerialCodeTests(GameStartFixture game)
	{
		m_game = game;
	}

	[Fact]
	public void ASerialCodeGivesItsPresentOnceAndAnInviteCodeItsOwn()
	{
		NewUser.IntoResort(m_game);
		int presents = Singleton<ServerDataManager>.I.presentCount;
		Player.Do("tap BtnMenu");
		Player.Do("tap BtnSerialCode");
		Assert.Contains("(InputSerialCodePopup): \"Serial invite\" \"Spring campaign\"", Player.Do("look"));
		Assert.Contains("The serial code is wrong.", Send(1, "SPRING"));
		Assert.Contains("Serial complete", Send(1, "SPRING2099"));
		Assert.Equal(presents + 1, Singleton<ServerDataManager>.I.presentCount);

		Player.Do("tap BtnSerialCode");
		Assert.Contains("The serial code has been used.", Send(1, "SPRING2099"));
		// Rosa's invite code
		Assert.Contains("Serial invite complete", Send(0, "ROSA01"));
		Assert.Equal(presents + 2, Singleton<ServerDataManager>.I.presentCount);
		Player.Do("tap BtnSerialCode");
		Assert.DoesNotContain("Serial invite", Player.Do("look"));
		Player.Do("tap BtnSerialCancel");
		Assert.DoesNotContain("(InputSerialCodePopup)", Player.Do("look"));
	}

	// The code typed into the row's input and sent: the text the answer shows, then OK
	private static string Send(int row, string code)
	{
		Player.Do("type BtnSerialSend_" + row + "/m_SerialInput " + code);
		string shown = Player.Do("tap BtnSerialSend_" + row) + Player.Do("look");
		Player.Do("tap OK");
		return shown;
	}
}

using Xunit;

/// <summary>
/// The presents waiting for a new user show in the casino's present box; accepting them all gives
/// their chips and money and empties the box.
/// </summary>
[Collection("GameStart")]
public class PresentTests
{
	private readonly GameStartFixture m_game;

	public PresentTests(GameStartFixture game)
	{
		m_game = game;
	}

	[Fact]
	public void TwoPresentsAreReceivedFromTheBox()
	{
		CasinoEntryTests.IntoCasino(m_game);
		Player.Do("tap RewardUnlock");
		long chip = Singleton<ServerDataManager>.I.user.chip;

		Player.Do("tap BtnNoticePresent");
		string box = Player.Do("look");
		Assert.Contains("\"1000Unit chip\" \"Welcome to the casino\"", box);
		Assert.Contains("\"500Unit money\" \"Welcome to the resort\"", box);
		Player.Do("tap BtnPageAccept");
		Assert.Contains("\"Accept user present num 2\"", Player.Do("look"));
		Player.Do("tap OK");

		Assert.Equal(chip + 1000, Singleton<ServerDataManager>.I.user.chip);
		Assert.DoesNotContain("(UserPresentListView)", Player.Do("look"));
		Assert.DoesNotContain("BtnNoticePresent", Player.Do("look"));
	}
}

using Xunit;

/// <summary>
/// The secretary's achievements on the casino floor: the casino's still to do with the user's
/// progress, those achieved in their own tab, and the resort's.
/// </summary>
[Collection("GameStart")]
public class AchievementTests
{
	private readonly GameStartFixture m_game;

	public AchievementTests(GameStartFixture game)
	{
		m_game = game;
	}

	[Fact]
	public void TabsShowProgressAndWhatIsAchieved()
	{
		CasinoEntryTests.IntoCasino(m_game);
		Player.Do("tap RewardUnlock");

		// A new user holds two avatars
		Player.Do("tap BtnSecretary");
		Player.Do("wait 1");
		string casino = Player.Do("look");
		Assert.Contains("\"Wardrobe\" \"Hold five avatars\" \"     × 20\" \"2/5\"", casino);
		Assert.DoesNotContain("Dressed up", casino);
		Player.Do("tap BtnTab2");
		Assert.Contains("\"Dressed up\" \"Hold two avatars\"", Player.Do("look"));
		Player.Do("tap BtnTab0");
		Assert.Contains("\"A first friend\" \"Follow a player\" \"     × 5\" \"0/1\"", Player.Do("look"));
		Player.Do("tap BtnClose");
		Player.Do("wait 1");
		Assert.DoesNotContain("(NativeAchievementView)", Player.Do("look"));
	}
}

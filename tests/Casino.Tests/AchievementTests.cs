using Xunit;

/// <summary>
/// The secretary's achievements on the casino floor: the casino's still to do with the user's
/// progress, those achieved in their own tab, and the resort's; one found reached is told and rewarded.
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
		int presents = Singleton<ServerDataManager>.I.presentCount;
		System.Func<int> told = () => m_game.server.requests.FindAll(request => request == "POST /ajax/nativeachievement/create").Count;
		int toldBefore = told();
		Player.Do("tap BtnClose");
		Player.Do("wait 1");
		string look = Player.Do("look");
		Assert.DoesNotContain("(NativeAchievementView)", look);

		// Closed, the achievement found reached is told to the server, once; the floor's notice shows it, and its reward
		// (10 gold) waits in the present box, where the box's accept takes it (with the first run's decoration's, "Gardener", 5)
		Assert.Equal(toldBefore + 1, told());
		Assert.Contains("Native achievement title Dressed up", Player.Do("wait 3") + Player.Do("look"));
		Assert.Equal(presents + 1, Singleton<ServerDataManager>.I.presentCount);
		int gold = CasinoApp.I.gold;
		Player.Do("tap BtnNoticePresent");
		Player.Do("tap BtnPageAccept");
		Player.Do("tap OK");
		Assert.Equal(gold + 10 + 5, CasinoApp.I.gold);
	}
}

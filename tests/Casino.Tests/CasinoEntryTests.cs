using Xunit;

/// <summary>
/// The way into the casino: the head office's casino button takes a new user from the resort onto
/// the floor, which answers its first requests without the connection error and takes taps.
/// </summary>
[Collection("GameStart")]
public class CasinoEntryTests
{
	private readonly GameStartFixture m_game;

	public CasinoEntryTests(GameStartFixture game)
	{
		m_game = game;
	}

	/// <summary>
	/// A new user on a new device into the resort and, by the head office's casino button, onto
	/// the floor; returns what the button's tap printed.
	/// </summary>
	public static string IntoCasino(GameStartFixture game)
	{
		game.NewDevice();
		NewUser.IntoResort(game);
		// A new user's first visit: the casino's talk, the avatar chosen and its talk
		string tapped = Player.IntoCasino();
		Assert.True(game.RunUntil(() => CasinoApp.I.currentController is OnlineCasinoController && CasinoApp.I.currentController.ready, 1800));
		return tapped;
	}

	[Fact]
	public void HeadOfficeCasinoButtonLeadsOntoTheFloor()
	{
		Assert.StartsWith("controller OnlineCasino", IntoCasino(m_game));
		Assert.Contains("POST /ajax/casinoreward/getunlocked", m_game.server.requests);
		Assert.False(CommonUIManager.I.IsActive());
		Assert.Contains("CasinoPlayerView (CasinoPlayerView)", Player.Do("look"));
		// A press on the menu button while the reward shown on coming in is up stops the button's animation (no exception the game would log); once the
		// reward is closed, the server's ticker notice (shown once on the device)
		int logged = m_game.server.requests.FindAll(request => request == "POST /ajax/applicationlog/log").Count;
		Player.Do("tap BtnMenu");
		Assert.Equal(logged, m_game.server.requests.FindAll(request => request == "POST /ajax/applicationlog/log").Count);
		Player.Do("tap RewardUnlock");
		Assert.Contains("GameInformationView(Clone) (GameInformationView): \"Welcome to the casino floor\"", Player.Do("look"));
	}
}

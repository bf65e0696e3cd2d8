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

	[Fact]
	public void HeadOfficeCasinoButtonLeadsOntoTheFloor()
	{
		m_game.NewDevice();
		NewUser.IntoResort(m_game);
		Player.Settle();
		Player.Do("tap HeadOffice01(Clone)");
		Assert.StartsWith("controller OnlineCasino", Player.Do("tap BtnHeadOfficeCasino"));
		Assert.True(m_game.RunUntil(() => CasinoApp.I.currentController is OnlineCasinoController && CasinoApp.I.currentController.ready, 1800));
		Player.Do("wait 1");

		Assert.Contains("POST /ajax/casinoreward/getunlocked", m_game.server.requests);
		Assert.False(CommonUIManager.I.IsActive());
		Assert.Contains("CasinoPlayerView (CasinoPlayerView)", Player.Do("look"));
	}
}

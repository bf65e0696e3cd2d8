using Xunit;

/// <summary>
/// The casino hall's season: the server's background check says which limited tables stand; the
/// daifugo table takes the baccarat table's place and its machine can be tapped.
/// </summary>
[Collection("GameStart")]
public class CasinoBackgroundTests
{
	private readonly GameStartFixture m_game;

	public CasinoBackgroundTests(GameStartFixture game)
	{
		m_game = game;
	}

	[Fact]
	public void SeasonsDaifugoTableStandsInTheHall()
	{
		CasinoEntryTests.IntoCasino(m_game);
		Assert.Contains("GET /ajax/casinobg/check", m_game.server.requests);
		Assert.Contains("BtnMachineDaifugo", Player.Do("look"));
	}
}

using Xunit;

/// <summary>
/// A casino reward the server has newly unlocked is shown once on coming onto the floor, in the
/// reward unlock popup; its button closes it and the floor takes taps again.
/// </summary>
[Collection("GameStart")]
public class CasinoRewardTests
{
	private readonly GameStartFixture m_game;

	public CasinoRewardTests(GameStartFixture game)
	{
		m_game = game;
	}

	[Fact]
	public void NewRewardIsShownOnceAndClosed()
	{
		CasinoEntryTests.IntoCasino(m_game);
		Assert.Contains("\"Reward unlock baccarat\" \"Avatar no 2\"", Player.Do("look"));

		Player.Do("tap RewardUnlock");
		Player.Do("wait 2");
		Player.Do("tap BtnMenuLeft1");
		Assert.Contains("Game list tips1", Player.Do("look"));
	}
}

using Xunit;

/// <summary>
/// The VIP room's door in the casino hall: a user not yet let into the VIP room is turned away by
/// the guard, who comes to talk, and stays on the floor.
/// </summary>
[Collection("GameStart")]
public class VipRoomTests
{
	private readonly GameStartFixture m_game;

	public VipRoomTests(GameStartFixture game)
	{
		m_game = game;
	}

	[Fact]
	public void GuardTurnsANewUserAwayAtTheDoor()
	{
		CasinoEntryTests.IntoCasino(m_game);
		Player.Do("tap RewardUnlock");
		int sent = m_game.server.requests.Count;
		Player.Do("tap BtnMachineVip");
		Player.Do("wait 2");

		// The guard's model is brought for the talk, and the user is still on the floor
		Assert.Contains("GET /assets/464/a/CharaPrefabs__1160100.unity3d", m_game.server.requests.GetRange(sent, m_game.server.requests.Count - sent));
		Assert.IsType<OnlineCasinoController>(CasinoApp.I.currentController);
		Player.Do("tap BtnMenuLeft1");
		Assert.Contains("Game list tips1", Player.Do("look"));
	}
}

using Xunit;

/// <summary>
/// On the floor, the game list's wheel and the machines open the games: a game with one room
/// starts at once, one with several opens its rate wheel, and a room whose bet is more than the
/// chips held is refused with the short-chip question.
/// </summary>
[Collection("GameStart")]
public class GameListTests
{
	private readonly GameStartFixture m_game;

	public GameListTests(GameStartFixture game)
	{
		m_game = game;
	}

	[Fact]
	public void WheelAndMachinesOpenTheGames()
	{
		CasinoEntryTests.IntoCasino(m_game);
		// (the wheels' rows are their copies alone: no row they are copied from takes a tap)
		Assert.DoesNotContain("ListItemView/m_button", Player.Do("look"));
		Player.Do("tap RewardUnlock");
		Player.Do("wait 2");

		// The slot machine opens the slots' rate wheel; its third room asks 1000 chips of 500.
		Player.Do("tap surotto_03_surotto_kobetu1_lambert47");
		Assert.Contains("Game list tips2", Player.Do("look"));
		Player.Do("tap BtnPlayGame_2");
		Player.Do("wait 2");
		Player.Do("tap BtnPlayGame_2");
		Assert.Contains("\"Short chip Go to exchange\"", Player.Do("look"));
		Player.Do("tap Cancel");
		Player.Do("tap BtnCloseRateList");

		// The wheel's centred game, the slots, opens its rate wheel too; its first room starts.
		Player.Do("tap BtnMenuLeft1");
		Player.Do("tap BtnGame_2");
		Player.Do("wait 2");
		Player.Do("tap BtnGame_2");
		Assert.Contains("Game list tips2", Player.Do("look"));
		Assert.StartsWith("controller OnlineSlot2", Player.Do("tap BtnPlayGame_0"));
	}
}

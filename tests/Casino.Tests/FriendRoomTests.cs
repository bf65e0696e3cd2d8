using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// The friend room, for a user of league rank F3 or higher (Rosa): its create opens a room of a
/// game with a code of its own, shown at the room's table; its join takes a code, refusing one no
/// room has.
/// </summary>
[Collection("GameStart")]
public class FriendRoomTests
{
	private readonly GameStartFixture m_game;

	public FriendRoomTests(GameStartFixture game)
	{
		m_game = game;
	}

	/// <summary>
	/// The game list's friend room item, the first, opened onto its rooms: the join and the games with a friend room.
	/// </summary>
	private static void OpenFriendRooms()
	{
		Player.Do("tap BtnMenuLeft1");
		Player.Do("tap BtnGame_0");
		Player.Do("tap BtnGame_0");
	}

	private void RunUntilAtTheTable()
	{
		Assert.True(m_game.RunUntil(() => CasinoApp.I.currentController is OnlineRouletteController && CasinoApp.I.currentController.ready, 1800));
		Player.Do("wait 2");
	}

	[Fact]
	public void CreateShowsTheRoomsCodeAndJoinTakesIt()
	{
		VipRoomTests.RosaIntoCasino(m_game);

		// The roulette's friend room is created: her table shows its code
		OpenFriendRooms();
		Assert.Contains("\"Online casino play friend join btn label\"", Player.Do("look"));
		Player.Do("tap BtnPlayGame_1");
		Player.Do("tap BtnPlayGame_1");
		Player.Do("tap Cancel");
		RunUntilAtTheTable();
		string code = Regex.Match(Player.Do("look"), "\\(OnlineRouletteController\\): .*\"(\\d{6})\"").Groups[1].Value;
		Assert.NotEqual("", code);
		Player.Do("tap Home");
		Assert.True(m_game.RunUntil(() => CasinoApp.I.currentController is OnlineCasinoController && CasinoApp.I.currentController.ready, 1800));

		// A code no room has is refused
		OpenFriendRooms();
		Player.Do("tap BtnPlayGame_0");
		Player.Do("tap BtnPlayGame_0");
		Player.Do("type m_codeInput 000000");
		Player.Do("tap BtnEnter");
		Assert.Contains("\"No friend room has the code 000000\"", Player.Do("look"));
		Player.Do("tap OK");

		// The room's code takes her to its table
		OpenFriendRooms();
		Player.Do("tap BtnPlayGame_0");
		Player.Do("tap BtnPlayGame_0");
		Player.Do("type m_codeInput " + code);
		Player.Do("tap BtnEnter");
		RunUntilAtTheTable();
		Assert.Contains("\"" + code + "\"", Player.Do("look"));
	}
}

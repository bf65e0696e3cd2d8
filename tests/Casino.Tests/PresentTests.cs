using System.Linq;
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
		int told = m_game.server.requests.Count;
		Player.Do("tap BtnPageAccept");
		Assert.Contains("\"Accept user present num 2\"", Player.Do("look"));
		Player.Do("tap OK");

		Assert.Equal(chip + 1000, Singleton<ServerDataManager>.I.user.chip);
		Assert.DoesNotContain("(UserPresentListView)", Player.Do("look"));
		// The box closed counts the avatars held: two reach "Dressed up", told to the server, whose reward then waits
		Assert.True(m_game.RunUntil(() => m_game.server.requests.Skip(told).Contains("POST /ajax/nativeachievement/create"), 300));
		Assert.Contains("BtnNoticePresent", Player.Do("wait 1") + Player.Do("look"));
	}
}

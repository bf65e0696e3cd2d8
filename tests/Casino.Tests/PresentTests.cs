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
		// (and the first run's decoration's achievement)
		Assert.Contains("\"Accept user present num 3\"", Player.Do("look"));
		Player.Do("tap OK");

		Assert.Equal(chip + 1000, Singleton<ServerDataManager>.I.user.chip);
		Assert.DoesNotContain("(UserPresentListView)", Player.Do("look"));
		// The box closed counts the avatars held: two reach "Dressed up", told to the server, whose reward then waits
		Assert.True(m_game.RunUntil(() => m_game.server.requests.Skip(told).Contains("POST /ajax/nativeachievement/create"), 300));
		Assert.Contains("BtnNoticePresent", Player.Do("wait 1") + Player.Do("look"));
	}

	[Fact]
	public void MoreThanAPageOfPresentsIsTurnedPageByPage()
	{
		// A new user's two presents, the chest's, the achievements of two buildings built and a decoration placed (the first run's),
		// a serial code's and an invite code's: seven, in the resort's box of six a page
		NewUser.IntoResort(m_game);
		Player.Do("tap Takarabako_" + Singleton<ServerDataManager>.I.user.id);
		Player.Do("wait 3");
		foreach (string line in new[] { "tap BtnOK", "tap BtnUserBuildingBuild", "tap BuildingCategory_5", "tap Building_401", "tap BtnUserBuildingOK", "tap TalkNext",
			"tap BtnUserBuildingBuild", "tap Building_101", "tap BtnUserBuildingOK",
			"tap BtnMenu", "tap BtnSerialCode", "type BtnSerialSend_1/m_SerialInput SPRING2099", "tap BtnSerialSend_1", "tap OK",
			"tap BtnSerialCode", "type BtnSerialSend_0/m_SerialInput ROSA01", "tap BtnSerialSend_0", "tap OK", "tap BtnMenu" })
		{
			Assert.Equal("", Player.Do(line));
		}
		Assert.True(m_game.RunUntil(() => Singleton<ServerDataManager>.I.presentCount == 7, 300));

		// The first page, of two, has no page before it; the next holds the seventh, and none after it
		Player.Do("tap BtnNoticePresent");
		string box = Player.Do("look");
		Assert.Contains("(UserPresentListView): \"1\" \"2\"", box);
		Assert.Equal(6, box.Split("(UserPresentTmpView)").Length - 1);
		Assert.StartsWith("nothing to tap", Player.Do("tap BtnLeft"));
		Assert.Equal("", Player.Do("tap BtnRight"));
		box = Player.Do("look");
		Assert.Contains("(UserPresentListView): \"2\" \"2\"", box);
		Assert.Contains("(UserPresentTmpView): \"1000Unit chip\" \"Welcome to the casino\"", box);
		Assert.StartsWith("nothing to tap", Player.Do("tap BtnRight"));
		Player.Do("tap BtnLeft");
		Assert.Contains("(UserPresentListView): \"1\" \"2\"", Player.Do("look"));

		// The page's accept takes its six; the one left is then a page alone
		Player.Do("tap BtnPageAccept");
		Assert.Contains("\"Accept user present num 6\"", Player.Do("look"));
		Player.Do("tap OK");
		Assert.True(m_game.RunUntil(() => Singleton<ServerDataManager>.I.presentCount == 1, 300));
	}
}

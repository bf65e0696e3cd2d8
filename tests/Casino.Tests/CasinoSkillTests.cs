using Xunit;

/// <summary>
/// Casino skills: an avatar that carries one shows it in the avatar list, with the skill's name
/// and text from the skills master; the avatar chosen, the skill is the user's, and at a table its
/// menu runs it: the round's lost bet comes back, once a day.
/// </summary>
[Collection("GameStart")]
public class CasinoSkillTests
{
	private const string SEAT = "m_myGamePlayerParent/BetGamePlayer(Clone)/Player";
	private readonly GameStartFixture m_game;

	public CasinoSkillTests(GameStartFixture game)
	{
		m_game = game;
	}

	[Fact]
	public void AvatarsSkillIsShownAndTakenWithIt()
	{
		CasinoEntryTests.IntoCasino(m_game);
		Player.Do("tap RewardUnlock");

		Player.Do("tap OpenAvatarList");
		Assert.DoesNotContain("(MyCasinoSkillView)", Player.Do("look"));
		Player.Do("tap ObjectAvatarList:002");
		Player.Do("wait 1");
		string shown = Player.Do("look");
		Assert.Contains("(MyCasinoSkillView)", shown);
		Assert.Contains("\"Lucky hand\"", shown);
		Assert.Contains("\"Once a day a lost bet comes back\"", shown);
		Player.Do("tap BtnEnter");

		Avatar avatar = Singleton<ServerDataManager>.I.GetAvatar(Singleton<ServerDataManager>.I.user.avatarId);
		Assert.Equal("Lucky hand", Singleton<ServerDataManager>.I.GetCasinoSkill(avatar.casinoSkillId).name);

		// At the table of the event that makes it work (baccarat's, all day), the active skill's menu opens from the user's own seat: Run sends it, Info shows it
		Player.Do("tap BtnMachineBakara");
		Assert.True(m_game.RunUntil(() => CasinoApp.I.currentController is OnlineBaccaratController && CasinoApp.I.currentController.ready, 1800));
		var table = (OnlineBaccaratController)CasinoApp.I.currentController;
		var me = TableScene.Field<NGUIBetGamePlayer>(table, "m_myGamePlayer");
		var history = TableScene.Field<System.Collections.Generic.List<NGUIGameHistoryPiece>>(TableScene.Field<NGUIGameHistory>(table, "m_gameHistory"), "m_pieces");
		Assert.True(m_game.RunUntil(() => TableScene.Field<object>(table, "m_touchEventState").ToString() == "Bet", 1800));
		// (the round's outcome from the server's seed 1: the banker wins)
		m_game.DrawsNext(1);
		long chip = me.Chip;
		int played = history.Count;
		Player.Do("tap " + SEAT);
		string menu = Player.Do("look");
		Assert.Contains("BtnSkillRun", menu);
		Assert.Contains("BtnSkillInfo", menu);
		Assert.DoesNotContain("BtnSkillCancel", menu);
		int sent = m_game.server.requests.Count;
		Player.Do("tap BtnSkillRun");
		Assert.Contains("WS skill", m_game.server.requests.GetRange(sent, m_game.server.requests.Count - sent));
		Assert.DoesNotContain("BtnSkillRun", Player.Do("look"));

		// A bet on the player, which the banker beats, comes back as the skill's win; the skill rests until tomorrow
		Player.Do("tap player");
		Assert.True(m_game.RunUntil(() => history.Count > played, 1800));
		Assert.True(m_game.RunUntil(() => !TableScene.Field<bool>(table, "m_isPlaying"), 900));
		Assert.Equal(chip, me.Chip);
		Assert.Equal(System.DateTime.Today.AddDays(1).ToString("yyyy-MM-dd HH:mm:ss"), (string)m_game.userData["userCasinoSkill"]["rAt"]);
		Assert.True(m_game.RunUntil(() => TableScene.Field<object>(table, "m_touchEventState").ToString() == "Bet", 1800));
		Player.Do("tap " + SEAT);
		Player.Do("tap BtnSkillInfo");
		Assert.Contains("(OnlineMyCasinoSkillView): ", Player.Do("look"));
	}
}

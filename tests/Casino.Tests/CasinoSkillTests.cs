using Xunit;

/// <summary>
/// Casino skills: an avatar that carries one shows it in the avatar list, with the skill's name
/// and text from the skills master; the avatar chosen, the skill is the user's.
/// </summary>
[Collection("GameStart")]
public class CasinoSkillTests
{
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
	}
}

using Xunit;

/// <summary>
/// The login bonus: none on the day a user registers; on a later day coming into the casino shows
/// the bonus popup, and the bonus waits in the present box.
/// </summary>
[Collection("GameStart")]
public class LoginBonusTests
{
	private readonly GameStartFixture m_game;

	public LoginBonusTests(GameStartFixture game)
	{
		m_game = game;
	}

	[Fact]
	public void NextDaysVisitShowsTheBonusAndPutsItInTheBox()
	{
		m_game.NewDevice();
		NewUser.IntoResort(m_game);
		Player.Settle();
		Assert.DoesNotContain("(LoginBonusGetPopup)", Player.Do("look"));

		// A day goes by: the server last gave this user a bonus yesterday
		m_game.userData["loginBonusDay"] = System.DateTime.UtcNow.AddDays(-1).ToString("yyyy-MM-dd");

		Player.Do("tap BtnHeadOffice");
		Player.Do("tap BtnHeadOfficeCasino");
		Assert.True(m_game.RunUntil(() => CasinoApp.I.currentController is OnlineCasinoController && CasinoApp.I.currentController.ready, 1800));
		Player.Do("wait 2");
		Player.TalkThrough();
		Assert.Contains("(LoginBonusGetPopup): \"1\"", Player.Do("look"));
		// The first visit's talk goes first
		Player.TalkThrough();
		Player.Do("tap BtnOK");
		Assert.DoesNotContain("(LoginBonusGetPopup)", Player.Do("look"));

		// Then the first visit's avatar choice and its talk, the reward, and the bonus in the box
		Player.Do("wait 2");
		Player.TalkThrough();
		Player.Do("tap BtnEnter");
		Player.TalkThrough();
		Player.Do("tap RewardUnlock");
		// The user, having no account, is asked to make one: OK opens the account view
		Assert.Contains("(SuggestAccountPopup)", Player.Do("look"));
		Player.Do("tap BtnOK");
		Assert.Contains("(CreateAccountView)", Player.Do("look"));
		Player.Do("tap BtnAccountClose");
		Player.Do("tap BtnNoticePresent");
		Assert.Contains("\"300Unit chip\" \"Login bonus\"", Player.Do("look"));
	}
}

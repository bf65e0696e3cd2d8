using Xunit;

[Collection("GameStart")]
public class AuthAccountTests
{
	private readonly GameStartFixture m_game;

	public AuthAccountTests(GameStartFixture game)
	{
		m_game = game;
	}

	[Fact]
	public void AWrongPasswordIsRefusedAndTheRightOneTakesTheAccountOver()
	{
		m_game.NewDevice();
		Assert.StartsWith("controller AuthAccount", Player.Do("tap BtnAuthAccount"));
		Player.Do("type m_uiInputAccount rosa@example.com");
		Player.Do("type m_uiInputPassword rosa");
		Player.Do("tap AuthAccount");
		Assert.Contains("The account or the password is wrong.", Player.Do("look"));
		Player.Do("tap OK");

		Player.Do("type m_uiInputPassword rosa1234");
		Assert.Contains("controller Setup", Player.Do("tap AuthAccount"));
		Assert.True(m_game.RunUntil(() => CasinoApp.I.currentController is ResortController, 900));
		// The device is now the account's user, kept for the next start
		Assert.Equal("friend-pt", Singleton<HttpAuth>.I.pt);
		Assert.Equal("Rosa", Singleton<ServerDataManager>.I.user.name);
	}

	[Fact]
	public void AnAccountMadeInTheSettingsIsTakenOverOnANewDevice()
	{
		NewUser.IntoResort(m_game);
		int userId = Singleton<ServerDataManager>.I.user.id;
		Player.Do("tap BtnMenu");
		Player.Do("tap BtnSetting");
		Player.Do("tap BtnAccount");
		Player.Do("tap BtnFirstPopup");
		Player.Do("tap AccountCasino");
		Player.Do("type m_uiInputAccount newcomer@example.com");
		Player.Do("type m_uiInputPassword new1234");
		Player.Do("type m_uiInputPasswordConfirm new123");
		Player.Do("tap AccountConfirm");
		Assert.Contains("The passwords do not match.", Player.Do("tap AccountCreate") + Player.Do("look"));
		Player.Do("tap OK");
		Player.Do("type m_uiInputPasswordConfirm new1234");
		Player.Do("tap AccountConfirm");
		Assert.Contains("Account create complete", Player.Do("tap AccountCreate") + Player.Do("look"));
		Player.Do("tap OK");

		m_game.NewDevice();
		Player.Do("tap BtnAuthAccount");
		Player.Do("type m_uiInputAccount newcomer@example.com");
		Player.Do("type m_uiInputPassword new1234");
		Player.Do("tap AuthAccount");
		Assert.True(m_game.RunUntil(() => CasinoApp.I.currentController is ResortController, 900));
		Assert.Equal(userId, Singleton<ServerDataManager>.I.user.id);
	}
}

using System;
using System.IO;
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
	public void AWrongPasswordIsRefusedAndRosasTakeoverReachesHerCasinoByTaps()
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

		// The server's latest news shows once on the device: its page, closed, is not shown on the next start
		Player.Settle();
		Assert.True(WebViewPopup.isOpen);
		Player.Do("tap BtnWebViewClose");
		Assert.False(WebViewPopup.isOpen);
		Func<int> newsAsked = () => m_game.server.requests.FindAll(request => request == "GET /ajax/news/latestnews").Count;
		int asked = newsAsked();
		m_game.StartAgain();
		Assert.True(m_game.RunUntil(() => newsAsked() > asked, 900));
		Player.Settle();
		Assert.False(WebViewPopup.isOpen);

		// She is past the first run: her resort shows her money, level and menus, and her level's
		// head office takes her into the casino
		Player.Settle();
		Player.Do("tap BtnMenu");
		string resort = Player.Do("look");
		Assert.Contains("\"5,000\" \"20\"", resort);
		foreach (string button in new[] { "BtnUserBuildingBuild", "BtnMenu", "BtnSetting", "BtnHeadOffice" })
		{
			Assert.Contains(button, resort);
		}
		Player.Do("tap BtnMenu");
		Player.Do("tap BtnHeadOffice");
		Assert.Contains("controller OnlineCasino", Player.Do("tap BtnHeadOfficeCasino"));
		Assert.Contains("\"Rosa\"", Player.Do("look"));
	}

	[Fact]
	public void AnAccountMadeInTheSettingsGetsANewPasswordAndIsTakenOverWithItOnANewDeviceInAnotherRunOfTheServer()
	{
		string stateFile = Path.Combine(Path.GetTempPath(), "casino-state-" + Guid.NewGuid().ToString("N") + ".json");
		Environment.SetEnvironmentVariable("CASINO_SERVER_STATE", stateFile);
		try
		{
			m_game.RestartServer();
			MakeAnAccountAndTakeItOverOnANewDevice();
		}
		finally
		{
			Environment.SetEnvironmentVariable("CASINO_SERVER_STATE", null);
			m_game.RestartServer();
			File.Delete(stateFile);
		}
	}

	private void MakeAnAccountAndTakeItOverOnANewDevice()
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
		Confirmed("m_uiInputPasswordConfirm new123", "The passwords do not match.");
		Confirmed("m_uiInputPasswordConfirm new1234", "Account create complete");

		// Its password is changed once the current one is given right
		Player.Do("tap BtnAccount");
		Player.Do("tap BtnAttention");
		Player.Do("tap ChangePassword");
		Player.Do("type m_uiInputNewPassword new5678");
		Player.Do("type m_uiInputNewPasswordConfirm new5678");
		Confirmed("m_uiInputCurrentPassword new123", "The current password is wrong.");
		Confirmed("m_uiInputCurrentPassword new1234", "Account change password");

		// The server's state is kept in its file for its next run, where the second device starts
		m_game.RestartServer();
		m_game.NewDevice();
		Player.Do("tap BtnAuthAccount");
		Player.Do("type m_uiInputAccount newcomer@example.com");
		Player.Do("type m_uiInputPassword new1234");
		Player.Do("tap AuthAccount");
		Assert.Contains("The account or the password is wrong.", Player.Do("look"));
		Player.Do("tap OK");
		Player.Do("type m_uiInputPassword new5678");
		Player.Do("tap AuthAccount");
		Assert.True(m_game.RunUntil(() => CasinoApp.I.currentController is ResortController, 900));
		Assert.Equal(userId, Singleton<ServerDataManager>.I.user.id);
	}

	// The account view's input typed, confirmed and sent: the text the answer shows, then OK
	private static void Confirmed(string typed, string shown)
	{
		Player.Do("type " + typed);
		Player.Do("tap AccountConfirm");
		Assert.Contains(shown, Player.Do("tap AccountCreate") + Player.Do("look"));
		Player.Do("tap OK");
	}
}

/*
 * Checks that when the fake server puts the bundle-info endpoint under maintenance, switching to
 * online Sic Bo lands on the maintenance controller with its web-view popup, and that closing the
 * popup returns to the title.
 */
using Xunit;

[Collection("GameStart")]
public class MaintenanceTests
{
	private readonly GameStartFixture m_game;

	public MaintenanceTests(GameStartFixture game)
	{
		m_game = game;
	}

	[Fact]
	public void AGameUnderMaintenanceShowsTheNoticeThenTheTitle()
	{
		m_game.NewDevice();
		m_game.server.Maintain("/ajax/onlinegameapp/getbundleinfo", true);
		try
		{
			Player.SwitchTo(ControllerName.OnlineSicBo);
			Assert.True(m_game.RunUntil(() => CasinoApp.I.currentControllerName == ControllerName.Maintenance && WebViewPopup.isOpen, 900));
			Player.Do("wait 1");
			Assert.Contains("Maintenance popup title", Player.Do("look"));
		}
		finally
		{
			// Cleared in finally so a failed assertion cannot leave the shared fixture's server in
			// maintenance for later tests.
			m_game.server.Maintain("/ajax/onlinegameapp/getbundleinfo", false);
		}
		Assert.Contains("controller Title", Player.Do("tap BtnWebViewClose"));
	}
}

using Xunit;

[Collection("GameStart")]
public class SettingsTests
{
	private readonly GameStartFixture m_game;

	public SettingsTests(GameStartFixture game)
	{
		m_game = game;
	}

	[Fact]
	public void TheStopperTheFamilySafeAndTheSoundAreKeptAndTheDevicesAccountIsLinked()
	{
		ResortController resort = NewUser.IntoResort(m_game);
		// The menu's buttons are shrunk to nothing until it opens: none is shown or touched
		Assert.DoesNotContain("BtnSetting", Player.Do("look"));
		Assert.Contains("nothing to tap named BtnSetting", Player.Do("tap BtnSetting"));
		Assert.False(resort.menu.settingView.IsOpen());
		Player.Do("tap BtnMenu");
		Player.Do("tap BtnSetting");
		Assert.True(resort.menu.settingView.IsOpen());

		Assert.Contains("Setting usestopper on 50,000", Player.Do("tap stopperOn") + Player.Do("look"));
		Player.Do("tap OK");
		Player.Do("tap soundOff");

		// Family safe takes a password typed twice the same
		Player.Do("tap safeOn");
		Player.Do("type m_uiInputPopup 1234");
		Player.Do("type m_uiInputConfPopup 1243");
		Assert.Contains("Setting familysafe password no match", Player.Do("tap BtnOK") + Player.Do("look"));
		Player.Do("tap OK");
		Player.Do("type m_uiInputConfPopup 1234");
		Player.Do("tap BtnOK");
		Player.Do("tap OK");
		Player.Do("tap m_SettingPopup/BtnClose");

		Assert.False(resort.menu.settingView.IsOpen());
		Assert.Equal((int)SettingView.UseStopperState.On, Singleton<ServerDataManager>.I.userSetting.useStopperFlag);
		Assert.Equal((int)SettingView.FamilySafeState.On, Singleton<ServerDataManager>.I.userSetting.familySafeFlag);
		Assert.Equal((int)SettingView.SoundEffectState.Off, Singleton<LocalDataManager>.I.CheckLocalSettingSoundEffect());

		// The menu's other buttons, still open: the news and help pages, the gold shop and the account view
		Player.Do("tap BtnInfomation");
		Assert.Contains("\"Game help view news\"", Player.Do("look"));
		Player.Do("tap BtnWebViewClose");
		Player.Do("tap BtnHelp");
		Assert.Contains("WebViewManager (WebViewManager): \"Game help view title\"", Player.Do("look"));
		Player.Do("tap BtnWebViewClose");
		Player.Do("tap BtnShop");
		Assert.Contains("DiaShop(Clone) (DiaShopView)", Player.Do("look"));
		Player.Do("tap BtnClose");
		// The account view (the menu's BtnCreateAccount opens it as the settings' BtnAccount does) links the device's account with a password typed twice the same, and shows it linked after
		string account = NetworkNative.getGoogleAccounts().googleAccounts[0].name;
		Player.Do("tap BtnCreateAccount");
		Assert.Contains("CreateAccount(Clone) (CreateAccountView)", Player.Do("look"));
		Player.Do("tap BtnFirstPopup");
		Player.Do("tap AccountGoogle");
		Player.Do("type m_uiInputGooglePassword pass1");
		Player.Do("type m_uiInputGooglePasswordConfirm pass1");
		Player.Do("tap AccountConfirm");
		Assert.Contains("Account create complete", Player.Do("tap AccountCreate") + Player.Do("look"));
		Player.Do("tap OK");
		Player.Do("tap BtnCreateAccount");
		Player.Do("tap BtnAttention");
		Assert.Contains("\"" + account + "\"", Player.Do("look"));
	}
}

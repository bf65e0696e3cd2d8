using Xunit;

/// <summary>
/// The head office and the category offices of a new user's resort, tapped on the map.
/// </summary>
[Collection("GameStart")]
public class OfficeTests
{
	private readonly GameStartFixture m_game;

	public OfficeTests(GameStartFixture game)
	{
		m_game = game;
	}

	[Fact]
	public void HeadOfficeShowsItsButtonsAndACategoryOfficeItsLevel()
	{
		NewUser.IntoResort(m_game);

		// The head office's buttons: the free builders over all, and the casino's way in
		Assert.Equal("", Player.Do("tap BtnHeadOffice"));
		string look = Player.Do("look");
		Assert.Contains("HeadOfficeButtons(Clone) (HeadOfficeButtonsView): \"1/1\"", look);
		Assert.Contains("BtnHeadOfficeCasino", look);

		// The hotels' office, not yet built up: the camera goes to it, then its popup
		Assert.Equal("", Player.Do("tap BtnCategoryOffice_1"));
		Player.Do("wait 1");
		Assert.Contains("CategoryOfficeInfoPopup(Clone) (CategoryOfficeInfoPopup): \"Hotel\" \"0\"", Player.Do("look"));
	}
}

/// <summary>
/// A new user's way from the title into the resort, for the tests of every part that need one.
/// </summary>
static class NewUser
{
	/// <summary>
	/// On a new device started to the title, registers a new user as one types it (the terms ticked, a name typed and confirmed), taps
	/// through the first run's talks (the slot's story, the resort's opening) and waits until the
	/// resort is up and ready for taps, with the first run ended and the news it then shows closed.
	/// </summary>
	public static ResortController IntoResort(GameStartFixture game)
	{
		game.NewDevice();
		Player.Do("tap TitleStart");
		Player.TypeNewUser("Newcomer");
		game.RunUntil(Player.FirstRunStep, 3600);
		// The first run's slot spin loses its bet for every new user: 500 chips less 10 on 3 lines
		Xunit.Assert.Equal(470L, ServerDataManager.I.user.chip);
		return CasinoApp.I.currentController as ResortController;
	}
}

/// <summary>
/// A new user's way from the title into the resort, for the tests of every part that need one.
/// </summary>
static class NewUser
{
	/// <summary>
	/// Registers a new user and waits until the resort is up and ready for taps.
	/// </summary>
	public static ResortController IntoResort(GameStartFixture game)
	{
		Player.SwitchTo(ControllerName.Register);
		game.RunUntil(() => CasinoApp.I.currentController is ResortController && CasinoApp.I.currentController.ready, 1800);
		return CasinoApp.I.currentController as ResortController;
	}
}

using UnityEngine;

/// <summary>
/// A new user's way from the title into the resort, for the tests of every part that need one.
/// </summary>
static class NewUser
{
	/// <summary>
	/// Registers a new user as one types it (the terms ticked, a name typed and confirmed), taps
	/// through the first run's talks (the slot's story, the resort's opening) and waits until the
	/// resort is up and ready for taps, with the first run ended.
	/// </summary>
	public static ResortController IntoResort(GameStartFixture game)
	{
		Player.SwitchTo(ControllerName.Register);
		game.RunUntil(() => CasinoApp.I.currentController is RegisterController && CasinoApp.I.currentController.ready, 1800);
		foreach (string line in new[] { "wait 1.5", "tap CheckPolicy", "tap PolicyOK", "type m_uiInput Newcomer", "tap OpenNamePopup", "tap CreateUser" })
		{
			Player.Do(line);
		}
		game.RunUntil(() =>
		{
			TalkPlayer talk = Object.FindObjectOfType<TalkPlayer>();
			if (talk != null && talk.isPlaying && Singleton<TutorialManager>.I.IsOpened())
			{
				Player.Do("tap TalkNext");
			}
			return CasinoApp.I.currentController is ResortController && CasinoApp.I.currentController.ready
				&& !Singleton<TutorialManager>.I.IsOpened() && Singleton<TutorialManager>.I.IsEndTutorial();
		}, 3600);
		return CasinoApp.I.currentController as ResortController;
	}
}

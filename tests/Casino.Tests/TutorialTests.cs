using System.Collections.Generic;
using Xunit;

[Collection("GameStart")]
public class TutorialTests
{
	private readonly GameStartFixture m_game;

	public TutorialTests(GameStartFixture game)
	{
		m_game = game;
	}

	[Fact]
	public void ANewUsersStoryAndResortTalkEndTheFirstRun()
	{
		Assert.NotNull(NewUser.IntoResort(m_game));

		// The story goes on in Opening, which hands on to the resort
		List<ControllerName> shown = m_game.shown.GetRange(m_game.shown.LastIndexOf(ControllerName.Title), m_game.shown.Count - m_game.shown.LastIndexOf(ControllerName.Title));
		Assert.Contains(ControllerName.Opening, shown);
		Assert.Equal(ControllerName.Resort, shown[shown.Count - 1]);
		List<string> requests = m_game.server.requests;
		int opening = requests.LastIndexOf("POST /ajax/user/create");
		Assert.Equal(7, requests.GetRange(opening, requests.Count - opening).FindAll(r => r == "POST /ajax/tutorial/clear").Count);
		foreach (TutorialId cleared in new[] { TutorialId.Opening, TutorialId.ResortOpening, TutorialId.ResortHeadOffice, TutorialId.ResortGround, TutorialId.ResortCasino, TutorialId.TutorialAfterNone, TutorialId.ResortDeco })
		{
			Assert.True(Singleton<ServerDataManager>.I.ExistUserTutorial((int)cleared), cleared.ToString());
		}

		// The palm placed from the whole building list ended the decorations' tutorial, after which the bottom menu takes taps
		Assert.Contains("POST /ajax/decoration/buy", requests.GetRange(opening, requests.Count - opening));
		Player.Do("tap BtnUserBuildingDeco");
		Assert.Contains("\"Fountain\"", Player.Do("look"));

		// A first run left in the slot's tutorial spin: the next start shows the title, and the story, then the resort's talk, end it
		m_game.NewDevice();
		Player.Do("tap TitleStart");
		Player.TypeNewUser("Leaver");
		m_game.RunUntil(() => m_game.server.requests.LastIndexOf("POST /ajax/slot2/spin") > m_game.server.requests.LastIndexOf("POST /ajax/user/create"), 600);
		m_game.StartAgain();
		Assert.Equal(ControllerName.Title, CasinoApp.I.currentControllerName);
		Assert.True(m_game.RunUntil(Player.FirstRunStep, 3600));
		Assert.True(Singleton<ServerDataManager>.I.ExistUserTutorial((int)TutorialId.Opening));

		// A user never in the casino, whose resort is loaded again, taken to a table as the start does, from the first frame the
		// resort is up: into the casino, whose first visit talks and has the avatar chosen
		foreach (string line in new[] { "tap BtnMenu", "tap BtnSetting", "tap BtnBackTitle", "tap OK", "tap TitleStart 0.1" })
		{
			Player.Do(line);
		}
		Assert.True(m_game.RunUntil(() => Player.IsUp() && Player.FirstRunStep(), 1800));
		Assert.StartsWith("controller OnlineCasino", Player.IntoCasino());
		Assert.True(Singleton<ServerDataManager>.I.ExistUserTutorial((int)TutorialId.CasinoAvatar));
	}

	[Fact]
	public void ANewUsersFirstCasinoVisitTalksBeforeAndAfterTheAvatarAndOnTheReturn()
	{
		NewUser.IntoResort(m_game);
		Player.Settle();
		Player.Do("tap BtnHeadOffice");
		Player.Do("tap BtnHeadOfficeCasino");
		Assert.True(m_game.RunUntil(() => CasinoApp.I.currentController is OnlineCasinoController && CasinoApp.I.currentController.ready, 1800));
		Player.Do("wait 2");
		Assert.Contains("Tutorial casino opening 1", Player.Do("look"));
		Player.TalkThrough();
		Player.Do("tap BtnEnter");
		Assert.Contains("Tutorial casino avatar 1", Player.Do("look"));
		Player.TalkThrough();

		// Back to the title by the settings, and the resort loaded again
		Player.Do("tap RewardUnlock");
		Player.Do("tap BtnMenu");
		Player.Do("tap BtnSetting");
		Player.Do("tap BtnBackTitle");
		Player.Do("tap OK");
		Player.Do("tap TitleStart");
		Assert.True(m_game.RunUntil(() => CasinoApp.I.currentController is ResortController && CasinoApp.I.currentController.ready, 1800));
		Assert.Contains("Tutorial resort return 1", Player.Do("wait 1") + Player.Do("look"));
		Player.TalkThrough();
		foreach (TutorialId cleared in new[] { TutorialId.CasinoOpening, TutorialId.CasinoAvatar, TutorialId.ResortReturn })
		{
			Assert.True(Singleton<ServerDataManager>.I.ExistUserTutorial((int)cleared), cleared.ToString());
		}
	}
}

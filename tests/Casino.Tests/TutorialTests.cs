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

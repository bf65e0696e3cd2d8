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
		Assert.Equal(4, requests.GetRange(opening, requests.Count - opening).FindAll(r => r == "POST /ajax/tutorial/clear").Count);
		foreach (TutorialId cleared in new[] { TutorialId.Opening, TutorialId.ResortOpening, TutorialId.ResortHeadOffice, TutorialId.TutorialAfterNone })
		{
			Assert.True(Singleton<ServerDataManager>.I.ExistUserTutorial((int)cleared), cleared.ToString());
		}
	}
}

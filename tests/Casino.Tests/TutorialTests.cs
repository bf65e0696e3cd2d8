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
		m_game.NewDevice();
		int before = m_game.shown.Count;
		Assert.NotNull(NewUser.IntoResort(m_game));

		Assert.Equal(new List<ControllerName> { ControllerName.Register, ControllerName.OnlineSlot2, ControllerName.Opening, ControllerName.Resort },
			m_game.shown.GetRange(before, 4));
		List<string> requests = m_game.server.requests;
		int opening = requests.LastIndexOf("POST /ajax/user/create");
		Assert.Equal(3, requests.GetRange(opening, requests.Count - opening).FindAll(r => r == "POST /ajax/tutorial/clear").Count);
		foreach (TutorialId cleared in new[] { TutorialId.Opening, TutorialId.ResortOpening, TutorialId.TutorialAfterNone })
		{
			Assert.True(Singleton<ServerDataManager>.I.ExistUserTutorial((int)cleared), cleared.ToString());
		}
	}
}

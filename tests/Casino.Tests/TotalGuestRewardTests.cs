using Xunit;

/// <summary>
/// The reward for the resort's total guests: once the buildings take the user's next goal of guests
/// (the server stand-in's first, 6), the game asks for it once, its popup shows the goal and its
/// accept pays the reward (500 money); the next goal is raised. Its close brings the secretary's talk on the areas
/// (tutorial 31), before which the closed beach opens nothing.
/// </summary>
[Collection("GameStart")]
public class TotalGuestRewardTests
{
	private readonly GameStartFixture m_game;

	public TotalGuestRewardTests(GameStartFixture game)
	{
		m_game = game;
	}

	[Fact]
	public void GoalReachedShowsItsRewardOnce()
	{
		NewUser.IntoResort(m_game);
		// The closed beach's signboard brings only the secretary's line
		Assert.Equal("", Player.Do("tap BtnPartition_2"));
		Assert.DoesNotContain("UpgradePopup", Player.Do("look"));
		Player.TalkThrough();
		// Three open buildings take 4 guests; the cafe's upgrade 2 more
		FerryAndPlaneTests.BuildThreeOpen();
		Assert.Equal(6, Singleton<ServerDataManager>.I.user.nextTotalGuestReward);
		long money = Singleton<ServerDataManager>.I.user.money;
		foreach (string name in new[] { "UserBuilding_3", "BtnUserBuildingUpgrade", "BtnSubmit", "UserBuilding_3", "BtnUserBuildingSpeedup", "Gold" })
		{
			Assert.Equal("", Player.Do("tap " + name));
		}
		Assert.True(m_game.RunUntil(() => Singleton<CasinoApp>.I.resortStats.totalGuest == 6, 300));
		Player.Do("wait 2");
		Assert.Contains("PersonAchievementPopup(Clone) (PersonAchievementPopup): \"6\"", Player.Do("look"));
		Assert.Equal("", Player.Do("tap BtnOK"));
		Assert.Equal("", Player.Do("tap BtnAccept"));
		// The money less the upgrade's 400, and the reward's 500
		Assert.DoesNotContain("PersonAchievementPopup", Player.Do("look"));
		Assert.Contains("UserStatus(Clone) (UserStatusView): \"" + (money - 400 + 500).ToString("N0") + "\"", Player.Do("look"));
		Assert.Equal(50, Singleton<ServerDataManager>.I.user.nextTotalGuestReward);
		Assert.Single(m_game.server.requests, request => request == "POST /ajax/user/totalguestreward");

		// The talk on the areas, then the cafe's avatar; the beach's signboard now opens the area's popup
		Assert.True(m_game.RunUntil(() => Singleton<TutorialManager>.I.openedId == TutorialId.ResortArea, 300));
		Assert.Contains("Tutorial resort area 1", Player.Do("wait 1") + Player.Do("look"));
		Player.TalkThrough();
		Assert.True(m_game.RunUntil(() => Singleton<ServerDataManager>.I.ExistUserTutorial(31), 300));
		for (int i = 0; i < 10 && !Player.Do("look").Contains("BtnYes"); i++)
		{
			Player.Do("wait 1");
		}
		Player.Do("tap BtnYes");
		Assert.Equal("", Player.Do("tap BtnPartition_2"));
		Assert.Contains("UpgradePopup(Clone) (UpgradePopup): \"Area open title 2\"", Player.Do("look"));
	}
}

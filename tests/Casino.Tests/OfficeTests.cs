using System.Text.Json.Nodes;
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
	public void HeadOfficeShowsItsButtonsAndACategoryOfficeItsLevelTillClosed()
	{
		NewUser.IntoResort(m_game);

		// The head office's buttons: the free builders over all, and the casino's way in
		Assert.Equal("", Player.Do("tap BtnHeadOffice"));
		string look = Player.Do("look");
		Assert.Contains("HeadOfficeButtons(Clone) (HeadOfficeButtonsView): \"1/1\"", look);
		Assert.Contains("BtnHeadOfficeCasino", look);
		// its info shows the user's status, its builders' count the builders' shop
		Player.Do("tap BtnHeadOfficeInfo");
		Assert.Contains("m_UserStatusPopup (UserStatusPopup): \"Newcomer\"", Player.Do("look"));
		Player.Do("tap BtnClose");
		Player.Do("tap BtnHeadOffice");
		Player.Do("tap BuilderExtensionShop");
		Assert.Contains("BuilderExtensionShop(Clone) (BuilderExtensionShopView)", Player.Do("look"));
		Player.Do("tap BtnClose");
		// The resort's present box and secretary: the presents waiting (the box's button shows at the next answer that counts
		// them, the chest's: the first run's end shows none), the achievements
		Player.Do("tap Takarabako_" + Singleton<ServerDataManager>.I.user.id);
		Player.Do("wait 3");
		Player.Do("tap BtnOK");
		Player.Do("tap BtnNoticePresent");
		Assert.Contains("\"Welcome to the resort\"", Player.Do("look"));
		Player.Do("tap UserPresentList(Clone)/BtnClose");
		Player.Do("tap BtnSecretary");
		Assert.Contains("NativeAchievement(Clone) (NativeAchievementView)", Player.Do("look"));
		Player.Do("tap BtnClose");
		// The airport and the ferry port: their passengers, and from there their traffic's list
		Player.Do("tap BtnAirport");
		Assert.Contains("(PlaneFerryPortView)", Player.Do("look"));
		Player.Do("tap BtnTrafficListPlane");
		Assert.Contains("(TrafficPopupView): \"Traffic list title plane\" \"Jet\"", Player.Do("look"));
		Player.Do("tap BtnTrafficPopupClose");
		Player.Do("tap BtnFerryPort");
		Player.Do("tap BtnTrafficListFerry");
		Assert.Contains("(TrafficPopupView): \"Traffic list title ferry\" \"Ferry\"", Player.Do("look"));
		Player.Do("tap BtnTrafficPopupClose");

		// The hotels' office, not yet built up: the camera goes to it, then its popup
		Assert.Equal("", Player.Do("tap BtnCategoryOffice_1"));
		Player.Do("wait 1");
		Assert.Contains("CategoryOfficeInfoPopup(Clone) (CategoryOfficeInfoPopup): \"Hotel\" \"0\"", Player.Do("look"));

		// Its close button closes it
		Assert.Equal("", Player.Do("tap m_popupObject/BtnClose"));
		Player.Do("wait 1");
		Assert.DoesNotContain("CategoryOfficeInfoPopup(Clone)", Player.Do("look"));
	}

	[Fact]
	public void HeadOfficeGrowsInViewAtLevelFive()
	{
		// A user the server holds at level 4 (past the level-up's talk, met at level 2, and the areas', met at the first guest
		// reward), a level's worth short of 5:
		// the server on a state where new users start so
		m_game.OnState(state =>
		{
			state["newUser"]["my"]["level"] = 4;
			state["newUser"]["userTutorials"].AsArray().Add(new JsonObject { ["tId"] = (int)TutorialId.ResortLevelup });
			state["newUser"]["userTutorials"].AsArray().Add(new JsonObject { ["tId"] = (int)TutorialId.ResortArea });
		}, () =>
		{
			ResortController resort = NewUser.IntoResort(m_game);

			// The beach opened at once for gold: its 100 experience takes the user to level 5; the popup's OKs close it
			foreach (string name in new[] { "BtnPartition_2", "BtnSubmit", "ClockPartition_2", "BtnUserBuildingSpeedup", "Gold" })
			{
				Assert.Equal("", Player.Do("tap " + name));
			}
			Assert.True(m_game.RunUntil(Singleton<TutorialManager>.I.IsOpened, 300));
			Player.Do("wait 2");
			Player.TalkThrough();
			Assert.True(m_game.RunUntil(resort.IsOpenLevelupPopup, 300));
			Assert.Equal(5, Singleton<ServerDataManager>.I.user.level);
			Player.Do("tap BtnOK");
			Player.Do("tap BtnOK");

			// The head office grows in view: the camera goes to it, its level-5 model is loaded (from the device's
			// cache where an earlier run holds it), and with its effect the secretary's talk on it (tutorial 33)
			Assert.True(m_game.RunUntil(() => Singleton<TutorialManager>.I.openedId == TutorialId.ResortHeadOfficeUpdate, 300));
			Assert.Contains("Tutorial resort head office update 1", Player.Do("wait 2") + Player.Do("look"));
		});
	}

	[Fact]
	public void CategoryOfficeGoesUpALevelWhenAnUpgradedBuildingOpens()
	{
		NewUser.IntoResort(m_game);

		// A cafe built and opened, upgraded and sped up, by taps
		Assert.Equal("", Player.Do("tap BtnUserBuildingBuild"));
		Assert.Equal("", Player.Do("tap BuildingCategory_5"));
		Assert.Equal("", Player.Do("tap Building_401"));
		Assert.Equal("", Player.Do("tap BtnUserBuildingOK"));
		Assert.True(m_game.RunUntil(() => Singleton<ServerDataManager>.I.userBuildings.Count == 1, 300));
		// The secretary's talks on the first building built, and a few seconds after it opened
		Player.TalkThrough();
		string cafe = "tap UserBuilding_" + Singleton<ServerDataManager>.I.userBuildings[0].pos;
		Assert.Equal("", Player.Do(cafe));
		Assert.True(m_game.RunUntil(() => Singleton<ServerDataManager>.I.userBuildings[0].state == UserBuilding.State.Open, 300));
		Player.Do("wait 3");
		Player.TalkThrough();
		foreach (string line in new[] { cafe, "tap BtnUserBuildingUpgrade", "tap BtnSubmit", cafe, "tap BtnUserBuildingSpeedup", "tap Gold" })
		{
			Assert.Equal("", Player.Do(line));
		}
		Assert.True(m_game.RunUntil(() => Singleton<ServerDataManager>.I.userBuildings[0].level == 2, 300));
		// At its top level it gives its avatar: the popup's OK closes it
		Assert.True(m_game.RunUntilAvatarPopupOK());
		Assert.Contains("POST /ajax/building/speedup", m_game.server.requests);
		Player.Do("tap BtnYes");
		Assert.DoesNotContain("BtnYes", Player.Do("look"));

		// The hotels' office (the cafe's category) shows its new level
		Assert.Equal("", Player.Do("tap BtnCategoryOffice_1"));
		Player.Do("wait 1");
		Assert.Contains("CategoryOfficeInfoPopup(Clone) (CategoryOfficeInfoPopup): \"Hotel\" \"1\"", Player.Do("look"));
	}
}

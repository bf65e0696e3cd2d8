using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// On the casino floor the menu's status button shows the user's own status popup, whose appeal line
/// the user writes, and the avatar list changes the avatar the user plays with.
/// </summary>
[Collection("GameStart")]
public class UserStatusTests
{
	private readonly GameStartFixture m_game;

	public UserStatusTests(GameStartFixture game)
	{
		m_game = game;
	}

	[Fact]
	public void StatusPopupShowsTheUserAndKeepsTheAppealLineAndTheAvatarListChangesTheAvatar()
	{
		CasinoEntryTests.IntoCasino(m_game);
		Player.Do("tap RewardUnlock");

		// The status shows the user's name and invite code; the appeal line typed is kept by the server, whose status
		// data shows it when the popup opens again
		Player.Do("tap BtnMyStatus");
		Assert.Matches("\\(UserStatusPopup\\): .*\"Newcomer\" \"" + Singleton<ServerDataManager>.I.user.inviteCode + "\"", Player.Do("look"));
		// The casino tab's records, in total: the first run's spin is the slot's one play, of 10 on 3 lines, and
		// what it won; roulette, not played, shows a row of none, draw poker no best hand
		var tab = UnityEngine.Object.FindObjectOfType<UserStatusTabCasino>();
		Func<OnlineGame.Type, string[]> row = game =>
		{
			foreach (object list in TableScene.Field<Array>(tab, "m_paramList"))
			{
				if (TableScene.Field<OnlineGame.Type>(list, "type") == game && TableScene.Field<GameObject>(list, "m_onlineGame").activeSelf)
				{
					return TableScene.Field<UILabel[]>(list, "m_param").Select(label => label.text).ToArray();
				}
			}
			return null;
		};
		// (total won, most won, total bet, jackpots, big bonuses, free spins, rushes, plays)
		long won = ServerDataManager.I.user.chip - 470;
		Assert.Equal(new[] { Util.FormatNumber(won), Util.FormatNumber(won), "30", "0", "0", "0", "0", "1" }, row(OnlineGame.Type.Slot));
		Assert.Equal(new[] { "0", "0", "0", "0", "0" }, row(OnlineGame.Type.Roulette).Take(5));
		Assert.Equal("---", row(OnlineGame.Type.DrawPoker)[5]);
		Player.Do("tap BtnAppeal");
		Player.Do("type m_uiInput Come see my cafe");
		Player.Do("tap BtnAppealOK");
		Player.Do("tap BtnClose");
		Assert.DoesNotContain("(UserStatusPopup)", Player.Do("look"));
		Player.Do("tap BtnMyStatus");
		Assert.Matches("\\(UserStatusPopup\\): .*\"Newcomer\" \"Come see my cafe\"", Player.Do("look"));
		// The name changed from its popup (one letter is refused, the popup stays), the casino and income tabs' today and total
		Player.Do("tap BtnChangeName");
		Player.Do("type m_uiInput B");
		Player.Do("tap BtnChangeNameOK");
		Assert.Contains("ChangeNamePopup(Clone) (ChangeNamePopupView): \"B\"", Player.Do("look"));
		Player.Do("type m_uiInput Bo");
		Player.Do("tap BtnChangeNameOK");
		Assert.Matches("\\(UserStatusPopup\\): .*\"Bo\"", Player.Do("look"));
		Assert.Equal("Bo", Singleton<ServerDataManager>.I.user.name);
		Player.Do("tap BtnTab1");
		foreach (string button in new[] { "BtnCasinoToday", "BtnCasinoTotal" })
		{
			Assert.Equal("", Player.Do("tap " + button));
		}
		Player.Do("tap BtnTab2");
		foreach (string button in new[] { "BtnIncomeToday", "BtnIncomeTotal" })
		{
			Assert.Equal("", Player.Do("tap " + button));
		}
		Player.Do("tap BtnClose");

		Player.Do("tap OpenAvatarList");
		Player.Do("tap ObjectAvatarList:002");
		Player.Do("tap BtnEnter");
		Assert.Equal(2, Singleton<ServerDataManager>.I.user.avatarId);
		Assert.DoesNotContain("(AvatarSelectView)", Player.Do("look"));
	}
}

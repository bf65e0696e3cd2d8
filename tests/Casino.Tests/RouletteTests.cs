using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// A roulette round played by taps, the bets picked by the picker's arrows, paid by the server
/// stand-in, then placed again by its Rebet; the screen shows the number a result message names and keeps it in the history.
/// </summary>
[Collection("GameStart")]
public class RouletteTests
{
	readonly GameStartFixture m_game;

	public RouletteTests(GameStartFixture game)
	{
		m_game = game;
	}

	[Fact]
	public void RoundOfTwoBetsIsPaidByTheNumberDrawn()
	{
		var table = TableScene.Join<OnlineRouletteController>(m_game, ControllerName.OnlineRoulette);
		var me = TableScene.Field<NGUIBetGamePlayer>(table, "m_myGamePlayer");
		long chip = me.Chip;
		int sent = m_game.server.requests.Count;

		// The picker's arrows scroll it a chip on or back (none back from the first): 5 on n_17, 1 on red
		Assert.Contains("nothing to tap named left", Player.Do("tap left"));
		string said = Player.Do("tap right 0.5") + Player.Do("tap n_17") + Player.Do("tap left 0.5") + Player.Do("tap red") + Player.Do("look") + TableScene.Field<UILabel>(CommonUIManager.I, "m_Message").text;
		Assert.True(m_game.server.requests.Skip(sent).Count(request => request == "WS bets") == 2, said);

		// Once the bets are closed a tap places none; the round the bets are in adds its number to the history
		var history = TableScene.Field<List<NGUIGameHistoryPiece>>(TableScene.Field<NGUIGameHistory>(table, "m_gameHistory"), "m_pieces");
		int shown = history.Count;
		m_game.RunUntil(() => TableScene.Field<object>(table, "m_touchEventState").ToString() == "Result", 900);
		sent = m_game.server.requests.Count;
		Player.Do("tap n_17");
		Assert.DoesNotContain("WS bets", m_game.server.requests.Skip(sent));

		m_game.RunUntil(() => history.Count > shown, 1800);
		// Between rounds the table shows its waiting text
		m_game.RunUntil(() => TableScene.Field<GameWaiting>(table, "m_gameWaiting") != null, 900);
		Assert.Contains("Roulette waiting text", Player.Do("look"));
		m_game.RunUntil(() => !TableScene.Field<bool>(table, "m_isPlaying"), 900);
		string number = TableScene.Field<UILabel>(history[0], "m_textLabel").text;
		bool red = number != "0" && number != "00" && CasinoRouletteView.GetNumberColor(int.Parse(number)) == CasinoRouletteView.POCKET_COLOR_RED;
		Assert.Equal(chip - 6 + (number == "17" ? 180 : 0) + (red ? 2 : 0), me.Chip);

		// The picker's Rebet places the last round's bets again and its Reset takes them back; its shout button opens the chat
		m_game.RunUntil(() => TableScene.Field<object>(table, "m_touchEventState").ToString() == "Bet", 900);
		sent = m_game.server.requests.Count;
		Player.Do("tap Rebet");
		Assert.Equal(6L, me.GetTotalBet());
		Player.Do("tap Reset");
		Assert.Equal(new[] { "WS bets", "WS cancel" }, m_game.server.requests.Skip(sent).Where(request => request.StartsWith("WS")));
		Assert.Equal(0L, me.GetTotalBet());
		Player.Do("tap Shout");
		Assert.True(TableScene.Field<OnlineChatView>(table, "m_onlineChatView").isOpen);
		// its tabs list their phrases, a phrase is said
		Player.Do("tap CategoryChat_2");
		Assert.Contains("(OnlineChatView): \"I won!\"", Player.Do("look"));
		sent = m_game.server.requests.Count;
		Player.Do("tap Message_3");
		Assert.Contains("WS chat", m_game.server.requests.Skip(sent));
		// The table's menu, once the round's bets are closed and its result plays (their time-up closes the menu): how to
		// play, and the event schedule
		m_game.RunUntil(() => TableScene.Field<object>(table, "m_touchEventState").ToString() == "Result" && TableScene.Field<bool>(table, "m_isPlaying"), 900);
		Player.Do("tap Menu");
		Player.Do("tap Help");
		Assert.Contains("WebViewManager (WebViewManager): \"Game help view title\"", Player.Do("look"));
		Player.Do("tap BtnWebViewClose");
		Player.Do("tap Menu");
		Player.Do("tap Event");
		Assert.Contains("(EventScheduleListView)", Player.Do("look"));

		// Back on the floor, the round played reaches the roulette play achievement: told to the server, its reward in the present box
		int presents = ServerDataManager.I.presentCount;
		sent = m_game.server.requests.Count;
		Player.Do("tap OK");
		m_game.RunUntil(() => !TableScene.Field<bool>(table, "m_isPlaying"), 900);
		Player.Do("tap Home");
		Assert.True(m_game.RunUntil(() => m_game.server.requests.Skip(sent).Contains("POST /ajax/nativeachievement/create"), 1800));
		Assert.Equal(presents + 1, ServerDataManager.I.presentCount);
	}

	[Fact]
	public void ResultPopupIsFullSizeWhenShownAgainAfterItsHide()
	{
		var popup = NGUIGameResultPopup.CreateNGUIGameResultPopup(new GameObject("Result").transform);
		// A round's result, closed by its callback as the tables close it, then the next round's
		popup.Show(6, 8, 0.5f, true, true, popup.Hide);
		TableScene.Run(4f);
		Assert.False(popup.IsOpen);
		popup.Show(6, 0, 0.5f, true, true, popup.Hide);
		TableScene.Run(0.5f);
		Assert.Equal(Vector3.one, popup.transform.localScale);
	}

	[Fact]
	public void WinningNumberIsShownWithItsParity()
	{
		var result = TableScene.Create<RouletteNumberResult>();
		var numberText = TableScene.Field<UILabel>(result, "m_NumberText");
		var numberType = TableScene.Field<UI2DSprite>(result, "m_NumberType");

		result.Show(17);
		Assert.Equal("17", numberText.text);
		Assert.True(numberText.gameObject.activeSelf);
		Assert.True(numberType.gameObject.activeSelf);

		// The zeros have no parity: their even/odd mark is hidden, their number shown.
		result.Show(CasinoRouletteView.ZERO_ZERO);
		Assert.Equal("00", numberText.text);
		Assert.True(numberText.gameObject.activeSelf);
		Assert.False(numberType.gameObject.activeSelf);
	}

	[Fact]
	public void HistoryKeepsTheLastResultsNewestFirst()
	{
		var history = TableScene.Create<NGUIGameHistory>("prefabs/casino/GameHistory");
		history.Init(OnlineGameControllerAbstruct.UiType.Normal);
		for (int number = 1; number <= 12; number++)
		{
			history.SetRouletteHistory(number);
		}
		history.SetRouletteHistory(CasinoRouletteView.ZERO_ZERO);

		var pieces = TableScene.Field<List<NGUIGameHistoryPiece>>(history, "m_pieces");
		var texts = pieces.Select(x => TableScene.Field<UILabel>(x, "m_textLabel").text);
		Assert.Equal(new[] { "00", "12", "11", "10", "9", "8", "7", "6", "5", "4" }, texts);
		Assert.Equal("Result_01", pieces[0].name);
	}
}

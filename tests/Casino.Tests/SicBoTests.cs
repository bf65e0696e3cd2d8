using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>
/// A sic bo round played by taps on a double and a pair, paid by the server stand-in; the screen
/// shows the dice a result message names, and their total, big or small.
/// </summary>
[Collection("GameStart")]
public class SicBoTests
{
	readonly GameStartFixture m_game;

	public SicBoTests(GameStartFixture game)
	{
		m_game = game;
	}

	[Fact]
	public void DoubleAndPairSpotsAreBetAndPaidByTheDice()
	{
		var table = TableScene.Join<OnlineSicBoController>(m_game, ControllerName.OnlineSicBo);
		var me = TableScene.Field<NGUIBetGamePlayer>(table, "m_myGamePlayer");
		long chip = me.Chip;
		int sent = m_game.server.requests.Count;
		string said = Player.Do("tap d_2") + Player.Do("tap p_1_2") + Player.Do("look") + TableScene.Field<UILabel>(CommonUIManager.I, "m_Message").text;
		Assert.True(m_game.server.requests.Skip(sent).Count(request => request == "WS bets") == 2, said);

		// The round the bets are in: its dice join the history, then its result plays out
		var history = TableScene.Field<List<NGUIGameHistoryPiece>>(TableScene.Field<NGUIGameHistorySicBo>(table, "m_gameHistory"), "m_pieces");
		int shown = history.Count;
		m_game.RunUntil(() => history.Count > shown && !TableScene.Field<bool>(table, "m_isPlaying"), 2700);
		string dice = TableScene.Field<UILabel>(history[0], "m_textLabel").text;
		Assert.Equal(3, dice.Length);
		Assert.Equal(chip - 2 + (dice.Count(die => die == '2') >= 2 ? 11 : 0) + (dice.Contains('1') && dice.Contains('2') ? 6 : 0), me.Chip);
	}

	[Fact]
	public void DiceAndTotalAreShown()
	{
		var result = TableScene.Create<SicBoNumberResult>();
		result.Show(new List<int> { 1, 3, 5 });

		Assert.Equal("135", TableScene.Field<UILabel>(result, "m_NumberText").text);
		Assert.Equal("9", TableScene.Field<UILabel>(result, "m_sumText").text);
		Assert.False(TableScene.Field<UnityEngine.GameObject>(result, "m_effectRoot").activeSelf);

		// A triple plays its own effect whatever its total.
		result.Show(new List<int> { 4, 4, 4 });
		Assert.Equal("12", TableScene.Field<UILabel>(result, "m_sumText").text);
		Assert.True(TableScene.Field<UnityEngine.GameObject>(result, "m_effectRoot").activeSelf);
	}

	[Fact]
	public void HistoryShowsTheDiceAndTheirTotal()
	{
		var history = TableScene.Create<NGUIGameHistorySicBo>("Prefabs/Casino/GameHistorySicBo");
		history.Init(OnlineGameControllerAbstruct.UiType.Vip);
		history.SetSicBoHistory(new List<int> { 6, 5, 1 });

		var piece = TableScene.Field<List<NGUIGameHistoryPiece>>(history, "m_pieces")[0];
		Assert.Equal("651", TableScene.Field<UILabel>(piece, "m_textLabel").text);
		Assert.Equal("12", TableScene.Field<UILabel>(piece, "m_totalTextLabel").text);
		Assert.True(TableScene.Field<UILabel>(piece, "m_textLabel").gameObject.activeSelf);
	}
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using Xunit;

/// <summary>
/// A blackjack round played by taps, the dealer's hand drawn and the bet paid by the server
/// stand-in; the screen scores the cards the server deals and shows the scores; the dealer's
/// final score goes to the history; a hand left mid-round loses its bet.
/// </summary>
[Collection("GameStart")]
public class BlackjackTests
{
	readonly GameStartFixture m_game;

	public BlackjackTests(GameStartFixture game)
	{
		m_game = game;
	}

	// A hand's best score as its view shows it ("7/17" for a soft hand)
	static int Shown(OnlineBlackjackController table, string scoreView)
	{
		List<int> scores = TableScene.Field<UILabel>(TableScene.Field<BlackjackScoreView>(table, scoreView), "m_scoreLabel").text.Split('/').Select(int.Parse).ToList();
		return scores.Where(score => score <= 21).DefaultIfEmpty(scores.Min()).Max();
	}

	[Fact]
	public void RoundIsBetDealtPlayedAndPaid()
	{
		var table = TableScene.Join<OnlineBlackjackController>(m_game, ControllerName.OnlineBlackjack, "m_myTimeGauge");
		long chip = TableScene.Field<long>(table, "m_myChip");
		int sent = m_game.server.requests.Count;
		string said = Player.Do("tap Bet") + Player.Do("tap Bet") + Player.Do("look");
		Assert.True(m_game.server.requests.Skip(sent).Count(request => request == "WS bet") == 2, said);

		// Dealt after the time for bets: a hit below 12, then a stand while it is the player's turn
		Func<List<int>> scores = () => TableScene.Field<Dictionary<int, BlackjackPlayer>>(table, "m_blackjackPlayerMap")[1].scores;
		Func<bool> myTurn = () => TableScene.Field<object>(table, "m_gameState").ToString() == "Deal" && TableScene.Field<int>(table, "m_activeNumber") == 1 && !TableScene.Field<bool>(table, "m_isPlayingScene");
		m_game.RunUntil(() => scores().Count > 0 && !TableScene.Field<bool>(table, "m_isPlayingScene"), 1800);
		if (myTurn() && scores().Max() < 12)
		{
			Player.Do("tap BtnHit");
			m_game.RunUntil(() => !TableScene.Field<bool>(table, "m_isPlayingScene"), 300);
		}
		int player = Shown(table, "m_myScoreView");
		bool blackjack = player == 21 && TableScene.Field<Dictionary<int, List<TrumpView>>>(table, "m_trumpViewsMap")[1].Count == 2;
		if (myTurn())
		{
			Player.Do("tap BtnStand");
		}

		// The dealer draws; the history shows a blackjack or a bust by a mark alone; the win joins the chips
		var history = TableScene.Field<List<NGUIGameHistoryPiece>>(TableScene.Field<NGUIGameHistory>(table, "m_gameHistory"), "m_pieces");
		m_game.RunUntil(() => history.Count > 0, 1800);
		m_game.RunUntil(() => !TableScene.Field<bool>(table, "m_isPlayingScene"), 900);
		int dealer = Shown(table, "m_dealerScoreView");
		bool dealerBlackjack = dealer == 21 && !TableScene.Field<UILabel>(history[0], "m_textLabel").gameObject.activeSelf;
		long win = player > 21 ? 0 : blackjack && !dealerBlackjack ? 5 : dealer > 21 || player > dealer ? 4 : player == dealer ? 2 : 0;
		Assert.Equal(chip - 2 + win, TableScene.Field<long>(table, "m_myChip"));
	}

	[Fact]
	public void EveryDealOpensTheTurnASurrenderGivesHalfTheBetBackAndAHandLeftLosesItsBet()
	{
		var table = TableScene.Join<OnlineBlackjackController>(m_game, ControllerName.OnlineBlackjack, "m_myTimeGauge");
		Func<string> state = () => TableScene.Field<object>(table, "m_gameState").ToString();
		Func<bool> playing = () => TableScene.Field<bool>(table, "m_isPlayingScene");
		Func<bool> myTurn = () => state() == "Deal" && TableScene.Field<int>(table, "m_activeNumber") == 1 && TableScene.Field<bool>(table, "m_isActivateDealUI");
		// A round's turn is stood on, the next round's is given up, the third's is left for the casino
		// (a blackjack dealt has no turn: its round is played out)
		for (int turns = 0; turns < 3;)
		{
			long chip = TableScene.Field<long>(table, "m_myChip");
			Player.Do("tap Bet");
			Player.Do("tap Bet");
			// After the first turn the device idles through the deal, whose messages then come in one frame
			if (turns > 0)
			{
				Thread.Sleep(TimeSpan.FromSeconds(TableScene.Field<NGUITimeGauge>(table, "m_myTimeGauge").CurrentTime + 4));
			}
			Assert.True(m_game.RunUntil(() => myTurn() || state() == "Result", 2400), Player.Do("look"));
			if (myTurn() && ++turns == 3)
			{
				// Left mid-round after the game's warning: the table joined again seats the user without the bet
				Player.Do("tap Home");
				Assert.Contains("Room out confirm lose", Player.Do("look"));
				Assert.Equal(chip - 2, TableScene.Rejoin(m_game, "tap OK", ControllerName.OnlineBlackjack).players.First(player => player.number == 1).Chip);
				break;
			}
			bool surrendered = false;
			if (myTurn())
			{
				surrendered = turns == 2;
				Player.Do(surrendered ? "tap BtnSurrender" : "tap BtnStand");
			}
			Assert.True(m_game.RunUntil(() => state() == "Result" && !playing(), 2400));
			if (surrendered)
			{
				Assert.Equal(chip - 2 + 1, TableScene.Field<long>(table, "m_myChip"));
			}
			Assert.True(m_game.RunUntil(() => state() == "Bet" && TableScene.Field<NGUITimeGauge>(table, "m_myTimeGauge").CurrentTime >= 12f, 2400));
		}
	}

	static List<int> CalcScores(string trumps)
	{
		var controller = RuntimeHelpers.GetUninitializedObject(typeof(OnlineBlackjackController));
		var calcScores = typeof(OnlineBlackjackController).GetMethod("CalcScores", BindingFlags.Instance | BindingFlags.NonPublic);
		return (List<int>)calcScores.Invoke(controller, new object[] { Trump.ParseTrumps(trumps) });
	}

	[Fact]
	public void DealtCardsAreScoredAndShown()
	{
		var scores = CalcScores("s1h6");
		Assert.Equal(new List<int> { 7, 17 }, scores);

		var scoreView = TableScene.Create<BlackjackScoreView>();
		scoreView.Init(BlackjackScoreView.Type.Player);
		scoreView.SetScores(scores);
		Assert.Equal("7/17", TableScene.Field<UILabel>(scoreView, "m_scoreLabel").text);
	}

	[Fact]
	public void AcesCountElevenOnlyWhileTheHandStaysUnderTwentyTwo()
	{
		Assert.Equal(new List<int> { 21 }, CalcScores("s1hD"));
		Assert.Equal(new List<int> { 2, 12 }, CalcScores("s1h1"));
		Assert.Equal(new List<int> { 14 }, CalcScores("s1h9c4"));
		Assert.Equal(new List<int> { 25 }, CalcScores("sDh9c6"));
		// The dealer's face-down card is dealt as a card of no suit and is not counted.
		Assert.Equal(new List<int> { 10 }, CalcScores("sBn0"));
	}

	[Fact]
	public void DealerResultGoesToTheHistory()
	{
		var history = TableScene.Create<NGUIGameHistory>("prefabs/casino/GameHistory");
		history.Init(OnlineGameControllerAbstruct.UiType.Normal);
		history.SetBlackjackHistory(18L, false);
		history.SetBlackjackHistory(21L, true);

		var pieces = TableScene.Field<List<NGUIGameHistoryPiece>>(history, "m_pieces");
		// A blackjack shows its mark alone; another score shows its number.
		Assert.False(TableScene.Field<UILabel>(pieces[0], "m_textLabel").gameObject.activeSelf);
		Assert.Equal("18", TableScene.Field<UILabel>(pieces[1], "m_textLabel").text);
		Assert.True(TableScene.Field<UILabel>(pieces[1], "m_textLabel").gameObject.activeSelf);
	}
}

using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xunit;

/// <summary>
/// A blackjack round: the screen scores the cards the server deals and shows the scores; the
/// dealer's final score goes to the history.
/// </summary>
[Collection("TableScene")]
public class BlackjackTests
{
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

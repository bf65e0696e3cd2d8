using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>
/// A hand of Texas hold'em played by taps against the server stand-in's seat: the ante, a raise
/// she calls, the flop, the turn and the river each with a call, and the showdown paid.
/// </summary>
[Collection("GameStart")]
public class TexasHoldEmTests
{
	readonly GameStartFixture m_game;

	public TexasHoldEmTests(GameStartFixture game)
	{
		m_game = game;
	}

	[Fact]
	public void HandIsRaisedDealtToTheRiverAndPaid()
	{
		var table = TableScene.Join<OnlineTexasHoldEmController>(m_game, ControllerName.OnlineTexasHoldEm, "m_myTimeGauge");
		long wallet = table.players.First(player => player.number == 1).Chip;
		Player.Do("tap OK");
		var hands = TableScene.Field<Dictionary<int, List<NGUITrumpView>>>(table, "m_trumpViewsMap");
		Assert.Equal(2, hands[1].Count);

		// A raise of 10 over the ante, called by Rosa: the pot 40
		Player.Do("tap RaiseUp");
		Player.Do("tap RaiseOk");
		Assert.Equal(PokerPlayer.Action.Raise, TableScene.Field<Dictionary<int, PokerPlayer>>(table, "m_pokerPlayerMap")[1].action);
		Assert.Equal("40", TableScene.Field<UILabel>(table, "m_totalBetText").text);

		// The flop, the turn and the river, a call after each
		foreach (int cards in new[] { 3, 4, 5 })
		{
			m_game.RunUntil(() => TableScene.Field<int>(table, "m_activeNum") == 1 && hands.ContainsKey(0) && hands[0].Count == cards, 300);
			Assert.Equal(cards, hands[0].Count);
			Player.Do("tap RaiseOk");
		}

		// The showdown: Rosa's two cards shown, the pot won, split or lost
		m_game.RunUntil(() => hands.ContainsKey(2) && !TableScene.Field<bool>(table, "m_isPlayingScene"), 600);
		Assert.Equal(2, hands[2].Count);
		long won = TableScene.Field<long>(table, "m_TotalWinChip");
		Assert.Contains(won, new long[] { 0, 20, 40 });
		Assert.Equal(180 + won, TableScene.Field<UIGamePlayerBase>(table, "m_myPlayer").Chip);
		Assert.Equal(wallet - 20 + won, table.players.First(player => player.number == 1).Chip);

		// Once the hand is over, no bet is taken
		int sent = m_game.server.requests.Count;
		Assert.Contains("nothing to tap", Player.Do("tap RaiseOk"));
		Assert.DoesNotContain("WS bet", m_game.server.requests.Skip(sent));
	}
}

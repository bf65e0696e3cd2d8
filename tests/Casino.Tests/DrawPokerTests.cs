using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>
/// A hand of draw poker played by taps against the server stand-in's seat: the ante, a call, two
/// cards changed, a call, and the showdown paid to the chips at the table and the user's; the next
/// hand's turn left to its time is folded by the server, and the table joined again takes the fill-up's chips alone.
/// </summary>
[Collection("GameStart")]
public class DrawPokerTests
{
	readonly GameStartFixture m_game;

	public DrawPokerTests(GameStartFixture game)
	{
		m_game = game;
	}

	[Fact]
	public void HandIsBetDrawnAndPaid()
	{
		var table = TableScene.Join<OnlineDrawPokerController>(m_game, ControllerName.OnlineDrawPoker, "m_myTimeGauge");
		long wallet = table.players.First(player => player.number == 1).Chip;
		Assert.Contains("Fillup chip 200", Player.Do("look"));
		Player.Do("tap OK");
		var me = TableScene.Field<UIGamePlayerBase>(table, "m_myPlayer");
		Assert.Equal(190, me.Chip);

		// A bet lowered below the call is refused: it stays the call, and the call is sent
		Player.Do("tap RaiseDown");
		Assert.Equal("0", TableScene.Field<UILabel>(table, "m_raiseBetText").text);
		Player.Do("tap RaiseOk");
		m_game.RunUntil(() => TableScene.Field<bool>(table, "m_isDrawTime"), 300);
		Assert.Equal(PokerPlayer.Action.Call, TableScene.Field<Dictionary<int, PokerPlayer>>(table, "m_pokerPlayerMap")[1].action);

		// The first and third cards changed, the others kept
		var hands = TableScene.Field<Dictionary<int, List<NGUITrumpView>>>(table, "m_trumpViewsMap");
		System.Func<int, string> card = i => hands[1][i].Trump.suit + "" + hands[1][i].Trump.number;
		string kept = card(1) + card(3) + card(4);
		Player.Do("tap Trump_0");
		Player.Do("tap Trump_2");
		Player.Do("tap Change");
		m_game.RunUntil(() => TableScene.Field<int>(table, "m_activeNum") == 1, 300);
		Assert.Equal(kept, card(1) + card(3) + card(4));

		// The showdown: Rosa's hand shown, the pot of 20 won, split or lost
		Player.Do("tap RaiseOk");
		m_game.RunUntil(() => hands.ContainsKey(2) && !TableScene.Field<bool>(table, "m_isPlayingScene"), 600);
		Assert.Equal(5, hands[2].Count);
		long won = TableScene.Field<long>(table, "m_TotalWinChip");
		Assert.Contains(won, new long[] { 0, 10, 20 });
		Assert.Equal(190 + won, me.Chip);
		Assert.Equal(wallet - 10 + won, table.players.First(player => player.number == 1).Chip);
		// Rosa's chips at the table: her 1,000 less her ante and call, what the user didn't win added
		Assert.Equal(990 + 20 - won, TableScene.Field<Dictionary<int, OnlinePokerPlayerView>>(table, "m_playerViewMap")[2].otherPlayer.Chip);

		// The next hand's turn left to its time: the server folds it for the user, Rosa takes the antes
		Assert.True(m_game.RunUntil(() => me.Chip == 180 + won, 1200));
		var rosa = TableScene.Field<Dictionary<int, OnlinePokerPlayerView>>(table, "m_playerViewMap")[2].otherPlayer;
		Player.Do("wait 21");
		Assert.True(m_game.RunUntil(() => rosa.Chip == 1020 - won, 300), Player.Do("look"));
		Assert.Equal(180 + won, me.Chip);

		// The table left and joined again seats the user without the ante lost; the chips taken to it are the fill-up's alone
		table = (OnlineDrawPokerController)TableScene.Rejoin(m_game, "tap Home", ControllerName.OnlineDrawPoker);
		Assert.Equal(wallet - 20 + won, table.players.First(player => player.number == 1).Chip);
		Player.Do("tap OK");
		Assert.Equal(190, TableScene.Field<UIGamePlayerBase>(table, "m_myPlayer").Chip);
	}
}

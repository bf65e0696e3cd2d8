using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>
/// A baccarat round played by taps, paid by the server stand-in; the screen deals the cards a
/// result message names face down, then turns them.
/// </summary>
[Collection("GameStart")]
public class BaccaratTests
{
	readonly GameStartFixture m_game;

	public BaccaratTests(GameStartFixture game)
	{
		m_game = game;
	}

	[Fact]
	public void RoundOfTwoBetsIsPaidByTheHandThatWins()
	{
		var table = TableScene.Join<OnlineBaccaratController>(m_game, ControllerName.OnlineBaccarat);
		var me = TableScene.Field<NGUIBetGamePlayer>(table, "m_myGamePlayer");
		long chip = me.Chip;
		int sent = m_game.server.requests.Count;
		// (the round's outcome from the server's seed 6: a draw)
		m_game.DrawsNext(6);
		// A chip of 1 on the player and one on a draw; the banker against the player is refused
		string said = Player.Do("tap player") + Player.Do("tap draw") + Player.Do("tap banker") + Player.Do("look") + TableScene.Field<UILabel>(CommonUIManager.I, "m_Message").text;
		Assert.True(m_game.server.requests.Skip(sent).Count(request => request == "WS bets") == 2, said);

		// The round the bets are in: its winner joins the history
		var history = TableScene.Field<List<NGUIGameHistoryPiece>>(TableScene.Field<NGUIGameHistory>(table, "m_gameHistory"), "m_pieces");
		int shown = history.Count;
		m_game.RunUntil(() => history.Count > shown, 1800);
		int player = TableScene.Field<List<BaccaratTrump>>(table, "m_PlayerTrumpViews").Sum(card => card.Trump.BaccaratNumber) % 10;
		int banker = TableScene.Field<List<BaccaratTrump>>(table, "m_BankerTrumpViews").Sum(card => card.Trump.BaccaratNumber) % 10;
		m_game.RunUntil(() => !TableScene.Field<bool>(table, "m_isPlaying"), 900);
		// (a draw pays the draw's bet 9 times and gives the player's back, each once)
		Assert.Equal(player, banker);
		Assert.Equal(chip - 2 + 10, me.Chip);

		// Back on the floor, the round played reaches the baccarat play achievement: told to the server, its reward in the present box
		int presents = ServerDataManager.I.presentCount;
		sent = m_game.server.requests.Count;
		Player.Do("tap Home");
		Assert.True(m_game.RunUntil(() => m_game.server.requests.Skip(sent).Contains("POST /ajax/nativeachievement/create"), 1800));
		Assert.True(ServerDataManager.I.GetAchievementMap(AchievementMaster.Achievement_Media.Baccarat_TotalPlay).Values.Single().isNotified);
		// The floor's notice shows it once the floor takes taps: here (the table was joined from the resort) after the floor's first
		// visit's talks, the avatar and the reward shown, and after the ticker's notice
		Player.TalkThrough();
		Player.Do("tap BtnEnter");
		Player.TalkThrough();
		Player.Do("tap RewardUnlock");
		UILabel notice = TableScene.Field<UILabel>(((OnlineCasinoController)CasinoApp.I.currentController).gameInformationView, "m_messageLabel");
		m_game.RunUntil(() => notice.text.Contains("Baccarat regular"), 600);
		Assert.Contains("(GameInformationView): \"Native achievement title Baccarat regular\"", Player.Do("look"));
		Assert.Equal(presents + 1, ServerDataManager.I.presentCount);
	}

	[Fact]
	public void DealtCardIsTurnedToItsFace()
	{
		TableScene.Create<BaccaratTrump>("Prefabs/Casino/BaccaratTrump");
		var trump = Trump.ParseTrumps("hD")[0];

		var trumpView = BaccaratTrump.CreateTrump(trump, AssetBundleLabel.Textures__BakaraTrump__Other.ToString());
		trumpView.SetSide(TrumpViewBase.Side.Back);
		Assert.Same(trump, trumpView.Trump);
		Assert.Equal(TrumpViewBase.Side.Back, trumpView.CurrentSide);

		trumpView.TurnTrump(TrumpViewBase.Side.Front, true);
		Assert.Equal(TrumpViewBase.Side.Front, trumpView.CurrentSide);
		Assert.Equal(0, trumpView.Trump.BaccaratNumber);
	}
}

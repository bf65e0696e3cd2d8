using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using ResultType = OnlinePutterGolfController.ResultType;

/// <summary>
/// The putter golf score board fills each player's row with the results the server sends.
/// </summary>
[Collection("TableScene")]
public class PutterGolfTests
{
	static PutterGolfPlayer CreatePlayer(int number)
	{
		var player = TableScene.Create<PutterGolfPlayer>();
		var otherPlayer = TableScene.Field<NGUIOtherPlayer>(player, "m_otherPlayer");
		TableScene.SetField(otherPlayer, "m_OnlinePlayer", new OnlinePlayer(new Dictionary<string, object> { { "num", (long)number }, { "nm", "Player" + number } }));
		return player;
	}

	/// <summary>A board with an upper and an under row, and the players seated in them.</summary>
	static PutterGolfScoreBoard CreateBoard(out List<object> rows)
	{
		var board = TableScene.Create<PutterGolfScoreBoard>();
		var rowList = TableScene.Field<IList>(board, "m_rowDataList");
		rows = new List<object>();
		for (int i = 0; i < 2; i++)
		{
			object row = Activator.CreateInstance(rowList.GetType().GetGenericArguments()[0], true);
			TableScene.SetField(row, "resultsGrid", new GameObject("Results" + i).AddComponent<UIGrid>());
			rowList.Add(row);
			rows.Add(row);
		}
		var players = TableScene.Field<Dictionary<int, PutterGolfPlayer>>(board, "m_playersMap");
		players.Add(0, CreatePlayer(1));
		players.Add(1, CreatePlayer(2));
		return board;
	}

	static int Score(object row) { return TableScene.Field<int>(row, "score"); }

	static int ResultCount(object row) { return TableScene.Field<UIGrid>(row, "resultsGrid").transform.childCount; }

	[Fact]
	public void ResultsFillTheRowOfTheirPlayer()
	{
		List<object> rows;
		var board = CreateBoard(out rows);
		board.SetGameCount(1);

		board.SetResult(1, ResultType.Point, 30);
		board.SetResult(2, ResultType.Cupin, 0);
		// A number seated in no row is left out.
		board.SetResult(9, ResultType.Point, 10);

		Assert.Equal(30, Score(rows[0]));
		Assert.Equal(1, ResultCount(rows[0]));
		// A cup-in counts above any score.
		Assert.Equal(1000, Score(rows[1]));
		Assert.Equal(1, ResultCount(rows[1]));
	}

	[Fact]
	public void InAThreeGameMatchTheUnderRowIsClosedWhenTheUpperCannotCatchUp()
	{
		List<object> rows;
		var board = CreateBoard(out rows);
		board.SetGameCount(3);

		board.SetResult(2, ResultType.Cupin, 0);
		board.SetResult(1, ResultType.Point, 50);

		// The under row gets one more result, the closing mark, besides its cup-in.
		Assert.Equal(2, ResultCount(rows[1]));
		Assert.Equal(1000, Score(rows[1]));
	}
}

/// <summary>
/// A putter golf room joined from the casino: the course laid out from its blank bundle models, the
/// bet taken as the game starts; the user's putt, its power stopped on the meter by a tap, rolls the
/// ball; one of the right power drops into the cup (its trigger tells the ball), one aimed off by a drag
/// across the green or a short one doesn't;
/// the result is sent, the server's putt follows, and the round's end asks whether to go on.
/// </summary>
[Collection("GameStart")]
public class PutterGolfRoomTests
{
	private readonly GameStartFixture m_game;

	public PutterGolfRoomTests(GameStartFixture game)
	{
		m_game = game;
	}

	[Fact]
	public void APuttOfTheRightPowerCupsInAndAnAimedOffOrShortOneDoesNot()
	{
		// Through the casino, whose first visit chooses the avatar the result shows on leaving
		CasinoEntryTests.IntoCasino(m_game);
		long before = ServerDataManager.I.user.chip;
		Player.SwitchTo(ControllerName.OnlinePutterGolf);
		Assert.Contains("\"" + Util.FormatNumber(before - 100) + "\"", Join());

		// The meter fills in two seconds: the power tap a second in putts at about half, which reaches
		// the cup four metres on; a cup-in beats any score, so the user takes the pot
		Assert.True(Putt("1"), "the ball missed the cup");
		Assert.Contains("\"" + Util.FormatNumber(before + 100) + "\"", Player.Do("look"));

		// Going on: a finger drawn from the ball to the green on its right turns the aim left, a degree
		// for each 10 pixels across (the camera's widest view 60 over its view of 60); the putt sends
		// the aim's angle, and one of the power that cupped in passes left of the cup
		Player.Do("tap OK");
		Join();
		Player.Do("drag ball BallRight");
		PutterGolfCamera aim = ((OnlinePutterGolfController)CasinoApp.I.currentController).putterGolfCamera;
		Assert.InRange(aim.transform.localEulerAngles.y, 350f, 359f);
		Assert.False(Putt("1"), "a putt aimed off cupped in");

		// Going on: the next game's putt, half a second in, stops short
		Player.Do("tap OK");
		Join();
		Assert.False(Putt("0.5"), "a short putt cupped in");

		// Leaving by Cancel shows the result with the user's avatar and goes back to the casino
		Assert.Contains("controller OnlineCasino", Player.Do("tap Cancel"));
	}

	// The table ready and the user's turn shown; what it shows
	private string Join()
	{
		Assert.True(m_game.RunUntil(() => CasinoApp.I.currentController is OnlinePutterGolfController && CasinoApp.I.currentController.ready, 1800));
		GameObject shot = TableScene.Field<GameObject>(CasinoApp.I.currentController, "m_ShotButton");
		Assert.True(m_game.RunUntil(() => shot.activeInHierarchy, 1800));
		return Player.Do("look");
	}

	// The putt stopped on the meter that long after the shot (the swing takes 0.7 seconds, then the ball
	// rolls): whether it cupped in as its result was sent; the round then ends with the continue question
	private bool Putt(string seconds)
	{
		int sent = m_game.server.requests.Count;
		Player.Do("tap Shot " + seconds);
		Player.Do("tap Power 1.2");
		Assert.True(m_game.RunUntil(() => m_game.server.requests.Skip(sent).Contains("WS result"), 1800));
		bool cupIn = TableScene.Field<bool>(CasinoApp.I.currentController, "m_isCupin");
		Assert.True(m_game.RunUntil(() => CommonUIManager.I.IsActive(), 1800));
		Assert.Contains("Putter golf continue", Player.Do("look"));
		return cupIn;
	}
}

using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;
using CellType = ReversiBoardController.CellType;

/// <summary>
/// The reversi screen puts the stone a message names and turns the stones it lists.
/// </summary>
[Collection("TableScene")]
public class ReversiTests
{
	const int E = (int)CellType.Blank;
	const int B = (int)CellType.Black;
	const int W = (int)CellType.White;

	static ReversiBoardController CreateBoard()
	{
		TableScene.LoadBundle(AssetBundleLabel.Sprites__OnlineReversiV41.ToString(), TableScene.Asset<Sprite>("board_sell"));
		var board = TableScene.Create<ReversiBoardController>();
		foreach (int effectType in new[] { 1, 2, 10, 11, 20 })
		{
			TableScene.AddEffectPrefab(board, "m_effectPrefabs", effectType);
		}
		board.Init();
		board.CreateBoard(new[] {
			new[] { E, E, E, E },
			new[] { E, W, B, E },
			new[] { E, B, W, E },
			new[] { E, E, E, E },
		});
		return board;
	}

	[Fact]
	public void StoneIsPutAndTheNamedStonesAreTurned()
	{
		var board = CreateBoard();

		board.Put(CellType.Black, 1, 0);
		board.ReverseStone(CellType.Black, new[] { new[] { 1, 1 } });
		TableScene.Run(1f);

		Assert.Equal(CellType.Black, board.GetTargetCell(1, 0).CellType);
		Assert.Equal(CellType.Black, board.GetTargetCell(1, 1).CellType);
		Assert.NotNull(board.GetTargetCell(1, 1).Stone);
		Assert.Equal(CellType.White, board.GetTargetCell(2, 2).CellType);
	}

	[Fact]
	public void OnlyTheListedBlanksTakeAStone()
	{
		var board = CreateBoard();
		board.SetPutableBlanks(new[] { new[] { 1, 0 }, new[] { 1, 1 } });

		Assert.True(board.Put(board.GetTargetCell(1, 0), CellType.Black));
		// A blank the server did not list, and a listed cell that holds a stone, are refused.
		Assert.False(board.Put(board.GetTargetCell(3, 3), CellType.Black));
		Assert.False(board.Put(board.GetTargetCell(1, 1), CellType.Black));

		board.ClearPutableBlanks();
		Assert.False(board.Put(board.GetTargetCell(1, 0), CellType.Black));
	}
}

/// <summary>
/// A reversi room joined from the start, played by taps against the server stand-in.
/// </summary>
[Collection("GameStart")]
public class ReversiRoomTests
{
	private readonly GameStartFixture game;

	public ReversiRoomTests(GameStartFixture game)
	{
		this.game = game;
	}

	// A new user's reversi room, at the user's first turn: the server's first "next", sent on its
	// clock, lists the cells to put on
	private ReversiBoardController Join()
	{
		game.NewDevice();
		NewUser.IntoResort(game);
		// (by the hall's reversi table, walked to)
		Player.IntoCasino();
		Player.Do("tap RewardUnlock");
		Player.Do("tap BtnMachineReversi");
		Assert.True(game.RunUntil(() => CasinoApp.I.currentController is OnlineReversiController && CasinoApp.I.currentController.ready, 1800));
		Player.Settle();
		ReversiBoardController board = Object.FindObjectOfType<ReversiBoardController>();
		Assert.True(game.RunUntil(() => TableScene.Field<int[][]>(board, "m_PutableBlanks") != null, 300));
		return board;
	}

	[Fact]
	public void TappedCellTakesTheDiscAndTheServerAnswers()
	{
		ReversiBoardController board = Join();

		// A corner turns nothing and is refused; the cell above the white disc turns it
		int sent = game.server.requests.Count;
		Player.Do("tap Row:0_Column:0");
		Assert.DoesNotContain("WS put", game.server.requests.Skip(sent));
		Player.Do("tap Row:2_Column:3");

		Assert.Equal(CellType.Black, board.GetTargetCell(2, 3).CellType);
		Assert.Equal(CellType.Blank, board.GetTargetCell(0, 0).CellType);
		// The black disc turned one white; the server's white disc, sent on its clock, turned one black back
		int[] discs = new int[3];
		Assert.True(game.RunUntil(() =>
		{
			discs = new int[3];
			for (int x = 0; x < 8; x++)
			{
				for (int y = 0; y < 8; y++)
				{
					discs[(int)board.GetTargetCell(x, y).CellType]++;
				}
			}
			return discs[(int)CellType.White] == 3;
		}, 300));
		Assert.Equal(3, discs[(int)CellType.Black]);
	}

	[Fact]
	public void WonGameIsPaidAndAsksToGoOn()
	{
		ReversiBoardController board = Join();
		var table = (OnlineReversiController)CasinoApp.I.currentController;
		NGUIGamePlayerBase me = TableScene.Field<List<OnlineReversiController.ReversiPlayer>>(table, "m_reversiPlayers")[0].gamePlayer;
		long chip = me.Chip;

		// Eight discs that leave the server's white none (it puts where it turns the most), each on the user's turn
		foreach (string cell in new[] { "4_5", "2_3", "2_5", "4_7", "4_2", "6_3", "4_1", "3_0" })
		{
			Assert.True(game.RunUntil(() => TableScene.Field<int[][]>(board, "m_PutableBlanks") != null, 300), cell);
			Player.Do("tap Row:" + cell.Replace("_", "_Column:"));
		}

		// The pot of both bets joins the user's chips, and the game asks whether to go on
		Assert.True(game.RunUntil(() => CommonUIManager.I.IsActive(), 600));
		Assert.True(game.RunUntil(() => me.Chip == chip + 200, 300));
	}
}

// Stand-in for the game's server: the slots' spins, and the rooms of daifugo, reversi and putter golf on the tables' WebSocket.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace CasinoServer
{
	public partial class GameServer
	{
		// A line's pay per chip bet, by the symbol it shows on three reels from the left (more
		// reels pay it again for each): the lower the id, the rarer the symbol
		private static readonly int[] SLOT_PAYS = { 0, 50, 20, 10, 5, 3, 2, 2, 1, 1 };

		// The five-reel slot's reels show their symbols as digits of this base, the lowest the top row (VideoReel)
		private const int VIDEO_REEL_BASE = 10;

		private static readonly Random s_random = new Random();

		private JsonObject AnswerGames(string path, JsonObject data, JsonObject userData, JsonObject my)
		{
			switch (path)
			{
				case "/ajax/slot/spin":
				case "/ajax/slot2/spin":
				case "/ajax/slot302/spin":
				case "/ajax/fivereels/spin":
					return Spin(path, data, my);
			}
			return null;
		}

		// A stop drawn on each reel's strip (rows 0-2 show the strip from it on); each line bet
		// that shows one symbol on three or more reels from the left wins its pay times the bet
		private JsonObject Spin(string path, JsonObject data, JsonObject my)
		{
			JsonNode info = m_state["answers"][path.Replace("/spin", "/info")];
			List<JsonArray> reels = info["reels"].AsArray().Select(reel => reel.AsArray()).ToList();
			JsonArray lines = info["lines"].AsArray();
			long bet = long.Parse((string)data["bet"]);
			int lineCount = int.Parse((string)data["line"]);
			long bets = bet * lineCount;
			if (bets > Num(my["chip"]))
			{
				return new JsonObject { ["error"] = "SHORT_CHIP" };
			}

			List<int> stops = reels.Select(reel => s_random.Next(reel.Count)).ToList();
			Func<int, int, int> shown = (reel, row) => (int)Num(reels[reel][(stops[reel] + row) % reels[reel].Count]);
			JsonArray winLines = new JsonArray();
			long winChip = 0;
			for (int line = 0; line < lineCount && line < lines.Count; line++)
			{
				List<int> symbols = Enumerable.Range(0, reels.Count).Select(reel => shown(reel, (int)Num(lines[line][reel]))).ToList();
				int count = symbols.TakeWhile(symbol => symbol == symbols[0]).Count();
				if (count >= 3)
				{
					winLines.Add(new JsonObject { ["line"] = line, ["cnt"] = count, ["symbol"] = symbols[0] });
					winChip += (symbols[0] < SLOT_PAYS.Length ? SLOT_PAYS[symbols[0]] : 1) * (count - 2) * bet;
				}
			}
			my["chip"] = Num(my["chip"]) - bets + winChip;

			JsonArray stop = new JsonArray();
			for (int reel = 0; reel < reels.Count; reel++)
			{
				// A video reel is stopped at the symbols it shows, a strip reel at its strip's place
				int reelIndex = reel;
				stop.Add(path == "/ajax/fivereels/spin"
					? Enumerable.Range(0, 3).Sum(row => shown(reelIndex, row) * (int)Math.Pow(VIDEO_REEL_BASE, row))
					: stops[reel]);
			}
			return new JsonObject { ["stop"] = stop, ["bets"] = bets, ["winLines"] = winLines, ["winChip"] = winChip, ["chips"] = Num(my["chip"]) };
		}

		private partial bool PlayGameRoom(Table table, JsonObject message)
		{
			return table.gameId == REVERSI_GAME_ID && PlayReversi(table, message);
		}

		//==========================================================================
		// Reversi: the user is player 1 and plays black, first; the server is player 2 (white)
		// and puts where it turns the most discs. The winner takes the pot, both bets.
		//==========================================================================

		private const int REVERSI_GAME_ID = 501;
		private const long REVERSI_BET = 100;
		private const int REVERSI_TIME = 30000;

		public partial class Table
		{
			public int[,] board;
		}

		private bool PlayReversi(Table table, JsonObject message)
		{
			JsonObject my = table.user["data"]["my"].AsObject();
			switch ((string)message["send"])
			{
				case "in":
				case "continue":
					table.board = new int[8, 8];
					table.board[3, 3] = table.board[4, 4] = 2;
					table.board[3, 4] = table.board[4, 3] = 1;
					JsonArray board = new JsonArray();
					for (int x = 0; x < 8; x++)
					{
						board.Add(new JsonArray(Enumerable.Range(0, 8).Select(y => (JsonNode)table.board[x, y]).ToArray()));
					}
					table.Send(new JsonObject
					{
						["msg"] = "in", ["gameId"] = REVERSI_GAME_ID, ["rId"] = 1, ["myNum"] = 1, ["board"] = board, ["reward"] = 2 * REVERSI_BET,
						["players"] = new JsonArray(new JsonObject { ["num"] = 1, ["nm"] = (string)my["name"], ["c"] = Num(my["chip"]), ["uid"] = Num(my["id"]), ["aId"] = Num(my["avatarId"]) }),
					});
					table.Send(new JsonObject { ["msg"] = "inPlayer", ["rId"] = 1, ["inPlayer"] = new JsonObject { ["num"] = 2, ["nm"] = "Dealer", ["c"] = 10000, ["uid"] = 0, ["aId"] = 1 } });
					table.After(1f, () =>
					{
						my["chip"] = Num(my["chip"]) - REVERSI_BET;
						table.Send(new JsonObject { ["msg"] = "start", ["rId"] = 1, ["bet"] = REVERSI_BET, ["num"] = 1, ["rt"] = REVERSI_TIME });
						ReversiNext(table, 1);
					});
					return true;

				case "put":
					int putX = (int)Num(message["x"]);
					int putY = (int)Num(message["y"]);
					if (table.board == null || ReversiTurns(table.board, putX, putY, 1).Count == 0)
					{
						return true;
					}
					ReversiPut(table, putX, putY, 1);
					table.After(1.5f, () => ReversiPlayServer(table, my));
					return true;

				case "pass":
					table.After(1f, () => ReversiPlayServer(table, my));
					return true;
			}
			return false;
		}

		// The server's move (or its pass), then the user's turn; the game ends when neither can put
		private void ReversiPlayServer(Table table, JsonObject my)
		{
			List<int[]> moves = ReversiMoves(table.board, 2);
			if (moves.Count > 0)
			{
				int[] best = moves.OrderByDescending(move => ReversiTurns(table.board, move[0], move[1], 2).Count).First();
				ReversiPut(table, best[0], best[1], 2);
			}
			else if (ReversiMoves(table.board, 1).Count > 0)
			{
				table.Send(new JsonObject { ["msg"] = "pass", ["rId"] = 1, ["num"] = 2 });
			}
			if (ReversiMoves(table.board, 1).Count > 0)
			{
				ReversiNext(table, 1);
				return;
			}
			if (ReversiMoves(table.board, 2).Count > 0)
			{
				table.Send(new JsonObject { ["msg"] = "pass", ["rId"] = 1, ["num"] = 1 });
				table.After(1f, () => ReversiPlayServer(table, my));
				return;
			}
			int[] counts = { 0, 0, 0 };
			foreach (int cell in table.board)
			{
				counts[cell]++;
			}
			JsonObject winPlayers = new JsonObject();
			for (int num = 1; num <= 2; num++)
			{
				if (counts[num] >= counts[3 - num])
				{
					winPlayers[num.ToString()] = num;
				}
			}
			bool isDraw = counts[1] == counts[2];
			long reward = isDraw ? REVERSI_BET : 2 * REVERSI_BET;
			if (winPlayers["1"] != null)
			{
				my["chip"] = Num(my["chip"]) + reward;
			}
			table.board = null;
			table.Send(new JsonObject
			{
				["msg"] = "finish", ["rId"] = 1, ["winPlayers"] = winPlayers, ["reward"] = reward, ["isDraw"] = isDraw, ["wintype"] = 0,
				["counts"] = new JsonObject { ["1"] = counts[1], ["2"] = counts[2] },
			});
		}

		private void ReversiNext(Table table, int num)
		{
			JsonArray blanks = new JsonArray(ReversiMoves(table.board, num).Select(move => (JsonNode)new JsonArray(move[0], move[1])).ToArray());
			table.Send(new JsonObject { ["msg"] = "next", ["rId"] = 1, ["num"] = num, ["rt"] = REVERSI_TIME, ["blanks"] = blanks });
		}

		private static void ReversiPut(Table table, int x, int y, int num)
		{
			List<int[]> turns = ReversiTurns(table.board, x, y, num);
			table.board[x, y] = num;
			turns.ForEach(turn => table.board[turn[0], turn[1]] = num);
			table.Send(new JsonObject
			{
				["msg"] = "put", ["rId"] = 1, ["num"] = num, ["x"] = x, ["y"] = y,
				["reverse"] = new JsonArray(turns.Select(turn => (JsonNode)new JsonArray(turn[0], turn[1])).ToArray()),
			});
		}

		private static List<int[]> ReversiMoves(int[,] board, int num)
		{
			List<int[]> moves = new List<int[]>();
			for (int x = 0; x < 8; x++)
			{
				for (int y = 0; y < 8; y++)
				{
					if (ReversiTurns(board, x, y, num).Count > 0)
					{
						moves.Add(new[] { x, y });
					}
				}
			}
			return moves;
		}

		// The discs a disc of num put on the blank cell turns: in each of the eight directions, the
		// other's discs up to one of num's
		private static List<int[]> ReversiTurns(int[,] board, int x, int y, int num)
		{
			List<int[]> turns = new List<int[]>();
			if (x < 0 || x >= 8 || y < 0 || y >= 8 || board[x, y] != 0)
			{
				return turns;
			}
			for (int dx = -1; dx <= 1; dx++)
			{
				for (int dy = -1; dy <= 1; dy++)
				{
					List<int[]> line = new List<int[]>();
					int cx = x + dx, cy = y + dy;
					while ((dx != 0 || dy != 0) && cx >= 0 && cx < 8 && cy >= 0 && cy < 8 && board[cx, cy] == 3 - num)
					{
						line.Add(new[] { cx, cy });
						cx += dx;
						cy += dy;
					}
					if (line.Count > 0 && cx >= 0 && cx < 8 && cy >= 0 && cy < 8 && board[cx, cy] == num)
					{
						turns.AddRange(line);
					}
				}
			}
			return turns;
		}
	}
}

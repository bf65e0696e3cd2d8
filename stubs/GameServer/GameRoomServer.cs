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
					JsonObject spun = Spin(path, data, my);
					if (spun["error"] == null)
					{
						bool rush = path == "/ajax/slot302/spin" && Rush(spun, data, userData);
						Record(userData, (int)Num(data["gameId"]), path == "/ajax/fivereels/spin" ? 9 : 3, Num(spun["bets"]), Num(spun["winChip"]), 0, rush ? "rush" : null);
					}
					return spun;

				// The rush's end, its figure broken by the taps: its bonus and prizes paid, and recorded with the spin it
				// came on (the slot's records put back as they stood before that spin, which is recorded again with them)
				case "/ajax/slot302/rush":
					JsonObject pending = userData["rush"] as JsonObject;
					if (pending == null)
					{
						return new JsonObject { ["error"] = "no rush" };
					}
					userData.Remove("rush");
					my["chip"] = Num(my["chip"]) + Num(pending["bonusChip"]) + Num(pending["tapChip"]);
					JsonNode rushSpin = pending["spin"];
					pending.Remove("spin");
					userData["casinoStatus"]["slot"] = rushSpin["records"].DeepClone();
					Record(userData, (int)Num(rushSpin["gameId"]), 3, Num(rushSpin["bets"]), Num(rushSpin["winChip"]) + Num(pending["bonusChip"]) + Num(pending["tapChip"]), 0, "rush");
					pending["chips"] = Num(my["chip"]);
					return pending;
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
				return new JsonObject { ["error"] = "Short chip" };
			}

			// The first run's tutorial spin (isTutorial) stops every reel at its strip's start, which shows no line of one
			// symbol: every new user loses its bet there (10 on 3 lines of the first 500 chips, leaving 470)
			bool tutorial = (string)data["isTutorial"] == bool.TrueString;
			List<int> stops = reels.Select(reel => tutorial ? 0 : s_random.Next(reel.Count)).ToList();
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

		// Slot 302's rush comes with the user's first spin there and every RUSH_SPINS-th after (the count kept
		// in the user's data): its figure holds RUSH_PRIZES prizes of the line bet, one a tap, and its bonus
		// is the spin's whole bet; both are paid at its end (/ajax/slot302/rush), and recorded there with the spin
		private const int RUSH_SPINS = 5;
		private const int RUSH_PRIZES = 5;

		private static bool Rush(JsonObject spun, JsonObject data, JsonObject userData)
		{
			long spins = Num(userData["slot302Spins"]);
			userData["slot302Spins"] = spins + 1;
			if (spins % RUSH_SPINS != 0)
			{
				return false;
			}
			long bet = long.Parse((string)data["bet"]);
			spun["bonus"] = 6; // SlotResult.BonusType.Rush
			spun["rush"] = new JsonObject { [bet.ToString()] = RUSH_PRIZES };
			userData["rush"] = new JsonObject
			{
				["bonusChip"] = Num(spun["bets"]), ["tapChip"] = bet * RUSH_PRIZES,
				["spin"] = new JsonObject { ["gameId"] = Num(data["gameId"]), ["bets"] = Num(spun["bets"]), ["winChip"] = Num(spun["winChip"]), ["records"] = CasinoStatus(userData)["slot"].DeepClone() },
			};
			return true;
		}

		private partial bool PlayGameRoom(Table table, JsonObject message)
		{
			return table.gameId == REVERSI_GAME_ID ? PlayReversi(table, message) : table.gameId == DAIFUGO_GAME_ID ? PlayDaifugo(table, message) : table.gameId == PUTTER_GOLF_GAME_ID && PlayPutterGolf(table, message);
		}

		//==========================================================================
		// Putter golf: one hole, the user (player 1) putts first, then the server's player 2.
		// The shooter's game reports where its ball ended (result: type, pt); the server's own
		// shot ends at a score drawn at random. The higher score takes the pot, both bets.
		//==========================================================================

		private const int PUTTER_GOLF_GAME_ID = 601;
		private const long PUTTER_GOLF_BET = 100;
		private const int PUTTER_GOLF_TIME = 30000;
		// A cup-in (type 0) counts above any score (PutterGolfScoreBoard); a score is type 1
		private const int PUTTER_GOLF_CUPIN = 1000;
		private static readonly int[] PUTTER_GOLF_POINTS = { 0, 10, 30, 50 };

		public partial class Table
		{
			public int userScore;
		}

		private bool PlayPutterGolf(Table table, JsonObject message)
		{
			JsonObject my = table.user["data"]["my"].AsObject();
			switch ((string)message["send"])
			{
				case "in":
					// A user who has chosen no avatar yet putts as the first one held (the game shows
					// each player's avatar by the user's avatars)
					long avatarId = Num(my["avatarId"]) != 0 ? Num(my["avatarId"]) : Num(table.user["data"]["avatars"][0]["id"]);
					table.Send(new JsonObject
					{
						["msg"] = "in", ["gameId"] = PUTTER_GOLF_GAME_ID, ["rId"] = 1, ["myNum"] = 1, ["map"] = 0, ["reward"] = 2 * PUTTER_GOLF_BET,
						["players"] = new JsonArray(new JsonObject { ["num"] = 1, ["nm"] = (string)my["name"], ["c"] = Num(my["chip"]), ["uid"] = Num(my["id"]), ["aId"] = avatarId }),
					});
					table.After(1f, () =>
					{
						// The other player in and the bet taken only where the user's chips cover it; else the room waits
						if (Num(my["chip"]) < PUTTER_GOLF_BET)
						{
							return;
						}
						table.Send(new JsonObject { ["msg"] = "inPlayer", ["rId"] = 1, ["inPlayer"] = new JsonObject { ["num"] = 2, ["nm"] = "Dealer", ["c"] = 10000, ["uid"] = 0, ["aId"] = 1 } });
						my["chip"] = Num(my["chip"]) - PUTTER_GOLF_BET;
						RecordLost(table, "putter", PUTTER_GOLF_GAME_ID, 6, PUTTER_GOLF_BET);
						table.Send(new JsonObject { ["msg"] = "start", ["rId"] = 1, ["bet"] = PUTTER_GOLF_BET, ["num"] = 1 });
						table.Send(new JsonObject { ["msg"] = "prepare", ["rId"] = 1, ["num"] = 1, ["rt"] = PUTTER_GOLF_TIME });
					});
					return true;

				case "shot":
					table.Send(new JsonObject { ["msg"] = "play", ["rId"] = 1, ["num"] = 1, ["y"] = message["y"]?.DeepClone(), ["power"] = message["power"]?.DeepClone(), ["impact"] = message["impact"]?.DeepClone() });
					return true;

				case "sync":
					return true;

				// Leaving mid-game loses its bet (recorded as it was taken); the game ends with the room
				case "out":
					table.Close();
					return true;

				case "result":
					int type = (int)Num(message["type"]);
					int point = (int)Num(message["pt"]);
					table.userScore = type == 0 ? PUTTER_GOLF_CUPIN : point;
					table.Send(new JsonObject { ["msg"] = "result", ["rId"] = 1, ["num"] = 1, ["type"] = type, ["pt"] = point });
					// The server's putt: it aims and strikes, its ball stops, and its score is drawn
					table.Send(new JsonObject { ["msg"] = "prepare", ["rId"] = 1, ["num"] = 2, ["rt"] = PUTTER_GOLF_TIME });
					table.After(2f, () =>
					{
						table.Send(new JsonObject { ["msg"] = "play", ["rId"] = 1, ["num"] = 2, ["y"] = 0, ["power"] = 50, ["impact"] = 0 });
						table.Send(new JsonObject { ["msg"] = "sync", ["rId"] = 1, ["px"] = 0, ["py"] = 0, ["pz"] = 0, ["vx"] = 0, ["vy"] = 0, ["vz"] = 0, ["avx"] = 0, ["avy"] = 0, ["avz"] = 0 });
						int serverPoint = PUTTER_GOLF_POINTS[s_random.Next(PUTTER_GOLF_POINTS.Length)];
						table.Send(new JsonObject { ["msg"] = "result", ["rId"] = 1, ["num"] = 2, ["type"] = 1, ["pt"] = serverPoint });
						bool isDraw = table.userScore == serverPoint;
						bool userWins = table.userScore > serverPoint;
						long reward = isDraw ? PUTTER_GOLF_BET : 2 * PUTTER_GOLF_BET;
						if (isDraw || userWins)
						{
							my["chip"] = Num(my["chip"]) + reward;
							RecordWon(table, "putter", PUTTER_GOLF_GAME_ID, 6, PUTTER_GOLF_BET, reward);
						}
						JsonObject winPlayers = new JsonObject();
						if (isDraw || userWins)
						{
							winPlayers["1"] = 1;
						}
						if (isDraw || !userWins)
						{
							winPlayers["2"] = 2;
						}
						table.Send(new JsonObject { ["msg"] = "finish", ["rId"] = 1, ["winPlayers"] = winPlayers, ["reward"] = reward, ["isDraw"] = isDraw, ["wintype"] = 0 });
					});
					return true;
			}
			return false;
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
			public Dictionary<int, List<string>> hands;
			public List<string> field = new List<string>();
			public int turn;
			public int lastPlayed;
			// Daifugo: the server seats' chips at the table; a room's game in play: the user's records of it as they stood before it (RecordLost)
			public Dictionary<int, long> seatChips;
			public JsonNode records;
		}

		// A room's game is recorded lost as its bet is taken, so a game left (Home, or the app closed) is in the records
		// and in the next start's report; the user's win or draw at its end is recorded instead, on the records before it
		private void RecordLost(Table table, string status, int gameId, int game, long bet)
		{
			table.records = CasinoStatus(table.user["data"].AsObject())[status].DeepClone();
			Record(table.user["data"].AsObject(), gameId, game, bet, 0);
		}

		private void RecordWon(Table table, string status, int gameId, int game, long bet, long win, string count = null)
		{
			table.user["data"]["casinoStatus"][status] = table.records;
			Record(table.user["data"].AsObject(), gameId, game, bet, win, 0, count);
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
					table.After(1f, () =>
					{
						// The other player in and the bet taken only where the user's chips cover it; else the room waits
						if (Num(my["chip"]) < REVERSI_BET)
						{
							return;
						}
						table.Send(new JsonObject { ["msg"] = "inPlayer", ["rId"] = 1, ["inPlayer"] = new JsonObject { ["num"] = 2, ["nm"] = "Dealer", ["c"] = 10000, ["uid"] = 0, ["aId"] = 1 } });
						my["chip"] = Num(my["chip"]) - REVERSI_BET;
						RecordLost(table, "reversi", REVERSI_GAME_ID, 5, REVERSI_BET);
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

				// Leaving mid-game loses its bet (recorded as it was taken); the game ends with the room
				case "out":
					table.board = null;
					table.Close();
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
				RecordWon(table, "reversi", REVERSI_GAME_ID, 5, REVERSI_BET, reward);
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
	
		//==========================================================================
		// Daifugo: four seats, the user's 1 and the server's 2-4, dealt a shuffled deck of 52.
		// A play is cards of one number, as many as the field's and stronger (3 the weakest, then
		// up to K, A, and 2 the strongest); when all others pass, the last to play leads anew.
		// The first to empty the hand takes the pot, all four bets.
		//==========================================================================

		private const int DAIFUGO_GAME_ID = 1001;
		private const long DAIFUGO_BET = 100;
		private const int DAIFUGO_SEATS = 4;
		private const int DAIFUGO_TIME = 30;

		private bool PlayDaifugo(Table table, JsonObject message)
		{
			JsonObject my = table.user["data"]["my"].AsObject();
			switch ((string)message["send"])
			{
				case "in":
					JsonArray players = new JsonArray();
					table.seatChips = Enumerable.Range(2, DAIFUGO_SEATS - 1).ToDictionary(num => num, num => 10000L);
					for (int num = 1; num <= DAIFUGO_SEATS; num++)
					{
						players.Add(num == 1
							? new JsonObject { ["num"] = 1, ["nm"] = (string)my["name"], ["c"] = Num(my["chip"]), ["uid"] = Num(my["id"]), ["aId"] = Num(my["avatarId"]) }
							: new JsonObject { ["num"] = num, ["nm"] = "Dealer " + num, ["c"] = table.seatChips[num], ["uid"] = -num, ["aId"] = 1 });
					}
					// The room idle until its entry (state 1), which the game then draws with the bet (asking "Short chip" where it is more than the chips)
					table.Send(new JsonObject
					{
						["msg"] = "in", ["gameId"] = DAIFUGO_GAME_ID, ["rId"] = 1, ["myNum"] = 1, ["state"] = 0, ["rules"] = new JsonArray(),
						["orders"] = new JsonObject(), ["trumps"] = new JsonObject(), ["players"] = players,
					});
					table.After(1f, () => table.Send(new JsonObject { ["msg"] = "entry", ["rId"] = 1, ["state"] = 1, ["penalty"] = 0, ["nextBets"] = DaifugoSeats(num => DAIFUGO_BET) }));
					table.After(2f, () => DaifugoDeal(table, my));
					return true;

				case "play":
					List<string> cards = Enumerable.Range(0, ((string)message["trumps"]).Length / 2).Select(i => ((string)message["trumps"]).Substring(i * 2, 2)).ToList();
					if (table.hands == null || table.turn != 1 || !DaifugoBeats(table, cards) || cards.Any(card => !table.hands[1].Contains(card)))
					{
						table.Send(new JsonObject { ["msg"] = "playErr", ["rId"] = 1 });
						return true;
					}
					table.turns++;
					DaifugoPlay(table, my, 1, cards);
					return true;

				case "pass":
					if (table.hands != null && table.turn == 1)
					{
						table.turns++;
						table.Send(new JsonObject { ["msg"] = "pass", ["rId"] = 1, ["num"] = 1 });
						DaifugoNext(table, my);
					}
					return true;

				case "skip":
					return true;

				// Leaving mid-hand loses its bet (recorded as it was dealt); the hand ends with the room
				case "out":
					table.hands = null;
					table.Close();
					return true;
			}
			return false;
		}

		private static JsonObject DaifugoSeats(Func<int, JsonNode> value)
		{
			JsonObject seats = new JsonObject();
			for (int num = 1; num <= DAIFUGO_SEATS; num++)
			{
				seats[num.ToString()] = value(num);
			}
			return seats;
		}

		// Each seat's chips by its user id: the user's, and the server seats' (-num)
		private static JsonObject DaifugoUserChips(Table table, JsonObject my)
		{
			JsonObject chips = new JsonObject { [my["id"].ToString()] = Num(my["chip"]) };
			foreach (KeyValuePair<int, long> seat in table.seatChips)
			{
				chips[(-seat.Key).ToString()] = seat.Value;
			}
			return chips;
		}

		// Dealt only where the user's chips cover the bet; else the room stays at its entry
		private void DaifugoDeal(Table table, JsonObject my)
		{
			if (Num(my["chip"]) < DAIFUGO_BET)
			{
				return;
			}
			List<string> deck = "shdc".SelectMany(suit => Enumerable.Range(1, 13).Select(number => suit + number.ToString("X"))).OrderBy(card => s_random.Next()).ToList();
			table.hands = Enumerable.Range(1, DAIFUGO_SEATS).ToDictionary(num => num, num => deck.Skip((num - 1) * 13).Take(13).ToList());
			table.field.Clear();
			table.turn = table.lastPlayed = 1;
			my["chip"] = Num(my["chip"]) - DAIFUGO_BET;
			table.seatChips.Keys.ToList().ForEach(num => table.seatChips[num] -= DAIFUGO_BET);
			RecordLost(table, "daifugo", DAIFUGO_GAME_ID, 10, DAIFUGO_BET);
			table.Send(new JsonObject
			{
				["msg"] = "start", ["rId"] = 1, ["bets"] = DaifugoSeats(num => DAIFUGO_BET), ["winChip"] = DAIFUGO_SEATS * DAIFUGO_BET,
				["userChips"] = DaifugoUserChips(table, my), ["myTrumps"] = string.Concat(table.hands[1]),
				["trumpCounts"] = DaifugoSeats(num => 13), ["ranks"] = new JsonObject(),
			});
			table.Send(new JsonObject { ["msg"] = "nextState", ["rId"] = 1, ["state"] = 3, ["ts"] = DAIFUGO_TIME });
			table.Send(new JsonObject { ["msg"] = "nextActNum", ["rId"] = 1, ["actNum"] = 1, ["ts"] = DAIFUGO_TIME });
			TimeTurn(table, DAIFUGO_TIME, "pass");
		}

		// 3 the weakest, 2 the strongest
		private static int DaifugoStrength(string card)
		{
			return (Convert.ToInt32(card.Substring(1), 16) + 10) % 13;
		}

		private static bool DaifugoBeats(Table table, List<string> cards)
		{
			return cards.Count > 0 && cards.All(card => card[1] == cards[0][1])
				&& (table.field.Count == 0 || (cards.Count == table.field.Count && DaifugoStrength(cards[0]) > DaifugoStrength(table.field[0])));
		}

		private void DaifugoPlay(Table table, JsonObject my, int num, List<string> cards)
		{
			cards.ForEach(card => table.hands[num].Remove(card));
			table.field = cards;
			table.lastPlayed = num;
			JsonObject play = new JsonObject
			{
				["msg"] = "play", ["rId"] = 1, ["num"] = num, ["trumps"] = string.Concat(cards), ["trumpSet"] = 1,
				["remainingCnt"] = table.hands[num].Count, ["rules"] = new JsonArray(),
			};
			if (table.hands[num].Count > 0)
			{
				table.Send(play);
				DaifugoNext(table, my);
				return;
			}
			// The first out takes the pot
			play["winNum"] = num;
			play["winRank"] = 2; // Daifugo
			play["winOrder"] = 1;
			table.Send(play);
			if (num == 1)
			{
				my["chip"] = Num(my["chip"]) + DAIFUGO_SEATS * DAIFUGO_BET;
			}
			else
			{
				table.seatChips[num] += DAIFUGO_SEATS * DAIFUGO_BET;
			}
			table.hands = null;
			if (num == 1)
			{
				RecordWon(table, "daifugo", DAIFUGO_GAME_ID, 10, DAIFUGO_BET, DAIFUGO_SEATS * DAIFUGO_BET, "daifugo");
			}
			table.Send(new JsonObject
			{
				["msg"] = "result", ["rId"] = 1, ["state"] = 4, ["results"] = new JsonObject { ["winNumber"] = num, ["winChip"] = DAIFUGO_SEATS * DAIFUGO_BET },
				["userChips"] = DaifugoUserChips(table, my), ["skipId"] = 1,
			});
		}

		// The next seat's turn; back at the last to play, the field is cleared for it to lead
		private void DaifugoNext(Table table, JsonObject my)
		{
			table.turn = table.turn % DAIFUGO_SEATS + 1;
			if (table.turn == table.lastPlayed)
			{
				table.field.Clear();
				table.Send(new JsonObject { ["msg"] = "resetField", ["rId"] = 1, ["actNum"] = table.turn, ["ts"] = DAIFUGO_TIME });
			}
			else
			{
				table.Send(new JsonObject { ["msg"] = "nextActNum", ["rId"] = 1, ["actNum"] = table.turn, ["ts"] = DAIFUGO_TIME });
			}
			if (table.turn != 1)
			{
				table.After(1f, () => DaifugoPlayServer(table, my));
			}
			else
			{
				TimeTurn(table, DAIFUGO_TIME, "pass");
			}
		}

		// A server seat plays its weakest cards that beat the field (or its weakest number when it
		// leads), else passes
		private void DaifugoPlayServer(Table table, JsonObject my)
		{
			if (table.hands == null)
			{
				return;
			}
			int num = table.turn;
			List<string> cards = table.hands[num].GroupBy(card => card[1]).OrderBy(group => DaifugoStrength(group.First()))
				.Select(group => group.Take(table.field.Count == 0 ? group.Count() : table.field.Count).ToList())
				.FirstOrDefault(group => DaifugoBeats(table, group));
			if (cards != null)
			{
				DaifugoPlay(table, my, num, cards);
				return;
			}
			table.Send(new JsonObject { ["msg"] = "pass", ["rId"] = 1, ["num"] = num });
			DaifugoNext(table, my);
		}
	}
}

// Stand-in for the game's server: the rounds of roulette, blackjack, baccarat, sic bo and the pokers on the tables' WebSocket.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace CasinoServer
{
	public partial class GameServer
	{
		// Seconds a round takes to bet, and to show its result before the next one starts
		private const int BET_SECONDS = 20;
		private const int RESULT_SECONDS = 25;

		// The red numbers of the roulette layout
		private static readonly int[] RED = { 1, 3, 5, 7, 9, 12, 14, 16, 18, 19, 21, 23, 25, 27, 30, 32, 34, 36 };

		// What sic bo pays on a total of 4 to 17, as a multiple of the bet, the bet included
		private static readonly int[] SIC_BO_TOTAL = { 61, 31, 18, 13, 9, 7, 7, 7, 7, 9, 13, 18, 31, 61 };

		// What video poker pays on each hand (OnlinePokerController.Hand), the bet included
		private static readonly int[] POKER_PAYS = { 0, 500, 250, 50, 25, 9, 6, 4, 3, 2, 1 };

		private readonly Random m_random = new Random();

		/// <summary>
		/// A table's round: the bets on each spot, the cards dealt.
		/// </summary>
		public partial class Table
		{
			public bool betting;
			public Dictionary<string, long> bets = new Dictionary<string, long>();
			public List<string> deck;
			public string hand = "";
			public string dealer = "";
			// Poker: the player's chips at the table and Rosa's, the cards on it, the hand's phase
			public long stack;
			public long otherStack;
			public string cards = "";
			public int phase;
			// The turns begun and the moves played: a turn's time runs out only where none came since it began
			public int turns;
			// The skill the user used in the round (its id; 0 for none, or one taken back)
			public long skill;
		}

		private JsonObject AnswerTables(string path, JsonObject data, JsonObject userData, JsonObject my)
		{
			switch (path)
			{
				// A game the client left in play (its state saved at a bet and never cleared, as when the app
				// ended mid-spin), asked on the next floor: the user's last play, where it was at that game
				case "/ajax/onlinegameapp/gameresult":
					JsonObject lastPlay = userData["lastPlay"] as JsonObject;
					if (lastPlay == null || lastPlay["gameId"].ToString() != (string)data["gameId"])
					{
						return new JsonObject();
					}
					userData.Remove("lastPlay");
					lastPlay.Remove("gameId");
					return new JsonObject { ["result"] = lastPlay };

				// Video poker: five cards for the bet, then the cards asked for changed and the hand paid
				case "/ajax/poker/deal":
					long bet = long.Parse((string)data["bet"]);
					if (bet > Num(my["chip"]))
					{
						return new JsonObject { ["error"] = "Short chip" };
					}
					my["chip"] = Num(my["chip"]) - bet;
					List<string> deck = Deck();
					userData["poker"] = new JsonObject { ["bet"] = bet, ["trumps"] = string.Concat(deck.Take(5)), ["deck"] = string.Concat(deck.Skip(5)) };
					return new JsonObject { ["trumps"] = string.Concat(deck.Take(5)) };
				case "/ajax/poker/change":
					JsonObject poker = userData["poker"].AsObject();
					string trumps = (string)poker["trumps"];
					string rest = (string)poker["deck"];
					foreach (string index in ((string)data["changeCards"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
					{
						trumps = trumps.Remove(int.Parse(index) * 2, 2).Insert(int.Parse(index) * 2, rest.Substring(0, 2));
						rest = rest.Substring(2);
					}
					int hand = PokerHand(trumps);
					long win = Num(poker["bet"]) * POKER_PAYS[hand];
					my["chip"] = Num(my["chip"]) + win;
					userData.Remove("poker");
					return new JsonObject { ["trumps"] = trumps, ["winBet"] = win, ["hand"] = hand, ["my"] = Copy(my) };
			}
			return null;
		}

		private partial bool PlayCasinoTable(Table table, JsonObject message)
		{
			int game = TableGame(table.gameId);
			if (game == 2 || game == 8)
			{
				return PlayPoker(table, message);
			}
			if (game != 1 && game != 4 && game != 7 && game != 11)
			{
				return false;
			}
			JsonObject my = table.user["data"]["my"].AsObject();
			switch ((string)message["send"])
			{
				case "in":
					JsonArray avatars = table.user["data"]["avatars"].AsArray();
					long avatarId = Num(my["avatarId"]) != 0 ? Num(my["avatarId"]) : Num(avatars[0]["id"]);
					JsonArray seated = new JsonArray(new JsonObject { ["num"] = 1, ["nm"] = (string)my["name"], ["c"] = Num(my["chip"]), ["uid"] = Num(my["id"]), ["aId"] = avatarId });
					// Another user sits beside (OtherPlayerServer.cs), but in a friend room
					JsonObject other = message["roomId"] == null ? OtherPlayer(table) : null;
					if (other != null)
					{
						seated.Add(other);
					}
					table.Send(new JsonObject
					{
						["msg"] = "in", ["gameId"] = table.gameId, ["rId"] = table.gameId, ["myNum"] = 1, ["state"] = game == 7 ? 1 : 0, ["ts"] = BET_SECONDS, ["mode"] = Num(MenuGame(table.gameId)["params"]["mode"]), ["history"] = new JsonArray(),
						["players"] = seated,
					});
					// The schedule's event at this table, with the event skills it makes work: told as the user sits where it
					// is on, else when it starts while the user is seated (as the table's live ranking starts); the user,
					// seated there, takes part in it (EventServer.cs)
					JsonObject skillEvents = AnswerCasino("/ajax/schedule/list", new JsonObject(), table.user["data"].AsObject(), my);
					foreach (JsonNode skillEvent in skillEvents["now"].AsArray().Concat(skillEvents["next"].AsArray()))
					{
						if (Num(skillEvent["gameId"]) == table.gameId)
						{
							Action start = () =>
							{
								if (skillEvent["skillIds"] != null)
								{
									table.Send(new JsonObject { ["msg"] = "event", ["rId"] = table.gameId, ["event"] = new JsonObject { ["skillIds"] = skillEvent["skillIds"].DeepClone() } });
								}
								JoinEvent(table.user["data"].AsObject(), new JsonArray(skillEvent.DeepClone()), table.gameId.ToString());
							};
							double toStart = (DateTime.Parse((string)skillEvent["starttime"]) - DateTime.Now).TotalSeconds;
							if (toStart <= 0)
							{
								start();
							}
							else
							{
								table.After((float)toStart, start, false);
							}
						}
					}
					StartRound(table);
					break;
				// A bet is taken while the round takes bets and the chips cover it
				case "bets":
				case "bet":
					// (blackjack's value is the seat's whole bet)
					long value = message["value"] != null ? Num(message["value"]) - table.bets.GetValueOrDefault("bet") : message["betPoints"].AsObject().Sum(point => Num(point.Value));
					if (!table.betting || Num(my["chip"]) < table.bets.Values.Sum() + value)
					{
						break;
					}
					JsonObject betPoints = new JsonObject();
					foreach (KeyValuePair<string, JsonNode> point in message["betPoints"]?.AsObject() ?? new JsonObject { ["bet"] = value })
					{
						table.bets[point.Key] = table.bets.GetValueOrDefault(point.Key) + Num(point.Value);
						betPoints[point.Key] = new JsonObject { ["1"] = table.bets[point.Key] };
					}
					table.Send(game == 7
						? new JsonObject { ["msg"] = "bet", ["rId"] = table.gameId, ["num"] = 1, ["value"] = table.bets.Values.Sum(), ["isRebet"] = (bool?)message["isRebet"] ?? false }
						: new JsonObject { ["msg"] = "bets", ["rId"] = table.gameId, ["num"] = 1, ["isRebet"] = (bool?)message["isRebet"] ?? false, ["betPoints"] = betPoints });
					break;
				// An active skill used while the round takes bets (the user's own, rested since it last worked), or taken back
				case "skill":
				case "skillCancel":
					JsonObject userSkill = table.user["data"]["userCasinoSkill"].AsObject();
					if (table.betting)
					{
						table.skill = (string)message["send"] == "skill" && Num(message["skillId"]) == Num(userSkill["csId"]) && (userSkill["rAt"] == null || DateTime.Parse((string)userSkill["rAt"]) <= DateTime.Now) ? Num(userSkill["csId"]) : 0;
					}
					break;
				case "cancel":
					if (table.betting)
					{
						table.bets.Clear();
						table.Send(new JsonObject { ["msg"] = "cancel", ["rId"] = table.gameId, ["num"] = 1 });
					}
					break;
				// Leaving mid-round loses the bets placed in it (blackjack's, once dealt and until paid);
				// the round ends with the room
				case "out":
					if (game == 7 && !table.betting && table.bets.Values.Sum() > 0)
					{
						my["chip"] = Num(my["chip"]) - table.bets.Values.Sum();
						Record(table.user["data"].AsObject(), table.gameId, TableGame(table.gameId), table.bets.Values.Sum(), 0);
					}
					table.bets.Clear();
					table.Close();
					break;
				// Blackjack: the player's moves, then the dealer draws to 17
				case "hit":
				case "double":
					table.turns++;
					table.hand += Draw(table);
					if ((string)message["send"] == "double")
					{
						table.bets["bet"] *= 2;
					}
					List<int> scores = BlackjackScores(table.hand);
					bool more = scores.Last() < 21 && (string)message["send"] == "hit";
					table.Send(new JsonObject
					{
						["msg"] = (string)message["send"], ["rId"] = table.gameId, ["state"] = 2, ["num"] = 1, ["actNum"] = more ? 1 : 0, ["ts"] = BET_SECONDS,
						["actions"] = new JsonArray(1, 2), ["trumps"] = table.hand, ["scores"] = new JsonArray(scores.Select(score => (JsonNode)score).ToArray()), ["bet"] = table.bets["bet"],
					});
					if (!more)
					{
						table.After(2, () => BlackjackResult(table));
					}
					else
					{
						TimeTurn(table, BET_SECONDS, "stand");
					}
					break;
				case "stand":
				case "surrender":
					table.turns++;
					table.Send(new JsonObject { ["msg"] = (string)message["send"], ["rId"] = table.gameId, ["state"] = 2, ["num"] = 1, ["actNum"] = 0 });
					table.hand = (string)message["send"] == "surrender" ? "" : table.hand;
					table.After(2, () => BlackjackResult(table));
					break;
				default:
					return false;
			}
			return true;
		}

		// A round opens for bets, and closes after its time with the result
		private void StartRound(Table table)
		{
			table.betting = true;
			table.bets.Clear();
			int game = TableGame(table.gameId);
			table.Send(game == 7
				? new JsonObject { ["msg"] = "state", ["rId"] = table.gameId, ["state"] = 1, ["ts"] = BET_SECONDS }
				: new JsonObject { ["msg"] = "start", ["rId"] = table.gameId, ["state"] = 1, ["ts"] = BET_SECONDS, ["bets"] = new JsonObject() });
			table.After(BET_SECONDS, () =>
			{
				table.betting = false;
				if (game == 7)
				{
					BlackjackDeal(table);
					return;
				}
				JsonObject result = game == 1 ? RouletteResult(table) : game == 4 ? BaccaratResult(table) : SicBoResult(table);
				Pay(table, result);
				table.After(RESULT_SECONDS, () => StartRound(table));
			});
		}

		// The chips a round leaves: the bets taken, each winning spot's payout added
		private void Pay(Table table, JsonObject result)
		{
			JsonObject my = table.user["data"]["my"].AsObject();
			JsonObject winPoints = result["winPoints"].AsObject();
			long bet = table.bets.Values.Sum();
			long back = result["backChips"] != null ? Num(result["backChips"]["1"]) : 0;
			long won = winPoints.Sum(point => Num(point.Value["1"]));
			won += SkillBack(table, bet, won + back, result);
			long payout = won + back;
			my["chip"] = Num(my["chip"]) - bet + payout;
			result["msg"] = "result";
			result["rId"] = table.gameId;
			result["state"] = 2;
			result["bets"] = new JsonObject { ["1"] = bet };
			result["mbp"] = new JsonArray(table.bets.Keys.Select(point => (JsonNode)point).ToArray());
			result["userChips"] = new JsonObject { [my["id"].ToString()] = Num(my["chip"]) };
			result["winPlayers"] = won > 0 ? new JsonObject { ["1"] = won } : new JsonObject();
			table.Send(result);
			if (bet > 0)
			{
				Record(table.user["data"].AsObject(), table.gameId, TableGame(table.gameId), bet, payout);
			}
			else
			{
				// A round with no bet is the user's last play too (the client marks each round's result in play), counted in no record
				table.user["data"]["lastPlay"] = new JsonObject { ["gameId"] = table.gameId, ["bet"] = 0, ["win"] = 0, ["penalty"] = 0 };
			}
		}

		// What the user's skill used in the round does (the skills master's Lucky hand: "a lost bet comes back"): the chips
		// lost come back, up to the skill's limit in chips, and the skill rests until the next day; the result tells the seat
		// whose skill worked (rcss)
		private long SkillBack(Table table, long bet, long win, JsonObject result)
		{
			JsonObject userData = table.user["data"].AsObject();
			JsonObject skill = Find(UserList(userData, "casinoSkills"), "id", table.skill);
			table.skill = 0;
			if (skill == null || win >= bet)
			{
				return 0;
			}
			userData["userCasinoSkill"]["rAt"] = DateTime.Today.AddDays(1).ToString("yyyy-MM-dd HH:mm:ss");
			result["rcss"] = new JsonObject { ["1"] = 1 };
			return Math.Min(bet - win, Num(skill["limit"]));
		}

		// A number of 0, 00 (-1) and 1 to 36; a spot covering n of them pays 36 / n times the bet
		private JsonObject RouletteResult(Table table)
		{
			int winNum = m_random.Next(-1, 37);
			JsonObject winPoints = new JsonObject();
			foreach (KeyValuePair<string, long> bet in table.bets)
			{
				List<int> numbers = Enumerable.Range(-1, 38).Where(number => RouletteCovers(bet.Key, number)).ToList();
				if (numbers.Contains(winNum))
				{
					winPoints[bet.Key] = new JsonObject { ["1"] = bet.Value * 36 / numbers.Count };
				}
			}
			return new JsonObject { ["winNum"] = winNum, ["winPoints"] = winPoints };
		}

		private static bool RouletteCovers(string point, int number)
		{
			if (number < 1)
			{
				return point == (number == 0 ? "n_0" : "n_00");
			}
			string[] parts = point.Split('_');
			switch (parts[0])
			{
				case "n": return parts[1] == number.ToString();
				case "column": return (number - 1) % 3 == int.Parse(parts[1]) - 1;
				case "dozen": return (number - 1) / 12 == int.Parse(parts[1]) - 1;
				case "low": return number <= 18;
				case "high": return 18 < number;
				case "even": return number % 2 == 0;
				case "odd": return number % 2 == 1;
				case "red": return RED.Contains(number);
				case "black": return !RED.Contains(number);
			}
			return false;
		}

		// Two hands from a shuffled deck, drawn to by the third-card rule; the player pays 2 times
		// the bet, the banker 1.95, a draw 9, and a draw gives the player's and banker's bets back
		private JsonObject BaccaratResult(Table table)
		{
			table.deck = Deck();
			string player = Draw(table) + Draw(table);
			string banker = Draw(table) + Draw(table);
			if (BaccaratScore(player) < 8 && BaccaratScore(banker) < 8)
			{
				int third = -1;
				if (BaccaratScore(player) <= 5)
				{
					player += Draw(table);
					third = BaccaratScore(player.Substring(4));
				}
				int score = BaccaratScore(banker);
				if (third < 0 ? score <= 5 : score <= 2 || (score == 3 && third != 8) || (score == 4 && 2 <= third && third <= 7) || (score == 5 && 4 <= third && third <= 7) || (score == 6 && 6 <= third && third <= 7))
				{
					banker += Draw(table);
				}
			}
			string win = BaccaratScore(player) > BaccaratScore(banker) ? "player" : BaccaratScore(player) < BaccaratScore(banker) ? "banker" : "draw";
			JsonObject winPoints = new JsonObject();
			if (table.bets.ContainsKey(win))
			{
				winPoints[win] = new JsonObject { ["1"] = table.bets[win] * (win == "player" ? 200 : win == "banker" ? 195 : 900) / 100 };
			}
			JsonObject result = new JsonObject { ["playerTrumps"] = player, ["bankerTrumps"] = banker, ["win"] = win, ["winPoints"] = winPoints };
			if (win == "draw")
			{
				result["backChips"] = new JsonObject { ["1"] = table.bets.GetValueOrDefault("player") + table.bets.GetValueOrDefault("banker") };
			}
			return result;
		}

		private static int BaccaratScore(string cards)
		{
			int score = 0;
			for (int i = 0; i < cards.Length; i += 2)
			{
				int rank = Convert.ToInt32(cards.Substring(i + 1, 1), 16);
				score += rank < 10 ? rank : 0;
			}
			return score % 10;
		}

		// Three dice: small and big pay 2 times the bet unless a triple shows, a single 1 more
		// time for each die showing it, a double 11, a pair 6, a triple 181, any triple 31, a
		// total by its odds
		private JsonObject SicBoResult(Table table)
		{
			List<int> dice = new List<int> { m_random.Next(1, 7), m_random.Next(1, 7), m_random.Next(1, 7) };
			int total = dice.Sum();
			bool triple = dice.Distinct().Count() == 1;
			Dictionary<string, int> pays = new Dictionary<string, int>();
			if (!triple)
			{
				pays[total <= 10 ? "s" : "b"] = 2;
			}
			pays["to_" + total] = 4 <= total && total <= 17 ? SIC_BO_TOTAL[total - 4] : 0;
			for (int face = 1; face <= 6; face++)
			{
				int count = dice.Count(die => die == face);
				pays["ss_" + face] = count > 0 ? count + 1 : 0;
				pays["d_" + face] = count >= 2 ? 11 : 0;
				pays["tr_" + face] = count == 3 ? 181 : 0;
				for (int other = face + 1; other <= 6; other++)
				{
					pays["p_" + face + "_" + other] = count > 0 && dice.Contains(other) ? 6 : 0;
				}
			}
			pays["at"] = triple ? 31 : 0;
			JsonObject winPoints = new JsonObject();
			foreach (KeyValuePair<string, long> bet in table.bets.Where(bet => pays.GetValueOrDefault(bet.Key) > 0))
			{
				winPoints[bet.Key] = new JsonObject { ["1"] = bet.Value * pays[bet.Key] };
			}
			return new JsonObject
			{
				["diceNums"] = new JsonArray(dice.Select(die => (JsonNode)die).ToArray()),
				["winSymbols"] = new JsonArray(pays.Where(pay => pay.Value > 0).Select(pay => (JsonNode)pay.Key).ToArray()),
				["winPoints"] = winPoints,
			};
		}

		// Blackjack: two cards to the player and two to the dealer, the second face down (a card of
		// no suit, n0), once the bets are in, and the player's turn with them (none on a blackjack,
		// whose round is played out); a round with no bet starts again
		private void BlackjackDeal(Table table)
		{
			if (table.bets.Values.Sum() == 0)
			{
				StartRound(table);
				return;
			}
			table.deck = Deck();
			table.hand = Draw(table) + Draw(table);
			table.dealer = Draw(table) + Draw(table);
			bool blackjack = BlackjackScores(table.hand).Last() == 21;
			table.Send(new JsonObject
			{
				["msg"] = "start", ["rId"] = table.gameId, ["state"] = 2, ["actNum"] = blackjack ? 0 : 1, ["ts"] = BET_SECONDS, ["actions"] = new JsonArray(1, 2, 4, 5),
				["bets"] = new JsonObject { ["1"] = table.bets["bet"] },
				["hands"] = new JsonObject { ["1"] = table.hand, ["-1"] = table.dealer.Substring(0, 2) + "n0" },
				["scores"] = new JsonObject { ["1"] = new JsonArray(BlackjackScores(table.hand).Select(score => (JsonNode)score).ToArray()), ["-1"] = new JsonArray(BlackjackScores(table.dealer.Substring(0, 2)).Select(score => (JsonNode)score).ToArray()) },
			});
			if (blackjack)
			{
				table.After(4, () => BlackjackResult(table));
				return;
			}
			TimeTurn(table, BET_SECONDS, "stand");
		}

		// A turn of the seconds: where the player plays no move in them, the server plays the idle
		// player's plainest move (blackjack's stand, poker's fold, daifugo's pass), as if it was sent
		private void TimeTurn(Table table, float seconds, string move, JsonObject values = null)
		{
			int turn = ++table.turns;
			table.After(seconds, () =>
			{
				if (table.turns == turn)
				{
					JsonObject message = values ?? new JsonObject();
					message["send"] = move;
					Console.WriteLine("[server] turn timed out, played " + message.ToJsonString());
					_ = PlayCasinoTable(table, message) || PlayGameRoom(table, message);
				}
			}, false);
		}

		// The dealer draws to 17; a win pays 2 times the bet, a blackjack 2.5, a draw gives it
		// back, a surrender half of it
		private void BlackjackResult(Table table)
		{
			int player = table.hand == "" ? 0 : BlackjackScores(table.hand).Last();
			while (player <= 21 && player > 0 && BlackjackScores(table.dealer).Last() < 17)
			{
				table.dealer += Draw(table);
			}
			int dealer = BlackjackScores(table.dealer).Last();
			long bet = table.bets["bet"];
			int result = player == 0 ? 6 : player > 21 ? 2 : player == 21 && table.hand.Length == 4 && !(dealer == 21 && table.dealer.Length == 4) ? 5
				: dealer > 21 || player > dealer ? 3 : player == dealer ? 4 : 1;
			long win = result == 6 ? bet / 2 : result == 5 ? bet * 5 / 2 : result == 3 ? bet * 2 : result == 4 ? bet : 0;
			JsonObject answer = new JsonObject { ["msg"] = "result", ["rId"] = table.gameId, ["state"] = 4, ["dealerTrumps"] = table.dealer, ["dealerScore"] = dealer };
			win += SkillBack(table, bet, win, answer);
			JsonObject my = table.user["data"]["my"].AsObject();
			my["chip"] = Num(my["chip"]) - bet + win;
			Record(table.user["data"].AsObject(), table.gameId, 7, bet, win, 0, result == 5 ? "blackjack" : null);
			answer["results"] = new JsonObject { ["1"] = new JsonObject { ["result"] = result, ["winChip"] = win } };
			answer["userChips"] = new JsonObject { [my["id"].ToString()] = Num(my["chip"]) };
			table.Send(answer);
			table.bets.Clear();
			table.After(RESULT_SECONDS, () => StartRound(table));
		}

		// The scores of a blackjack hand, an ace counted as 11 too where that stays under 22
		private static List<int> BlackjackScores(string cards)
		{
			int score = 0;
			bool ace = false;
			for (int i = 0; i < cards.Length; i += 2)
			{
				int rank = Convert.ToInt32(cards.Substring(i + 1, 1), 16);
				score += Math.Min(rank, 10);
				ace |= rank == 1;
			}
			return ace && score + 10 <= 21 ? new List<int> { score, score + 10 } : new List<int> { score };
		}

		// A shuffled deck: a suit letter and the rank in hex a card
		private List<string> Deck()
		{
			return "shdc".SelectMany(suit => Enumerable.Range(1, 13).Select(rank => suit + rank.ToString("X"))).OrderBy(card => m_random.Next()).ToList();
		}

		private static string Draw(Table table)
		{
			string card = table.deck[0];
			table.deck.RemoveAt(0);
			return card;
		}

		// Draw poker (2) and Texas hold'em (8): the user (1) against Rosa (2), who calls every bet
		// and changes no card; each antes the minimum bet, the best hand takes the pot
		private const long POKER_MIN_BET = 10;
		private const long POKER_MAX_CHIP = 200;
		private const long POKER_OTHER_CHIP = 1000;

		private bool PlayPoker(Table table, JsonObject message)
		{
			JsonObject my = table.user["data"]["my"].AsObject();
			switch ((string)message["send"])
			{
				// A room joined anew: no chips at the table yet; the rival is Rosa, or for Rosa herself the
				// stand-in's dealer, as at the board games
				case "in":
					JsonObject rosa = Num(my["id"]) != 1 ? FindUser("1")["data"]["my"].AsObject() : new JsonObject { ["name"] = "Dealer", ["id"] = 0 };
					table.stack = 0;
					table.otherStack = POKER_OTHER_CHIP;
					long avatarId = Num(table.user["data"]["avatars"][0]["id"]);
					table.Send(new JsonObject
					{
						["msg"] = "in", ["gameId"] = table.gameId, ["rId"] = table.gameId, ["myNum"] = 1, ["state"] = 0, ["ts"] = BET_SECONDS, ["minBet"] = POKER_MIN_BET, ["maxChip"] = POKER_MAX_CHIP,
						["players"] = new JsonArray(
							new JsonObject { ["num"] = 1, ["nm"] = (string)my["name"], ["c"] = Num(my["chip"]), ["uid"] = Num(my["id"]), ["aId"] = Num(my["avatarId"]) != 0 ? Num(my["avatarId"]) : avatarId },
							new JsonObject { ["num"] = 2, ["nm"] = (string)rosa["name"], ["c"] = POKER_OTHER_CHIP, ["uid"] = Num(rosa["id"]), ["aId"] = avatarId }),
					});
					break;
				case "enter":
					table.stack = Math.Min(table.stack + long.Parse((string)message["addChip"]), Num(my["chip"]));
					table.After(1, () => PokerDeal(table));
					break;
				case "bet":
					if (!table.betting)
					{
						break;
					}
					table.betting = false;
					table.turns++;
					int act = (int)Num(message["act"]);
					if (act == 4)
					{
						PokerResult(table, true);
						break;
					}
					long best = table.bets.Values.Max();
					long bet = act == 3 || act == 5 ? Math.Min(Num(message["bet"]), table.stack + table.bets["1"]) : Math.Min(best, table.stack + table.bets["1"]);
					table.stack -= bet - table.bets["1"];
					table.bets["1"] = bet;
					table.Send(new JsonObject { ["msg"] = "bet", ["rId"] = table.gameId, ["num"] = 1, ["act"] = act, ["bet"] = bet, ["pokerChips"] = PokerChips(table) });
					int otherAct = table.bets["2"] < bet ? 2 : 1;
					table.otherStack -= Math.Max(bet, table.bets["2"]) - table.bets["2"];
					table.bets["2"] = Math.Max(bet, table.bets["2"]);
					table.Send(new JsonObject { ["msg"] = "bet", ["rId"] = table.gameId, ["num"] = 2, ["act"] = otherAct, ["bet"] = table.bets["2"], ["pokerChips"] = PokerChips(table) });
					table.After(1, () => PokerNextPhase(table));
					break;
				// Draw poker: the cards asked for changed from the deck
				case "change":
					if (table.phase != 1 || table.betting || TableGame(table.gameId) != 2)
					{
						break;
					}
					table.turns++;
					foreach (string index in ((string)message["changeCards"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
					{
						table.hand = table.hand.Remove(int.Parse(index) * 2, 2).Insert(int.Parse(index) * 2, Draw(table));
					}
					table.Send(new JsonObject { ["msg"] = "change", ["rId"] = table.gameId, ["num"] = 1, ["trumps"] = table.hand });
					table.Send(new JsonObject { ["msg"] = "change", ["rId"] = table.gameId, ["num"] = 2 });
					PokerTurn(table);
					break;
				// Leaving mid-hand loses the ante and the bets placed in it; the hand ends with the room
				case "out":
					my["chip"] = Num(my["chip"]) - table.bets.GetValueOrDefault("1");
					if (table.bets.GetValueOrDefault("1") > 0)
					{
						Record(table.user["data"].AsObject(), table.gameId, TableGame(table.gameId), table.bets["1"], 0);
					}
					table.bets.Clear();
					table.Close();
					break;
				default:
					return false;
			}
			return true;
		}

		// A hand: the antes in, five cards each (two at hold'em), the user's turn
		private void PokerDeal(Table table)
		{
			if (table.stack < POKER_MIN_BET)
			{
				return;
			}
			table.deck = Deck();
			int cards = TableGame(table.gameId) == 2 ? 5 : 2;
			table.hand = string.Concat(Enumerable.Range(0, cards).Select(_ => Draw(table)));
			table.dealer = string.Concat(Enumerable.Range(0, cards).Select(_ => Draw(table)));
			table.cards = "";
			table.phase = 0;
			table.bets.Clear();
			table.bets["1"] = POKER_MIN_BET;
			table.bets["2"] = POKER_MIN_BET;
			table.stack -= POKER_MIN_BET;
			table.otherStack -= POKER_MIN_BET;
			table.Send(new JsonObject
			{
				["msg"] = "start", ["rId"] = table.gameId, ["state"] = 2, ["ts"] = BET_SECONDS, ["trumps"] = table.hand,
				["bets"] = new JsonObject { ["1"] = POKER_MIN_BET, ["2"] = POKER_MIN_BET }, ["pokerChips"] = PokerChips(table),
			});
			PokerTurn(table);
		}

		private void PokerTurn(Table table)
		{
			table.betting = true;
			table.Send(new JsonObject { ["msg"] = "next", ["rId"] = table.gameId, ["num"] = 1, ["ts"] = BET_SECONDS });
			TimeTurn(table, BET_SECONDS, "bet", new JsonObject { ["act"] = 4 });
		}

		// After a round of bets: draw poker's draw, then the showdown; hold'em's flop, turn and
		// river, each with a round of bets, then the showdown
		private void PokerNextPhase(Table table)
		{
			table.phase++;
			bool draw = TableGame(table.gameId) == 2;
			if (table.phase > (draw ? 1 : 3))
			{
				PokerResult(table, false);
			}
			else if (draw)
			{
				table.Send(new JsonObject { ["msg"] = "draw", ["rId"] = table.gameId, ["ts"] = BET_SECONDS });
				// (a draw left to its time changes no card)
				TimeTurn(table, BET_SECONDS, "change");
			}
			else
			{
				table.cards += string.Concat(Enumerable.Range(0, table.phase == 1 ? 3 : 1).Select(_ => Draw(table)));
				table.Send(new JsonObject { ["msg"] = "board", ["rId"] = table.gameId, ["trumps"] = table.cards });
				PokerTurn(table);
			}
		}

		// The pot to the best hand (halves on a tie), or to Rosa where the user folds; the chips kept
		private void PokerResult(Table table, bool fold)
		{
			JsonObject my = table.user["data"]["my"].AsObject();
			string mine = fold ? "" : BestHand(table.hand + table.cards);
			string other = fold ? "" : BestHand(table.dealer + table.cards);
			long pot = table.bets.Values.Sum();
			int compare = fold ? -1 : PokerScore(mine).CompareTo(PokerScore(other));
			long won = compare > 0 ? pot : compare == 0 ? pot / 2 : 0;
			JsonArray wins = new JsonArray();
			if (won > 0)
			{
				wins.Add(new JsonObject { ["num"] = 1, ["chip"] = won });
			}
			if (won < pot)
			{
				wins.Add(new JsonObject { ["num"] = 2, ["chip"] = pot - won });
			}
			table.stack += won;
			table.otherStack += pot - won;
			my["chip"] = Num(my["chip"]) - table.bets["1"] + won;
			Record(table.user["data"].AsObject(), table.gameId, TableGame(table.gameId), table.bets["1"], won, fold ? 0 : PokerHand(mine));
			table.Send(new JsonObject
			{
				["msg"] = "result", ["rId"] = table.gameId, ["state"] = 3, ["wins"] = wins, ["backChips"] = new JsonArray(),
				["bets"] = new JsonObject { ["1"] = table.bets["1"], ["2"] = table.bets["2"] },
				["hands"] = fold ? new JsonObject() : new JsonObject { ["1"] = table.hand, ["2"] = table.dealer },
				["handIds"] = fold ? new JsonObject() : new JsonObject { ["1"] = PokerHand(mine), ["2"] = PokerHand(other) },
				["pokerChips"] = PokerChips(table), ["userChips"] = new JsonObject { [my["id"].ToString()] = Num(my["chip"]) },
			});
			table.bets.Clear();
			table.After(RESULT_SECONDS, () => PokerDeal(table));
		}

		private static JsonObject PokerChips(Table table)
		{
			return new JsonObject { ["1"] = table.stack, ["2"] = table.otherStack };
		}

		// The best five cards of a hand and the cards on the table
		private static string BestHand(string cards)
		{
			List<string> all = Enumerable.Range(0, cards.Length / 2).Select(i => cards.Substring(i * 2, 2)).ToList();
			IEnumerable<string> fives = all.Count == 5 ? new[] { cards }
				: from i in Enumerable.Range(0, all.Count) from j in Enumerable.Range(i + 1, all.Count - i - 1) select string.Concat(all.Where((card, k) => k != i && k != j));
			return fives.OrderByDescending(PokerScore).First();
		}

		// A five-card hand's strength: its kind, then its ranks by how many of each and how high
		// (an ace high, but low in a straight from it to five)
		private static long PokerScore(string five)
		{
			int hand = PokerHand(five);
			List<int> ranks = Enumerable.Range(0, 5).Select(i => Convert.ToInt32(five.Substring(i * 2 + 1, 1), 16)).Select(rank => rank == 1 ? 14 : rank).ToList();
			if ((hand == 3 || hand == 7) && ranks.Contains(14) && ranks.Contains(2))
			{
				ranks = ranks.Select(rank => rank == 14 ? 1 : rank).ToList();
			}
			return ranks.GroupBy(rank => rank).OrderByDescending(group => group.Count()).ThenByDescending(group => group.Key).SelectMany(group => group)
				.Aggregate((long)(hand == 0 ? 0 : 11 - hand), (score, rank) => score * 15 + rank);
		}

		// The user's casino records, as the status's casino tab reads them (UserCasinoStatus): each game's
		// plays, wins, losses and draws (by what a play paid against its bet), chips bet and won, the most
		// won in a play, the best poker hand (the lowest hand id) and the game's own counts, today's and in total; a play
		// won so (paid more than its bet) counts its chips won for the user's quests on that game (CasinoQuestServer.cs),
		// and a point to the user's grand prix points in its game (each game of the menu is in the grand prix)
		private static readonly string[] STATUS_GAMES = { null, "roulette", "poker", "slot", "baccarat", "reversi", "putter", "blackjack", "texas", "fivereel", "daifugo", "sicbo" };

		private void Record(JsonObject userData, int gameId, int game, long bet, long win, int hand = 0, string count = null)
		{
			// The user's last play, reported to a game that was left in it (onlinegameapp/gameresult)
			userData["lastPlay"] = new JsonObject { ["gameId"] = gameId, ["bet"] = bet, ["win"] = win, ["penalty"] = 0 };
			JsonObject records = CasinoStatus(userData);
			string outcome = win > bet ? "win" : win == bet ? "draw" : "lose";
			foreach (string period in new[] { "daily", "total" })
			{
				JsonObject record = records[STATUS_GAMES[game]][period].AsObject();
				record["play"] = Num(record["play"]) + 1;
				record[outcome] = Num(record[outcome]) + 1;
				record["totalBet"] = Num(record["totalBet"]) + bet;
				record["totalWin"] = Num(record["totalWin"]) + win;
				record["maxWin"] = Math.Max(Num(record["maxWin"]), win);
				if (hand > 0 && (Num(record["yaku"]) == 0 || hand < Num(record["yaku"])))
				{
					record["yaku"] = hand;
				}
				if (count != null)
				{
					record[count] = Num(record[count]) + 1;
				}
				if (game == 3)
				{
					record["slot" + gameId] = Num(record["slot" + gameId]) + 1;
				}
			}
			CountCasinoQuests(userData, game, outcome == "win" ? win : 0);
			if (outcome == "win" && MenuGame(gameId) != null)
			{
				JsonObject points = userData["winPoints"] as JsonObject ?? new JsonObject();
				userData["winPoints"] = points;
				points[gameId.ToString()] = Num(points[gameId.ToString()]) + 1;
			}
		}

		// The floor's play summary (casinoPlaySummary), from the records in total: the chips bet and won in all
		// games, each game's plays under its name and each slot's under its game id (slot301, slot302)
		private static JsonObject PlaySummary(JsonObject userData)
		{
			JsonObject summary = new JsonObject { ["totalBetChip"] = 0L, ["totalWinChip"] = 0L };
			foreach (KeyValuePair<string, JsonNode> game in CasinoStatus(userData))
			{
				summary["totalBetChip"] = Num(summary["totalBetChip"]) + Num(game.Value["total"]["totalBet"]);
				summary["totalWinChip"] = Num(summary["totalWinChip"]) + Num(game.Value["total"]["totalWin"]);
				summary[game.Key] = Num(game.Value["total"]["play"]);
			}
			foreach (KeyValuePair<string, JsonNode> slot in userData["casinoStatus"]["slot"]["total"].AsObject().Where(x => x.Key.StartsWith("slot")).ToList())
			{
				summary[slot.Key] = Num(slot.Value);
			}
			return summary;
		}

		// Each game's records, kept in the user's data; today's start anew on a new day (UTC)
		private static JsonObject CasinoStatus(JsonObject userData)
		{
			if (userData["casinoStatus"] == null)
			{
				userData["casinoStatus"] = new JsonObject();
			}
			JsonObject records = userData["casinoStatus"].AsObject();
			string today = DateTime.UtcNow.ToString("yyyy-MM-dd");
			foreach (string game in STATUS_GAMES.Skip(1))
			{
				if ((string)records[game]?["day"] != today)
				{
					records[game] = new JsonObject { ["day"] = today, ["daily"] = new JsonObject(), ["total"] = records[game]?["total"]?.DeepClone() ?? new JsonObject() };
				}
			}
			return records;
		}

		// A five-card hand as OnlinePokerController.Hand: 2 royal straight flush ... 10 one pair, 0 none
		private static int PokerHand(string trumps)
		{
			List<int> ranks = Enumerable.Range(0, 5).Select(i => Convert.ToInt32(trumps.Substring(i * 2 + 1, 1), 16)).OrderBy(rank => rank).ToList();
			bool flush = Enumerable.Range(0, 5).Select(i => trumps[i * 2]).Distinct().Count() == 1;
			bool royal = ranks.SequenceEqual(new[] { 1, 10, 11, 12, 13 });
			bool straight = royal || (ranks.Distinct().Count() == 5 && ranks[4] - ranks[0] == 4);
			List<int> counts = ranks.GroupBy(rank => rank).Select(group => group.Count()).OrderByDescending(count => count).ToList();
			return straight && flush ? (royal ? 2 : 3) : counts[0] == 4 ? 4 : counts[0] == 3 && counts[1] == 2 ? 5 : flush ? 6 : straight ? 7
				: counts[0] == 3 ? 8 : counts[0] == 2 && counts[1] == 2 ? 9 : counts[0] == 2 ? 10 : 0;
		}
	}
}

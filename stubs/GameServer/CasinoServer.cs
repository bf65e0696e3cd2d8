// Stand-in for the game's server: the casino floor's requests: the game list, rewards, shops and exchanges, rankings, friends and the rest of the floor.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace CasinoServer
{
	public partial class GameServer
	{
		/// <summary>
		/// The answer to a casino floor request, or null where the path is not one of them.
		/// </summary>
		private JsonObject AnswerCasino(string path, JsonObject data, JsonObject userData, JsonObject my)
		{
			if (userData == null)
			{
				return null;
			}
			switch (path)
			{
				case "/ajax/casinoreward/getunlocked":
					// The user's rewards; one newly unlocked is told once
					JsonObject unlocked = new JsonObject
					{
						["casinoRewards"] = UserList(userData, "casinoRewards").DeepClone(),
						["casinoPlaySummary"] = PlaySummary(userData),
						// The token exchange's restore: the planes and ferries won as limited rewards may be handed back (RestoreViewListItem.ItemType 8)
						["restore"] = new JsonObject { ["isUse"] = true, ["types"] = "8" },
						// The ticker's notices of the server; the device shows each once
						["gameTextInfoes"] = m_state["master"]["gameTextInfoes"].DeepClone(),
					};
					foreach (JsonNode reward in UserList(userData, "casinoRewards"))
					{
						reward["new"] = false;
					}
					return unlocked;

				case "/ajax/casinoreward/getinfo":
				case "/ajax/casinoreward/create":
					// A reward's exchange: each costs the reward's reqChip; the chips are taken and the count kept
					JsonNode exchangeReward = null;
					foreach (JsonNode userReward in UserList(userData, "casinoRewards"))
					{
						exchangeReward = userReward["id"].ToString() == (string)data["casinoRewardId"] ? userReward : exchangeReward;
					}
					long exchanged = Num(exchangeReward["exchangeCount"]);
					if (path == "/ajax/casinoreward/getinfo")
					{
						JsonArray reqChips = new JsonArray();
						for (long index = 0; index < exchanged + 50; index++)
						{
							reqChips.Add(Num(exchangeReward["reqChip"]));
						}
						return new JsonObject { ["info"] = new JsonObject { ["exchangeCount"] = exchanged, ["havingCount"] = exchanged, ["maxIndex"] = 0, ["reqChips"] = reqChips } };
					}
					long count = long.Parse((string)data["count"]);
					long chips = count * Num(exchangeReward["reqChip"]);
					if (count <= 0 || chips > Num(my["chip"]))
					{
						return new JsonObject { ["error"] = "short chip" };
					}
					my["chip"] = Num(my["chip"]) - chips;
					exchangeReward["exchangeCount"] = exchanged + count;
					JsonObject exchangeAnswer = new JsonObject { ["my"] = Copy(my) };
					if (Num(exchangeReward["type"]) == 8)
					{
						// A plane or ferry won: the user's, waiting at level 0 to be set up, and offered meanwhile
						JsonObject wonPlaneFerry = Find(UserList(userData, "planeFerries"), "id", exchangeReward["itemId"]);
						wonPlaneFerry["avail"] = 1;
						JsonObject won = new JsonObject { ["id"] = NextId(), ["pfId"] = Num(exchangeReward["itemId"]), ["lv"] = 0, ["mId"] = Num(wonPlaneFerry["mId"]) };
						UserList(userData, "userPlaneFerries").Add(won);
						exchangeAnswer["userPlaneFerries"] = new JsonArray(Copy(won));
					}
					return exchangeAnswer;

				case "/ajax/ranking/mydivision":
				case "/ajax/ranking/leaguelist":
					// The user's division: the users of the user's league rank, by the chips they hold
					List<JsonObject> division = new List<JsonObject>();
					foreach (KeyValuePair<string, JsonNode> other in m_state["users"].AsObject())
					{
						if ((string)other.Value["data"]["my"]["rank1"] == (string)my["rank1"])
						{
							division.Add(other.Value["data"]["my"].AsObject());
						}
					}
					division.Sort((a, b) => Num(b["chip"]).CompareTo(Num(a["chip"])));
					if (path == "/ajax/ranking/mydivision")
					{
						return new JsonObject { ["my"] = Copy(my), ["rNum"] = division.FindIndex(other => Num(other["id"]) == Num(my["id"])) + 1 };
					}
					JsonArray rankData = new JsonArray();
					foreach (JsonObject other in division)
					{
						rankData.Add(new JsonObject { ["userId"] = Num(other["id"]), ["ranking"] = rankData.Count + 1, ["userName"] = (string)other["name"], ["winChip"] = Num(other["chip"]), ["userRank1"] = (string)other["rank1"], ["userRank2"] = (string)other["rank2"] });
					}
					return new JsonObject { ["userInfo"] = new JsonObject { ["border"] = new JsonObject { ["upper"] = 1, ["lower"] = division.Count, ["total"] = division.Count }, ["myData"] = new JsonObject { ["rank"] = (string)my["rank1"] }, ["rankData"] = rankData } };

				case "/ajax/winranking/getstate":
					// The grand prix: each game of the menu with the user's points in it (a point a round won there, TableServer.cs's Record)
					// and the user's place in its ranking (0, none, without points)
					JsonArray gameStates = new JsonArray();
					foreach (JsonNode game in m_state["master"]["onlineGames"]["menu"].AsArray())
					{
						long points = Num(userData["winPoints"]?[game["id"].ToString()]);
						gameStates.Add(new JsonObject { ["gameId"] = Num(game["id"]), ["rank"] = GpRanking(game["id"].ToString()).IndexOf(userData) + 1, ["lastPoint"] = points, ["totalPoint"] = points });
					}
					return new JsonObject { ["gameStates"] = gameStates, ["nextReward"] = new JsonObject { ["needPoint"] = 0, ["rewards"] = new JsonArray() }, ["skits"] = new JsonArray() };

				case "/ajax/winranking/gettop10rankersplus":
				case "/ajax/winranking/getpanelstate":
				case "/ajax/winranking/gettop30rankers":
					// A game's grand prix ranking (the floor's top ten, a table's panel and top 30): the users by their points in it;
					// the panel shows the user's own row too, placed nowhere (0) while the user has no points
					List<JsonObject> gpUsers = GpRanking((string)data["gameId"]);
					JsonArray gpRankers = new JsonArray();
					foreach (JsonObject other in path == "/ajax/winranking/getpanelstate" && !gpUsers.Contains(userData) ? gpUsers.Append(userData) : gpUsers)
					{
						gpRankers.Add(new JsonObject { ["userId"] = Num(other["my"]["id"]), ["userRank"] = gpUsers.IndexOf(other) + 1, ["userName"] = (string)other["my"]["name"], ["userPoint"] = Num(other["winPoints"]?[(string)data["gameId"]]), ["rank1"] = (string)other["my"]["rank1"], ["avatarId"] = Num(other["my"]["avatarId"]) });
					}
					return path == "/ajax/winranking/gettop10rankersplus"
						? new JsonObject { ["userInfo"] = new JsonObject { ["rankData"] = gpRankers, ["interval"] = 3600 } }
						: new JsonObject { ["userInfo"] = gpRankers };

				case "/ajax/schedule/list":
					// The master's daily events: those on now, and the others at their next time
					JsonArray now = new JsonArray();
					JsonArray next = new JsonArray();
					foreach (JsonNode schedule in m_state["master"]["eventSchedules"].AsArray())
					{
						DateTime start = DateTime.Today.AddHours(double.Parse(schedule["hour"].ToString(), System.Globalization.CultureInfo.InvariantCulture));
						DateTime end = start.AddHours(Num(schedule["hours"]));
						start = end <= DateTime.Now ? start.AddDays(1) : start;
						JsonObject entry = schedule.DeepClone().AsObject();
						entry["starttime"] = start.ToString("yyyy-MM-dd HH:mm:ss");
						entry["endtime"] = start.AddHours(Num(schedule["hours"])).ToString("yyyy-MM-dd HH:mm:ss");
						(start <= DateTime.Now ? now : next).Add(entry);
					}
					return new JsonObject { ["now"] = now, ["next"] = next };

				case "/ajax/onlinegameapp/getbundleinfo":
					// A game's bundles, and its live ranking of the schedule's event for it that is on, else its next (the
					// table starts the ranking when that one starts, while the user is seated)
					JsonObject bundleInfo = Copy(m_state["answers"][path]);
					JsonObject schedules = AnswerCasino("/ajax/schedule/list", data, userData, my);
					foreach (JsonNode live in schedules["next"].AsArray().Concat(schedules["now"].AsArray()))
					{
						if (live["gameId"].ToString() == (string)data["gameId"])
						{
							bundleInfo["liveRanking"] = new JsonObject { ["gameId"] = Num(live["gameId"]), ["sTime"] = new DateTimeOffset(DateTime.Parse((string)live["starttime"])).ToUnixTimeSeconds(), ["eTime"] = new DateTimeOffset(DateTime.Parse((string)live["endtime"])).ToUnixTimeSeconds(), ["level"] = Num(live["level"]) };
						}
					}
					JoinEvent(userData, schedules["now"].AsArray(), (string)data["gameId"]);
					return bundleInfo;

				case "/ajax/ranking/live":
				case "/ajax/ranking/live30":
					// The live ranking of a game: the users by the chips they hold, each with the chips its place pays (the master's liveRankingPays)
					List<JsonObject> ranked = new List<JsonObject>();
					foreach (KeyValuePair<string, JsonNode> other in m_state["users"].AsObject())
					{
						ranked.Add(other.Value["data"]["my"].AsObject());
					}
					ranked.Sort((a, b) => Num(b["chip"]).CompareTo(Num(a["chip"])));
					JsonArray players = new JsonArray();
					foreach (JsonObject player in ranked)
					{
						players.Add(new JsonObject { ["userId"] = Num(player["id"]), ["userRank"] = players.Count + 1, ["userName"] = (string)player["name"], ["userWinChip"] = Num(player["chip"]), ["rank1"] = (string)player["rank1"], ["avatarId"] = Num(player["avatarId"]), ["userPayChip"] = Num(m_state["master"]["liveRankingPays"][Math.Min(players.Count, m_state["master"]["liveRankingPays"].AsArray().Count - 1)]) });
					}
					// The prize chips the event pays out over its ranking (the master's eventPayChips)
					return new JsonObject { ["userInfo"] = players, ["totalPayChips"] = Num(m_state["master"]["eventPayChips"]) };

				case "/ajax/user/addchip":
					// The cashier: money for chips at the rate asked, within the money held and the user's exchange limit (exChip)
					long addChip = long.Parse((string)data["addChip"]);
					long cost = addChip * long.Parse((string)data["rate"]);
					if (addChip <= 0 || cost > Num(my["money"]) || Num(my["chip"]) + addChip > Num(my["exChip"]))
					{
						return new JsonObject { ["error"] = "exchange refused" };
					}
					my["money"] = Num(my["money"]) - cost;
					my["chip"] = Num(my["chip"]) + addChip;
					return new JsonObject { ["my"] = Copy(my) };

				case "/ajax/casinochipextension/list":
				case "/ajax/casinochipextension/create":
					// The master's chip extensions, each with the times the user bought it; one bought (within its
					// limit and the gold held) takes its cost in gold and raises the user's exchange limit by its qty
					JsonObject extensions = Copy(m_state["answers"]["/ajax/casinochipextension/list"]);
					JsonObject bought = userData["chipExtensions"] as JsonObject ?? new JsonObject();
					userData["chipExtensions"] = bought;
					JsonNode extension = null;
					foreach (JsonNode item in extensions["chipExtensionList"].AsArray())
					{
						item["purchase"] = Num(bought[item["id"].ToString()]);
						extension = item["id"].ToString() == (string)data["extensionId"] ? item : extension;
					}
					if (path == "/ajax/casinochipextension/list")
					{
						return extensions;
					}
					if (extension == null || Num(extension["cost"]) > Num(userData["gold"]) || Num(extension["purchase"]) >= Num(extension["limit"]))
					{
						return new JsonObject { ["error"] = "extension refused" };
					}
					userData["gold"] = Num(userData["gold"]) - Num(extension["cost"]);
					my["exChip"] = Num(my["exChip"]) + Num(extension["qty"]);
					bought[extension["id"].ToString()] = Num(extension["purchase"]) + 1;
					extensions["my"] = Copy(my);
					extensions["gold"] = Num(userData["gold"]);
					return extensions;
			}
			return null;
		}

		/// <summary>
		/// A friend room, asked on the floor's socket: "create" opens a room of the game asked, with a code of its own, and "join"
		/// names a room by its code; either is answered "create", with the room's game, id and code, which takes the client into
		/// it. A code no room has is refused; false where the message is neither.
		/// </summary>
		private bool PlayFriendRoom(Table table, JsonObject message)
		{
			string send = (string)message["send"];
			if (send != "create" && send != "join")
			{
				return false;
			}
			JsonObject rooms = m_state["friendRooms"] as JsonObject ?? new JsonObject();
			m_state["friendRooms"] = rooms;
			string code = message["code"]?.ToString();
			while (send == "create" && (code == null || rooms[code] != null))
			{
				code = m_random.Next(100000, 1000000).ToString();
			}
			if (send == "create")
			{
				rooms[code] = new JsonObject { ["gameId"] = Num(message["gameId"]), ["roomId"] = NextId() };
			}
			JsonNode room = code != null ? rooms[code] : null;
			table.Send(room == null
				? new JsonObject { ["msg"] = "error", ["text"] = "No friend room has the code " + code }
				: new JsonObject { ["msg"] = "create", ["gameId"] = Num(room["gameId"]), ["roomId"] = Num(room["roomId"]), ["code"] = code });
			return true;
		}

		/// <summary>
		/// A game's grand prix ranking: the users holding points in it, by their points (a user without points holds no place).
		/// </summary>
		private List<JsonObject> GpRanking(string gameId)
		{
			return m_state["users"].AsObject().Select(other => other.Value["data"].AsObject()).Where(user => Num(user["winPoints"]?[gameId]) > 0)
				.OrderByDescending(user => Num(user["winPoints"][gameId])).ToList();
		}

		/// <summary>
		/// The master's menu game of the id, or null.
		/// </summary>
		private JsonObject MenuGame(int gameId)
		{
			return Find(m_state["master"]["onlineGames"]["menu"].AsArray(), "id", gameId);
		}

		/// <summary>
		/// The game a table plays: its menu game's type (the VIP roulette, 1201, is a roulette), else the hundreds of its id.
		/// </summary>
		private int TableGame(int gameId)
		{
			JsonObject menuGame = MenuGame(gameId);
			return menuGame != null ? (int)Num(menuGame["type"]) : gameId / 100;
		}
	}
}

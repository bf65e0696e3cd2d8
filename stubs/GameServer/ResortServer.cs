// Stand-in for the game's server: the resort's requests that change the user's state.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace CasinoServer
{
	public partial class GameServer
	{
		// The lists of the user's kinds of items on the map, and the key of the id of each kind (the order of listused's itemType)
		private static readonly string[] USED = { "userBuildings:bId", "userDecorations:dId", "userBuses:bId", "userPlaneFerries:pfId" };

		/// <summary>
		/// The answer to a resort request, or null where the path is not one of them. Each answer
		/// carries the user and the resort stats, and what the request changed in the lists the
		/// client merges.
		/// </summary>
		private JsonObject AnswerResort(string path, JsonObject data, JsonObject userData, JsonObject my)
		{
			if (userData == null)
			{
				return null;
			}
			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			JsonObject res = new JsonObject();
			JsonObject item;
			// The ids of each kind on the map are kept as used before a request can take one off it
			foreach (string[] used in USED.Select(kind => kind.Split(':')))
			{
				JsonArray kept = UserList(userData, used[0] + "Used");
				foreach (long id in UserList(userData, used[0]).Select(usedItem => Num(usedItem[used[1]])).Distinct().Where(id => !kept.Any(keptId => Num(keptId) == id)).ToList())
				{
					kept.Add(id);
				}
			}
			switch (path)
			{
				case "/ajax/user/addbonusmoney":
					// The coins the guests brought while the user was away (the game's simulator counts them), added
					item = my;
					my["money"] = Num(my["money"]) + Num(data["addMoney"]);
					res["addMoney"] = Num(data["addMoney"]);
					break;

				case "/ajax/building/move":
					item = Find(UserList(userData, "userBuildings"), "id", data["ubId"]);
					if (item != null)
					{
						MoveGuests(userData, item["pos"], data["pos"]);
						item["pos"] = Num(data["pos"]);
						res["userBuilding"] = Copy(item);
					}
					break;

				case "/ajax/building/sell":
					item = Take(UserList(userData, "userBuildings"), "id", data["userBuildingId"]);
					if (item != null)
					{
						MoveGuests(userData, item["pos"], null);
					}
					break;

				case "/ajax/building/house":
					// Stored: off the map, kept with its level and its picture (image <id><level>), to be built again in its time
					item = Take(UserList(userData, "userBuildings"), "id", data["userBuildingId"]);
					if (item != null)
					{
						MoveGuests(userData, item["pos"], null);
						JsonObject master = Find(m_state["master"]["buildings"].AsArray(), "id", item["bId"]);
						JsonObject stored = new JsonObject
						{
							["ubId"] = Num(item["id"]), ["bId"] = Num(item["bId"]), ["lv"] = Num(item["lv"]), ["img"] = Num(item["bId"]) * 100 + Num(item["lv"]),
							["params"] = (item["params"] ?? master["lvParams"]).DeepClone(), ["rbTs"] = Num(master["time"]), ["r"] = Num(master["rare"]),
						};
						UserList(userData, "userBuildingStorages").Add(stored);
						res["userBuildingStorages"] = new JsonArray(Copy(stored));
					}
					break;

				case "/ajax/building/rebuild":
					// Put back from storage on a free place: built again (state 3) in the stored entry's time
					item = Find(UserList(userData, "userBuildings"), "pos", data["pos"]) != null ? null : Take(UserList(userData, "userBuildingStorages"), "ubId", data["ubId"]);
					if (item != null)
					{
						JsonObject rebuilt = new JsonObject
						{
							["id"] = Num(item["ubId"]), ["bId"] = Num(item["bId"]), ["lv"] = Num(item["lv"]), ["img"] = Num(item["img"]), ["pos"] = Num(data["pos"]),
							["state"] = 3, ["compAt"] = now + Num(item["rbTs"]), ["reTime"] = Num(item["rbTs"]), ["params"] = item["params"].DeepClone(),
						};
						UserList(userData, "userBuildings").Add(rebuilt);
						res["userBuilding"] = Copy(rebuilt);
						res["delUserBuildingStorageIds"] = new JsonArray(Num(item["ubId"]));
					}
					break;

				case "/ajax/building/change":
				case "/ajax/decoration/change":
					// Two of the user's buildings (or decorations) trade places; the decoration from beforePos takes the direction sent
					string kind = path == "/ajax/building/change" ? "Building" : "Decoration";
					JsonArray owned = UserList(userData, "user" + kind + "s");
					JsonObject before = Find(owned, "pos", data["beforePos"]);
					item = before == null ? null : Find(owned, "pos", data["afterPos"]);
					if (item != null)
					{
						before["pos"] = Num(data["afterPos"]);
						item["pos"] = Num(data["beforePos"]);
						if (kind == "Decoration")
						{
							before["dir"] = Num(data["dir"]);
						}
						else
						{
							// The guests counted at each place go with their building (through the unused place 0)
							MoveGuests(userData, data["beforePos"], JsonValue.Create(0));
							MoveGuests(userData, data["afterPos"], data["beforePos"]);
							MoveGuests(userData, JsonValue.Create(0), data["afterPos"]);
						}
						res["beforeUser" + kind] = Copy(before);
						res["afterUser" + kind] = Copy(item);
					}
					break;

				case "/ajax/building/upgrade":
					item = Find(UserList(userData, "userBuildings"), "id", data["ubId"]);
					if (item != null)
					{
						item["state"] = 2;
						item["compAt"] = now + Num(item["upTime"]);
						my["money"] = Num(my["money"]) - Num(item["upCost"]);
						res["userBuilding"] = Copy(item);
					}
					break;

				case "/ajax/building/open":
				case "/ajax/building/speedup":
					// Built or upgraded: open, at the level's income, with the guests it takes
					item = Find(UserList(userData, "userBuildings"), "id", data["ubId"]);
					if (item != null)
					{
						// Opened before its time: a gold for each goldRate seconds left (the building's, else 240)
						if (path == "/ajax/building/speedup")
						{
							JsonNode goldRate = Find(m_state["master"]["buildings"].AsArray(), "id", item["bId"])["goldRate"];
							userData["gold"] = Num(userData["gold"]) - SpeedupGold(Num(item["compAt"]) - now, goldRate == null ? 240 : Num(goldRate));
						}
						if (Num(item["state"]) == 2)
						{
							item["lv"] = Num(item["lv"]) + 1;
							// The office of the building's category goes up a level with each upgrade that opens
							JsonNode category = Find(m_state["master"]["buildings"].AsArray(), "id", item["bId"])["cat"];
							JsonObject office = Find(UserList(userData, "userCategoryOffices"), "cat", category) ?? new JsonObject { ["cat"] = Num(category), ["lv"] = 0 };
							if (office.Parent == null)
							{
								UserList(userData, "userCategoryOffices").Add(office);
							}
							office["lv"] = Num(office["lv"]) + 1;
							res["userCategoryOffices"] = new JsonArray(Copy(office));
							res["categoryOfficeAddExp"] = 1;
							// At its top level (the master's last, the one after the first) the building gives its avatar
							JsonObject avatarBuilding = Find(m_state["master"]["buildings"].AsArray(), "id", item["bId"]);
							if (avatarBuilding["maxLvAvatar"] != null)
							{
								JsonObject given = Find(UserList(userData, "userAvatars"), "aId", avatarBuilding["maxLvAvatar"]);
								if (given == null)
								{
									given = new JsonObject { ["aId"] = Num(avatarBuilding["maxLvAvatar"]), ["cAt"] = now };
									UserList(userData, "userAvatars").Add(given);
								}
								given["acquired"] = 1;
								res["avatarReward"] = "5:" + Num(avatarBuilding["maxLvAvatar"]) + ":1";
								res["userAvatars"] = new JsonArray(Copy(given));
							}
						}
						item["state"] = 1;
						item["compAt"] = now;
						item["colAt"] = now;
						// The master's next level, where it has one, is offered as the upgrade
						JsonObject building = Find(m_state["master"]["buildings"].AsArray(), "id", item["bId"]);
						bool next = building["nextLvParams"] != null && Num(item["lv"]) == 1;
						item["params"] = building[Num(item["lv"]) > 1 && building["nextLvParams"] != null ? "nextLvParams" : "lvParams"].DeepClone();
						item["nextParams"] = next ? building["nextLvParams"].DeepClone() : null;
						item["upCost"] = next ? Num(building["upCost"]) : 0;
						item["upTime"] = next ? Num(building["upTime"]) : 0;
						if (!(userData["resortStats"]["posGuests"] is JsonObject))
						{
							userData["resortStats"]["posGuests"] = new JsonObject();
						}
						userData["resortStats"]["posGuests"][item["pos"].ToString()] = item["params"].AsArray().Count > 1 ? Num(item["params"][1]) : 0;
						res["userBuilding"] = Copy(item);
						res["gold"] = userData["gold"].DeepClone();
						if (path == "/ajax/building/open")
						{
							GiveCasinoQuestChara(userData, res);
						}
					}
					break;

				case "/ajax/building/collectspeedup":
				case "/ajax/building/collectspeedupcustom":
					// Each open building's income brought forward by the time (an hour count, or seconds), as far as it can still
					// fill, for the gold of the time billed
					long seconds = data["hour"] != null ? Num(data["hour"]) * 3600 : Num(data["seconds"]);
					long billed = 0;
					foreach (JsonNode open in UserList(userData, "userBuildings").Where(building => Num(building["state"]) == 1))
					{
						long forward = Math.Min(seconds, Math.Max(0, Num(open["params"][2]) - (now - Num(open["colAt"]))));
						open["colAt"] = Num(open["colAt"]) - forward;
						billed += forward;
					}
					userData["gold"] = Num(userData["gold"]) - CollectSpeedupGold(billed);
					item = new JsonObject();
					res["userBuildings"] = UserList(userData, "userBuildings").DeepClone();
					res["gold"] = userData["gold"].DeepClone();
					break;

				case "/ajax/building/rewind":
					// The resort's reactions (the volcano's eruptions, …) counted per reaction; their money came with the sync
					if (!(userData["reactionCounts"] is JsonObject))
					{
						userData["reactionCounts"] = new JsonObject();
					}
					foreach (KeyValuePair<string, JsonNode> reaction in JsonNode.Parse((string)data["reactionParam"]).AsObject())
					{
						userData["reactionCounts"][reaction.Key] = Num(userData["reactionCounts"][reaction.Key]) + Num(reaction.Value["count"]);
					}
					item = new JsonObject();
					res["userBuildings"] = UserList(userData, "userBuildings").DeepClone();
					res["reactionCounts"] = userData["reactionCounts"].DeepClone();
					break;

				case "/ajax/user/totalguestreward":
					// The master's rewards for the resort's total guests (guestRewards: the goal tg and its reward, "type:itemId:count"):
					// the user's next goal, once reached, is paid (6 money, 7 chips) and the next one set, 0 after the last
					JsonArray guestRewards = m_state["master"]["guestRewards"].AsArray();
					JsonObject goal = Find(guestRewards, "tg", my["nextGuestReward"]);
					if (goal != null && Num(data["tg"]) == Num(goal["tg"]) && Num(userData["resortStats"]["totalGuest"]) >= Num(goal["tg"]))
					{
						string[] reward = ((string)goal["reward"]).Split(':');
						string paid = reward[0] == "7" ? "chip" : "money";
						my[paid] = Num(my[paid]) + long.Parse(reward[2]);
						int next = guestRewards.IndexOf(goal) + 1;
						my["nextGuestReward"] = next < guestRewards.Count ? Num(guestRewards[next]["tg"]) : 0;
						res["reward"] = (string)goal["reward"];
					}
					item = new JsonObject();
					break;

				case "/ajax/partition/create":
				case "/ajax/partition/open":
				case "/ajax/partition/quickopen":
					item = Find(UserList(userData, "partitions"), "id", data["pId"]);
					// Only a partition that was created (state 2, being built) opens, and only a closed one (0 or 1) is created
					if (item != null && (path == "/ajax/partition/create" ? Num(item["state"]) >= 2 : Num(item["state"]) != 2))
					{
						item = null;
					}
					if (item != null)
					{
						if (path == "/ajax/partition/create")
						{
							item["state"] = 2;
							item["completingAt"] = now + Num(item["openTime"]);
							my["money"] = Num(my["money"]) - Num(item["cost"]);
						}
						else
						{
							// Opened before its time: a gold for each four minutes left
							if (path == "/ajax/partition/quickopen")
							{
								userData["gold"] = Num(userData["gold"]) - SpeedupGold(Num(item["completingAt"]) - now, 240);
							}
							item["state"] = 3;
							// A point of experience for each 10 of the money the area cost
							res["getExp"] = Num(item["cost"]) / 10;
							AddExp(my, Num(item["cost"]) / 10, res);
							res["gold"] = userData["gold"].DeepClone();
						}
						res["partitions"] = new JsonArray(Copy(item));
					}
					break;

				case "/ajax/planeferry/create":
					JsonObject planeFerry = Find(UserList(userData, "planeFerries"), "id", data["planeFerryId"]);
					if (planeFerry != null && Num(planeFerry["sT"]) == 2)
					{
						// A casino reward is not sold: the one won, waiting at level 0, is set up
						item = UserList(userData, "userPlaneFerries").Select(won => won.AsObject()).FirstOrDefault(won => Num(won["pfId"]) == Num(planeFerry["id"]) && Num(won["lv"]) == 0);
						if (item != null)
						{
							item["lv"] = 1;
							// No longer offered: the client reads the offers only with the user's whole data, so
							// the user it is sent asks for that at once (the refresh's user waits as before)
							planeFerry["avail"] = 0;
							res["userPlaneFerries"] = new JsonArray(Copy(item));
							res["my"] = Copy(my);
							res["my"]["refreshingAt"] = 0;
						}
						break;
					}
					item = planeFerry == null ? null : new JsonObject
					{
						["id"] = NextId(),
						["pfId"] = Num(planeFerry["id"]),
						["lv"] = 1,
						["mId"] = Num(planeFerry["mId"]),
					};
					if (item != null)
					{
						PlaneFerryLevel(item, planeFerry);
						UserList(userData, "userPlaneFerries").Add(item);
						my["money"] = Num(my["money"]) - Num(planeFerry["c"]);
						res["userPlaneFerries"] = new JsonArray(Copy(item));
					}
					break;

				case "/ajax/planeferry/upgrade":
					// To the next of its master's levels ("lvs"), for that level's cost; a point of experience for each 10 of it
					item = Find(UserList(userData, "userPlaneFerries"), "id", data["upfId"]);
					if (item != null && Num(item["nextMId"]) != 0)
					{
						my["money"] = Num(my["money"]) - Num(item["nextCost"]);
						res["getExp"] = Num(item["nextCost"]) / 10;
						AddExp(my, Num(item["nextCost"]) / 10, res);
						item["lv"] = Num(item["lv"]) + 1;
						PlaneFerryLevel(item, Find(UserList(userData, "planeFerries"), "id", item["pfId"]));
						res["userPlaneFerries"] = new JsonArray(Copy(item));
					}
					else
					{
						item = null;
					}
					break;

				case "/ajax/planeferry/setup":
					item = Take(UserList(userData, "userPlaneFerryStorages"), "upfId", data["upfId"]);
					if (item != null)
					{
						JsonObject userPlaneFerry = Copy(item);
						userPlaneFerry["id"] = Num(userPlaneFerry["upfId"]);
						userPlaneFerry.Remove("upfId");
						UserList(userData, "userPlaneFerries").Add(userPlaneFerry);
						res["userPlaneFerries"] = new JsonArray(Copy(userPlaneFerry));
						res["delUserPlaneFerryStorageIds"] = new JsonArray(Num(item["upfId"]));
					}
					break;

				case "/ajax/planeferry/putaway":
				case "/ajax/planeFerry/put":
					item = Take(UserList(userData, "userPlaneFerries"), "id", data["upfId"] ?? data["userPlaneFerryId"]);
					if (item != null)
					{
						JsonObject storage = Copy(item);
						storage["upfId"] = Num(storage["id"]);
						storage.Remove("id");
						UserList(userData, "userPlaneFerryStorages").Add(storage);
						res["delUserPlaneFerryIds"] = new JsonArray(Num(item["id"]));
						res["userPlaneFerryStorages"] = new JsonArray(Copy(storage));
					}
					break;

				case "/ajax/decoration/create":
				case "/ajax/decoration/buy":
					// One of the user's decorations: bought from the shop at its price, or placed from those held
					// ("cnt", less those placed)
					JsonObject decoration = Find(UserList(userData, "decorations"), "id", data["dId"]);
					JsonObject shopDecoration = Find(m_state["master"]["shopDecos"].AsArray(), "dId", data["dId"]);
					int placed = UserList(userData, "userDecorations").Count(placedItem => placedItem["dId"].ToString() == data["dId"].ToString());
					bool buy = path == "/ajax/decoration/buy";
					item = decoration == null || (buy ? shopDecoration == null : placed >= Num(decoration["cnt"])) ? null
						: new JsonObject { ["id"] = NextId(), ["dId"] = Num(data["dId"]), ["pos"] = Num(data["pos"]), ["dir"] = Num(data["dir"]) };
					if (item != null)
					{
						if (buy)
						{
							decoration["cnt"] = Num(decoration["cnt"]) + 1;
							my["money"] = Num(my["money"]) - Num(shopDecoration["price"]);
						}
						UserList(userData, "userDecorations").Add(item);
						res["userDecoration"] = Copy(item);
						res["decorations"] = new JsonArray(Copy(decoration));
						res["decorationCount"] = UserList(userData, "userDecorations").Count;
					}
					break;

				case "/ajax/decoration/text":
					item = Find(UserList(userData, "decorations"), "id", data["dId"]);
					res["text"] = item?["text"]?.DeepClone();
					break;

				case "/ajax/userhaving/listused":
					// The ids of the kind (1 buildings, 2 decorations, 3 buses, 4 planes and ferries) the user has had on the map
					res["usedIds"] = UserList(userData, USED[Num(data["itemType"]) - 1].Split(':')[0] + "Used").DeepClone();
					item = new JsonObject();
					break;

				case "/ajax/decoration/move":
					item = Find(UserList(userData, "userDecorations"), "id", data["udId"]);
					if (item != null)
					{
						item["pos"] = Num(data["pos"]);
						item["dir"] = Num(data["dir"]);
						res["userDecoration"] = Copy(item);
					}
					break;

				case "/ajax/decoration/sell":
					// Off the map: still held, as the client keeps its count and offers it again
					item = Take(UserList(userData, "userDecorations"), "id", data["udId"]);
					break;

				case "/ajax/builderextension/list":
					// The master's offer of builders for gold
					item = m_state["master"]["builderExtension"].AsObject();
					res["builderExtension"] = Copy(item);
					break;

				case "/ajax/builderextension/create":
					// The builders the offer adds, for its gold
					item = Num(m_state["master"]["builderExtension"]["id"]) == Num(data["extensionId"]) ? m_state["master"]["builderExtension"].AsObject() : null;
					if (item != null)
					{
						userData["gold"] = Num(userData["gold"]) - Num(item["cost"]);
						my["builder"] = Num(my["builder"]) + Num(item["qty"]);
						res["gold"] = userData["gold"].DeepClone();
					}
					break;

				case "/ajax/bus/create":
					// Only a bus of the user's bus list, for its price
					JsonObject bus = Find(UserList(userData, "buses"), "id", data["busId"]);
					item = bus == null ? null : new JsonObject { ["id"] = NextId(), ["bId"] = Num(bus["id"]), ["lv"] = 1, ["r"] = "", ["mId"] = Num(bus["mId"]), ["p"] = bus["p"].DeepClone() };
					if (item != null)
					{
						UserList(userData, "userBuses").Add(item);
						my["money"] = Num(my["money"]) - Num(bus["c"]);
						res["userBuses"] = new JsonArray(Copy(item));
					}
					break;

				case "/ajax/bus/busroute":
					// {"userBusId":"relay point ids", ...}
					JsonArray changed = new JsonArray();
					foreach (KeyValuePair<string, JsonNode> route in JsonNode.Parse((string)data["busRoutes"]).AsObject())
					{
						JsonObject userBus = Find(UserList(userData, "userBuses"), "id", JsonValue.Create(route.Key));
						if (userBus != null)
						{
							userBus["r"] = (string)route.Value;
							changed.Add(Copy(userBus));
						}
					}
					item = new JsonObject();
					res["userBuses"] = changed;
					break;

				default:
					return null;
			}
			if (item == null)
			{
				return new JsonObject { ["error"] = "unknown id" };
			}
			res["my"] ??= Copy(my);
			// The resort's total guests: those its buildings take
			if (userData["resortStats"]["posGuests"] is JsonObject posGuests)
			{
				userData["resortStats"]["totalGuest"] = posGuests.Sum(guests => Num(guests.Value));
			}
			res["resortStats"] = Copy(userData["resortStats"]);
			return res;
		}

		/// <summary>
		/// What ServerDataManager's sync hands along with a request: "syncUpdates" as
		/// "action:ids:val|..." (1: the buildings' income collected at val, 2: their collect time
		/// put back val seconds), and the money and experience gained meanwhile.
		/// </summary>
		private static void ApplySync(JsonObject data, JsonObject userData, JsonObject my)
		{
			if (userData == null)
			{
				return;
			}
			if (data["syncUpdates"] != null)
			{
				foreach (string group in ((string)data["syncUpdates"]).Split('|'))
				{
					string[] parts = group.Split(':');
					foreach (string id in parts[1].Split(','))
					{
						JsonObject building = Find(UserList(userData, "userBuildings"), "id", JsonValue.Create(id));
						if (building != null)
						{
							building["colAt"] = parts[0] == "1" ? long.Parse(parts[2]) : Num(building["colAt"]) - long.Parse(parts[2]);
						}
					}
				}
			}
			my["money"] = Num(my["money"]) + Num(data["syncAddMoney"]) + Num(data["syncAddLittleMoney"]);
			my["exp"] = Num(my["exp"]) + Num(data["syncAddExp"]) + Num(data["syncAddLittleExp"]);
		}

		/// <summary>
		/// Experience gained: each level's worth (reqExp, 50 more a level) takes the user a level up, answered as
		/// "levelup" with the buildings the new level opens.
		/// </summary>
		private void AddExp(JsonObject my, long exp, JsonObject res)
		{
			my["exp"] = Num(my["exp"]) + exp;
			while (Num(my["exp"]) >= Num(my["reqExp"]))
			{
				my["exp"] = Num(my["exp"]) - Num(my["reqExp"]);
				my["level"] = Num(my["level"]) + 1;
				my["reqExp"] = Num(my["reqExp"]) + 50;
				// The exchange limit goes up by the level's master value
				long addExChip = Num(m_state["master"]["levelExChip"][my["level"].ToString()]);
				my["exChip"] = Num(my["exChip"]) + addExChip;
				JsonArray newBuildings = new JsonArray();
				foreach (JsonNode building in m_state["master"]["buildings"].AsArray().Where(building => Num(building["reqULv"]) == Num(my["level"])))
				{
					newBuildings.Add(new JsonObject { ["bId"] = Num(building["id"]), ["addCnt"] = Num(building["cnt"]), ["new"] = 1, ["oldCnt"] = 0 });
				}
				res["levelup"] = new JsonObject { ["level"] = Num(my["level"]), ["newBuildings"] = newBuildings, ["buildings"] = m_state["master"]["buildings"].DeepClone(), ["addExChip"] = addExChip };
			}
		}

		/// <summary>
		/// A plane's or ferry's model and guests at its level, and the next level's where its master has one.
		/// </summary>
		private static void PlaneFerryLevel(JsonObject item, JsonObject planeFerry)
		{
			JsonArray levels = planeFerry["lvs"] as JsonArray;
			int level = (int)Num(item["lv"]);
			if (levels == null || level < 1 || level > levels.Count)
			{
				return;
			}
			item["mId"] = Num(levels[level - 1]["mId"]);
			item["attract"] = Num(levels[level - 1]["attract"]);
			item["passengers"] = Num(levels[level - 1]["passengers"]);
			JsonNode next = level < levels.Count ? levels[level] : null;
			item["nextMId"] = next != null ? Num(next["mId"]) : 0;
			item["nextCost"] = next != null ? Num(next["c"]) : 0;
			item["nextAttract"] = next != null ? Num(next["attract"]) : 0;
		}

		/// <summary>
		/// The guests counted at a building's place go with it; with no place to go, they leave.
		/// </summary>
		private static void MoveGuests(JsonObject userData, JsonNode from, JsonNode to)
		{
			JsonObject guests = userData["resortStats"]["posGuests"] as JsonObject;
			JsonNode count = guests != null ? guests[from.ToString()] : null;
			if (count == null)
			{
				return;
			}
			guests.Remove(from.ToString());
			if (to != null)
			{
				guests[to.ToString()] = count;
			}
		}

		/// <summary>
		/// The gold of a collect speed-up's seconds: the master's discount tiers (up to each hour count, its gold an
		/// hour), beyond them the last tier's rate for each whole hour; rounded up.
		/// </summary>
		private long CollectSpeedupGold(long seconds)
		{
			double price = 0;
			double rate = 1;
			long hours = 0;
			foreach (KeyValuePair<string, JsonNode> tier in m_state["master"]["discount"].AsObject())
			{
				long tierSeconds = (long.Parse(tier.Key) - hours) * 3600;
				if (seconds < tierSeconds)
				{
					return (long)Math.Ceiling(price + seconds * (double)tier.Value / 3600);
				}
				rate = (double)tier.Value;
				price += rate * tierSeconds / 3600;
				seconds -= tierSeconds;
				hours = long.Parse(tier.Key);
			}
			return (long)Math.Ceiling(price + seconds / 3600 * rate);
		}

		/// <summary>
		/// The gold that opens work before its time: one for each rate's seconds left, rounded up.
		/// </summary>
		private static long SpeedupGold(long secondsLeft, long rate)
		{
			return (Math.Max(0, secondsLeft) + rate - 1) / rate;
		}

		private long NextId()
		{
			long id = Num(m_state["nextId"]);
			m_state["nextId"] = id + 1;
			return id;
		}

		private static long Num(JsonNode node)
		{
			return node == null ? 0 : long.Parse(node.ToString());
		}

		private static JsonObject Find(JsonArray list, string key, JsonNode value)
		{
			foreach (JsonNode item in list)
			{
				if (value != null && item[key] != null && item[key].ToString() == value.ToString())
				{
					return item.AsObject();
				}
			}
			return null;
		}

		private static JsonObject Take(JsonArray list, string key, JsonNode value)
		{
			JsonObject item = Find(list, key, value);
			if (item != null)
			{
				list.Remove(item);
			}
			return item;
		}
	}
}

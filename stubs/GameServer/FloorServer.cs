// Stand-in for the game's server: the casino floor's league statues and term result, dropped chips, the chip-limit breakthrough and the restore of limited rewards.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace CasinoServer
{
	public partial class GameServer
	{
		// A league term is a week (UTC, from the Unix epoch's Thursday); the chip-limit breakthrough runs an hour
		private const int BREAKTHROUGH_SECONDS = 3600;

		/// <summary>
		/// The answer to one of these floor requests, or null where the path is not one of them. A breakthrough whose
		/// time is over first takes its chips off the user's exchange limit again.
		/// </summary>
		private JsonObject AnswerFloor(string path, JsonObject data, JsonObject userData, JsonObject my)
		{
			if (userData == null)
			{
				return null;
			}
			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			if (userData["breakthroughEndAt"] != null && Num(userData["breakthroughEndAt"]) <= now)
			{
				my["exChip"] = Num(my["exChip"]) - Num(userData["breakthroughChip"]);
				userData.Remove("breakthroughEndAt");
				userData.Remove("breakthroughChip");
			}
			switch (path)
			{
				case "/ajax/ranking/leaguetop":
					// The hall's statues: the three players holding the most chips (the live ranking's first three)
					JsonArray topRankUsers = new JsonArray();
					foreach (JsonNode ranker in AnswerCasino("/ajax/ranking/live", data, userData, my)["userInfo"].AsArray().Take(3))
					{
						topRankUsers.Add(new JsonObject { ["uId"] = Num(ranker["userId"]), ["aId"] = Num(ranker["avatarId"]) });
					}
					return new JsonObject { ["topRankUsers"] = topRankUsers };

				case "/ajax/ranking/result":
					// The last term's result, once, on the first request of a new term (a user first seen starts in the
					// term of now): the user's place in its division by chips held; the stand-in ranks no one up or down. Within a
					// term, the live rankings' results of the events the user took part in that have ended (EventServer.cs)
					long term = now / 86400 / 7;
					long seen = userData["leagueTerm"] != null ? Num(userData["leagueTerm"]) : term;
					userData["leagueTerm"] = term;
					if (seen >= term)
					{
						return LiveRankingResult(data, userData, my);
					}
					JsonObject division = AnswerCasino("/ajax/ranking/mydivision", data, userData, my);
					JsonObject league = new JsonObject
					{
						["bRank"] = (string)my["rank1"], ["aRank"] = (string)my["rank1"], ["diffRank"] = 0, ["rewardChip"] = 0,
						["evOrder"] = Num(division["rNum"]), ["totalUser"] = AnswerCasino("/ajax/ranking/leaguelist", data, userData, my)["userInfo"]["border"]["total"].DeepClone(),
					};
					return new JsonObject { ["rankingResult"] = new JsonObject { ["leagues"] = new JsonObject { [term.ToString()] = league } } };

				case "/ajax/userpolling/list":
					// The polling: the chips dropped on the floor for the user; where none waits, one is dropped, for an hour
					JsonArray drops = UserList(userData, "dropInfos");
					foreach (JsonNode drop in drops.ToArray())
					{
						if (Num(drop["endAt"]) < now)
						{
							drops.Remove(drop);
						}
					}
					if (drops.Count == 0)
					{
						drops.Add(new JsonObject { ["id"] = NextId(), ["image"] = 1, ["collectNum"] = 10, ["effectNum"] = 3, ["endAt"] = now + 3600 });
					}
					JsonObject polling = Copy(m_state["answers"][path]);
					polling["dropInfos"] = drops.DeepClone();
					return polling;

				case "/ajax/user/addlittlechip":
					// A dropped chip picked up: its chips are the user's, once, and the pick-ups are counted (reaction 5)
					JsonObject picked = Take(UserList(userData, "dropInfos"), "id", data["dcId"]);
					if (picked == null)
					{
						return new JsonObject { ["error"] = "no such chip" };
					}
					my["chip"] = Num(my["chip"]) + Num(picked["collectNum"]);
					JsonObject reactions = userData["reactionCounts"] as JsonObject ?? new JsonObject();
					userData["reactionCounts"] = reactions;
					reactions["5"] = Num(reactions["5"]) + 1;
					return new JsonObject { ["my"] = Copy(my), ["dropInfos"] = UserList(userData, "dropInfos").DeepClone(), ["reactionCounts"] = reactions.DeepClone() };

				case "/ajax/casinochipextensionbreakthrough/create":
					// The breakthrough: its gold taken, the exchange limit raised by its chips for its time
					JsonObject breakthrough = m_state["answers"]["/ajax/casinochipextension/list"]["chipExtensionBreakthrough"].AsObject();
					if ((string)data["breakthroughId"] != breakthrough["id"].ToString() || Num(breakthrough["cost"]) > Num(userData["gold"]) || userData["breakthroughEndAt"] != null)
					{
						return new JsonObject { ["error"] = "breakthrough refused" };
					}
					userData["gold"] = Num(userData["gold"]) - Num(breakthrough["cost"]);
					userData["breakthroughEndAt"] = now + BREAKTHROUGH_SECONDS;
					userData["breakthroughChip"] = Num(breakthrough["effectVal"]);
					my["exChip"] = Num(my["exChip"]) + Num(breakthrough["effectVal"]);
					return new JsonObject { ["gold"] = Num(userData["gold"]), ["my"] = Copy(my), ["breakthroughRemainingSec"] = BREAKTHROUGH_SECONDS };

				case "/ajax/casinochipextensionbreakthrough/remain":
					return new JsonObject { ["breakthroughRemainingSec"] = Math.Max(0, Num(userData["breakthroughEndAt"]) - now) };

				case "/ajax/casinoreward/restore":
					// Limited rewards handed back (planes and ferries put away): each leaves the user, and its reward's
					// chips come back, the reward to be exchanged again
					JsonArray deleted = new JsonArray();
					foreach (string id in ((string)data["userPlaneFerryStorageIds"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
					{
						JsonObject storage = Find(UserList(userData, "userPlaneFerryStorages"), "upfId", JsonValue.Create(id));
						JsonObject reward = null;
						foreach (JsonNode userReward in UserList(userData, "casinoRewards"))
						{
							reward = storage != null && Num(userReward["type"]) == 8 && Num(userReward["itemId"]) == Num(storage["pfId"]) ? userReward.AsObject() : reward;
						}
						if (reward == null)
						{
							return new JsonObject { ["error"] = "not a limited reward" };
						}
						UserList(userData, "userPlaneFerryStorages").Remove(storage);
						reward["exchangeCount"] = Math.Max(0, Num(reward["exchangeCount"]) - 1);
						my["chip"] = Num(my["chip"]) + Num(reward["reqChip"]);
						deleted.Add(Num(storage["upfId"]));
					}
					return new JsonObject { ["my"] = Copy(my), ["delUserPlaneFerryStorageIds"] = deleted, ["casinoRewards"] = UserList(userData, "casinoRewards").DeepClone() };
			}
			return null;
		}
	}
}

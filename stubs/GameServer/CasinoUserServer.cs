// Stand-in for the game's server: the casino user's own requests: skills, VIP, status, presents, friends and chat, level-up, login bonus, achievements.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace CasinoServer
{
	public partial class GameServer
	{
		/// <summary>
		/// The answer to a casino user's request, or null where the path is not one of them.
		/// </summary>
		private JsonObject AnswerCasinoUser(string path, JsonObject data, JsonObject userData, JsonObject my)
		{
			if (userData == null)
			{
				return null;
			}
			switch (path)
			{
				case "/ajax/friend/searchbylevel":
				case "/ajax/friend/searchbyname":
				case "/ajax/friend/followlist":
				case "/ajax/friend/followerlist":
				case "/ajax/friend/mutuallist":
					// The other players: all of them by level, those whose name holds the text typed by
					// name, and those the user follows, is followed by, or both; each with its follow status
					string list = path == "/ajax/friend/searchbylevel" ? "level" : path == "/ajax/friend/searchbyname" ? "name" : path == "/ajax/friend/followlist" ? "follow" : path == "/ajax/friend/followerlist" ? "follower" : "mutual";
					JsonObject friends = new JsonObject();
					foreach (KeyValuePair<string, JsonNode> other in m_state["users"].AsObject())
					{
						JsonObject otherData = other.Value["data"].AsObject();
						long uid = Num(otherData["my"]["id"]);
						int status = (Follows(userData, uid) ? 1 : 0) + (Follows(otherData, Num(my["id"])) ? 2 : 0);
						if (uid != Num(my["id"]) && (list == "level" || (list == "name" && ((string)otherData["my"]["name"]).Contains((string)data["name"]))
							|| (list == "follow" && (status & 1) != 0) || (list == "follower" && (status & 2) != 0) || (list == "mutual" && status == 3)))
						{
							friends[friends.Count.ToString()] = new JsonObject { ["uid"] = uid, ["status"] = status };
						}
					}
					friends["maxPage"] = 1;
					friends["followCount"] = UserList(userData, "follows").Count;
					friends["mFollowCount"] = 100;
					return new JsonObject { ["result"] = new JsonObject { [list] = friends, ["pages"] = 1 } };

				case "/ajax/friend/follow":
				case "/ajax/friend/unfollow":
					// The user follows the player, or no longer does
					long friendId = long.Parse((string)data["id"]);
					if (FindUser(friendId.ToString()) == null)
					{
						return new JsonObject { ["error"] = "unknown user" };
					}
					if (Follows(userData, friendId))
					{
						UserList(userData, "follows").Remove(UserList(userData, "follows").First(x => Num(x) == friendId));
					}
					if (path == "/ajax/friend/follow")
					{
						UserList(userData, "follows").Add(friendId);
					}
					int friendStatus = (Follows(userData, friendId) ? 1 : 0) + (Follows(FindUser(friendId.ToString())["data"].AsObject(), Num(my["id"])) ? 2 : 0);
					return new JsonObject { ["my"] = Copy(my), ["result"] = new JsonObject { [path == "/ajax/friend/follow" ? "follow" : "unfollow"] = new JsonObject { ["uid"] = friendId, ["status"] = friendStatus } } };

				case "/ajax/casinobg/check":
					// The hall's tables of the season: which of the limited ones stand in the casino or the VIP room
					JsonNode hall = m_state["master"]["casinoBg"][(string)data["locate"]];
					return hall != null ? Copy(hall) : new JsonObject();

				case "/ajax/user/getloginbonus":
					// One bonus a day, put in the present box; the day a user registers counts as given
					string today = DateTime.UtcNow.ToString("yyyy-MM-dd");
					if (userData["loginBonusDay"] == null || (string)userData["loginBonusDay"] == today)
					{
						userData["loginBonusDay"] = today;
						return new JsonObject();
					}
					userData["loginBonusDay"] = today;
					userData["loginCount"] = Num(userData["loginCount"]) + 1;
					JsonObject bonus = Copy(m_state["master"]["loginBonus"]);
					bonus["id"] = Num(m_state["nextId"]);
					m_state["nextId"] = Num(m_state["nextId"]) + 1;
					UserList(userData, "presents").Add(bonus.DeepClone());
					return new JsonObject { ["presents"] = new JsonArray(bonus), ["presentCount"] = UserList(userData, "presents").Count, ["loginCount"] = Num(userData["loginCount"]) };

				case "/ajax/nativeachievement/list":
					return new JsonObject { ["achievements"] = Achievements(userData) };

				case "/ajax/nativeachievement/create":
					// An achievement the game found reached: kept as the user's, its reward (gold) put in the present box
					JsonObject reached = Achievements(userData).Select(x => x.AsObject()).FirstOrDefault(x => x["id"].ToString() == (string)data["achievementId"]);
					if (reached == null || (bool)reached["achieved"] || Num(reached["prog"]) < Num(reached["goal"]))
					{
						return new JsonObject { ["error"] = "not achieved" };
					}
					UserList(userData, "achieved").Add(Num(reached["id"]));
					reached["achieved"] = true;
					reached["notified"] = true;
					JsonObject reward = new JsonObject { ["id"] = NextId(), ["type"] = 10, ["itemId"] = 0, ["amount"] = Num(reached["reward"]), ["text"] = (string)reached["title"] };
					UserList(userData, "presents").Add(reward.DeepClone());
					return new JsonObject { ["achievements"] = new JsonArray(reached.DeepClone()), ["presents"] = new JsonArray(reward), ["presentCount"] = UserList(userData, "presents").Count };

				case "/ajax/userstatus/casino/":
					// The casino figures the status popup's tabs show: none kept yet
					return new JsonObject { ["casinostatus"] = new JsonObject(), ["casinoincome"] = new JsonObject() };

				case "/ajax/news/latestnews":
				case "/ajax/present/list":
					// The presents waiting in the box, newest first, after the last one the client holds
					long lastId = data["lastId"] != null ? long.Parse((string)data["lastId"]) : 0;
					JsonArray presents = new JsonArray();
					foreach (JsonNode present in UserList(userData, "presents"))
					{
						if (lastId == 0 || Num(present["id"]) < lastId)
						{
							presents.Insert(0, present.DeepClone());
						}
					}
					JsonObject box = new JsonObject { ["presents"] = presents, ["presentCount"] = UserList(userData, "presents").Count };
					if (path == "/ajax/news/latestnews")
					{
						// The latest news item's id: the device shows the news page while its kept id differs
						box["latestNewsId"] = Num(m_state["master"]["latestNewsId"]);
					}
					return box;

				case "/ajax/present/accept":
					// Each present named is taken out of the box and given: money, chips, experience or gold
					JsonArray accepted = new JsonArray();
					foreach (string id in ((string)data["presentIds"]).Split(','))
					{
						JsonNode present = null;
						foreach (JsonNode waiting in UserList(userData, "presents"))
						{
							if (waiting["id"].ToString() == id)
							{
								present = waiting;
							}
						}
						if (present == null)
						{
							continue;
						}
						UserList(userData, "presents").Remove(present);
						accepted.Add(Num(present["id"]));
						string key = Num(present["type"]) == 6 ? "money" : Num(present["type"]) == 7 ? "chip" : Num(present["type"]) == 9 ? "exp" : null;
						if (key != null)
						{
							my[key] = Num(my[key]) + Num(present["amount"]);
						}
						else if (Num(present["type"]) == 10)
						{
							userData["gold"] = Num(userData["gold"]) + Num(present["amount"]);
						}
					}
					return new JsonObject
					{
						["result"] = new JsonObject
						{
							["my"] = Copy(my),
							["gold"] = userData["gold"].DeepClone(),
							["delPresentIds"] = accepted.DeepClone(),
							["presentCount"] = UserList(userData, "presents").Count,
							["acceptCount"] = accepted.Count,
						},
					};
			}
			return null;
		}

		private static bool Follows(JsonObject userData, long uid)
		{
			return UserList(userData, "follows").Any(x => Num(x) == uid);
		}

		/// <summary>
		/// The achievements of the master, each with the value that reaches it (its goal), the user's progress counted
		/// from what the user holds (the level, avatars acquired, players followed, decorations placed, buildings built)
		/// and whether the game has told the server it is reached.
		/// </summary>
		private JsonArray Achievements(JsonObject userData)
		{
			JsonArray achievements = new JsonArray();
			foreach (JsonNode master in m_state["master"]["achievements"].AsArray())
			{
				JsonObject achievement = Copy(master);
				long condition = Num(master["condition"]);
				achievement["value"] = Num(master["goal"]);
				achievement["prog"] = condition == 1 ? Num(userData["my"]["level"]) : condition == 7 ? UserList(userData, "userAvatars").Count(x => Num(x["acquired"]) == 1)
					: condition == 8 ? UserList(userData, "follows").Count : condition == 10 ? UserList(userData, "userDecorations").Count
					: condition == 17 ? UserList(userData, "userBuildings").Count : 0;
				achievement["achieved"] = UserList(userData, "achieved").Any(id => Num(id) == Num(master["id"]));
				achievements.Add(achievement);
			}
			return achievements;
		}
	}
}

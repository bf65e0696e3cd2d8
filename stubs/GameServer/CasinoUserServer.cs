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
					int followers = 0;
					foreach (KeyValuePair<string, JsonNode> other in m_state["users"].AsObject())
					{
						JsonObject otherData = other.Value["data"].AsObject();
						long uid = Num(otherData["my"]["id"]);
						int status = FollowStatus(userData, otherData);
						followers += uid != Num(my["id"]) && (status & 2) != 0 ? 1 : 0;
						if (uid != Num(my["id"]) && (list == "level" || (list == "name" && ((string)otherData["my"]["name"]).Contains((string)data["name"]))
							|| (list == "follow" && (status & 1) != 0) || (list == "follower" && (status & 2) != 0) || (list == "mutual" && status == 3)))
						{
							friends[friends.Count.ToString()] = new JsonObject { ["uid"] = uid, ["status"] = status };
						}
					}
					friends["maxPage"] = 1;
					friends["followCount"] = UserList(userData, "follows").Count;
					friends["mFollowCount"] = 100;
					friends["followerCount"] = followers;
					friends["mFollowerCount"] = 100;
					return new JsonObject { ["result"] = new JsonObject { [list] = friends, ["pages"] = 1 } };

				case "/ajax/friend/followstatus":
					// How the user and the player follow each other, as the lists give it
					JsonObject toUser = FindUser((string)data["toUserId"]);
					return toUser == null ? new JsonObject { ["error"] = "unknown user" } : new JsonObject { ["status"] = FollowStatus(userData, toUser["data"].AsObject()) };

				case "/ajax/friend/removefollower":
					// The player who follows the user follows no more
					JsonObject follower = FindUser((string)data["id"]);
					if (follower == null || !Follows(follower["data"].AsObject(), Num(my["id"])))
					{
						return new JsonObject { ["error"] = "not a follower" };
					}
					JsonArray followerFollows = UserList(follower["data"].AsObject(), "follows");
					followerFollows.Remove(followerFollows.First(x => Num(x) == Num(my["id"])));
					return new JsonObject { ["my"] = Copy(my), ["result"] = new JsonObject { ["removefollower"] = new JsonObject { ["uid"] = Num(follower["data"]["my"]["id"]), ["status"] = FollowStatus(userData, follower["data"].AsObject()) } } };

				case "/ajax/friend/messagelist":
				case "/ajax/friend/message":
					// The messages between the user and a mutual friend, oldest first, each with its sender's name; a message
					// sent is kept, and one to a player who is no mutual friend, or an empty one, refused
					JsonObject partner = FindUser((string)data["id"]);
					if (partner == null || FollowStatus(userData, partner["data"].AsObject()) != 3)
					{
						return new JsonObject { ["error"] = "not a mutual friend" };
					}
					long partnerId = Num(partner["data"]["my"]["id"]);
					if (path == "/ajax/friend/message")
					{
						if (string.IsNullOrWhiteSpace((string)data["text"]))
						{
							return new JsonObject { ["error"] = "empty message" };
						}
						UserList(m_state, "messages").Add(new JsonObject { ["from"] = Num(my["id"]), ["to"] = partnerId, ["text"] = (string)data["text"] });
					}
					JsonArray messages = new JsonArray();
					foreach (JsonNode message in UserList(m_state, "messages"))
					{
						if ((Num(message["from"]) == Num(my["id"]) && Num(message["to"]) == partnerId) || (Num(message["from"]) == partnerId && Num(message["to"]) == Num(my["id"])))
						{
							messages.Add(new JsonObject { ["userName"] = (string)FindUser(message["from"].ToString())["data"]["my"]["name"], ["text"] = message["text"].DeepClone() });
						}
					}
					return new JsonObject { ["messages"] = messages };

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
					int friendStatus = FollowStatus(userData, FindUser(friendId.ToString())["data"].AsObject());
					return new JsonObject { ["my"] = Copy(my), ["result"] = new JsonObject { [path == "/ajax/friend/follow" ? "follow" : "unfollow"] = new JsonObject { ["uid"] = friendId, ["status"] = friendStatus } } };

				case "/ajax/casinobg/check":
					// The hall's tables of the season: which of the limited ones stand in the casino or the VIP room (and an event's talk)
					JsonNode hall = m_state["master"]["casinoBg"][(string)data["locate"]];
					return WithEventTalk(hall != null ? Copy(hall) : new JsonObject(), userData, (string)data["locate"]);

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
					JsonObject bonus = GivePresent(userData, m_state["master"]["loginBonus"]);
					bonus["loginCount"] = Num(userData["loginCount"]);
					// and, to a user with no account yet, the suggestion to make one
					if (userData.Parent["account"] == null)
					{
						bonus["showAccountPopup"] = 1;
					}
					return bonus;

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
					// The casino figures the status popup's tabs show: the user's records of each game (TableServer.cs)
					JsonObject statusUser = FindUser((string)data["userId"]);
					return new JsonObject { ["casinostatus"] = CasinoStatus(statusUser != null ? statusUser["data"].AsObject() : userData).DeepClone(), ["casinoincome"] = new JsonObject() };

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

		// 1 where the user follows the other, 2 where the other follows the user, 3 both (UserFriend.Status)
		private static int FollowStatus(JsonObject userData, JsonObject otherData)
		{
			return (Follows(userData, Num(otherData["my"]["id"])) ? 1 : 0) + (Follows(otherData, Num(userData["my"]["id"])) ? 2 : 0);
		}

		// The conditions the floor checks on its play summary (AchievementMaster.Achievement_Media), and the summary's key each reads
		private static readonly Dictionary<long, string> SUMMARY_CONDITIONS = new Dictionary<long, string> { [108] = "totalBetChip", [157] = "totalWinChip",
			[135] = "roulette", [120] = "poker", [102] = "baccarat", [131] = "reversi", [125] = "putter", [106] = "blackjack", [156] = "texas",
			[141] = "fivereel", [113] = "daifugo", [137] = "sicbo", [139] = "slot301", [143] = "slot302" };

		/// <summary>
		/// The achievements of the master, each with the value that reaches it (its goal), the user's progress counted
		/// from what the user holds (the level, avatars acquired, players followed, decorations placed, buildings built, the play
		/// summary's plays of each game and chips bet and won) and whether the game has told the server it is reached.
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
					: condition == 30 ? UserList(userData, "follows").Count : condition == 10 ? UserList(userData, "userDecorations").Count
					: condition == 17 ? UserList(userData, "userBuildings").Count : SUMMARY_CONDITIONS.ContainsKey(condition) ? Num(PlaySummary(userData)[SUMMARY_CONDITIONS[condition]]) : 0;
				achievement["achieved"] = UserList(userData, "achieved").Any(id => Num(id) == Num(master["id"]));
				achievements.Add(achievement);
			}
			return achievements;
		}
	}
}

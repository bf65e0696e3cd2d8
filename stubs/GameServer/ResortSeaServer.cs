// Stand-in for the game's server: the resort's sea and beach: the sharks, the trash, the kraken and the treasure chest of a
// user's resort, and the friends visiting it. A new user's state (newUser in state.json) holds one of each, shown once the
// first run is over; each stays until it is beaten, picked up, opened or its coin taken.
using System;
using System.Text.Json.Nodes;

namespace CasinoServer
{
	public partial class GameServer
	{
		/// <summary>
		/// The answer to a request of the resort's sea or beach, or null where the path is not one of them. A friend's
		/// resort (toUserId another's) gives its visitor what is beaten or picked up there, and tells its owner who did.
		/// </summary>
		private JsonObject AnswerResortSea(string path, JsonObject data, JsonObject userData, JsonObject my)
		{
			if (userData == null || !path.StartsWith("/ajax/visitor/") && !path.StartsWith("/ajax/treasure/") && !path.StartsWith("/ajax/communication/"))
			{
				return null;
			}
			JsonObject owner = data["toUserId"] != null ? FindUser((string)data["toUserId"])["data"].AsObject() : userData;
			JsonObject res = new JsonObject();
			JsonObject item = null;
			switch (path)
			{
				case "/ajax/visitor/list":
					// The sharks, the trash and the kraken in the user's sea, the friends who visited, and what friends did there
					res["mySharks"] = UserList(userData, "sharks").DeepClone();
					if (Num(userData["beachTrash"]?["num"]) > 0)
					{
						res["myTrash"] = userData["beachTrash"].DeepClone();
					}
					if (userData["kraken"] is JsonObject kraken)
					{
						// Its event runs an hour on from each load
						res["myKraken"] = Copy(kraken);
						res["myKraken"]["termEnd"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 3600;
					}
					res["result"] = UserList(userData, "visitors").DeepClone();
					res["resultOthers"] = UserList(userData, "visitors").DeepClone();
					res["commuResult"] = UserList(userData, "commus").DeepClone();
					UserList(userData, "commus").Clear();
					item = my;
					break;

				case "/ajax/visitor/visit":
					// A friend's sharks and trash; the visitor is on the friend's beach from the friend's next load
					res["friendSharks"] = UserList(owner, "sharks").DeepClone();
					res["friendTrash"] = (owner["beachTrash"] ?? new JsonObject { ["num"] = 0, ["reward"] = 0 }).DeepClone();
					if (owner != userData && Find(UserList(owner, "visitors"), "uid", my["id"]) == null)
					{
						UserList(owner, "visitors").Add(new JsonObject { ["uid"] = Num(my["id"]), ["avatarId"] = Num(my["avatarId"]), ["nm"] = (string)my["name"] });
					}
					item = my;
					break;

				case "/ajax/visitor/accept":
					// A visitor's coin: the master's visitorCoin, and the visitor goes home
					item = Take(UserList(userData, "visitors"), "uid", data["visitorId"]);
					if (item != null)
					{
						my["money"] = Num(my["money"]) + Num(m_state["master"]["visitorCoin"]);
					}
					break;

				case "/ajax/communication/beatshark":
					// The shark at pos (1 to 3) pays its reward to whoever beat it
					item = Take(UserList(owner, "sharks"), "pos", data["pos"]);
					if (item != null)
					{
						PaySea(owner, userData, my, 1, Num(item["reward"]));
					}
					break;

				case "/ajax/communication/pickuptrash":
					// A piece of trash: in one's own sea it cleans the sea (my.trash: the pieces picked up; the
					// experience comes with the sync), in a friend's it pays the trash's reward
					item = Num(owner["beachTrash"]?["num"]) > 0 ? owner["beachTrash"].AsObject() : null;
					if (item != null)
					{
						item["num"] = Num(item["num"]) - 1;
						if (owner == userData)
						{
							my["trash"] = Num(my["trash"]) + 1;
						}
						else
						{
							PaySea(owner, userData, my, 3, Num(item["reward"]));
						}
					}
					break;

				case "/ajax/communication/beatkraken":
					// The kraken of that level pays as it rages (type 1, 2) and is beaten (3); beaten or fled (4), it is gone
					item = userData["kraken"] is JsonObject beaten && Num(beaten["level"]) == Num(data["level"]) ? beaten : null;
					if (item != null)
					{
						long type = Num(data["type"]);
						if (type <= 3)
						{
							my["money"] = Num(my["money"]) + Num(item[type == 1 ? "rage1" : type == 2 ? "rage2" : "money"]);
						}
						if (type >= 3)
						{
							userData.Remove("kraken");
						}
					}
					break;

				case "/ajax/treasure/show":
					// The chest waits in the sea once the first run is over (tutorial 30)
					if (userData["treasure"] != null && Find(UserList(userData, "userTutorials"), "tId", JsonValue.Create(30)) != null)
					{
						res["treasure"] = userData["treasure"].DeepClone();
					}
					return res;

				case "/ajax/treasure/open":
					// Its present goes to the present box; info names it for the popup ("money,500", "chip,100")
					item = userData["treasure"] as JsonObject;
					if (item != null)
					{
						userData.Remove("treasure");
						item["id"] = NextId();
						UserList(userData, "presents").Add(item);
						res["presents"] = new JsonArray(Copy(item));
						res["presentCount"] = UserList(userData, "presents").Count;
						res["info"] = (Num(item["type"]) == 7 ? "chip," : "money,") + Num(item["amount"]);
					}
					break;

				default:
					return null;
			}
			if (item == null)
			{
				return new JsonObject { ["error"] = "unknown id" };
			}
			res["my"] = Copy(my);
			return res;
		}

		/// <summary>
		/// A shark beaten (type 1) or trash picked up (3): its reward to the user; in a friend's resort the friend is
		/// told who did it on the next load (commuResult).
		/// </summary>
		private static void PaySea(JsonObject owner, JsonObject userData, JsonObject my, int type, long reward)
		{
			my["money"] = Num(my["money"]) + reward;
			if (owner != userData)
			{
				UserList(owner, "commus").Add(new JsonObject { ["type"] = type, ["userName"] = (string)my["name"], ["addVal"] = reward });
			}
		}
	}
}

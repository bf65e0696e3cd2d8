// Stand-in for the game's server: the casino user's own requests: skills, VIP, status, presents, friends and chat, level-up, login bonus, achievements.
using System;
using System.Collections.Generic;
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
					return new JsonObject { ["presents"] = presents, ["presentCount"] = UserList(userData, "presents").Count };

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
	}
}

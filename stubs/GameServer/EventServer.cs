// Stand-in for the game's server: the schedule's events a user takes part in (by entering the table of an event on now, or
// sitting at its table as it starts):
// their talk on the floor and at the token exchange while they are on, and the live ranking's result after their end.
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace CasinoServer
{
	public partial class GameServer
	{
		/// <summary>
		/// The answer to the token exchange's talk request, or null where the path is not it.
		/// </summary>
		private JsonObject AnswerEvents(string path, JsonObject data, JsonObject userData, JsonObject my)
		{
			if (userData == null || path != "/ajax/casinobg/token")
			{
				return null;
			}
			return WithEventTalk(new JsonObject(), userData, "token");
		}

		/// <summary>
		/// The user takes part in the event on now at the game (the schedule's, of the table entered or sat at as it starts).
		/// </summary>
		private void JoinEvent(JsonObject userData, JsonArray eventsOn, string gameId)
		{
			JsonNode joined = eventsOn.FirstOrDefault(live => live["gameId"].ToString() == gameId);
			if (joined != null && !UserList(userData, "eventEntries").Any(entry => entry["id"].ToString() == joined["id"].ToString() && (string)entry["starttime"] == (string)joined["starttime"]))
			{
				UserList(userData, "eventEntries").Add(joined.DeepClone());
			}
		}

		/// <summary>
		/// The answer with the talk (the schedule's talks) of an event the user takes part in that is on, once a place
		/// (the floor's, the VIP room's, the token exchange's).
		/// </summary>
		private JsonObject WithEventTalk(JsonObject answer, JsonObject userData, string place)
		{
			foreach (JsonNode entry in UserList(userData, "eventEntries"))
			{
				JsonArray told = entry["told"] as JsonArray ?? new JsonArray();
				if (entry["talks"] != null && DateTime.Parse((string)entry["endtime"]) > DateTime.Now && !told.Any(x => (string)x == place))
				{
					told.Add(place);
					entry["told"] = told;
					answer["event"] = new JsonObject { ["id"] = Num(entry["id"]), ["talks"] = entry["talks"].DeepClone() };
					break;
				}
			}
			return answer;
		}

		/// <summary>
		/// The live ranking's result of each event the user took part in that has ended, once: the user's place among the
		/// players by chips held, and the chips that place pays put in the present box; an empty answer where none has ended.
		/// </summary>
		private JsonObject LiveRankingResult(JsonObject data, JsonObject userData, JsonObject my)
		{
			JsonArray results = new JsonArray();
			JsonObject answer = new JsonObject();
			foreach (JsonNode entry in UserList(userData, "eventEntries").Where(entry => DateTime.Parse((string)entry["endtime"]) <= DateTime.Now).ToList())
			{
				UserList(userData, "eventEntries").Remove(entry);
				JsonNode place = AnswerCasino("/ajax/ranking/live", data, userData, my)["userInfo"].AsArray().First(player => Num(player["userId"]) == Num(my["id"]));
				JsonArray presentIds = new JsonArray();
				if (Num(place["userPayChip"]) > 0)
				{
					answer = GivePresent(userData, new JsonObject { ["type"] = 7, ["itemId"] = 0, ["amount"] = Num(place["userPayChip"]), ["text"] = "Live ranking prize" });
					presentIds.Add(Num(answer["presents"][0]["id"]));
				}
				results.Add(new JsonObject
				{
					["playId"] = Num(entry["playId"]), ["gameId"] = Num(entry["gameId"]), ["startTime"] = (string)entry["starttime"], ["endTime"] = (string)entry["endtime"],
					["rank"] = Num(place["userRank"]), ["presentIds"] = presentIds, ["winChip"] = Num(place["userWinChip"]), ["level"] = Num(entry["level"]),
				});
			}
			if (results.Count > 0)
			{
				answer["rankingResult"] = new JsonObject { ["live"] = results };
			}
			return answer;
		}
	}
}

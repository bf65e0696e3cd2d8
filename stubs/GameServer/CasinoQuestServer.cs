// Stand-in for the game's server: the casino quests: a quest character given when a building opens, the quest it starts, its
// progress counted from the user's plays of its game, and its reward.
using System;
using System.Text.Json.Nodes;

namespace CasinoServer
{
	public partial class GameServer
	{
		/// <summary>
		/// The answer to a casino quest request, or null where the path is not one of them.
		/// </summary>
		private JsonObject AnswerCasinoQuest(string path, JsonObject data, JsonObject userData, JsonObject my)
		{
			if (userData == null || !path.StartsWith("/ajax/casinoquest"))
			{
				return null;
			}
			JsonObject chara = Find(UserList(userData, "userCasinoQuestCharas"), "id", data["ucqcId"]);
			JsonObject quest = chara != null ? Find(UserList(userData, "userCasinoQuests"), "id", chara["ucqId"]) : null;
			switch (path)
			{
				case "/ajax/casinoquest/list":
					return new JsonObject { ["userCasinoQuests"] = UserList(userData, "userCasinoQuests").DeepClone() };

				case "/ajax/casinoquestchara/start":
					// The character's quest starts now, with no progress; a character already on its quest is refused
					if (chara == null || quest != null)
					{
						return new JsonObject { ["error"] = "quest refused" };
					}
					quest = new JsonObject { ["id"] = NextId(), ["cqId"] = Num(chara["cqId"]), ["state"] = 2, ["params"] = chara["params"].DeepClone(), ["progress"] = "0", ["startTs"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() };
					UserList(userData, "userCasinoQuests").Add(quest);
					chara["ucqId"] = Num(quest["id"]);
					return new JsonObject { ["userCasinoQuests"] = new JsonArray(Copy(quest)), ["userCasinoQuestCharas"] = new JsonArray(Copy(chara)) };

				case "/ajax/casinoquestchara/result":
				case "/ajax/casinoquestchara/remove":
					// The character goes with its quest; a completed quest's reward is put in the present box
					if (chara == null || (path == "/ajax/casinoquestchara/result" && (quest == null || Num(quest["state"]) != 3)))
					{
						return new JsonObject { ["error"] = "quest not completed" };
					}
					JsonObject done = new JsonObject { ["deleteUserCasinoQuestCharaId"] = Num(chara["id"]) };
					UserList(userData, "userCasinoQuestCharas").Remove(chara);
					if (quest != null)
					{
						UserList(userData, "userCasinoQuests").Remove(quest);
						done["deleteUserCasinoQuestId"] = Num(quest["id"]);
					}
					if (path == "/ajax/casinoquestchara/result")
					{
						string[] reward = ((string)chara["reward"]).Split(':');
						JsonObject present = new JsonObject { ["id"] = NextId(), ["type"] = int.Parse(reward[0]), ["itemId"] = int.Parse(reward[1]), ["amount"] = int.Parse(reward[2]), ["text"] = "Casino quest reward" };
						UserList(userData, "presents").Add(present);
						done["reward"] = (string)chara["reward"];
						done["presents"] = new JsonArray(Copy(present));
						done["presentCount"] = UserList(userData, "presents").Count;
						done["my"] = Copy(my);
					}
					return done;
			}
			return null;
		}

		/// <summary>
		/// A building opened: a user with no quest character is given one, for the master's first quest (its character, texts and
		/// reward in the master's entry), who waits a day to be met. Adds it and the master's quests to the answer.
		/// </summary>
		private void GiveCasinoQuestChara(JsonObject userData, JsonObject res)
		{
			if (UserList(userData, "userCasinoQuestCharas").Count > 0)
			{
				return;
			}
			JsonObject master = m_state["master"]["casinoQuests"][0].AsObject();
			JsonObject chara = Copy(master["chara"]);
			chara["id"] = NextId();
			chara["cqId"] = Num(master["id"]);
			chara["eAt"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 86400;
			chara["ucqId"] = 0;
			UserList(userData, "userCasinoQuestCharas").Add(chara);
			userData["casinoQuests"] = m_state["master"]["casinoQuests"].DeepClone();
			res["casinoQuests"] = m_state["master"]["casinoQuests"].DeepClone();
			res["userCasinoQuestCharas"] = new JsonArray(Copy(chara));
		}

		/// <summary>
		/// A round of a game played, as Record keeps it (TableServer.cs): each of the user's quests on that game counts it, a win (a win count quest) or the chips won
		/// (a chip quest), and is completed once the count reaches its target (the master's for a win count, the character's
		/// for chips).
		/// </summary>
		private void CountCasinoQuests(JsonObject userData, int game, long won)
		{
			foreach (JsonNode quest in UserList(userData, "userCasinoQuests"))
			{
				JsonObject master = Find(m_state["master"]["casinoQuests"].AsArray(), "id", quest["cqId"]);
				if (Num(quest["state"]) != 2 || Num(master["game"]) != game || won <= 0)
				{
					continue;
				}
				long progress = long.Parse((string)quest["progress"]) + (Num(master["type"]) == 1 ? 1 : won);
				quest["progress"] = progress.ToString();
				quest["state"] = progress >= long.Parse((string)(Num(master["type"]) == 1 ? master : quest)["params"][0]) ? 3 : 2;
			}
		}
	}
}

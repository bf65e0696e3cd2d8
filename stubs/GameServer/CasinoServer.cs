// Stand-in for the game's server: the casino floor's requests: the game list, rewards, shops and exchanges, rankings, friends and the rest of the floor.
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
						["casinoPlaySummary"] = new JsonObject { ["totalBetChip"] = 0, ["totalWinChip"] = 0 },
					};
					foreach (JsonNode reward in UserList(userData, "casinoRewards"))
					{
						reward["new"] = false;
					}
					return unlocked;
			}
			return null;
		}
	}
}

// Stand-in for the game's server: the casino user's own requests: skills, VIP, status, presents, friends and chat, level-up, login bonus, achievements.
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
			return null;
		}
	}
}

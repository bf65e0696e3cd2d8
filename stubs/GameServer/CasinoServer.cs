// Stand-in for the game's server: the casino floor's requests: the game list, rewards, shops and exchanges, rankings, friends and the rest of the floor.
using System.Text.Json.Nodes;

namespace CasinoServer
{
	public partial class GameServer
	{
		private JsonObject AnswerCasino(string path, JsonObject data, JsonObject userData, JsonObject my)
		{
			return null;
		}
	}
}

// Stand-in for the game's server: the slots' spins, and the rooms of daifugo, reversi and putter golf on the tables' WebSocket.
using System.Text.Json.Nodes;

namespace CasinoServer
{
	public partial class GameServer
	{
		private JsonObject AnswerGames(string path, JsonObject data, JsonObject userData, JsonObject my)
		{
			return null;
		}

		private partial bool PlayGameRoom(Table table, JsonObject message)
		{
			return false;
		}
	}
}

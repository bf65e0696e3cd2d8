// Stand-in for the game's server: the rounds of roulette, blackjack, baccarat, sic bo and the pokers on the tables' WebSocket.
using System.Text.Json.Nodes;

namespace CasinoServer
{
	public partial class GameServer
	{
		private JsonObject AnswerTables(string path, JsonObject data, JsonObject userData, JsonObject my)
		{
			return null;
		}

		private partial bool PlayCasinoTable(Table table, JsonObject message)
		{
			return false;
		}
	}
}

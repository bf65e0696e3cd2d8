// Stand-in for the game's server: the start's requests: registration, the account, settings and the tutorial.
using System.Text.Json.Nodes;

namespace CasinoServer
{
	public partial class GameServer
	{
		private JsonObject AnswerStart(string path, JsonObject data, ref JsonObject user)
		{
			return null;
		}
	}
}

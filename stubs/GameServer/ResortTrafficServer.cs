// Stand-in for the game's server: the resort's traffic (buses, cars, planes, ferries), its offices and a friend's resort.
using System.Text.Json.Nodes;

namespace CasinoServer
{
	public partial class GameServer
	{
		/// <summary>
		/// The answer to a resort traffic, office or friend's resort request, or null where the path is not one of them.
		/// </summary>
		private JsonObject AnswerResortTraffic(string path, JsonObject data, JsonObject userData, JsonObject my)
		{
			return null;
		}
	}
}

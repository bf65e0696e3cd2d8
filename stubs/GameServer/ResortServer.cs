// Stand-in for the game's server: the resort's requests that change the user's state.
using System.Text.Json.Nodes;

namespace CasinoServer
{
	public partial class GameServer
	{
		/// <summary>
		/// The answer to a resort request, or null where the path is not one of them.
		/// </summary>
		private JsonObject AnswerResort(string path, JsonObject data, JsonObject userData, JsonObject my)
		{
			switch (path)
			{
			}
			return null;
		}
	}
}

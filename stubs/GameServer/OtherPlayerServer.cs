// Stand-in for the game's server: another user of the state seated at the user's table, as the real server seats others.
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace CasinoServer
{
	public partial class GameServer
	{
		/// <summary>
		/// The other player at a table, seat 2: the first user of the state who is not the user (Rosa, or for
		/// Rosa the first user registered after her), with the chips and the avatar held; null where the user
		/// is alone in the state. The seat plays the plainest way: it places no bet.
		/// </summary>
		private JsonObject OtherPlayer(Table table)
		{
			string myId = table.user["data"]["my"]["id"].ToString();
			foreach (KeyValuePair<string, JsonNode> user in m_state["users"].AsObject())
			{
				JsonObject other = user.Value["data"]["my"].AsObject();
				if (other["id"].ToString() != myId)
				{
					long avatarId = Num(other["avatarId"]) != 0 ? Num(other["avatarId"]) : Num(user.Value["data"]["avatars"][0]["id"]);
					return new JsonObject { ["num"] = 2, ["nm"] = (string)other["name"], ["c"] = Num(other["chip"]), ["uid"] = Num(other["id"]), ["aId"] = avatarId };
				}
			}
			return null;
		}
	}
}

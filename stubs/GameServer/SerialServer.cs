// Stand-in for the game's server: serial and invite codes, each giving its present into the present box once.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace CasinoServer
{
	public partial class GameServer
	{
		/// <summary>
		/// The answer to a serial or invite code request, or null where the path is not one of them.
		/// </summary>
		private JsonObject AnswerSerial(string path, JsonObject data, JsonObject userData, JsonObject my)
		{
			if (userData == null)
			{
				return null;
			}
			switch (path)
			{
				case "/ajax/serial/list":
					// The master's serials, and the invite while the user has entered none
					JsonArray serials = new JsonArray();
					foreach (JsonNode master in m_state["master"]["serials"].AsArray())
					{
						serials.Add(new JsonObject { ["id"] = Num(master["id"]), ["name"] = (string)master["name"], ["endDate"] = (string)master["endDate"] });
					}
					JsonObject result = new JsonObject { ["serials"] = serials };
					if (userData["invitedBy"] == null)
					{
						result["inviteOK"] = true;
					}
					return new JsonObject { ["result"] = result };

				case "/ajax/serial/input":
					// A serial's code gives its present, once a user
					JsonNode serial = m_state["master"]["serials"].AsArray().FirstOrDefault(x => x["id"].ToString() == (string)data["id"]);
					if (serial == null || (string)serial["code"] != (string)data["serialCode"])
					{
						return new JsonObject { ["error"] = "The serial code is wrong." };
					}
					if (UserList(userData, "usedSerials").Any(x => Num(x) == Num(serial["id"])))
					{
						return new JsonObject { ["error"] = "The serial code has been used." };
					}
					UserList(userData, "usedSerials").Add(Num(serial["id"]));
					return GivePresent(userData, serial["present"]);

				case "/ajax/user/inputinvite":
					// Another user's invite code gives the invite present, once
					JsonObject inviter = m_state["users"].AsObject().Select(x => x.Value.AsObject()).FirstOrDefault(x => (string)x["data"]["my"]["inviteCode"] == (string)data["inviteCode"]);
					if (inviter == null || (string)data["inviteCode"] == "" || Num(inviter["data"]["my"]["id"]) == Num(my["id"]))
					{
						return new JsonObject { ["error"] = "The invite code is wrong." };
					}
					if (userData["invitedBy"] != null)
					{
						return new JsonObject { ["error"] = "An invite code has been entered." };
					}
					userData["invitedBy"] = Num(inviter["data"]["my"]["id"]);
					return GivePresent(userData, m_state["master"]["invitePresent"]);
			}
			return null;
		}

		/// <summary>
		/// A present made from the master's, put in the user's present box and answered as the box's new present.
		/// </summary>
		private JsonObject GivePresent(JsonObject userData, JsonNode master)
		{
			JsonObject present = Copy(master);
			present["id"] = Num(m_state["nextId"]);
			m_state["nextId"] = Num(m_state["nextId"]) + 1;
			UserList(userData, "presents").Add(present.DeepClone());
			return new JsonObject { ["presents"] = new JsonArray(present), ["presentCount"] = UserList(userData, "presents").Count };
		}
	}
}

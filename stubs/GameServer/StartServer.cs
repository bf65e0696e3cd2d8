// Stand-in for the game's server: the start's requests: registration, the account, settings and the tutorial.
using System;
using System.Globalization;
using System.Text.Json.Nodes;

namespace CasinoServer
{
	public partial class GameServer
	{
		// The error code of a request under maintenance (NetworkErrorCode.ERR_MAINTENANCE)
		private const int ERR_MAINTENANCE = 1002;

		/// <summary>
		/// Puts the path under maintenance, or takes it out: the state's "maintenance" list.
		/// </summary>
		public void Maintain(string path, bool on)
		{
			lock (m_lock)
			{
				JsonArray maintenance = m_state["maintenance"].AsArray();
				foreach (JsonNode listed in maintenance)
				{
					if ((string)listed == path)
					{
						maintenance.Remove(listed);
						break;
					}
				}
				if (on)
				{
					maintenance.Add(path);
				}
			}
		}

		private JsonObject AnswerStart(string path, JsonObject data, ref JsonObject user)
		{
			foreach (JsonNode listed in m_state["maintenance"].AsArray())
			{
				if ((string)listed == path)
				{
					return new JsonObject { ["errorcode"] = ERR_MAINTENANCE };
				}
			}
			JsonObject my = user != null ? user["data"]["my"].AsObject() : null;
			switch (path)
			{
				case "/ajax/userage/updatebirthday":
					my["birthday"] = (string)data["birthday"];
					return UserAge(my);

				case "/ajax/userage/my":
					return UserAge(my);
			}
			return null;
		}

		/// <summary>
		/// The user's birthday ("yyyy-mm-dd", null until given) and what the age allows: the
		/// community from 18, paying from 20.
		/// </summary>
		private static JsonObject UserAge(JsonObject my)
		{
			string birthday = (string)my["birthday"];
			int age = -1;
			if (birthday != null)
			{
				DateTime born = DateTime.ParseExact(birthday, "yyyy-MM-dd", CultureInfo.InvariantCulture);
				age = DateTime.Today.Year - born.Year - (DateTime.Today.Month < born.Month ? 1 : 0);
			}
			return new JsonObject
			{
				["userAge"] = new JsonObject { ["birthday"] = birthday },
				["ageLimit"] = new JsonObject { ["community"] = age >= 18, ["charge"] = age >= 20 },
			};
		}
	}
}

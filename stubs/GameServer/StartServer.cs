// Stand-in for the game's server: the start's requests: registration, the account, settings and the tutorial.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json.Nodes;

namespace CasinoServer
{
	public partial class GameServer
	{
		// The error code of a request under maintenance (NetworkErrorCode.ERR_MAINTENANCE)
		private const int ERR_MAINTENANCE = 1002;

		// An account made with an address and a password (CreateAccountView's AccountType.Casino)
		private const int ACCOUNT_CASINO = 3;

		// An account linked to the device's account (AccountType.Google)
		private const int ACCOUNT_GOOGLE = 4;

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
				case "/ajax/user/createaccount":
				case "/ajax/user/creategoogleaccount":
					// An account made with an address, or the device's account linked (the sign-in service is not here: a
					// device account sent with its key is taken as it is), with a password typed twice the same
					bool google = path == "/ajax/user/creategoogleaccount";
					if (FindAccount((string)data["account"]) != null || (string)data["account"] == "" || (google && (string)data["accountKey"] == ""))
					{
						return new JsonObject { ["error"] = "That account cannot be used." };
					}
					if ((string)data["password"] == "" || (string)data["password"] != (string)data["confirmPassword"])
					{
						return new JsonObject { ["error"] = "The passwords do not match." };
					}
					user["account"] = new JsonObject { ["account"] = (string)data["account"], ["password"] = (string)data["password"], ["userType"] = google ? ACCOUNT_GOOGLE : ACCOUNT_CASINO };
					return new JsonObject();

				case "/ajax/user/changeaccountpass":
				case "/ajax/user/changepasswordgoogle":
					// The account's password, given the one it has and the new one twice
					if (user["account"] == null || (string)user["account"]["password"] != (string)data["currentPassword"])
					{
						return new JsonObject { ["error"] = "The current password is wrong." };
					}
					if ((string)data["newPassword"] == "" || (string)data["newPassword"] != (string)data["confirmNewPassword"])
					{
						return new JsonObject { ["error"] = "The passwords do not match." };
					}
					user["account"]["password"] = (string)data["newPassword"];
					return new JsonObject();

				case "/ajax/user/checkaccount":
					return user != null && user["account"] != null
						? new JsonObject { ["account"] = new JsonObject { ["account"] = (string)user["account"]["account"], ["userType"] = (int?)user["account"]["userType"] ?? ACCOUNT_CASINO } }
						: new JsonObject();

				case "/ajax/user/authaccount":
					JsonObject owner = FindAccount((string)data["account"]);
					if (owner == null || (string)owner["account"]["password"] != (string)data["password"])
					{
						return new JsonObject { ["error"] = "The account or the password is wrong." };
					}
					// The device takes the account's user: its pass token is sent, its hash answered
					user = owner;
					return new JsonObject { ["userHash"] = (string)owner["userHash"] };

				case "/ajax/setting/usestopper":
					Setting(user)["useStopper"] = int.Parse((string)data["status"]);
					return new JsonObject { ["setting"] = Setting(user).DeepClone() };

				case "/ajax/setting/familysafe":
					// On keeps the password given; off needs the same one
					JsonObject setting = Setting(user);
					bool on = (string)data["status"] == "1";
					bool success = on || (string)data["password"] == (string)user["familySafePassword"];
					if (success)
					{
						setting["familySafe"] = on ? 1 : 0;
						user["familySafePassword"] = on ? (string)data["password"] : null;
					}
					return new JsonObject { ["setting"] = setting.DeepClone(), ["isSuccess"] = success };

				case "/ajax/userage/updatebirthday":
					my["birthday"] = (string)data["birthday"];
					return UserAge(my);

				case "/ajax/userage/my":
					return UserAge(my);
			}
			return null;
		}

		/// <summary>
		/// The user's settings, kept in the data the user's init answers: stopper and family safe, off at first.
		/// </summary>
		private static JsonObject Setting(JsonObject user)
		{
			JsonObject userData = user["data"].AsObject();
			if (userData["setting"] == null)
			{
				userData["setting"] = new JsonObject { ["useStopper"] = 0, ["familySafe"] = 0 };
			}
			return userData["setting"].AsObject();
		}

		private JsonObject FindAccount(string account)
		{
			foreach (KeyValuePair<string, JsonNode> user in m_state["users"].AsObject())
			{
				if (user.Value["account"] != null && (string)user.Value["account"]["account"] == account)
				{
					return user.Value.AsObject();
				}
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

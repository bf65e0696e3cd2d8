// Stand-in for the game's server: answers the client's /ajax/ requests, asset bundles and the online tables' WebSocket on 127.0.0.1, from a small state kept in a JSON file.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace CasinoServer
{
	public partial class GameServer : IDisposable
	{
		// Signing half of the key pair whose public half Cipher holds
		private const string SIGNATURE_PRIVATE_KEY =
			"-----BEGIN PRIVATE KEY-----\n" +
			"MIGHAgEAMBMGByqGSM49AgEGCCqGSM49AwEHBG0wawIBAQQgyiaNytg1EnAPg7u1\n" +
			"5eS1pkAeAsI30B83lr4aIaYIIwehRANCAARcWg6aAJYNvU6NH8U3Io5DdghaBJYt\n" +
			"xcGoXtbtDdfPTjbZt/MGZaXcSa7Jp9RBPqYQl5WBESQEc1RQ6aCY07Lq\n" +
			"-----END PRIVATE KEY-----";

		// Manifest bundle -> the text asset it holds (AssetBundleManifestManager, AssetBundleUtil)
		private static readonly Dictionary<string, string> MANIFESTS = new Dictionary<string, string>
		{
			{ "Manifest__464", "MANIFEST_a" },
			{ "Manifest_Ja__464", "MANIFEST_a_ja" },
			{ "Manifest_En__464", "MANIFEST_a_en" },
		};

		private readonly HttpListener m_listener = new HttpListener();
		private readonly object m_lock = new object();
		private readonly string m_statePath;
		private readonly string m_tempFolder;
		private readonly JsonObject m_state;
		private readonly List<string> m_requests = new List<string>();
		private readonly Dictionary<string, string> m_errors = new Dictionary<string, string>();
		private readonly string m_url;
		private int m_timed;
		private int m_sockets;

		/// <summary>
		/// Serves on 127.0.0.1 at the port, working on the state file the setting CASINO_SERVER_STATE
		/// names, kept between runs and made from state.json where it is missing; unset, on a copy of
		/// state.json in a temp folder.
		/// </summary>
		public GameServer(int port)
		{
			m_statePath = Environment.GetEnvironmentVariable("CASINO_SERVER_STATE");
			if (string.IsNullOrEmpty(m_statePath))
			{
				m_tempFolder = Path.Combine(Path.GetTempPath(), "casino-server-" + Guid.NewGuid().ToString("N"));
				Directory.CreateDirectory(m_tempFolder);
				m_statePath = Path.Combine(m_tempFolder, "state.json");
			}
			if (!File.Exists(m_statePath))
			{
				using (Stream resource = typeof(GameServer).Assembly.GetManifestResourceStream("state.json"))
				using (FileStream file = File.Create(m_statePath))
				{
					resource.CopyTo(file);
				}
			}
			m_state = JsonNode.Parse(File.ReadAllText(m_statePath)).AsObject();

			m_url = "http://127.0.0.1:" + port;
			m_listener.Prefixes.Add(m_url + "/");
			m_listener.Start();
			Task.Run(Listen);
		}

		public string url
		{
			get { return m_url; }
		}

		/// <summary>
		/// A table's phase is timed: its next message goes out on the clock (or went out within the second).
		/// </summary>
		public bool timing
		{
			get { return m_timed > 0; }
		}

		/// <summary>
		/// "GET /ajax/user/metadata", ... in the order received.
		/// </summary>
		public List<string> requests
		{
			get { lock (m_lock) { return new List<string>(m_requests); } }
		}

		/// <summary>
		/// From now on the path is answered with the server's error form, {"error": message};
		/// a null message answers it as before.
		/// </summary>
		public void AnswerError(string path, string message)
		{
			lock (m_lock)
			{
				if (message == null)
				{
					m_errors.Remove(path);
				}
				else
				{
					m_errors[path] = message;
				}
			}
		}

		public static int FreePort()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		public void Dispose()
		{
			m_listener.Close();
			// The open sockets end with it, each settled as it ends
			SpinWait.SpinUntil(() => m_sockets == 0, TimeSpan.FromSeconds(5));
			if (m_tempFolder != null)
			{
				Directory.Delete(m_tempFolder, true);
			}
		}

		private async Task Listen()
		{
			while (m_listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = await m_listener.GetContextAsync();
				}
				catch (Exception)
				{
					return;
				}
				_ = Task.Run(() => Serve(context));
			}
		}

		private async Task Serve(HttpListenerContext context)
		{
			string path = context.Request.Url.AbsolutePath;
			try
			{
				if (context.Request.IsWebSocketRequest)
				{
					await ServeWebSocket(context);
					return;
				}
				if (path.StartsWith("/assets/"))
				{
					ServeBundle(context.Response, path);
				}
				else if (path.StartsWith("/ajax/"))
				{
					ServeAjax(context, path);
				}
				else
				{
					context.Response.StatusCode = 404;
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("[server] " + path + " failed: " + e.Message);
				context.Response.StatusCode = 500;
			}
			context.Response.Close();
		}

		//==========================================================================
		// /ajax/: encrypted form or query field "data" in, encrypted and signed JSON out (HttpAuth)
		//==========================================================================

		private void ServeAjax(HttpListenerContext context, string path)
		{
			NameValueCollection fields = HttpUtility.ParseQueryString(context.Request.Url.Query);
			if (context.Request.HasEntityBody)
			{
				using (StreamReader reader = new StreamReader(context.Request.InputStream))
				{
					fields.Add(HttpUtility.ParseQueryString(reader.ReadToEnd()));
				}
			}
			string pt = context.Request.Headers["X-BRAROVIK-CASINO-PT"];

			lock (m_lock)
			{
				JsonObject user = pt != null ? m_state["users"][pt] as JsonObject : null;
				string key = user != null ? (string)user["userHash"] : Cipher.DEFAULT_NETWORKHASH;
				JsonObject data = new JsonObject();
				if (fields["data"] != null)
				{
					data = JsonNode.Parse(Cipher.DecryptRJ128Byte(key, Cipher.DEFAULT_IV_128, fields["data"])).AsObject();
				}
				m_requests.Add(context.Request.HttpMethod + " " + path);

				string error;
				JsonObject res = m_errors.TryGetValue(path, out error)
					? new JsonObject { ["error"] = error }
					: Answer(path, data, ref user);
				if (user != null && (string)user["pt"] != pt)
				{
					context.Response.Headers["X-BRAROVIK-CASINO-SET-PT"] = (string)user["pt"];
				}
				res["ver"] = (int)m_state["bundleVersion"];
				res["mh"] = Crc(Bundle("Manifest__464"));
				File.WriteAllText(m_statePath, m_state.ToJsonString());

				Console.WriteLine("[server] " + context.Request.HttpMethod + " " + path + " " + data.ToJsonString() + (error != null ? " -> error" : ""));
				WriteEncrypted(context.Response, res.ToJsonString(), key);
			}
		}

		private static void WriteEncrypted(HttpListenerResponse response, string body, string key)
		{
			byte[] plain = Encoding.UTF8.GetBytes(body);
			byte[] packed;
			using (MemoryStream stream = new MemoryStream())
			{
				using (ZLibStream zlib = new ZLibStream(stream, CompressionLevel.Optimal))
				{
					zlib.Write(plain, 0, plain.Length);
				}
				packed = stream.ToArray();
			}
			using (Aes aes = Aes.Create())
			using (ECDsa ecdsa = ECDsa.Create())
			{
				aes.Key = Encoding.UTF8.GetBytes(key);
				ecdsa.ImportFromPem(SIGNATURE_PRIVATE_KEY);
				response.Headers["X-Signature"] = Convert.ToBase64String(ecdsa.SignData(plain, HashAlgorithmName.SHA256));
				byte[] text = Encoding.UTF8.GetBytes(Convert.ToBase64String(aes.EncryptCbc(packed, Encoding.UTF8.GetBytes(Cipher.DEFAULT_IV_128))));
				response.ContentType = "text/plain";
				response.OutputStream.Write(text, 0, text.Length);
			}
		}

		/// <summary>
		/// The answer to one request; keeps what it asks to change in the state.
		/// </summary>
		private JsonObject Answer(string path, JsonObject data, ref JsonObject user)
		{
			JsonObject userData = user != null ? user["data"].AsObject() : null;
			JsonObject my = userData != null ? userData["my"].AsObject() : null;
			ApplySync(data, userData, my);
			switch (path)
			{
				case "/ajax/user/metadata":
					// The master; an event room (its menu game's params event 1) is in the menu while its event is on
					JsonObject metadata = Copy(m_state["master"]);
					JsonArray eventsOn = AnswerCasino("/ajax/schedule/list", new JsonObject(), new JsonObject(), null)["now"].AsArray();
					foreach (JsonNode room in metadata["onlineGames"]["menu"].AsArray().Where(game => Num(game["params"]["event"]) == 1 && !eventsOn.Any(on => Num(on["gameId"]) == Num(game["id"]))).ToList())
					{
						metadata["onlineGames"]["menu"].AsArray().Remove(room);
					}
					return metadata;

				case "/ajax/user/create":
					user = CreateUser((string)data["name"]);
					JsonObject created = Copy(user["data"]);
					created["userHash"] = (string)user["userHash"];
					created["achievements"] = Achievements(user["data"].AsObject());
					return created;

				case "/ajax/user/init":
				case "/ajax/user/refresh":
					if (userData == null)
					{
						return new JsonObject { ["error"] = "unknown user" };
					}
					JsonObject loaded = Copy(userData);
					loaded["achievements"] = Achievements(userData);
					return loaded;

				case "/ajax/user/setavatarid":
					my["avatarId"] = int.Parse((string)data["avatarId"]);
					return new JsonObject { ["my"] = Copy(my) };

				case "/ajax/user/updatename":
					my["name"] = (string)data["name"];
					return new JsonObject { ["my"] = Copy(my) };

				case "/ajax/user/updateappeal":
					my["comment"] = (string)data["ac"];
					return new JsonObject { ["my"] = Copy(my) };

				case "/ajax/debug/addexp":
					my["exp"] = Num(my["exp"]) + Num(data["exp"]);
					return new JsonObject { ["my"] = Copy(my) };

				case "/ajax/user/my":
					return new JsonObject { ["my"] = Copy(my) };

				case "/ajax/tutorial/clear":
					JsonObject userTutorial = new JsonObject { ["tId"] = int.Parse((string)data["tutorialId"]) };
					UserList(userData, "userTutorials").Add(userTutorial);
					return new JsonObject { ["userTutorial"] = Copy(userTutorial) };

				case "/ajax/building/create":
					JsonNode building = null;
					foreach (JsonNode master in m_state["master"]["buildings"].AsArray())
					{
						if (master["id"].ToString() == (string)data["bId"])
						{
							building = master;
						}
					}
					if (building == null)
					{
						return new JsonObject { ["error"] = "unknown building" };
					}
					long id = Num(m_state["nextId"]);
					m_state["nextId"] = id + 1;
					JsonObject userBuilding = new JsonObject
					{
						["id"] = id,
						["bId"] = Num(building["id"]),
						["lv"] = 1,
						["pos"] = int.Parse((string)data["pos"]),
						["state"] = 0,
						["compAt"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + Num(building["time"]),
						["reTime"] = Num(building["time"]),
						["params"] = building["lvParams"].DeepClone(),
					};
					UserList(userData, "userBuildings").Add(userBuilding);
					my["money"] = Num(my["money"]) - Num(building["cost"]);
					// The buildings built, counted for the achievements (AchievementType.BUILDING_COUNT, 21)
					return new JsonObject { ["my"] = Copy(my), ["userBuilding"] = Copy(userBuilding), ["reactionCounts"] = new JsonObject { ["21"] = UserList(userData, "userBuildings").Count } };

				case "/ajax/building/sync":
					return new JsonObject { ["my"] = Copy(my), ["userBuildings"] = UserList(userData, "userBuildings").DeepClone() };

				case "/ajax/onlinegameapp/connect":
					return new JsonObject { ["nodeHost"] = "127.0.0.1", ["nodeUri"] = "ws/" + (my != null ? my["id"].ToString() : "0"), ["nodePorts"] = new JsonArray(new Uri(m_url).Port) };

				case "/ajax/friend/othersdata":
					foreach (KeyValuePair<string, JsonNode> other in m_state["users"].AsObject())
					{
						JsonObject otherData = other.Value["data"].AsObject();
						if (otherData["my"]["id"].ToString() == (string)data["id"])
						{
							return new JsonObject
							{
								["othersData"] = Copy(otherData["my"]),
								["othersBuildings"] = UserList(otherData, "userBuildings").DeepClone(),
								["othersPartitions"] = UserList(otherData, "partitions").DeepClone(),
								["othersDecorations"] = UserList(otherData, "userDecorations").DeepClone(),
								["resortStats"] = otherData["resortStats"].DeepClone(),
								// How the two follow each other; a follower may be removed
								["friendStatus"] = FollowStatus(userData, otherData),
								["isAbleRemoveFollower"] = Follows(otherData, Num(my["id"])),
							};
						}
					}
					return new JsonObject { ["error"] = "unknown user" };

				case "/ajax/userrecovery/addchip":
					// Only a user left without chips is given any; one who holds chips (a game's count may say none, as a
					// slot's after the table's exchange) is refused as the game reads it, recoveried not 0, and goes to the floor
					if (Num(my["chip"]) > 0)
					{
						return new JsonObject { ["recoveried"] = 1, ["my"] = Copy(my) };
					}
					long recovered = Num(m_state["master"]["recoveryChip"]);
					my["chip"] = Num(my["chip"]) + recovered;
					my["recoveryCount"] = Num(my["recoveryCount"]) + 1;
					return new JsonObject { ["recoveried"] = 0, ["result"] = recovered, ["totalCount"] = Num(my["recoveryCount"]), ["my"] = Copy(my) };
			}
			// Each part's requests that change the state: the start's (StartServer.cs), the resort's
			// (ResortServer.cs), the casino floor's (FloorServer.cs, CasinoServer.cs), the tables' (TableServer.cs),
			// the slots' and the board games' (GameRoomServer.cs)
			JsonObject partAnswer = AnswerStart(path, data, ref user) ?? AnswerResort(path, data, userData, my) ?? AnswerFloor(path, data, userData, my) ?? AnswerCasino(path, data, userData, my)
				?? AnswerTables(path, data, userData, my) ?? AnswerGames(path, data, userData, my) ?? AnswerResortTraffic(path, data, userData, my)
				?? AnswerCasinoUser(path, data, userData, my) ?? AnswerSerial(path, data, userData, my)
				?? AnswerResortSea(path, data, userData, my)
				?? AnswerEvents(path, data, userData, my)
				?? AnswerCasinoQuest(path, data, userData, my);
			if (partAnswer != null)
			{
				return partAnswer;
			}
			// Lists and settings the screens read, kept per path in the state
			JsonNode answer = m_state["answers"][path];
			return answer != null ? Copy(answer) : new JsonObject();
		}

		private JsonObject CreateUser(string name)
		{
			long id = Num(m_state["nextUserId"]);
			m_state["nextUserId"] = id + 1;
			JsonObject data = Copy(m_state["newUser"]);
			data["my"]["id"] = id;
			data["my"]["name"] = name;
			data["my"]["inviteCode"] = Convert.ToHexString(RandomNumberGenerator.GetBytes(3));
			JsonObject user = new JsonObject
			{
				["pt"] = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant(),
				["userHash"] = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant(),
				["data"] = data,
			};
			m_state["users"][(string)user["pt"]] = user;
			return user;
		}

		private static JsonArray UserList(JsonObject userData, string key)
		{
			if (userData[key] == null)
			{
				userData[key] = new JsonArray();
			}
			return userData[key].AsArray();
		}

		private static JsonObject Copy(JsonNode node)
		{
			return node.DeepClone().AsObject();
		}

		//==========================================================================
		// Asset bundles: /assets/464/<a|a_ja|a_en>/<name>.unity3d (AssetBundleManager.GetUrl)
		//==========================================================================

		private void ServeBundle(HttpListenerResponse response, string path)
		{
			byte[] bytes;
			lock (m_lock)
			{
				m_requests.Add("GET " + path);
				bytes = Bundle(Path.GetFileNameWithoutExtension(path));
			}
			Console.WriteLine("[server] GET " + path);
			response.ContentType = "application/octet-stream";
			response.OutputStream.Write(bytes, 0, bytes.Length);
		}

		/// <summary>
		/// A bundle's bytes, as the engine stand-in's AssetBundle reads them: a manifest is its
		/// text asset, "TextAsset MANIFEST_a" and then a "name,version,crc" line for each bundle of
		/// the state; any other bundle lists its assets, one "TypeName name" a line. The game's art
		/// is not here, so a bundle the state does not list is served empty.
		/// </summary>
		private byte[] Bundle(string name)
		{
			StringBuilder text = new StringBuilder();
			string manifestAsset;
			if (MANIFESTS.TryGetValue(name, out manifestAsset))
			{
				text.Append("TextAsset " + manifestAsset + "\n");
				if (name == "Manifest__464")
				{
					foreach (KeyValuePair<string, JsonNode> bundle in m_state["bundles"].AsObject())
					{
						text.Append(bundle.Key + "," + (int)m_state["bundleVersion"] + "," + Crc(Bundle(bundle.Key)) + "\n");
					}
				}
			}
			else if (m_state["bundles"][name] != null)
			{
				foreach (JsonNode asset in m_state["bundles"][name].AsArray())
				{
					text.Append((string)asset + "\n");
				}
			}
			return Encoding.UTF8.GetBytes(text.ToString());
		}

		private static uint Crc(byte[] bytes)
		{
			using (MemoryStream stream = new MemoryStream(bytes))
			{
				return Crc32.GetCrc32(stream);
			}
		}

		//==========================================================================
		// The online tables' WebSocket: /ws/<user id> (the node /ajax/onlinegameapp/connect gives);
		// each {"send": kind, ...} is played by the rule of the game the table joined
		//==========================================================================

		private async Task ServeWebSocket(HttpListenerContext context)
		{
			WebSocket socket = (await context.AcceptWebSocketAsync(null)).WebSocket;
			Table table = new Table(this, socket);
			lock (m_lock)
			{
				table.user = FindUser(context.Request.Url.AbsolutePath.Substring("/ws/".Length));
			}
			byte[] buffer = new byte[65536];
			Interlocked.Increment(ref m_sockets);
			try
			{
				while (socket.State == WebSocketState.Open)
				{
					MemoryStream received = new MemoryStream();
					WebSocketReceiveResult result;
					do
					{
						result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
						received.Write(buffer, 0, result.Count);
					}
					while (!result.EndOfMessage);

					if (result.MessageType == WebSocketMessageType.Close)
					{
						await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
						break;
					}
					JsonObject message = JsonNode.Parse(received.ToArray()) as JsonObject;
					if (message == null || message["send"] == null)
					{
						continue;
					}
					Console.WriteLine("[server] websocket " + message.ToJsonString());
					lock (m_lock)
					{
						m_requests.Add("WS " + (string)message["send"]);
						if ((string)message["send"] == "in")
						{
							table.gameId = (int)Num(message["gameId"]);
						}
						if (!PlayCasinoTable(table, message) && !PlayGameRoom(table, message) && !PlayFriendRoom(table, message))
						{
							JsonObject answer = Copy(message);
							answer.Remove("send");
							answer["msg"] = (string)message["send"];
							if ((string)message["send"] == "in")
							{
								// The room as it stands when one joins: no seat has an order or cards yet (daifugo)
								answer["orders"] = new JsonObject();
								answer["trumps"] = new JsonObject();
							}
							if ((string)message["send"] == "chatFree" && table.user != null)
							{
								// A free chat line goes to the floor with its id, its sender's name and its time (AddFreeChat)
								answer["id"] = Num(m_state["nextId"]);
								m_state["nextId"] = Num(m_state["nextId"]) + 1;
								answer["nm"] = (string)table.user["data"]["my"]["name"];
								answer["ts"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
							}
							table.Send(answer);
						}
						File.WriteAllText(m_statePath, m_state.ToJsonString());
					}
				}
			}
			catch (WebSocketException)
			{
				// The device went without closing the socket (the app ended)
			}
			lock (m_lock)
			{
				// A socket that ends on a dealt blackjack hand leaves it as `out` does: the bet lost
				if (table.user != null && TableGame(table.gameId) == 7)
				{
					PlayCasinoTable(table, new JsonObject { ["send"] = "out" });
					File.WriteAllText(m_statePath, m_state.ToJsonString());
				}
			}
			table.Close();
			Interlocked.Decrement(ref m_sockets);
		}

		// Roulette, blackjack, baccarat, sic bo and the pokers (TableServer.cs); false where the
		// message is not theirs
		private partial bool PlayCasinoTable(Table table, JsonObject message);

		// The slots, daifugo, reversi and putter golf (GameRoomServer.cs); false where the message
		// is not theirs
		private partial bool PlayGameRoom(Table table, JsonObject message);

		private JsonObject FindUser(string userId)
		{
			foreach (KeyValuePair<string, JsonNode> user in m_state["users"].AsObject())
			{
				if (user.Value["data"]["my"]["id"].ToString() == userId)
				{
					return user.Value.AsObject();
				}
			}
			return null;
		}

		/// <summary>
		/// One table's connection: the game it joined, the user at it, and the messages sent to it
		/// in order, now or after a time (a round's phases).
		/// </summary>
		public partial class Table
		{
			private readonly GameServer m_server;
			private readonly WebSocket m_socket;
			private CancellationTokenSource m_closed = new CancellationTokenSource();
			private Task m_sending = Task.CompletedTask;

			public Table(GameServer server, WebSocket socket)
			{
				m_server = server;
				m_socket = socket;
			}

			public int gameId { get; set; }

			public JsonObject user { get; set; }

			public void Send(JsonObject message)
			{
				byte[] bytes = Encoding.UTF8.GetBytes(message.ToJsonString());
				lock (m_socket)
				{
					m_sending = m_sending.ContinueWith(_ => m_socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None).Wait()).ContinueWith(_ => { });
				}
			}

			/// <summary>
			/// Runs the action after the seconds, holding the server's state, unless the table has
			/// closed by then; untimed (a turn's time, which waits on the user), it holds no frame to the clock.
			/// </summary>
			public void After(float seconds, Action action, bool timed = true)
			{
				int timing = timed ? 1 : 0;
				Interlocked.Add(ref m_server.m_timed, timing);
				Task.Delay(TimeSpan.FromSeconds(seconds), m_closed.Token).ContinueWith(task =>
				{
					// Its messages are on their way: a second more on the clock, as after a message the client sends
					Task.Delay(TimeSpan.FromSeconds(task.IsCanceled ? 0 : 1)).ContinueWith(_ => Interlocked.Add(ref m_server.m_timed, -timing));
					if (!task.IsCanceled)
					{
						lock (m_server.m_lock)
						{
							action();
							File.WriteAllText(m_server.m_statePath, m_server.m_state.ToJsonString());
						}
					}
				});
			}

			/// <summary>
			/// Ends the timed phases of the room left or of a closed socket; a room joined next on the
			/// same socket times its own.
			/// </summary>
			public void Close()
			{
				m_closed.Cancel();
				m_closed = new CancellationTokenSource();
			}
		}
	}
}

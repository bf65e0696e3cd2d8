// Stand-in for the Unity engine's player: starts the game-server stand-in, registers the prefabs, loads the boot scene and runs its frames.
//
// dotnet run --project stubs/Player [frames] [controller]
//   frames      frames to run at 30 a second; 0 or none: until the first screen after Setup is shown
//               (with a controller: until the screens it leads to have settled)
//   controller  a ControllerName to switch to once the game is up, as a tap on its button would
//               (Other, OtherResort, ChipRecovery, OnlineCasino, Resort and the tables: a new user
//               registered and taken through the first run's talks into the resort first)
// Then the user's lines from standard input, until it ends: tap, type, wait, look (Device.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using CasinoServer;
using UnityEngine;
using Object = UnityEngine.Object;

public static partial class Player
{
	public const float FRAME_TIME = 1f / 30f;

	// The friend kept in the server stand-in's state, whose resort Other and OtherResort open
	public const int FRIEND_USER_ID = 1;

	// Without a frame count a run stops here, two minutes in, if the screen it waits for never shows
	private const int MAX_FRAMES = 3600;

	// A screen counts as shown once it has taken taps this long without a switch or a request (3 seconds)
	public const int SETTLED_FRAMES = 90;

	// ControllerNames whose prefab carries a controller class of another name
	private static readonly Dictionary<ControllerName, string> CONTROLLERS = new Dictionary<ControllerName, string>
	{
		{ ControllerName.Home, "ResortController" },
		{ ControllerName.Other, "OtherResortController" },
	};

	// The table games in the server stand-in's game menu, opened as a tap on the casino's game
	// list opens them
	private static readonly Dictionary<ControllerName, int> TABLE_GAME_IDS = new Dictionary<ControllerName, int>
	{
		{ ControllerName.OnlineRoulette, 101 },
		{ ControllerName.OnlineDrawPoker, 201 },
		{ ControllerName.OnlineSlot2, 301 },
		{ ControllerName.OnlineSlot302, 302 },
		{ ControllerName.OnlineBaccarat, 401 },
		{ ControllerName.OnlineReversi, 501 },
		{ ControllerName.OnlinePutterGolf, 601 },
		{ ControllerName.OnlineBlackjack, 701 },
		{ ControllerName.OnlineTexasHoldEm, 801 },
		{ ControllerName.OnlineFiveReels, 901 },
		{ ControllerName.OnlineDaifugo, 1001 },
		{ ControllerName.OnlineSicBo, 1101 },
	};

	private static readonly Assembly s_game = typeof(CasinoApp).Assembly;

	private static readonly Stopwatch s_clock = Stopwatch.StartNew();

	private static long s_nextFrameTicks;

	private static GameServer s_server;

	/// <summary>
	/// Starts the server stand-in on a free local port and points the engine at it.
	/// </summary>
	public static GameServer StartServer()
	{
		GameServer server = new GameServer(GameServer.FreePort());
		s_server = server;
		Environment.SetEnvironmentVariable("CASINO_SERVER", server.url);
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("UNITY_DATA_PATH")))
		{
			Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Path.Combine(Path.GetTempPath(), "casino-player-" + Guid.NewGuid().ToString("N")));
		}
		return server;
	}

	/// <summary>
	/// Registers every controller prefab and the other prefabs the code loads; returns the
	/// ControllerNames no class serves.
	/// </summary>
	public static List<ControllerName> RegisterPrefabs()
	{
		List<ControllerName> missing = new List<ControllerName>();
		List<Action> controllerSetUps = new List<Action>();
		foreach (ControllerName name in Enum.GetValues(typeof(ControllerName)))
		{
			string className;
			if (!CONTROLLERS.TryGetValue(name, out className))
			{
				className = name + "Controller";
			}
			Type type = s_game.GetType(className);
			if (type != null && typeof(ControllerAbstruct).IsAssignableFrom(type))
			{
				Resources.RegisterPrefab("prefabs/Controllers/" + name, type);
				// Each controller's prefab names its screen
				ControllerName controllerName = name;
				controllerSetUps.Add(() => Resources.SetUpPrefab("prefabs/Controllers/" + controllerName, prefab =>
					typeof(ControllerAbstruct).GetField("m_controllerName", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(prefab.GetComponent<ControllerAbstruct>(), controllerName)));
			}
			else
			{
				missing.Add(name);
			}
		}
		foreach (KeyValuePair<string, string> prefab in PREFABS)
		{
			Type type = prefab.Value == "" ? typeof(Transform) : s_game.GetType(prefab.Value) ?? typeof(Object).Assembly.GetType("UnityEngine." + prefab.Value);
			if (type != null)
			{
				Resources.RegisterPrefab(prefab.Key, type);
			}
		}
		RegisterTitleScene();
		RegisterResortScenes();
		RegisterCasinoScenes();
		RegisterTableScenes();
		RegisterGameScenes();
		RegisterResortTrafficScenes();
		RegisterResortEventScenes();
		RegisterCasinoUserScenes();
		RegisterFriendScenes();
		RegisterStartScenes();
		RegisterResortSeaScenes();
		RegisterFloorScenes();
		controllerSetUps.ForEach(setUp => setUp());
		return missing;
	}

	/// <summary>
	/// The boot scene: one object for each manager the code reaches through Singleton&lt;T&gt;.I
	/// and no prefab brings, and Util, whose Awake hands its string lists to the static lookups.
	/// All are in place before any wakes, as when a scene loads.
	/// </summary>
	public static GameObject LoadBootScene()
	{
		HashSet<string> prefabTypes = new HashSet<string>(PREFABS.Values);
		GameObject scene = new GameObject("BootScene");
		scene.SetActive(false);
		foreach (Type type in s_game.GetTypes())
		{
			if (type.IsAbstract || type.IsGenericType || prefabTypes.Contains(type.Name) || !(IsSingleton(type) || type == typeof(Util)))
			{
				continue;
			}
			// The scene's managers take the place of any loaded before
			for (Object loaded = Object.FindObjectOfType(type); loaded != null; loaded = Object.FindObjectOfType(type))
			{
				Object.DestroyImmediate(((Component)loaded).gameObject);
			}
			Resources.RegisterPrefab("BootScene/" + type.Name, type);
			GameObject manager = (GameObject)Object.Instantiate(Resources.Load("BootScene/" + type.Name), scene.transform);
			manager.name = type.Name;
		}
		SetUpScene(scene);
		scene.SetActive(true);
		return scene;
	}

	/// <summary>
	/// What the scene sets on its objects beyond their classes' defaults.
	/// </summary>
	private static void SetUpScene(GameObject scene)
	{
		// The production server
		CasinoApp app = scene.GetComponentInChildren<CasinoApp>(true);
		SetSceneField(app, "m_env", CasinoApp.Env.Production);

		// No button is pressed when the game starts
		SetSceneField(scene.GetComponentInChildren<ButtonManager>(true), "m_hitButton", null);

		// The two music sources the sound manager's helper crossfades between
		SoundHelper soundHelper = scene.GetComponentInChildren<SoundManager>(true).mainSoundHelper;
		IList bgmSources = SceneField<IList>(soundHelper, "m_bgmAudioSources");
		for (int i = 0; i < 2; i++)
		{
			object bgmSource = Activator.CreateInstance(bgmSources.GetType().GetGenericArguments()[0], true);
			SetSceneField(bgmSource, "audioSource", soundHelper.gameObject.AddComponent<AudioSource>());
			SetSceneField(bgmSource, "defaultVolume", 1f);
			bgmSources.Add(bgmSource);
		}

		// The offscreen plane the post effects draw the scene on
		SceneField<GameObject>(scene.GetComponentInChildren<PostEffectManager>(true), "m_offscreenObject").AddComponent<MeshRenderer>();
	}

	/// <summary>
	/// What the native side sends once the app is up (the game's Start leaves it to this in
	/// release builds).
	/// </summary>
	public static void SendAppStart()
	{
		Object.FindObjectOfType<NativeReceiver>().gameObject.SendMessage("OnStartApp", "");
	}

	/// <summary>
	/// The title's buttons: start and the account link, shown once the opening has played, and
	/// clear cache.
	/// </summary>
	private static void RegisterTitleScene()
	{
		Resources.SetUpPrefab("prefabs/Controllers/Title", prefab =>
		{
			TitleController title = prefab.GetComponent<TitleController>();
			SceneButton(SceneField<GameObject>(title, "m_objStartButton"), "TitleStart");
			// The account link's button and label are in its content, shown to a user not yet registered
			Object.DestroyImmediate(SceneField<GameObject>(title, "m_authAccountButton"));
			SetSceneField(title, "m_authAccountButton", SceneButton(SceneField<GameObject>(title, "m_authAccountContent"), "BtnAuthAccount"));
			SceneField<UILabel>(title, "m_authAccountLabel").transform.SetParent(SceneField<GameObject>(title, "m_authAccountContent").transform, false);
			SceneButton(prefab, "BtnClearCache");
		});
	}

	/// <summary>
	/// A button a saved prefab holds: a child named as the handler's case label, with a Button and
	/// a BoxCollider on the layer the handler's raycast asks (ButtonManager.Raycast's layer 10 by
	/// default).
	/// </summary>
	public static GameObject SceneButton(GameObject parent, string name, int layer = GameObjectLayer.Collider)
	{
		GameObject button = new GameObject(name);
		button.transform.SetParent(parent.transform, false);
		button.layer = layer;
		button.AddComponent<BoxCollider>();
		button.AddComponent<Button>();
		return button;
	}

	private static T SceneField<T>(object owner, string name)
	{
		return (T)SceneFieldInfo(owner, name).GetValue(owner);
	}

	private static void SetSceneField(object owner, string name, object value)
	{
		SceneFieldInfo(owner, name).SetValue(owner, value);
	}

	// The field of that name on the owner's class or the nearest base class that declares it (a base's private field too)
	private static FieldInfo SceneFieldInfo(object owner, string name)
	{
		Type type = owner.GetType();
		while (type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public) == null && type.BaseType != null)
		{
			type = type.BaseType;
		}
		return type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
	}

	private static bool IsSingleton(Type type)
	{
		for (Type t = type.BaseType; t != null; t = t.BaseType)
		{
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Singleton<>))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// One frame. Held to 30 a second while the network or a table's timed phase is under way, so the
	/// game's timers keep their pace; otherwise the next frame comes at once.
	/// </summary>
	public static void Step()
	{
		long wait = s_nextFrameTicks - s_clock.ElapsedTicks;
		if (wait > 0 && (Engine.paced || s_server.timing))
		{
			Thread.Sleep(TimeSpan.FromTicks(wait * TimeSpan.TicksPerSecond / Stopwatch.Frequency));
		}
		s_nextFrameTicks = s_clock.ElapsedTicks + (long)(FRAME_TIME * Stopwatch.Frequency);
		Engine.Step(FRAME_TIME);
	}

	/// <summary>
	/// The first screen after Setup is shown and ready for taps.
	/// </summary>
	public static bool IsUp()
	{
		return CasinoApp.I.currentControllerName != ControllerName.Setup && TakesTaps();
	}

	/// <summary>
	/// The screen takes taps: its controller is ready, and neither the fade plane nor the loading view covers it (the
	/// title fades in once more after it is ready, and only then turns its buttons on).
	/// </summary>
	public static bool TakesTaps()
	{
		ControllerAbstruct controller = CasinoApp.I.currentController;
		PostUIView view = Singleton<PostUIView>.I;
		return controller != null && controller.ready && !SceneField<UISprite>(view, "m_backgroundSprite").gameObject.activeSelf && !view.nowloadingView.IsNowloadingActive();
	}

	/// <summary>
	/// Switches to the controller as a tap on its button would: a table game through the game
	/// list, a friend's resort with the friend's user id.
	/// </summary>
	public static void SwitchTo(ControllerName name)
	{
		int gameId;
		if (TABLE_GAME_IDS.TryGetValue(name, out gameId))
		{
			OnlineCasinoControllerAbstract.SwitchOnlineGameController(gameId);
		}
		else if (name == ControllerName.Movie)
		{
			// Roulette's tutorial movie, not yet watched, plays before the game
			OnlineCasinoControllerAbstract.SwitchOnlineGameController(TABLE_GAME_IDS[ControllerName.OnlineRoulette]);
		}
		else if (name == ControllerName.ChipRecovery)
		{
			// As a table game's result does once all chips are lost
			gameId = TABLE_GAME_IDS[ControllerName.OnlineRoulette];
			Singleton<ServerDataManager>.I.SyncAndPost("/ajax/userrecovery/addchip", new string[0], null, dic =>
				CasinoApp.I.SwitchController(name, new RecoveryResult(gameId, dic)));
		}
		else if (name == ControllerName.Other || name == ControllerName.OtherResort)
		{
			CasinoApp.I.SwitchController(name, FRIEND_USER_ID);
		}
		else
		{
			CasinoApp.I.SwitchController(name);
		}
	}

	public static int Main(string[] args)
	{
		int frames = args.Length > 0 ? int.Parse(args[0]) : 0;
		ControllerName? target = null;
		if (args.Length > 1)
		{
			target = (ControllerName)Enum.Parse(typeof(ControllerName), args[1], true);
		}

		using (GameServer server = StartServer())
		{
			Console.WriteLine("[player] game server stand-in at " + server.url);
			foreach (ControllerName name in RegisterPrefabs())
			{
				Console.WriteLine("[player] no controller class serves ControllerName." + name);
			}
			LoadBootScene();

			ControllerAbstruct shown = null;
			bool switched = false;
			bool registered = false;
			bool typed = false;
			for (int frame = 1; frame <= (frames > 0 ? frames : MAX_FRAMES); frame++)
			{
				Step();
				if (frame == 1)
				{
					SendAppStart();
				}
				CasinoApp app = CasinoApp.I;
				if (app.currentController != shown)
				{
					shown = app.currentController;
					Console.WriteLine("[player] frame " + frame + ": controller " + app.currentControllerName + (shown != null ? " (" + shown.GetType().Name + ")" : ""));
				}
				if (!IsUp())
				{
					continue;
				}
				if (target != null && !switched && !registered && (target == ControllerName.Other || target == ControllerName.OtherResort || target == ControllerName.ChipRecovery || TABLE_GAME_IDS.ContainsKey(target.Value) || target == ControllerName.OnlinePoker || target == ControllerName.OnlineSlot
					|| target == ControllerName.OnlineCasino || target == ControllerName.Resort))
				{
					registered = true;
					// A device that holds a user is past the registration: Setup has loaded that user, whose resort the
					// start takes through what is left of the first run
					typed = app.IsRegistered();
					if (!typed)
					{
						SwitchTo(ControllerName.Register);
					}
					continue;
				}
				if (registered && !typed)
				{
					typed = app.currentController is RegisterController;
					if (typed)
					{
						TypeNewUser("Player");
					}
					continue;
				}
				if (registered && !switched && !FirstRunStep())
				{
					continue;
				}
				if (target != null && !switched)
				{
					switched = true;
					// A table is opened from the casino, whose first visit chooses the avatar the tables show
					if (TABLE_GAME_IDS.ContainsKey(target.Value))
					{
						IntoCasino();
					}
					Console.WriteLine("[player] frame " + frame + ": switching to " + target.Value);
					SwitchTo(target.Value);
					continue;
				}
				if (frames <= 0 && (target == null || switched))
				{
					// The rule each line waits for: the screen has taken taps for SETTLED_FRAMES
					frame += Settle();
					Console.WriteLine("[player] frame " + frame + ": " + app.currentControllerName + " is shown");
					break;
				}
			}
			// The user's lines, once the screen is shown
			for (string line = Console.ReadLine(); line != null; line = Console.ReadLine())
			{
				Console.WriteLine("[player] > " + line);
				Do(line);
			}
			Console.WriteLine("[player] requests the server stand-in answered: " + string.Join(", ", server.requests));
		}
		return 0;
	}
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CasinoServer;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The game started as the Player starts it: the server stand-in, the prefabs, the boot scene,
/// then frames until the first screen after Setup is up. The engine and the game's singletons
/// are one per process, so the game starts once a test run and every fixture shares it.
/// </summary>
public class GameStartFixture : IDisposable
{
	private static GameServer s_server;
	private static readonly List<ControllerName> s_shown = new List<ControllerName>();
	private static List<string> s_requestsWhenUp;

	public GameStartFixture()
	{
		if (s_server != null)
		{
			return;
		}
		s_server = Player.StartServer();
		AppDomain.CurrentDomain.ProcessExit += (sender, e) => s_server.Dispose();
		PlayerPrefs.DeleteAll();
		Player.RegisterPrefabs();
		Player.LoadBootScene();
		Player.Step();
		Player.SendAppStart();
		RunUntil(Player.IsUp, 1800);
		s_requestsWhenUp = s_server.requests;
	}

	public GameServer server
	{
		get { return s_server; }
	}

	/// <summary>
	/// The server stand-in's state as it stands: its users and master data.
	/// </summary>
	public System.Text.Json.Nodes.JsonObject state
	{
		get { return (System.Text.Json.Nodes.JsonObject)typeof(GameServer).GetField("m_state", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(s_server); }
	}

	/// <summary>
	/// The server stand-in's data of the user playing.
	/// </summary>
	public System.Text.Json.Nodes.JsonNode userData
	{
		get { return state["users"].AsObject().Single(user => user.Value["data"]["my"]["id"].ToString() == ServerDataManager.I.user.id.ToString()).Value["data"]; }
	}

	/// <summary>
	/// The server stand-in's next outcomes drawn from a random of the seed (the first deck dealt after it, the first number).
	/// </summary>
	public void DrawsNext(int seed)
	{
		typeof(GameServer).GetField("m_random", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(s_server, new System.Random(seed));
	}

	/// <summary>
	/// The server stand-in ended and started again, as by another run of the start: on the state
	/// file the setting CASINO_SERVER_STATE names, or unset, on a fresh copy of state.json.
	/// </summary>
	public void RestartServer()
	{
		s_server.Dispose();
		s_server = Player.StartServer();
	}

	/// <summary>
	/// The test run on a server stand-in started again on state.json as edited (a user the real server would hold, an
	/// event at another time), then the server started again as before.
	/// </summary>
	public void OnState(Action<System.Text.Json.Nodes.JsonNode> edit, Action test)
	{
		string stateFile = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "casino-state-" + Guid.NewGuid().ToString("N") + ".json");
		using (System.IO.Stream resource = typeof(GameServer).Assembly.GetManifestResourceStream("state.json"))
		{
			System.Text.Json.Nodes.JsonNode state = System.Text.Json.Nodes.JsonNode.Parse(resource);
			edit(state);
			System.IO.File.WriteAllText(stateFile, state.ToJsonString());
		}
		Environment.SetEnvironmentVariable("CASINO_SERVER_STATE", stateFile);
		try
		{
			RestartServer();
			test();
		}
		finally
		{
			Environment.SetEnvironmentVariable("CASINO_SERVER_STATE", null);
			RestartServer();
			System.IO.File.Delete(stateFile);
		}
	}

	/// <summary>
	/// The game started anew on a new device: nothing kept, the boot scene's managers loaded
	/// again, up to the title.
	/// </summary>
	public void NewDevice()
	{
		PlayerPrefs.DeleteAll();
		StartAgain();
	}

	/// <summary>
	/// The game started anew on this device: what it keeps kept, the boot scene's managers loaded
	/// again, up to the first screen that takes taps (a known user's resort).
	/// </summary>
	public void StartAgain()
	{
		// The old run's table closes with it
		Singleton<WebSocketManager>.I.Close();
		Application.RegisterLogCallback(null);
		foreach (Transform root in Object.FindObjectsOfType<Transform>())
		{
			if (root.parent == null)
			{
				Object.DestroyImmediate(root.gameObject);
			}
		}
		Player.LoadBootScene();
		Player.Step();
		Player.SendAppStart();
		RunUntil(Player.IsUp, 1800);
		Player.Settle();
	}

	/// <summary>
	/// The controllers shown since the start, in order.
	/// </summary>
	public List<ControllerName> shown
	{
		get { return s_shown; }
	}

	public List<string> requestsWhenUp
	{
		get { return s_requestsWhenUp; }
	}

	/// <summary>
	/// Runs frames until the condition holds, noting each controller shown; false if it never did.
	/// </summary>
	public bool RunUntil(Func<bool> condition, int maxFrames)
	{
		for (int frame = 0; frame < maxFrames; frame++)
		{
			Player.Step();
			ControllerAbstruct controller = CasinoApp.I.currentController;
			if (controller != null && (s_shown.Count == 0 || s_shown[s_shown.Count - 1] != CasinoApp.I.currentControllerName))
			{
				s_shown.Add(CasinoApp.I.currentControllerName);
			}
			if (condition())
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Runs until the avatar popup (a building or office at its top level gives its avatar) is open, then until its OK
	/// shows, once the avatar's model is in and its effect played (2.6 seconds on); false if it never did.
	/// </summary>
	public bool RunUntilAvatarPopupOK()
	{
		RunUntil(() => Object.FindObjectOfType<AvatarGetPopup>() != null && Object.FindObjectOfType<AvatarGetPopup>().isOpen, 300);
		for (int i = 0; i < 10 && !Player.Do("look").Contains("BtnYes"); i++)
		{
			Player.Do("wait 1");
		}
		return Player.Do("look").Contains("BtnYes");
	}

	public void Dispose()
	{
	}
}

[Collection("GameStart")]
public class GameStartTests
{
	private readonly GameStartFixture m_game;

	public GameStartTests(GameStartFixture game)
	{
		m_game = game;
	}

	[Fact]
	public void StartGoesThroughSetupToTheTitle()
	{
		Assert.Equal(new List<ControllerName> { ControllerName.Setup, ControllerName.Title }, m_game.shown.GetRange(0, 2));
		// A new device has no pass token: Setup loads the master data and the bundle manifest, not the user's data
		Assert.Contains("GET /ajax/user/metadata", m_game.requestsWhenUp);
		Assert.Contains("GET /assets/464/a/Manifest__464.unity3d", m_game.requestsWhenUp);
		Assert.DoesNotContain("GET /ajax/user/init", m_game.requestsWhenUp);
	}

	[Fact]
	public void ServerErrorShowsThePopupAndStartsOverFromSetup()
	{
		m_game.server.AnswerError("/ajax/user/metadata", "The server is busy.");
		CasinoApp.I.SwitchController(ControllerName.Setup);

		Assert.True(m_game.RunUntil(() => CommonUIManager.I.IsActive(), 600));
		Assert.Equal(ControllerName.Setup, CasinoApp.I.currentControllerName);

		// The popups acknowledged (the back key) with the server answering again, the game
		// starts over from Setup and comes back up
		m_game.server.AnswerError("/ajax/user/metadata", null);
		Assert.True(m_game.RunUntil(() =>
		{
			Input.SetKey(KeyCode.Escape, CommonUIManager.I.IsActive() && !Input.GetKey(KeyCode.Escape));
			return Player.IsUp();
		}, 1800));

		// A popup answered with the back key whose answer opens another at once (as the win review's close opens its
		// thanks): the other stays open for its own answer
		Input.SetKey(KeyCode.Escape, false);
		bool thanked = false;
		CommonUIManager.I.ShowPopupYesNo("Review?", false, null, () => CommonUIManager.I.ShowPopup("Thanks", () => thanked = true));
		Input.SetKey(KeyCode.Escape, true);
		Player.Step();
		Input.SetKey(KeyCode.Escape, false);
		Player.Do("wait 1");
		Assert.Contains("(CommonUIManager): \"Thanks\"", Player.Do("look"));
		Player.Do("tap OK");
		Assert.True(thanked);
	}

	[Fact]
	public void TapOnTheTitlesStartTakesANewUserToRegister()
	{
		m_game.NewDevice();

		// A title that comes late (its answers slow, as under load: loaded twice the settled time on) is counted shown
		// only once it takes taps, and the first line is taken
		ControllerAbstruct first = CasinoApp.I.currentController;
		CasinoApp.I.SwitchController(ControllerName.Title);
		m_game.RunUntil(() => CasinoApp.I.currentController is TitleController && CasinoApp.I.currentController != first, 300);
		ControllerAbstruct late = CasinoApp.I.currentController;
		TableScene.SetField(late, "m_IsLoaded", false);
		IEnumerator Answer()
		{
			yield return new WaitForSeconds(2 * Player.SETTLED_FRAMES * Player.FRAME_TIME);
			TableScene.SetField(late, "m_IsLoaded", true);
		}
		late.StartCoroutine(Answer());
		Player.Settle();
		string title = Player.Do("look");
		Assert.Contains("controller Title", title);
		foreach (string button in new[] { "TitleStart", "BtnAuthAccount", "BtnClearCache" })
		{
			Assert.Contains(button, title.Substring(title.IndexOf("taps:")));
		}
		Assert.StartsWith("controller Register", Player.Do("tap TitleStart"));
	}
}

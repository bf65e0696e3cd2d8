using System;
using System.Collections.Generic;
using CasinoServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The game started as the Player starts it: the server stand-in, the prefabs, the boot scene,
/// then frames until the first screen after Setup is up.
/// </summary>
public class GameStartFixture : IDisposable
{
	public readonly GameServer server;
	public readonly List<ControllerName> shown = new List<ControllerName>();
	public readonly List<string> requestsWhenUp;

	public GameStartFixture()
	{
		server = Player.StartServer();
		PlayerPrefs.DeleteAll();
		Player.RegisterPrefabs();
		Player.LoadBootScene();
		Player.Step();
		Player.SendAppStart();
		RunUntil(Player.IsUp, 1800);
		requestsWhenUp = server.requests;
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
			if (controller != null && (shown.Count == 0 || shown[shown.Count - 1] != CasinoApp.I.currentControllerName))
			{
				shown.Add(CasinoApp.I.currentControllerName);
			}
			if (condition())
			{
				return true;
			}
		}
		return false;
	}

	public void Dispose()
	{
		server.Dispose();
	}
}

public class GameStartTests : IClassFixture<GameStartFixture>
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
		Assert.DoesNotContain("GET /ajax/user/init", m_game.requestsWhenUp);
	}

	[Fact]
	public void ServerErrorBringsUpTheErrorPopup()
	{
		m_game.server.AnswerError("/ajax/user/metadata", "The server is busy.");
		CasinoApp.I.SwitchController(ControllerName.Setup);

		Assert.True(m_game.RunUntil(() => CommonUIManager.I.IsActive(), 600));
		Assert.Equal(ControllerName.Setup, CasinoApp.I.currentControllerName);
	}
}

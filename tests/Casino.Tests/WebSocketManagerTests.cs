/*
 * Opens the shared WebSocketManager against the fake server with a listener that records each
 * message. It checks that the node host is set by the connection, that a sent chat comes back to
 * the listener, and that closing leaves the socket shut.
 */
using System;
using System.Collections.Generic;
using BestHTTP.WebSocket;
using Xunit;

[Collection("GameStart")]
public class WebSocketManagerTests
{
	private readonly GameStartFixture m_game;

	public WebSocketManagerTests(GameStartFixture game)
	{
		m_game = game;
	}

	/// <summary>
	/// Only OnMessage does anything: it returns true and records "msg:chatId", so the echoed chat
	/// reads "chat:3".
	/// </summary>
	class Table : WebSocketListener
	{
		public readonly List<string> messages = new List<string>();

		public bool OnMessage(WebSocket web, Dictionary<string, object> json)
		{
			messages.Add((string)json["msg"] + ":" + json["chatId"]);
			return true;
		}

		public void OnClosed(WebSocket web, UInt16 code, string msg) { }

		public void OnDisconnected() { }

		public void OnPause(bool isPause) { }

		public void OnErrorOccured(Exception ex) { }

		public void OnConnectionFailure() { }
	}

	[Fact]
	public void SocketOpensOnTheServersNodeAndHandsItsAnswersToTheListeners()
	{
		var table = new Table();
		var manager = Singleton<WebSocketManager>.I;
		// Clearing the node info first means the host checked after opening must have come from
		// this connection.
		manager.ResetConnectionInfo();
		Assert.True(string.IsNullOrEmpty(manager.NodeInfo.NodeHost));
		manager.AddListener(table);
		bool opened = false;

		manager.Open(null, () => opened = true);
		Assert.True(m_game.RunUntil(() => opened, 300));
		Assert.Equal("127.0.0.1", manager.NodeInfo.NodeHost);

		manager.Send("send", "chat", "chatId", 3);
		Assert.True(m_game.RunUntil(() => table.messages.Count > 0, 300));
		Assert.Equal(new[] { "chat:3" }, table.messages);

		// The listener is removed before closing, so the shared manager keeps no listener for
		// later tests in the collection.
		manager.RemoveListener(table);
		manager.Close();
		Assert.False(manager.IsOpened());
	}
}

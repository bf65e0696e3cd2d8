/*
 * Keeps the one WebSocket the online tables share and fans its events out to registered listeners.
 * Open reuses an open socket, connects to the node already known, or first asks the server's
 * connect endpoint for node info; Connect then builds the ws URI and wires the callbacks. Each
 * callback but OnMessage compares its socket with m_webSocket, so events of a socket that Close or
 * a newer Connect replaced are ignored.
 */
using System;
using System.Collections.Generic;
using BestHTTP.WebSocket;
using MiniJSON;
using UnityEngine;

/// <summary>
/// The online tables' WebSocket: asks the server for its node, opens the socket, sends JSON messages and hands each
/// message received to the listeners.
/// </summary>
public class WebSocketManager : Singleton<WebSocketManager>
{
	private WebSocket m_webSocket;
	private OnlineGameAppInfoModel m_nodeInfo = OnlineGameAppInfoModel.ParseResponse(null);
	private List<WebSocketListener> m_listeners = new List<WebSocketListener>();
	private Action m_openCallback;
	private bool m_isOpened;

	public OnlineGameAppInfoModel NodeInfo { get { return m_nodeInfo; } }

	public void SetNodeInfo(OnlineGameAppInfoModel nodeInfo)
	{
		m_nodeInfo = nodeInfo;
	}

	public void ResetConnectionInfo()
	{
		m_nodeInfo = OnlineGameAppInfoModel.ParseResponse(null);
	}

	public void AddListener(WebSocketListener listener)
	{
		// Duplicates are ignored; listeners are notified in the order they were added.
		if (!m_listeners.Contains(listener))
		{
			m_listeners.Add(listener);
		}
	}

	public void RemoveListener(WebSocketListener listener)
	{
		m_listeners.Remove(listener);
	}

	public bool IsOpened()
	{
		return m_webSocket != null && m_isOpened;
	}

	/// <summary>
	/// Opens the socket to the known node, or first asks the server for one; openCallback runs once the socket is open.
	/// An open socket is reused.
	/// </summary>
	public void Open(string[] args, Action openCallback)
	{
		if (IsOpened())
		{
			if (openCallback != null)
			{
				openCallback();
			}
			return;
		}
		// A second Open before the first connects replaces this callback, so the first never runs,
		// and starts a new socket whose events override the older one's.
		m_openCallback = openCallback;
		if (m_nodeInfo != null && !string.IsNullOrEmpty(m_nodeInfo.NodeHost))
		{
			Connect();
			return;
		}
		Singleton<NetworkManager>.I.Get("/ajax/onlinegameapp/connect", args, null, res =>
		{
			m_nodeInfo = OnlineGameAppInfoModel.ParseResponse(res);
			Connect();
		});
	}

	private void Connect()
	{
		int port = (m_nodeInfo.NodePorts != null && m_nodeInfo.NodePorts.Count > 0) ? m_nodeInfo.NodePorts[UnityEngine.Random.Range(0, m_nodeInfo.NodePorts.Count)] : 80;
		var uri = new Uri("ws://" + m_nodeInfo.NodeHost + ":" + port + "/" + (m_nodeInfo.NodeUri ?? string.Empty).TrimStart('/'));
		m_webSocket = new WebSocket(uri);
		m_webSocket.OnOpen = OnOpen;
		m_webSocket.OnMessage = OnMessage;
		m_webSocket.OnClosed = OnClosed;
		m_webSocket.OnError = OnError;
		m_webSocket.Open();
	}

	private void OnOpen(WebSocket webSocket)
	{
		if (webSocket != m_webSocket)
		{
			return;
		}
		m_isOpened = true;
		var callback = m_openCallback;
		// Cleared before the call so it runs at most once, even if the callback itself calls Open
		// again.
		m_openCallback = null;
		if (callback != null)
		{
			callback();
		}
	}

	private void OnMessage(WebSocket webSocket, string message)
	{
		// Anything that is not a JSON object, including text that does not parse, is dropped.
		var json = Json.Deserialize(message) as Dictionary<string, object>;
		if (json == null)
		{
			return;
		}
		// A copy is walked so a listener may add or remove listeners while handling the event.
		foreach (var listener in m_listeners.ToArray())
		{
			listener.OnMessage(webSocket, json);
		}
	}

	private void OnClosed(WebSocket webSocket, UInt16 code, string message)
	{
		if (webSocket != m_webSocket)
		{
			return;
		}
		m_isOpened = false;
		m_webSocket = null;
		foreach (var listener in m_listeners.ToArray())
		{
			listener.OnClosed(webSocket, code, message);
		}
	}

	private void OnError(WebSocket webSocket, Exception ex)
	{
		if (webSocket != m_webSocket)
		{
			return;
		}
		// An error before the socket ever opened is reported as a connection failure; after
		// opening, as an error followed by a disconnect.
		bool wasOpened = m_isOpened;
		m_isOpened = false;
		m_webSocket = null;
		foreach (var listener in m_listeners.ToArray())
		{
			if (wasOpened)
			{
				listener.OnErrorOccured(ex);
				listener.OnDisconnected();
			}
			else
			{
				listener.OnConnectionFailure();
			}
		}
	}

	public void Send(Dictionary<string, object> message)
	{
		Send(Json.Serialize(message));
	}

	/// <summary>
	/// Sends keys and values given one after another: Send("send", "bet", "value", 10).
	/// </summary>
	public void Send(params object[] keyValues)
	{
		var message = new Dictionary<string, object>();
		// An odd count drops the last key: ("a", 1, "b") gives {"a": 1}; a repeated key keeps its
		// later value.
		for (int i = 0; i + 1 < keyValues.Length; i += 2)
		{
			message[keyValues[i].ToString()] = keyValues[i + 1];
		}
		Send(message);
	}

	public void Send(string json)
	{
		if (!IsOpened())
		{
			Debug.LogWarning("WebSocketManager.Send while closed: " + json);
			return;
		}
		m_webSocket.Send(json);
	}

	public void Close()
	{
		m_openCallback = null;
		if (m_webSocket == null)
		{
			return;
		}
		var webSocket = m_webSocket;
		// Fields are cleared before closing, so the OnClosed this close brings fails the socket
		// check and listeners are not told.
		m_isOpened = false;
		m_webSocket = null;
		webSocket.Close();
	}

	protected override void OnApplicationPause(bool isPause)
	{
		foreach (var listener in m_listeners.ToArray())
		{
			listener.OnPause(isPause);
		}
	}
}

// Stand-in for BestHTTP's WebSocket: hands on to System.Net.WebSockets.ClientWebSocket and raises its events on the main thread, in the frame loop.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP.WebSocket
{
	public delegate void OnWebSocketOpenDelegate(WebSocket webSocket);
	public delegate void OnWebSocketMessageDelegate(WebSocket webSocket, string message);
	public delegate void OnWebSocketClosedDelegate(WebSocket webSocket, UInt16 code, string message);
	public delegate void OnWebSocketErrorDelegate(WebSocket webSocket, Exception ex);

	public sealed class WebSocket
	{
		// Drains the events the socket threads queue, once a frame.
		class EventPump : MonoBehaviour
		{
			void Update()
			{
				Action raise;
				while (s_events.TryDequeue(out raise)) raise();
			}
		}

		static readonly ConcurrentQueue<Action> s_events = new ConcurrentQueue<Action>();
		static EventPump s_pump;

		public OnWebSocketOpenDelegate OnOpen;
		public OnWebSocketMessageDelegate OnMessage;
		public OnWebSocketClosedDelegate OnClosed;
		public OnWebSocketErrorDelegate OnError;

		readonly Uri m_uri;
		ClientWebSocket m_socket;
		Task m_sending = Task.CompletedTask;
		int m_closedRaised;
		bool m_closing;

		public WebSocket(Uri uri)
		{
			m_uri = uri;
		}

		public void Open()
		{
			if (s_pump == null)
			{
				var go = new GameObject("BestHTTP.WebSocket");
				UnityEngine.Object.DontDestroyOnLoad(go);
				s_pump = go.AddComponent<EventPump>();
			}
			m_socket = new ClientWebSocket();
			m_closing = false;
			m_closedRaised = 0;
			ClientWebSocket socket = m_socket;
			Engine.HoldPace(1f);
			Task.Run(() => Receive(socket));
		}

		async Task Receive(ClientWebSocket socket)
		{
			try
			{
				await socket.ConnectAsync(m_uri, CancellationToken.None);
				s_events.Enqueue(() => { if (OnOpen != null) OnOpen(this); });
				var buffer = new byte[8192];
				var message = new MemoryStream();
				while (socket.State == WebSocketState.Open)
				{
					WebSocketReceiveResult result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
					if (result.MessageType == WebSocketMessageType.Close)
					{
						_ = socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
						RaiseClosed((UInt16)(result.CloseStatus ?? WebSocketCloseStatus.NormalClosure), result.CloseStatusDescription);
						return;
					}
					message.Write(buffer, 0, result.Count);
					if (!result.EndOfMessage) continue;
					byte[] data = message.ToArray();
					message.SetLength(0);
					// Each complete message reaches OnMessage decoded as UTF-8 in this stub,
					// binary frames included, whereas BestHTTP hands binary messages to OnBinary
					// instead.
					s_events.Enqueue(() => { if (OnMessage != null) OnMessage(this, Encoding.UTF8.GetString(data)); });
				}
			}
			catch (Exception ex)
			{
				if (m_closing) RaiseClosed((UInt16)WebSocketCloseStatus.NormalClosure, ex.Message);
				else s_events.Enqueue(() => { if (OnError != null) OnError(this, ex); });
			}
		}

		void RaiseClosed(UInt16 code, string message)
		{
			if (Interlocked.Exchange(ref m_closedRaised, 1) == 0) s_events.Enqueue(() => { if (OnClosed != null) OnClosed(this, code, message); });
		}

		public void Send(string message)
		{
			ClientWebSocket socket = m_socket;
			if (socket == null) return;
			byte[] data = Encoding.UTF8.GetBytes(message);
			Engine.HoldPace(1f);
			m_sending = m_sending.ContinueWith(_ => socket.SendAsync(new ArraySegment<byte>(data), WebSocketMessageType.Text, true, CancellationToken.None)).Unwrap()
				.ContinueWith(t => { if (t.IsFaulted) s_events.Enqueue(() => { if (OnError != null) OnError(this, t.Exception.InnerException); }); });
		}

		public void Close()
		{
			const UInt16 code = (UInt16)WebSocketCloseStatus.NormalClosure;
			const string message = "Bye!";
			ClientWebSocket socket = m_socket;
			if (socket == null || m_closing) return;
			m_closing = true;
			Task.Run(async () =>
			{
				try
				{
					await socket.CloseAsync((WebSocketCloseStatus)code, message, CancellationToken.None);
				}
				catch (Exception)
				{
				}
				RaiseClosed(code, message);
			});
		}
	}
}

// Stands in for BestHTTP's WebSocket: a ClientWebSocket whose events arrive in the frame loop.
using System;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityStandIn;

namespace BestHTTP.WebSocket
{
	public class WebSocket
	{
		private readonly Uri _uri;
		private readonly ClientWebSocket _socket = new ClientWebSocket();
		private readonly SemaphoreSlim _sending = new SemaphoreSlim(1, 1);
		private bool _closed;

		public Action<WebSocket> OnOpen;
		public Action<WebSocket, string> OnMessage;
		public Action<WebSocket, Exception> OnError;

		/// <summary>
		/// Never set in this stub, so it is always null. In BestHTTP it holds the request that
		/// performs the upgrade handshake.
		/// </summary>
		public HTTPRequest InternalRequest { get; private set; }
		public bool IsOpen { get; private set; }

		public WebSocket(Uri uri)
		{
			_uri = uri;
		}

		public void Open()
		{
			_ = Run();
		}

		public void Send(string message)
		{
			_ = Write(() => _socket.SendAsync(Encoding.UTF8.GetBytes(message), WebSocketMessageType.Text, true, CancellationToken.None));
		}

		public void Close()
		{
			if (_closed)
				return;
			_closed = true;
			IsOpen = false;
			if (_socket.State == WebSocketState.Open)
				_ = Write(() => _socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None));
			else
				_socket.Abort();
		}

		private async Task Run()
		{
			try
			{
				await _socket.ConnectAsync(_uri, CancellationToken.None);
				Engine.Post(() =>
				{
					if (_closed)
						return;
					IsOpen = true;
					if (OnOpen != null)
						OnOpen(this);
				});

				var buffer = new byte[16384];
				var message = new MemoryStream();
				while (true)
				{
					var part = await _socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
					if (part.MessageType == WebSocketMessageType.Close)
						break;
					message.Write(buffer, 0, part.Count);
					if (!part.EndOfMessage)
						continue;
					// Binary messages are dropped here, whereas BestHTTP hands them to OnBinary.
					if (part.MessageType == WebSocketMessageType.Text)
					{
						var text = Encoding.UTF8.GetString(message.ToArray());
						Engine.Post(() =>
						{
							if (!_closed && OnMessage != null)
								OnMessage(this, text);
						});
					}
					message.SetLength(0);
				}
				if (_socket.State == WebSocketState.CloseReceived)
					await Write(() => _socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None));
				Engine.Post(() => IsOpen = false);
			}
			catch (Exception e)
			{
				Engine.Post(() =>
				{
					IsOpen = false;
					if (!_closed && OnError != null)
						OnError(this, e);
				});
			}
		}

		private async Task Write(Func<Task> operation)
		{
			await _sending.WaitAsync();
			try
			{
				await operation();
			}
			catch (Exception e)
			{
				Engine.Post(() =>
				{
					if (!_closed && OnError != null)
						OnError(this, e);
				});
			}
			finally
			{
				_sending.Release();
			}
		}
	}
}

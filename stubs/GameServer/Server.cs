// Stand-in for the game's server: answers each request from data/ (a 403 with data/<name>.error.json as its body where that file exists), runs the socket session and pushes the events it is given.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace GameServerStandIn
{
	public class Server
	{
		public const string socketPath = "/socket";
		private const string _paymentPrefix = "api/payment/";

		public bool paymentsVerified;
		public event Action<string> onLog;

		private readonly WebApplication _app;
		private readonly string _dataFolder;
		private readonly ConcurrentDictionary<WebSocket, SemaphoreSlim> _sockets = new ConcurrentDictionary<WebSocket, SemaphoreSlim>();
		private readonly ConcurrentDictionary<string, long> _userIds = new ConcurrentDictionary<string, long>();
		private readonly List<string> _log = new List<string>();

		public string url { get; private set; }

		public IReadOnlyList<string> log
		{
			get { lock (_log) { return _log.ToList(); } }
		}

		private Server(string url, string dataFolder)
		{
			this.url = url.TrimEnd('/');
			_dataFolder = dataFolder;
			var builder = WebApplication.CreateBuilder();
			builder.Logging.ClearProviders();
			builder.WebHost.UseUrls(this.url);
			_app = builder.Build();
			_app.UseWebSockets();
			_app.Run(Handle);
		}

		public static Server Start(string url, string dataFolder = null)
		{
			var server = new Server(url, dataFolder ?? Path.Combine(AppContext.BaseDirectory, "data"));
			server._app.StartAsync().GetAwaiter().GetResult();
			return server;
		}

		public void Stop()
		{
			foreach (WebSocket socket in _sockets.Keys)
			{
				socket.Abort();
			}
			_app.StopAsync().GetAwaiter().GetResult();
			_app.DisposeAsync().AsTask().GetAwaiter().GetResult();
		}

		public void Push(string method, string json)
		{
			JsonNode data = string.IsNullOrWhiteSpace(json) ? new JsonObject() : JsonNode.Parse(json);
			var frame = new JsonObject { ["method"] = method, ["data"] = data };
			foreach (WebSocket socket in _sockets.Keys)
			{
				SendAsync(socket, frame.ToJsonString()).GetAwaiter().GetResult();
			}
		}

		private void Log(string line)
		{
			lock (_log)
			{
				_log.Add(line);
			}
			onLog?.Invoke(line);
		}

		private async Task Handle(HttpContext context)
		{
			if (context.Request.Path == socketPath && context.WebSockets.IsWebSocketRequest)
			{
				await RunSocket(await context.WebSockets.AcceptWebSocketAsync());
				return;
			}
			string requestName = context.Request.Path.Value.TrimStart('/');
			string body = await new StreamReader(context.Request.Body).ReadToEndAsync();
			Log($"HTTP {context.Request.Method} {requestName}{context.Request.QueryString} {body}".TrimEnd());

			JsonNode error = ReadData(requestName + ".error");
			if (error != null)
			{
				context.Response.StatusCode = StatusCodes.Status403Forbidden;
				await context.Response.WriteAsync(error.ToJsonString());
				return;
			}

			JsonNode response = Answer(requestName, context.Request.Query["socialId"]);
			var envelope = new JsonObject { ["response"] = response, ["status"] = ReadData("status") ?? new JsonObject() };
			context.Response.ContentType = "application/json";
			await context.Response.WriteAsync(envelope.ToJsonString());
		}

		private JsonNode Answer(string requestName, string socialId)
		{
			if (requestName == "api/session")
			{
				long userId = UserId(socialId);
				return new JsonObject { ["userId"] = userId, ["sid"] = "s" + userId, ["is_new"] = (bool?)ReadData(requestName)?["is_new"] ?? false };
			}
			JsonNode response = ReadData(requestName) ?? new JsonObject();
			if (requestName.StartsWith(_paymentPrefix) && paymentsVerified)
			{
				response = ReadData(requestName + ".verified") ?? response;
			}
			return response;
		}

		private long UserId(string socialId)
		{
			long first = (long?)ReadData("api/me/get")?["userId"] ?? 1;
			return _userIds.GetOrAdd(socialId ?? string.Empty, _ => first + _userIds.Count);
		}

		private JsonNode ReadData(string name)
		{
			string path = Path.Combine(_dataFolder, name + ".json");
			return File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)) : null;
		}

		private async Task RunSocket(WebSocket socket)
		{
			_sockets[socket] = new SemaphoreSlim(1, 1);
			Log("WS open");
			var buffer = new byte[64 * 1024];
			try
			{
				while (socket.State == WebSocketState.Open)
				{
					var message = new MemoryStream();
					WebSocketReceiveResult result;
					do
					{
						result = await socket.ReceiveAsync(buffer, CancellationToken.None);
						message.Write(buffer, 0, result.Count);
					}
					while (!result.EndOfMessage);
					if (result.MessageType == WebSocketMessageType.Close)
					{
						break;
					}
					string text = Encoding.UTF8.GetString(message.ToArray());
					Log("WS in " + text);
					JsonNode frame = JsonNode.Parse(text);
					if ((string)frame?["method"] == "session.start")
					{
						long userId = UserId((string)frame["data"]?["socialId"]);
						var response = new JsonObject { ["sid"] = "s" + userId, ["userId"] = userId };
						var data = new JsonObject { ["response"] = response, ["status"] = ReadData("status") ?? new JsonObject() };
						await SendAsync(socket, new JsonObject { ["method"] = "session.start", ["data"] = data }.ToJsonString());
					}
				}
			}
			catch (WebSocketException)
			{
			}
			finally
			{
				_sockets.TryRemove(socket, out _);
				Log("WS closed");
			}
		}

		private async Task SendAsync(WebSocket socket, string text)
		{
			if (!_sockets.TryGetValue(socket, out SemaphoreSlim gate))
			{
				return;
			}
			await gate.WaitAsync();
			try
			{
				Log("WS out " + text);
				await socket.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, CancellationToken.None);
			}
			catch (WebSocketException)
			{
			}
			finally
			{
				gate.Release();
			}
		}
	}
}

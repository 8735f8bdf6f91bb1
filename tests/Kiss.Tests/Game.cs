/*
 * Sets up one game per test: a fresh data folder from World.Fresh, a loopback URL on a free port,
 * and, unless told otherwise, a Server fed from the build's data folder. Answering instead copies
 * the server data into the game's folder, writes the canned JSON answers there, and only then
 * starts the server. Tests then call Start or StartInLobby to build and activate the scene, drive
 * it through Engine, and read the server's request log through Count, Sent and WaitSent. Dispose
 * stops the server and puts back every environment variable changed through Setting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using GameServerStandIn;
using Kiss.Host;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace Kiss.Tests
{
	// The game started as the host starts it, against the server's stand-in on a free loopback port.
	public sealed class Game : IDisposable
	{
		public readonly string dataPath;
		public readonly string url;
		public Server server;
		public GameObject root;
		/// <summary>
		/// Holds each variable's value from before its first Setting call, or null if it was unset;
		/// Dispose writes these back, and null deletes the variable.
		/// </summary>
		private readonly Dictionary<string, string> _formerSettings = new Dictionary<string, string>();

		public Game(bool startServer = true)
		{
			dataPath = World.Fresh();
			// There is no trailing slash here; Start adds one when it builds the scene.
			url = "http://127.0.0.1:" + Loopback.FreePort();
			if (startServer)
			{
				StartServer();
			}
		}

		// A game whose server answers each named request with the given fields over its own copy of the data.
		public static Game Answering(params (string request, string json)[] answers)
		{
			var game = new Game(startServer: false);
			World.CopyServerData(game.serverData);
			foreach (var answer in answers)
			{
				game.Answer(answer.request, answer.json);
			}
			// The server starts only after all answers are on disk, so the game's first requests
			// already see them.
			game.server = Server.Start(game.url, game.serverData);
			return game;
		}

		public string serverData
		{
			get { return Path.Combine(dataPath, "server-data"); }
		}

		/// <summary>
		/// Writes the answer to serverData/&lt;request&gt;.json, creating folders for paths such as
		/// api/room/get. If that file already holds a JSON object and the new answer is an object
		/// too, only the given top-level fields are replaced. For example, {"a":1,"b":2} merged
		/// with {"b":3} becomes {"a":1,"b":3}; in every other case the file is overwritten.
		/// </summary>
		public void Answer(string request, string json)
		{
			string answer = Path.Combine(serverData, request + ".json");
			Directory.CreateDirectory(Path.GetDirectoryName(answer));
			JsonNode given = JsonNode.Parse(json);
			if (File.Exists(answer) && given is JsonObject fields && JsonNode.Parse(File.ReadAllText(answer)) is JsonObject merged)
			{
				foreach (var field in fields.ToArray())
				{
					// The value is cloned because a JsonNode that already has a parent cannot be
					// attached to a second object.
					merged[field.Key] = field.Value?.DeepClone();
				}
				given = merged;
			}
			File.WriteAllText(answer, given.ToJsonString());
		}

		// Sets an environment setting (README, Settings) until the game is disposed.
		public void Setting(string name, string value)
		{
			// TryAdd keeps only the first recorded value, so calling Setting twice for one name
			// still restores the value from before the first call.
			_formerSettings.TryAdd(name, Environment.GetEnvironmentVariable(name));
			Environment.SetEnvironmentVariable(name, value);
		}

		// A 1x1 PNG image file under the game's data folder.
		public string Photo(string name)
		{
			string path = Path.Combine(dataPath, name);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(path, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg=="));
			return path;
		}

		public int Count(string request, string fragment = "")
		{
			// Counts log lines that start with "HTTP" and whose third space-separated token, with
			// any query string removed, equals request exactly. The line must also contain
			// fragment; the default empty fragment matches every line for that path.
			return server.log.Count(l => l.StartsWith("HTTP") && l.Split(' ')[2].Split('?')[0] == request && l.Contains(fragment));
		}

		public bool Sent(string request, string fragment = "")
		{
			return Count(request, fragment) > 0;
		}

		public void WaitSent(string request, string fragment = "")
		{
			Assert.True(Engine.RunUntil(() => Sent(request, fragment), 10f), request + " " + fragment + " was not sent");
		}

		public void StartServer()
		{
			server = Server.Start(url, Path.Combine(AppContext.BaseDirectory, "data"));
		}

		public void Start(params int[] connectRetryDelay)
		{
			// The override is set before SetActive(true), so it is already in place when the root
			// becomes active; with no arguments the initializer keeps its own delay.
			root = SceneBuilder.Build(url + "/");
			if (connectRetryDelay.Length > 0)
			{
				root.GetComponent<GameInitializer>().connectRetryDelay = connectRetryDelay;
			}
			root.SetActive(true);
		}

		public Game StartInLobby()
		{
			try
			{
				Start();
				WaitFor<Kiss.UI.LobbyScreenView>();
				return this;
			}
			catch
			{
				// Callers often write Game.Answering(...).StartInLobby() inside using, so if this
				// throws no using block holds the game; disposing here stops the server and
				// restores settings.
				Dispose();
				throw;
			}
		}

		public void Restart()
		{
			// Keeps the same data folder and the running server, so the second start sees whatever
			// the first one saved.
			World.NewProcess(dataPath);
			Start();
		}

		public static bool Shows<T>() where T : Component
		{
			T view = UnityEngine.Object.FindObjectOfType<T>();
			return view != null && view.gameObject.activeInHierarchy;
		}

		public void WaitFor<T>(float seconds = 30f) where T : Component
		{
			Assert.True(Engine.RunUntil(Shows<T>, seconds), typeof(T).Name + " was not shown");
		}

		public void Dispose()
		{
			// The server is null when the game was built with startServer false and never started.
			server?.Stop();
			foreach (var setting in _formerSettings)
			{
				Environment.SetEnvironmentVariable(setting.Key, setting.Value);
			}
		}
	}
}

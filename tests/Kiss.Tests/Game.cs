using System;
using System.IO;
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

		public Game(bool startServer = true)
		{
			dataPath = World.Fresh();
			url = "http://127.0.0.1:" + Loopback.FreePort();
			if (startServer)
			{
				StartServer();
			}
		}

		public void StartServer()
		{
			server = Server.Start(url, Path.Combine(AppContext.BaseDirectory, "data"));
		}

		public void Start(params int[] connectRetryDelay)
		{
			root = SceneBuilder.Build(url + "/");
			if (connectRetryDelay.Length > 0)
			{
				root.GetComponent<GameInitializer>().connectRetryDelay = connectRetryDelay;
			}
			root.SetActive(true);
		}

		public void Restart()
		{
			Engine.Reset(dataPath);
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
			server?.Stop();
		}
	}
}

/*
 * Reset clears the world, asset and scene tables, clock and prefs; Step runs one frame, and
 * RunFor, RunUntil and Run repeat it, with Pace sleeping out each frame to the target rate (30
 * when unset). Run also feeds lines read on a background thread into Input until quit.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using UnityEngine;

namespace UnityStandIn
{
	// The control of the engine stand-in: the world, the frame loop, the scene and prefab table and the typed input.
	public static class Engine
	{
		public static Func<string, string> console;
		public static string resourcesFolder;
		public static Action<GameObject> onBuilt;
		static bool _quit;
		static double _frameStart;

		public static bool quitRequested
		{
			get { return _quit; }
		}

		public static void Reset(string persistentDataPath)
		{
			World.Clear();
			Assets.Clear();
			Scenes.Clear();
			Time.Reset();
			PlayerPrefs.Reset();
			Application.ClearHandlers();
			Application.persistentDataPath = persistentDataPath;
			Application.targetFrameRate = -1;
			_quit = false;
		}

		public static void Step()
		{
			if (World.inStep)
				throw new InvalidOperationException("Engine.Step called inside a frame");
			_frameStart = Time.realtimeSinceStartup;
			World.Step();
		}

		static void Pace()
		{
			int fps = Application.targetFrameRate > 0 ? Application.targetFrameRate : 30;
			double wait = _frameStart + 1.0 / fps - Time.realtimeSinceStartup;
			if (wait > 0)
				Thread.Sleep(TimeSpan.FromSeconds(wait));
		}

		public static void RunFor(float seconds)
		{
			float end = Time.realtimeSinceStartup + seconds;
			do
			{
				Step();
				Pace();
			}
			while (Time.realtimeSinceStartup < end && !_quit);
		}

		public static bool RunUntil(Func<bool> condition, float timeoutSeconds)
		{
			float end = Time.realtimeSinceStartup + timeoutSeconds;
			while (!condition())
			{
				if (Time.realtimeSinceStartup >= end || _quit)
					return false;
				Step();
				Pace();
			}
			return true;
		}

		public static void Post(Action action)
		{
			World.posted.Enqueue(action);
		}

		public static void RegisterScene(string sceneName, Type rootComponent)
		{
			Assets.scenes[sceneName] = rootComponent;
		}

		public static void RegisterPrefab(string resourcePath, Type rootComponent)
		{
			Assets.prefabs[resourcePath] = rootComponent;
		}

		public static GameObject Build(params Type[] components)
		{
			return Serialized.Build(components);
		}

		public static string Input(string line)
		{
			string output = TypedInput.Run(line);
			if (!string.IsNullOrEmpty(output))
				Console.Out.WriteLine(output);
			return output;
		}

		public static void Run(TextReader input)
		{
			ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
			Thread reader = new Thread(() =>
			{
				string line;
				while ((line = input.ReadLine()) != null)
					lines.Enqueue(line);
				lines.Enqueue("quit");
			});
			reader.IsBackground = true;
			reader.Start();
			while (!_quit)
			{
				Step();
				while (!_quit && lines.TryDequeue(out string line))
					Input(line);
				Pace();
			}
			World.Broadcast("OnApplicationQuit", null);
		}

		internal static void Quit()
		{
			_quit = true;
		}
	}
}

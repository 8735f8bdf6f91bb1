using System;
using System.Collections;
using System.IO;
using System.Reflection;
using Kiss.IAP;
using Kiss.Network;
using Kiss.Room;
using Mellemex.Utils;
using UnityStandIn;
using Xunit;

namespace Kiss.Tests
{
	public static class World
	{
		public static string Fresh()
		{
			// A GUID directory gives each test its own saved data.
			string path = Path.Combine(Path.GetTempPath(), "kiss-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(path);
			NewProcess(path);
			return path;
		}

		// A new process of the game: a new engine world over the same saved data, none of the statics the game keeps;
		// the room's delegates of the world that ends are finalized with it, not in the next one, which has no room yet.
		public static void NewProcess(string path)
		{
			// Finalizers of objects that are already unreachable run here, while the ending world
			// still exists.
			GC.Collect();
			GC.WaitForPendingFinalizers();
			foreach (RoomState room in UnityEngine.Object.FindObjectsOfType<RoomState>())
			{
				foreach (object roomDelegate in (IEnumerable)typeof(RoomState).GetField("_eventsDelegates", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(room))
				{
					GC.SuppressFinalize(roomDelegate);
				}
			}
			// Rooms must be found before the reset, which replaces the world they live in.
			Engine.Reset(path);
			((IDictionary)typeof(BackendConnection).GetField("_eventListeners", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
			foreach (string field in new[] { "_storeController", "_storeExtensionProvider" })
			{
				typeof(MobilePayments).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			}
		}

		public static void CopyServerData(string target)
		{
			string source = Path.Combine(AppContext.BaseDirectory, "data");
			foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
			{
				string copy = Path.Combine(target, Path.GetRelativePath(source, file));
				Directory.CreateDirectory(Path.GetDirectoryName(copy));
				// Without overwrite this throws if the file already exists, so the target must
				// hold no server data yet.
				File.Copy(file, copy);
			}
		}

		public static void Run(IEnumerator routine, float timeoutSeconds = 10f)
		{
			bool done = false;
			CoroutinesHost.StartCoroutine(Wrap(routine, () => done = true));
			// RunUntil returns false once the timeout passes first.
			Assert.True(Engine.RunUntil(() => done, timeoutSeconds), "the coroutine did not finish in time");
		}

		private static IEnumerator Wrap(IEnumerator routine, Action onDone)
		{
			yield return routine;
			onDone();
		}
	}
}

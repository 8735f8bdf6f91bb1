/*
 * Gives callers a yieldable handle on a shared asset bundle download. A coroutine can yield the
 * Reference until the load finishes, then read bundle, or read error when isFailed is set.
 */
using Kiss.Utils.Network;
using UnityEngine;

namespace Kiss.Utils
{
	public static class RemoteAssetBundle
	{
		public class Reference : CustomYieldInstruction
		{
			private readonly RemoteAssetLoad<AssetBundle> _load;

			internal Reference(RemoteAssetLoad<AssetBundle> load)
			{
				_load = load;
			}

			public string url { get { return _load.url; } }
			public AssetBundle bundle { get { return _load.asset; } }
			public string error { get { return _load.error; } }
			public bool isReady { get { return _load.isDone; } }
			/// <summary>
			/// Failure means the load finished with an error; bundle stays null in that case.
			/// </summary>
			public bool isFailed { get { return _load.isDone && _load.error != null; } }

			public override bool keepWaiting
			{
				get { return !_load.isDone; }
			}
		}

		public static Reference GetAssetBundle(string url, GameObject owner = null)
		{
			return new Reference(RemoteAssetLoad<AssetBundle>.Acquire(url));
		}
	}
}

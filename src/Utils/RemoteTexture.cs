/*
 * Gives callers a disposable, yieldable handle on a shared texture download. Dispose gives back
 * this handle's share of the load, and the texture can be destroyed once no handle holds it.
 */
using System;
using Kiss.Utils.Network;
using UnityEngine;

namespace Kiss.Utils
{
	public static class RemoteTexture
	{
		public class Reference : CustomYieldInstruction, IDisposable
		{
			private readonly RemoteAssetLoad<Texture2D> _load;
			private bool _disposed;

			internal Reference(RemoteAssetLoad<Texture2D> load)
			{
				_load = load;
			}

			public string url { get { return _load.url; } }
			/// <summary>
			/// After Dispose the texture is hidden, since it may already have been destroyed.
			/// </summary>
			public Texture2D texture { get { return _disposed ? null : _load.asset; } }
			public string error { get { return _load.error; } }
			public bool isReady { get { return _load.isDone; } }
			public bool isFailed { get { return _load.isDone && _load.error != null; } }

			public override bool keepWaiting
			{
				get { return !_load.isDone; }
			}

			public void Dispose()
			{
				// Repeat calls return here, so the count drops only once per handle.
				if (_disposed)
				{
					return;
				}
				_disposed = true;
				_load.Release();
			}
		}

		public static Reference GetTexture(string url, GameObject owner = null)
		{
			return new Reference(RemoteAssetLoad<Texture2D>.Acquire(url));
		}
	}
}

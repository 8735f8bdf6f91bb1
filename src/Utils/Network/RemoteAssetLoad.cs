/*
 * Reference-counted downloads of type T, shared per URL. Acquire returns the existing load for a
 * URL or creates one and starts its coroutine, and each caller balances it with one Release. When
 * the count reaches zero the entry leaves the static cache and a Unity Object asset is destroyed.
 * Failed loads also leave the cache, so the next Acquire starts over.
 */
using System.Collections;
using System.Collections.Generic;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.Utils.Network
{
	public class RemoteAssetLoad<T> where T : class
	{
		private static readonly Dictionary<string, RemoteAssetLoad<T>> _loads = new Dictionary<string, RemoteAssetLoad<T>>();

		public readonly string url;
		public T asset { get; private set; }
		public string error { get; private set; }
		public bool isDone { get; private set; }
		public int references { get; private set; }

		private RemoteAssetLoad(string url)
		{
			this.url = url;
		}

		public static RemoteAssetLoad<T> Acquire(string url)
		{
			// Null becomes empty so it can serve as a dictionary key; Process then fails it at
			// once.
			url = url ?? string.Empty;
			RemoteAssetLoad<T> load;
			if (!_loads.TryGetValue(url, out load))
			{
				load = new RemoteAssetLoad<T>(url);
				_loads.Add(url, load);
				CoroutinesHost.StartCoroutine(load.Process());
			}
			load.references++;
			return load;
		}

		public void Release()
		{
			references--;
			if (references > 0)
			{
				return;
			}
			// A newer load may already hold this URL after this one was dropped, so only this
			// load's own entry is removed.
			if (_loads.TryGetValue(url, out RemoteAssetLoad<T> cached) && cached == this)
			{
				_loads.Remove(url);
			}
			Object unityAsset = asset as Object;
			if (unityAsset != null)
			{
				Object.Destroy(unityAsset);
			}
			asset = null;
		}

		private IEnumerator Process()
		{
			if (string.IsNullOrEmpty(url))
			{
				error = "Url is empty";
				_loads.Remove(url);
				isDone = true;
				yield break;
			}
			var request = new UrlRequest<T> { url = url };
			yield return request.ProcessTask();
			if (request.state == AsyncTask.State.Failed || request.result == null)
			{
				error = string.IsNullOrEmpty(request.error) ? "Couldn't load " + url : request.error;
				if (_loads.TryGetValue(url, out RemoteAssetLoad<T> cached) && cached == this)
				{
					_loads.Remove(url);
				}
			}
			else if (references <= 0)
			{
				Object unityResult = request.result as Object;
				if (unityResult != null)
				{
					Object.Destroy(unityResult);
				}
			}
			else
			{
				asset = request.result;
			}
			isDone = true;
		}
	}
}

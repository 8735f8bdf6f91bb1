/*
 * Caches parts of backend responses keyed by the server's "smartetag" header. The header holds
 * tags separated by '|', and each tag index matches the response properties marked with
 * [SmartTag(index)]. CheckServerRequestCache either stores every tagged group of a new URL in its
 * own file, or, for a known URL, refills the response properties of unchanged tags from disk and
 * rewrites the files of changed ones. A JSON library file maps each URL to its tags, file names
 * and app version, and is loaded in the constructor. File writes run on background threads.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using System.Threading;
using Kiss.Statistics;
using Kiss.Utils.Network;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Mellemex.Utils;
using System.Linq;
using Kiss.Artifacts;
using System.Reflection;

namespace Kiss.Network
{
	public class BackendRequestsCache
	{
		const string _cachedRequestsPath = "backendCache";
		const string _cachedRequestsLibPath = "library";
		/// <summary>
		/// URL to cache entry; it is loaded from the library file and updated in memory before each
		/// library save.
		/// </summary>
		Dictionary<string, ServerResponseCache> _cachedRequests = new Dictionary<string, ServerResponseCache>();
		static readonly object _libraryLock = new object();
		/// <summary>
		/// Counts library save requests so that a background save can see it has been superseded.
		/// </summary>
		int _librarySaveIndex;

		public BackendRequestsCache()
		{
			var cachedDataPath = Path.Combine(Application.persistentDataPath, _cachedRequestsPath);
			if (!Directory.Exists(cachedDataPath))
				return;

			var cachedRequestsPath = Path.Combine(cachedDataPath, _cachedRequestsLibPath);
			if (!File.Exists(cachedRequestsPath))
				return;

			var packedData = "";
			try
			{
				packedData = File.ReadAllText(cachedRequestsPath);
			}
			catch (Exception e)
			{
				Statistic.SendError(ErrorsKeys.failedReadSmartTagsCache);
				Debug.LogError("Failed to read backend cache library: " + e.Message);
				// The dictionary stays empty, so every URL is treated as new.
				return;
			}
			
			try
			{
				// If parsing throws, the empty dictionary from the field initializer is kept.
				_cachedRequests = JsonConvert.DeserializeObject<Dictionary<string, ServerResponseCache>>(packedData);
			}
			catch (Exception e)
			{
				Statistic.SendError(ErrorsKeys.failedReadSmartTagsCache);
				Debug.LogError("Failed to parse backend cache library: " + e.Message);
			}
		}
		/// <summary>
		/// Removes the whole cache directory with the library and all data files; the in-memory
		/// dictionary of an existing instance is not changed.
		/// </summary>
		public static void ClearCache()
		{
			var cachedDataPath = Path.Combine(Application.persistentDataPath, _cachedRequestsPath);
			if (!Directory.Exists(cachedDataPath))
				return;

			Directory.Delete(cachedDataPath, true);
		}
		public List<string> GetSmartTagsForRequest(string url)
		{
			// We clear cache when updating app
			if (this._cachedRequests != null && this._cachedRequests.ContainsKey(url) && this._cachedRequests[url] != null && this._cachedRequests[url].version == Application.version)
				return this._cachedRequests[url].smartTags;
			
			return null;
		}
		
		public void CheckServerRequestCache<ResponseDataType>(UrlRequest<BackendConnection.ServerResponseData<ResponseDataType>> request) where ResponseDataType : new()
		{
			// No smart tag header
			if (!request.responseHeaders.ContainsKey("smartetag") || request.responseHeaders["smartetag"].Count == 0)
				return;

			SingletonMonoBehaviour<PerformanceStatistics>.instance.TrackLoadingTime("Beginning smart tag cache checking");

			try
			{
				// Only the first header value is used; an example value "a|b|c" gives three tags
				// with indexes 0 to 2.
				var serverTags = request.responseHeaders["smartetag"][0];
				var serverTagsList = serverTags.Split('|').ToList();

				Debug.Log("Checking smart tag request: " + serverTags);
				
				var smartTaggedFields = this.GetSmartTaggedFieldsFromType(typeof(ResponseDataType));

				// New request, never saved before
				if (!this._cachedRequests.ContainsKey(request.url))
					this.SaveRequestCache(request, serverTagsList, smartTaggedFields);
				else
				{
					// Append or cache data
					AppendRequestCache(request, serverTagsList, smartTaggedFields, this._cachedRequests[request.url]);
				}
			}
			catch (Exception e)
			{
				Statistic.SendError(ErrorsKeys.failedCheckSmartTagsCache);
				Debug.LogError("Cache error: " + e);
			}

			SingletonMonoBehaviour<PerformanceStatistics>.instance.TrackLoadingTime("End smart tag cache checking");
		}
		
		// smartTag => Field
		Dictionary<int, List<PropertyInfo>> GetSmartTaggedFieldsFromType(Type type)
		{
			var fields = new Dictionary<int, List<PropertyInfo>>();
			var properties = type.GetProperties();
			foreach (var p in properties)
			{
				// Using: [SmartTag(0)], [SmartTag(1)], ...
				var smartTags = p.GetCustomAttributes(typeof(SmartTag), true);
				if (smartTags.Length == 0)
					continue;

				var smartTag = smartTags[0] as SmartTag;
				if (fields.ContainsKey(smartTag.idx))
					fields[smartTag.idx].Add(p);
				else
					fields.Add(smartTag.idx, new List<PropertyInfo>() { p });
			}

			return fields;
		}

		void SaveServerRequestsLibrary()
		{
			// The dictionary is serialized on the calling thread, so the background thread writes
			// this snapshot.
			var packedData = JsonConvert.SerializeObject(this._cachedRequests);
			var requestsCount = this._cachedRequests.Count;
			var saveIdx = Interlocked.Increment(ref this._librarySaveIndex);

			var cachedDataPath = Path.Combine(Application.persistentDataPath, _cachedRequestsPath);
			new Thread(() =>
			{
				lock (_libraryLock)
				{
					// Inside the lock, a save whose index is lower than the latest one returns, so
					// a burst of saves writes only the newest snapshot.
					if (saveIdx < Volatile.Read(ref this._librarySaveIndex))
						return;
					Debug.Log("Saving smart tags cache library: " + requestsCount + " requests");
					var cachedRequestsPath = Path.Combine(cachedDataPath, _cachedRequestsLibPath);
					try
					{
						if (!Directory.Exists(cachedDataPath))
							Directory.CreateDirectory(cachedDataPath);
						
						File.WriteAllText(cachedRequestsPath, packedData);
					}
					catch (Exception e)
					{
						Statistic.SendError(ErrorsKeys.failedWriteSmartTagsCache);
						Debug.LogError("Failed to save backend cache library: " + e.Message);
					}
				}
			}).Start();
		}

		/// <summary>
		/// On a new thread, writes the given properties of the response as one JSON object, keyed
		/// by the JsonProperty name when it is set and by the property name otherwise. Properties
		/// whose value is null are left out.
		/// </summary>
		void SaveRequestTagCache<ResponseDataType>(List<PropertyInfo> fields, ResponseDataType requestResponse, string cacheFileName)
		{
			var cachedDataPath = Path.Combine(Application.persistentDataPath, _cachedRequestsPath);
			new Thread(() =>
			{
				JObject tagJson = new JObject();
				foreach (var field in fields)
				{
					var jsonPropertyName = field.Name;

					var attrs = field.GetCustomAttributes(typeof(JsonPropertyAttribute), true);
					if (attrs.Length > 0)
					{
						var attr = attrs[0] as JsonPropertyAttribute;
						if (!string.IsNullOrEmpty(attr.PropertyName))
							jsonPropertyName = attr.PropertyName;
					}
					
					var fieldVal = field.GetValue(requestResponse, null);
					JToken fieldJson = null;
					if (fieldVal != null)
					{
						fieldJson = JToken.FromObject(fieldVal);
					}
					else continue;

					if (fieldJson != null)
					{
						tagJson[jsonPropertyName] = fieldJson;
					}
				}
				
				var packedData = JsonConvert.SerializeObject(tagJson);
				var cacheFilePath = Path.Combine(cachedDataPath, cacheFileName);

				if (!Directory.Exists(cachedDataPath))
					Directory.CreateDirectory(cachedDataPath);
				try
				{
					File.WriteAllText(cacheFilePath, packedData);
				}
				catch (Exception e)
				{
					Statistic.SendError(ErrorsKeys.failedWriteSmartTagsCache);
					Debug.LogError("Failed to save cache file: " + cacheFilePath + ": " + e.Message);
				}
			}).Start();
		}

		void SaveRequestCache<ResponseDataType>(UrlRequest<BackendConnection.ServerResponseData<ResponseDataType>> request, List<string> smartETags, Dictionary<int, List<PropertyInfo>> fields) where ResponseDataType : new()
		{
			if (request.result == null)
				return;

			Debug.Log("Cache all data");
			var cache = new ServerResponseCache();
			cache.smartTags = smartETags;
			// Each tag gets a new GUID file name, whether or not any property carries its index.
			cache.dataFileNames = smartETags.Select(x => Guid.NewGuid().ToString()).ToList();
			cache.version = Application.version;

			// Example: tags "a|b|c" with properties marked [SmartTag(0)] and [SmartTag(2)] write
			// files for indexes 0 and 2 only; index 1 keeps its name without a file.
			for (var i = 0; i < smartETags.Count; i++)
			{
				// No data with such fields
				if (!fields.ContainsKey(i))
					continue;
				
				this.SaveRequestTagCache(fields[i], request.result.response, cache.dataFileNames[i]);
			}

			// The caller has already checked that the URL is new, so Add does not meet an existing
			// key.
			this._cachedRequests.Add(request.url, cache);

			SaveServerRequestsLibrary();
		}

		void AppendRequestCache<ResponseDataType>(UrlRequest<BackendConnection.ServerResponseData<ResponseDataType>> request, List<string> smartETags, Dictionary<int, List<PropertyInfo>> fields, ServerResponseCache cache) where ResponseDataType : new()
		{
			if (request.result == null)
				return;

			Debug.Log("Append data");
			// Flag to define if local cache library must be saved
			var libChanged = false;
			// After an app version change, every tag takes the rewrite branch, even if it equals
			// the stored one.
			bool forceUpdateCache = Application.version != cache.version;
			for (var i = 0; i < smartETags.Count; i++)
			{
				SingletonMonoBehaviour<PerformanceStatistics>.instance.TrackLoadingTime("Process tag " + i);
				// Example: stored "a|b" and server "a|x": index 0 copies the saved values back
				// into the response, and index 1 overwrites its file and marks the library as
				// changed.
				if (smartETags[i] == cache.smartTags[i] && !forceUpdateCache)
				{
					Debug.Log("Append tag " + i + ": " + smartETags[i]);
					if (!fields.ContainsKey(i))
						continue;
					var cacheFilePath = Path.Combine(Path.Combine(Application.persistentDataPath, _cachedRequestsPath), cache.dataFileNames[i]);
					// A missing or unreadable file leaves those properties as the server sent
					// them.
					if (!File.Exists(cacheFilePath))
					{
						Debug.LogError("Can not load request cache file: " + cacheFilePath);
						continue;
					}
					string packedData = null;
					try
					{
						packedData = File.ReadAllText(cacheFilePath);
					}
					catch (Exception e)
					{
						Statistic.SendError(ErrorsKeys.failedReadSmartTagsCacheFile);
						Debug.LogError("Can not load request cache file: " + cacheFilePath + ": " + e.Message);
						continue;
					}

					var cachedData = JsonConvert.DeserializeObject<JToken>(packedData);
					foreach (var field in fields[i])
					{
						var jsonPropertyName = field.Name;

						var attrs = field.GetCustomAttributes(typeof(JsonPropertyAttribute), true);
						if (attrs.Length > 0)
						{
							var attr = attrs[0] as JsonPropertyAttribute;
							if (!string.IsNullOrEmpty(attr.PropertyName))
								jsonPropertyName = attr.PropertyName;
						}

						// Only keys present in the saved JSON are set, converted to the property's
						// type; null values were never saved.
						if (cachedData[jsonPropertyName] != null)
						{
							field.SetValue(request.result.response, cachedData[jsonPropertyName].ToObject(field.PropertyType), null);
						}
					}
				}
				else
				{
					Debug.Log("Cache tag " + i + ": " + smartETags[i] + " - " + cache.smartTags[i]);

					// Cache new data and update library
					cache.smartTags[i] = smartETags[i];
					cache.version = Application.version;
					if (fields.ContainsKey(i))
						this.SaveRequestTagCache(fields[i], request.result.response, cache.dataFileNames[i]);

					// The library file is rewritten only when a tag or the version changed.
					libChanged = true;
				}
			}

			SingletonMonoBehaviour<PerformanceStatistics>.instance.TrackLoadingTime("Before library save");
			if (libChanged)
				SaveServerRequestsLibrary();
			SingletonMonoBehaviour<PerformanceStatistics>.instance.TrackLoadingTime("End library save");
		}

		/// <summary>
		/// smartTags and dataFileNames are parallel lists: the file at each index holds the data of
		/// the tag at that index, and version records the app version that wrote them.
		/// </summary>
		class ServerResponseCache
		{
			public string version;
			public List<string> smartTags = new List<string>();
			public List<string> dataFileNames = new List<string>();
		}
	}
}

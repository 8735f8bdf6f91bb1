// Stands in for UnityEngine.PlayerPrefs: kept in a JSON file under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}

		static readonly object _lock = new object();
		static Store _store;

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
		}

		static Store S
		{
			get
			{
				if (_store == null)
					_store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
				return _store;
			}
		}

		internal static void Reset()
		{
			lock (_lock)
				_store = null;
		}

		static void Set<T>(Dictionary<string, T> into, string key, T value)
		{
			lock (_lock)
			{
				S.ints.Remove(key);
				S.strings.Remove(key);
				into[key] = value;
				// Writes the file on every set or delete, where Unity keeps changes in memory
				// until Save or quit.
				Save();
			}
		}

		static T Get<T>(Dictionary<string, T> from, string key, T defaultValue)
		{
			lock (_lock)
				return from.TryGetValue(key, out T v) ? v : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Set(S.ints, key, value);
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			return Get(S.ints, key, defaultValue);
		}

		public static void SetString(string key, string value)
		{
			Set(S.strings, key, value ?? "");
		}

		public static string GetString(string key)
		{
			return GetString(key, "");
		}

		public static string GetString(string key, string defaultValue)
		{
			return Get(S.strings, key, defaultValue);
		}

		public static bool HasKey(string key)
		{
			lock (_lock)
				return S.ints.ContainsKey(key) || S.strings.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			lock (_lock)
			{
				S.ints.Remove(key);
				S.strings.Remove(key);
				Save();
			}
		}

		public static void DeleteAll()
		{
			lock (_lock)
			{
				_store = new Store();
				Save();
			}
		}

		public static void Save()
		{
			lock (_lock)
			{
				Directory.CreateDirectory(Application.persistentDataPath);
				File.WriteAllText(FilePath, JsonSerializer.Serialize(S));
			}
		}
	}
}

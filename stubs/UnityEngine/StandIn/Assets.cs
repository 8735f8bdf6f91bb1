/*
 * Makes on first Load the assets Unity would read from the build, and caches each by path until
 * Clear or its destruction. A prefab is built from the root type its name maps to. A
 * ScriptableObject takes its fields from a JSON file under the resources folder. A plain file
 * there becomes a TextAsset.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine;

namespace UnityStandIn
{
	// The scene and prefab table and the shipped data files that stand in for Unity's assets.
	static class Assets
	{
		internal static readonly Dictionary<string, Type> scenes = new Dictionary<string, Type>();
		internal static readonly Dictionary<string, Type> prefabs = new Dictionary<string, Type>();
		static readonly Dictionary<string, UnityEngine.Object> _loaded = new Dictionary<string, UnityEngine.Object>();
		static readonly JsonSerializerOptions _json = new JsonSerializerOptions
		{
			IncludeFields = true,
			PropertyNameCaseInsensitive = true,
			Converters = { new JsonStringEnumConverter() }
		};

		internal static void Clear()
		{
			_loaded.Clear();
		}

		internal static UnityEngine.Object Load(string path, Type type)
		{
			if (!_loaded.TryGetValue(path, out UnityEngine.Object asset) || !asset)
			{
				asset = Make(path, type);
				if (asset == null)
					return null;
				_loaded[path] = asset;
			}
			if (asset is GameObject go && typeof(Component).IsAssignableFrom(type))
				return go.GetComponent(type);
			return type.IsInstanceOfType(asset) ? asset : null;
		}

		static UnityEngine.Object Make(string path, Type type)
		{
			if (prefabs.TryGetValue(path, out Type root) || prefabs.TryGetValue(Path.GetFileName(path), out root))
			{
				if (typeof(ScriptableObject).IsAssignableFrom(root))
					return Data(path, root);
				GameObject go = Serialized.Build(root);
				Engine.onBuilt?.Invoke(go);
				go.name = Path.GetFileName(path);
				Serialized.MakeAsset(go);
				go._activeSelf = true;
				return go;
			}
			if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
				return Data(path, type);
			string file = FindFile(path);
			if (type == typeof(UnityEngine.Object) && FindType(Path.GetFileName(path)) is Type named)
				return Data(path, named);
			if (file != null && (type == typeof(UnityEngine.Object) || type == typeof(TextAsset)))
				return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
			return null;
		}

		static string FindFile(string path)
		{
			if (string.IsNullOrEmpty(Engine.resourcesFolder))
				return null;
			string full = Path.Combine(Engine.resourcesFolder, path);
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir))
				return null;
			if (File.Exists(full))
				return full;
			foreach (string f in Directory.GetFiles(dir, Path.GetFileName(full) + ".*"))
				return f;
			return null;
		}

		static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try
				{
					types = a.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types;
				}
				foreach (Type t in types)
					if (t != null && t.Name == name && typeof(ScriptableObject).IsAssignableFrom(t) && !t.IsAbstract)
						return t;
			}
			return null;
		}

		static ScriptableObject Data(string path, Type type)
		{
			ScriptableObject so = ScriptableObject.CreateInstance(type);
			so.name = Path.GetFileName(path);
			string file = FindFile(path);
			if (file != null)
			{
				using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
					foreach (FieldInfo f in Serialized.Fields(type))
						if (doc.RootElement.TryGetProperty(f.Name, out JsonElement e))
							f.SetValue(so, e.Deserialize(f.FieldType, _json));
			}
			Serialized.Fill(so, null, new HashSet<Type> { type });
			return so;
		}
	}
}

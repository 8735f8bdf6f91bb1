/*
 * Load finds the path or its file name in the scene table and builds the root in a posted action;
 * a handle is list index plus one, 0 meaning none.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace UnityStandIn
{
	// The loaded scenes: each one is the root built from the table.
	static class Scenes
	{
		internal class Data
		{
			internal string name;
			internal string path;
			internal bool loaded;
			internal readonly List<GameObject> roots = new List<GameObject>();
		}

		internal static readonly List<Data> loaded = new List<Data>();

		internal static void Clear()
		{
			loaded.Clear();
		}

		internal static Data Get(int handle)
		{
			return handle > 0 && handle <= loaded.Count ? loaded[handle - 1] : null;
		}

		internal static int Find(string name)
		{
			for (int i = loaded.Count - 1; i >= 0; i--)
				if (loaded[i].loaded && (loaded[i].name == name || loaded[i].path == name))
					return i + 1;
			return 0;
		}

		internal static AsyncOperation Load(string path)
		{
			string name = Path.GetFileName(path);
			if (!Assets.scenes.TryGetValue(path, out System.Type root) && !Assets.scenes.TryGetValue(name, out root))
			{
				Debug.LogError("Scene '" + path + "' couldn't be loaded because it has not been added to the build settings");
				return null;
			}
			AsyncOperation op = new AsyncOperation();
			Engine.Post(() =>
			{
				Data scene = new Data { name = name, path = path, loaded = true };
				loaded.Add(scene);
				GameObject go = Serialized.Build(root);
				Engine.onBuilt?.Invoke(go);
				scene.roots.Add(go);
				go.SetActive(true);
				op.Complete();
			});
			return op;
		}

		internal static AsyncOperation Unload(int handle)
		{
			Data scene = Get(handle);
			if (scene == null || !scene.loaded)
				return null;
			scene.loaded = false;
			AsyncOperation op = new AsyncOperation();
			Engine.Post(() =>
			{
				foreach (GameObject go in scene.roots)
					if (go)
						World.DestroyNow(go);
				op.Complete();
			});
			return op;
		}
	}
}

// Stands in for UnityEngine.SceneManagement: scenes built from the stand-in's scene table.
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single,
		Additive
	}

	public struct Scene
	{
		internal int _handle;

		public GameObject[] GetRootGameObjects()
		{
			List<GameObject> list = new List<GameObject>();
			Scenes.Data data = Scenes.Get(_handle);
			if (data != null)
				foreach (GameObject go in data.roots)
					if (go)
						list.Add(go);
			return list.ToArray();
		}
	}

	public class SceneManager
	{
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			// The mode is ignored: no other scene is unloaded, as Unity does for Single.
			return Scenes.Load(sceneName);
		}

		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			return Scenes.Unload(scene._handle);
		}

		public static Scene GetSceneByName(string name)
		{
			return new Scene { _handle = Scenes.Find(name) };
		}
	}
}

// Stands in for UnityEngine.Resources: prefabs from the stand-in's table, data assets from shipped files.
using System;
using UnityStandIn;

namespace UnityEngine
{
	public class Resources
	{
		public static Object Load(string path)
		{
			return Assets.Load(path, typeof(Object));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			return Assets.Load(path, systemTypeInstance);
		}

		public static T Load<T>(string path) where T : Object
		{
			return Assets.Load(path, typeof(T)) as T;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			op.Complete();
			return op;
		}
	}
}

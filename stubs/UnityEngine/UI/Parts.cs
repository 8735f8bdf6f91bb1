using UnityEngine;

namespace UnityStandIn
{
	// The child objects that Unity's UI menu items give a control, made when first asked for since no prefab holds them.
	static class Parts
	{
		internal static T Child<T>(Component owner, string name) where T : Component
		{
			var go = new GameObject(name);
			go.transform.SetParent(owner.transform, false);
			return go.transform as T ?? go.AddComponent<T>();
		}
	}
}

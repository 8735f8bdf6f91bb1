/*
 * Copies an object and its serialized fields; for a GameObject or component, Tree rebuilds the
 * hierarchy and maps sources to copies before fields are copied through that map.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandIn
{
	// Instantiate: a copy of a GameObject tree with its components and serialized values, references inside the tree remapped.
	static class Cloner
	{
		internal static UnityEngine.Object Clone(UnityEngine.Object original, Transform parent)
		{
			// A null original logs an error and returns null here, unlike Unity, which throws.
			if (!original)
			{
				Debug.LogError("The Object you want to instantiate is null.");
				return null;
			}
			GameObject source = original is GameObject g ? g : (original as Component)?.gameObject;
			if (source == null)
			{
				UnityEngine.Object copy = (UnityEngine.Object)World.Create(original.GetType());
				Serialized.CopyFields(original, copy, new Dictionary<UnityEngine.Object, UnityEngine.Object>(), 0);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<UnityEngine.Object, UnityEngine.Object> map = new Dictionary<UnityEngine.Object, UnityEngine.Object>();
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = Tree(source, null, map, pairs);
			root.name = source.name + "(Clone)";
			foreach (KeyValuePair<Component, Component> p in pairs)
				Serialized.CopyFields(p.Key, p.Value, map, 0);
			if (parent != null)
				root.transform.SetParent(parent, false);
			root.SetActive(source._activeSelf);
			return map[original];
		}

		static GameObject Tree(GameObject source, Transform parent, Dictionary<UnityEngine.Object, UnityEngine.Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject go = new GameObject(source.name);
			go._synthesized = source._synthesized;
			go.SetActive(false);
			if (parent != null)
				go.transform.SetParent(parent, false);
			go.layer = source.layer;
			go.tag = source.tag;
			map[source] = go;
			map[source.transform] = go.transform;
			Transform st = source.transform, dt = go.transform;
			dt.localPosition = st.localPosition;
			dt.localEulerAngles = st.localEulerAngles;
			dt.localScale = st.localScale;
			if (st is RectTransform sr && dt is RectTransform dr)
			{
				dr.anchorMin = sr.anchorMin;
				dr.anchorMax = sr.anchorMax;
				dr.pivot = sr.pivot;
				dr.sizeDelta = sr.sizeDelta;
			}
			foreach (Component c in source._components)
			{
				if (c is Transform || c._destroyed)
					continue;
				Component copy = (Component)World.Create(c.GetType());
				copy._gameObject = go;
				go._components.Add(copy);
				if (copy is MonoBehaviour mb)
					World.behaviours.Add(mb);
				if (c is Behaviour b)
					((Behaviour)copy).enabled = b.enabled;
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in st._children)
				Tree(child.gameObject, dt, map, pairs).SetActive(child.gameObject._activeSelf);
			return go;
		}
	}
}

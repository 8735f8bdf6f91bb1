/*
 * Picks the serialized fields of a type and caches them per type: every storable field of engine
 * types, elsewhere only public or SerializeField ones, readonly and NonSerialized fields never.
 * Copy uses that list to copy values deeply, mapping Unity objects through the given map and
 * leaving values past depth ten unchanged. Fill puts blanks into null or destroyed fields, from
 * empty strings and lists to new GameObjects, components and assets, while the set of types on the
 * creation path stops a type from filling itself endlessly. Build makes an inactive GameObject
 * with the given components and fills them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace UnityStandIn
{
	// The fields Unity serializes, and the values its loader leaves in them when no scene or prefab file is there.
	static class Serialized
	{
		static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

		internal static bool IsEngineType(Type t)
		{
			return t.Assembly == typeof(Serialized).Assembly;
		}

		static bool IsBase(Type t)
		{
			return t == typeof(object) || t == typeof(UnityEngine.Object) || t == typeof(Component) || t == typeof(Behaviour)
				|| t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(RectTransform);
		}

		internal static FieldInfo[] Fields(Type type)
		{
			if (_fields.TryGetValue(type, out FieldInfo[] found))
				return found;
			bool engine = IsEngineType(type);
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && !IsBase(t); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !Storable(f.FieldType))
						continue;
					if (engine || f.IsPublic || f.IsDefined(typeof(SerializeField), false))
						list.Add(f);
				}
			found = list.ToArray();
			_fields[type] = found;
			return found;
		}

		static bool Storable(Type t)
		{
			if (t.IsArray)
				return t.GetArrayRank() == 1 && Storable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return Storable(t.GetGenericArguments()[0]);
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(UnityEngine.Object).IsAssignableFrom(t))
				return true;
			if (t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t) || t.Assembly == typeof(object).Assembly)
				return false;
			return t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false);
		}

		static bool IsSerializableClass(Type t)
		{
			return t.IsClass && t != typeof(string) && !t.IsArray && !typeof(UnityEngine.Object).IsAssignableFrom(t)
				&& !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && Storable(t);
		}

		internal static object Copy(object value, Dictionary<UnityEngine.Object, UnityEngine.Object> map, int depth)
		{
			if (value == null)
				return null;
			if (value is UnityEngine.Object o)
				return map.TryGetValue(o, out UnityEngine.Object c) ? c : o;
			Type t = value.GetType();
			if (t.IsValueType || t == typeof(string) || depth > 10)
				return value;
			if (value is Array a)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
					copy.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
				return copy;
			}
			if (value is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in list)
					copy.Add(Copy(item, map, depth + 1));
				return copy;
			}
			object obj = World.Create(t);
			CopyFields(value, obj, map, depth + 1);
			return obj;
		}

		internal static void CopyFields(object from, object to, Dictionary<UnityEngine.Object, UnityEngine.Object> map, int depth)
		{
			foreach (FieldInfo f in Fields(from.GetType()))
				f.SetValue(to, Copy(f.GetValue(from), map, depth));
		}

		internal static void Fill(object target, GameObject owner, HashSet<Type> path)
		{
			if (IsEngineType(target.GetType()))
				return;
			foreach (FieldInfo f in Fields(target.GetType()))
			{
				object v = f.GetValue(target);
				if (v != null && !(v is UnityEngine.Object uo && !uo))
					continue;
				object blank = Blank(f.FieldType, f.Name, owner, path);
				if (blank != null)
					f.SetValue(target, blank);
			}
		}

		static object Blank(Type t, string name, GameObject owner, HashSet<Type> path)
		{
			if (t == typeof(string))
				return "";
			if (t.IsArray)
				return Array.CreateInstance(t.GetElementType(), 0);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return Activator.CreateInstance(t);
			if (t.IsValueType || t.IsAbstract || path.Contains(t))
				return null;
			HashSet<Type> deeper = IsEngineType(t) ? path : new HashSet<Type>(path) { t };
			if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
			{
				GameObject go = new GameObject(name);
				go._synthesized = true;
				if (owner != null)
					go.transform.SetParent(owner.transform, false);
				else
					MakeAsset(go);
				Component added = t == typeof(GameObject) ? null : World.AddComponent(go, t, true, deeper);
				foreach (Component c in go._components.ToArray())
					if (!(c is Transform))
						Fill(c, go, deeper);
				return t == typeof(GameObject) ? go : (object)added;
			}
			if (typeof(ScriptableObject).IsAssignableFrom(t))
			{
				ScriptableObject so = ScriptableObject.CreateInstance(t);
				Fill(so, null, deeper);
				return so;
			}
			if (typeof(UnityEngine.Object).IsAssignableFrom(t))
			{
				UnityEngine.Object asset = (UnityEngine.Object)World.Create(t);
				asset.name = name;
				return asset;
			}
			if (IsSerializableClass(t))
			{
				object obj = World.Create(t);
				Fill(obj, owner, deeper);
				return obj;
			}
			return null;
		}

		internal static void MakeAsset(GameObject go)
		{
			go._asset = true;
			World.RemoveRoot(go);
		}

		internal static GameObject Build(params Type[] components)
		{
			GameObject go = new GameObject(components[0].Name);
			go._synthesized = true;
			go.SetActive(false);
			foreach (Type component in components)
				go.AddComponent(component);
			HashSet<Type> path = new HashSet<Type>(components.Where(c => !IsEngineType(c)));
			foreach (Component c in go._components.ToArray())
				if (!(c is Transform))
					Fill(c, go, path);
			return go;
		}
	}
}

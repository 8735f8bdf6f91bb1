using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace UnityStandIn
{
	// The one world of the engine stand-in: the objects, the life cycle and the frame.
	static class World
	{
		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
		static readonly List<Invocation> _invokes = new List<Invocation>();
		static readonly List<KeyValuePair<UnityEngine.Object, float>> _destroys = new List<KeyValuePair<UnityEngine.Object, float>>();
		static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
		internal static int frame;
		internal static bool inStep;

		class Invocation
		{
			internal MonoBehaviour owner;
			internal string method;
			internal float at;
			internal float repeat;
		}

		internal static void Clear()
		{
			foreach (GameObject root in roots)
				MarkDestroyed(root.transform);
			roots.Clear();
			behaviours.Clear();
			coroutines.Clear();
			_invokes.Clear();
			_destroys.Clear();
			while (posted.TryDequeue(out _))
			{
			}
			frame = 0;
			inStep = false;
		}

		static void MarkDestroyed(Transform t)
		{
			foreach (Transform child in t._children)
				MarkDestroyed(child);
			foreach (Component c in t._gameObject._components)
				c._destroyed = true;
			t._gameObject._destroyed = true;
		}

		internal static void Safe(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		internal static void AddObject(GameObject go)
		{
			roots.Add(go);
		}

		internal static void AddRoot(GameObject go)
		{
			if (!go._asset && !roots.Contains(go))
				roots.Add(go);
		}

		internal static void RemoveRoot(GameObject go)
		{
			roots.Remove(go);
		}

		internal static int RootIndex(GameObject go)
		{
			return roots.IndexOf(go);
		}

		internal static Component AddComponent(GameObject go, Type type, bool fill = false, HashSet<Type> path = null)
		{
			if (typeof(Transform).IsAssignableFrom(type))
				return go.transform;
			if (type.IsAbstract || type.IsInterface || !typeof(Component).IsAssignableFrom(type))
			{
				Debug.LogError("AddComponent: cannot add " + type.FullName);
				return null;
			}
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && go.GetComponent(req) == null)
						AddComponent(go, req);
			Component c = (Component)Create(type);
			c._gameObject = go;
			go._components.Add(c);
			if (fill)
				Serialized.Fill(c, go, path ?? new HashSet<Type> { type });
			if (c is MonoBehaviour mb)
			{
				behaviours.Add(mb);
				if (go.activeInHierarchy)
					Activate(mb);
			}
			return c;
		}

		internal static object Create(Type type)
		{
			if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return Activator.CreateInstance(type, true);
			return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
		}

		static MethodInfo Method(Type type, string name, int args)
		{
			if (_methods.TryGetValue((type, name + args), out MethodInfo found))
				return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (m.Name == name && m.GetParameters().Length == args && !m.IsGenericMethodDefinition)
					{
						found = m;
						break;
					}
				if (found != null)
					break;
			}
			_methods[(type, name + args)] = found;
			return found;
		}

		static object Invoke(MethodInfo m, object target, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}

		internal static object Call(object target, string name)
		{
			MethodInfo m = Method(target.GetType(), name, 0);
			return m == null ? null : Invoke(m, target, null);
		}

		internal static void Call(object target, string name, object arg)
		{
			MethodInfo m = Method(target.GetType(), name, 1);
			if (m != null)
				Invoke(m, target, new[] { arg });
		}

		static MethodInfo ByName(object target, string name, object arg)
		{
			MethodInfo m = Method(target.GetType(), name, arg == null ? 0 : 1);
			return m ?? Method(target.GetType(), name, arg == null ? 1 : 0);
		}

		internal static object CallByName(MonoBehaviour target, string name, object arg)
		{
			MethodInfo m = ByName(target, name, arg);
			if (m == null)
			{
				Debug.LogError("Method " + name + " not found on " + target.GetType().Name);
				return null;
			}
			return Invoke(m, target, m.GetParameters().Length == 0 ? null : new[] { arg });
		}

		internal static void SendMessage(GameObject go, string name, object value)
		{
			bool received = false;
			foreach (Component c in go._components.ToArray())
				if (c is MonoBehaviour mb && ByName(mb, name, value) != null)
				{
					received = true;
					CallByName(mb, name, value);
				}
			if (!received)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		internal static void Activate(MonoBehaviour mb)
		{
			if (mb._destroyed || !mb.gameObject.activeInHierarchy)
				return;
			if (!mb._awoken)
			{
				mb._awoken = true;
				Call(mb, "Awake");
			}
			if (mb.enabled && !mb._enabledNotified && !mb._destroyed && mb.gameObject.activeInHierarchy)
			{
				mb._enabledNotified = true;
				Call(mb, "OnEnable");
			}
		}

		internal static void Deactivate(MonoBehaviour mb)
		{
			mb.StopAllCoroutines();
			if (mb._enabledNotified)
			{
				mb._enabledNotified = false;
				Call(mb, "OnDisable");
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (!(b is MonoBehaviour mb) || b._gameObject == null || !b._gameObject.activeInHierarchy)
				return;
			if (mb.enabled)
				Activate(mb);
			else if (mb._enabledNotified)
			{
				mb._enabledNotified = false;
				Call(mb, "OnDisable");
			}
		}

		internal static void ActiveChanged(GameObject go, bool was)
		{
			if (go.activeInHierarchy != was)
				Propagate(go, !was);
		}

		static void Propagate(GameObject go, bool active)
		{
			foreach (Component c in go._components.ToArray())
			{
				if (go.activeInHierarchy != active)
					return;
				if (c is MonoBehaviour mb)
				{
					if (active)
						Activate(mb);
					else
						Deactivate(mb);
				}
			}
			foreach (Transform child in go.transform._children.ToArray())
				if (child.gameObject._activeSelf && go.activeInHierarchy == active)
					Propagate(child.gameObject, active);
		}

		internal static IEnumerable<GameObject> Tree(GameObject go, bool activeOnly)
		{
			if (activeOnly && !go._activeSelf)
				yield break;
			yield return go;
			foreach (Transform child in go.transform._children.ToArray())
				foreach (GameObject g in Tree(child.gameObject, activeOnly))
					yield return g;
		}

		internal static IEnumerable<GameObject> All(bool activeOnly)
		{
			foreach (GameObject root in roots.ToArray())
				if (!root._destroyed)
					foreach (GameObject g in Tree(root, activeOnly))
						yield return g;
		}

		internal static IEnumerable<UnityEngine.Object> FindActive(Type type)
		{
			foreach (GameObject go in All(true))
				foreach (Component c in go._components.ToArray())
					if (type.IsInstanceOfType(c) && !c._destroyed)
						yield return c;
		}

		internal static IEnumerable<Component> InChildren(GameObject go, Type type, bool includeInactive)
		{
			foreach (Component c in go._components.ToArray())
				if (type.IsInstanceOfType(c) && !c._destroyed)
					yield return c;
			foreach (Transform child in go.transform._children.ToArray())
				foreach (GameObject g in Tree(child.gameObject, !includeInactive))
					foreach (Component c in g._components.ToArray())
						if (type.IsInstanceOfType(c) && !c._destroyed)
							yield return c;
		}

		internal static string PathOf(GameObject go)
		{
			Transform p = go.transform._parent;
			return p == null ? go.name : PathOf(p.gameObject) + "/" + go.name;
		}

		internal static List<GameObject> FindAllByPath(string path)
		{
			List<GameObject> found = new List<GameObject>();
			bool fromRoot = path.StartsWith("/");
			string[] parts = path.Trim('/').Split('/');
			foreach (GameObject go in All(true))
			{
				Transform t = go.transform;
				int i = parts.Length - 1;
				while (i >= 0 && t != null && t.name == parts[i])
				{
					t = t._parent;
					i--;
				}
				if (i < 0 && (!fromRoot || t == null))
					found.Add(go);
			}
			return found;
		}

		internal static GameObject FindByPath(string path)
		{
			List<GameObject> found = FindAllByPath(path);
			return found.Count > 0 ? found[0] : null;
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
		{
			_invokes.Add(new Invocation { owner = owner, method = method, at = Time.time + delay, repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			_invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return _invokes.Exists(i => i.owner == (object)owner && i.method == method);
		}

		static void RunInvokes()
		{
			foreach (Invocation i in _invokes.ToArray())
			{
				if (i.owner._destroyed)
				{
					_invokes.Remove(i);
					continue;
				}
				if (Time.time < i.at || !_invokes.Contains(i))
					continue;
				if (i.repeat >= 0f)
					i.at += Math.Max(i.repeat, 0.001f);
				else
					_invokes.Remove(i);
				CallByName(i.owner, i.method, null);
			}
		}

		internal static void QueueDestroy(UnityEngine.Object obj, float delay)
		{
			_destroys.Add(new KeyValuePair<UnityEngine.Object, float>(obj, Time.time + delay));
		}

		static void RunDestroys()
		{
			for (int pass = 0; pass < 10; pass++)
			{
				List<KeyValuePair<UnityEngine.Object, float>> due = _destroys.FindAll(d => d.Value <= Time.time);
				if (due.Count == 0)
					return;
				_destroys.RemoveAll(d => d.Value <= Time.time);
				foreach (KeyValuePair<UnityEngine.Object, float> d in due)
					if (!d.Key._destroyed)
						DestroyNow(d.Key);
			}
		}

		internal static void DestroyNow(UnityEngine.Object obj)
		{
			if (obj._destroyed)
				return;
			if (obj is GameObject go)
			{
				if (go.activeInHierarchy)
					foreach (GameObject g in Tree(go, true))
						foreach (Component c in g._components.ToArray())
							if (c is MonoBehaviour mb)
								Deactivate(mb);
				List<GameObject> tree = new List<GameObject>(Tree(go, false));
				foreach (GameObject g in tree)
					foreach (Component c in g._components.ToArray())
						if (c is MonoBehaviour mb)
							Ending(mb);
				Transform p = go.transform._parent;
				if (p != null)
					p._children.Remove(go.transform);
				else
					roots.Remove(go);
				foreach (GameObject g in tree)
				{
					foreach (Component c in g._components)
						c._destroyed = true;
					g._destroyed = true;
				}
			}
			else if (obj is Transform)
				Debug.LogError("Destroying the transform component is not permitted.");
			else if (obj is Component comp)
			{
				if (comp is MonoBehaviour mb)
				{
					Deactivate(mb);
					Ending(mb);
				}
				comp._gameObject._components.Remove(comp);
				comp._destroyed = true;
			}
			else
				obj._destroyed = true;
		}

		static void Ending(MonoBehaviour mb)
		{
			mb.StopAllCoroutines();
			CancelInvoke(mb, null);
			behaviours.Remove(mb);
			if (mb._awoken)
				Call(mb, "OnDestroy");
		}

		internal static void Broadcast(string name, object arg)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb._enabledNotified && !mb._destroyed)
				{
					if (arg == null)
						Call(mb, name);
					else
						Call(mb, name, arg);
				}
		}

		/// <summary>
		/// No FixedUpdate is called in a step, unlike Unity, which calls it on a fixed time step
		/// alongside Update.
		/// </summary>
		internal static void Step()
		{
			inStep = true;
			try
			{
				Time.Advance();
				frame = Time.frameCount;
				int n = posted.Count;
				while (n-- > 0 && posted.TryDequeue(out Action a))
					Safe(a);
				MonoBehaviour[] all = behaviours.ToArray();
				foreach (MonoBehaviour mb in all)
					if (!mb._started && mb._enabledNotified && !mb._destroyed)
					{
						mb._started = true;
						if (Call(mb, "Start") is System.Collections.IEnumerator e)
							mb.StartCoroutine(e);
					}
				foreach (MonoBehaviour mb in all)
					if (mb._started && mb._enabledNotified && !mb._destroyed)
						Call(mb, "Update");
				RunInvokes();
				Coroutines.Resume(false);
				foreach (MonoBehaviour mb in behaviours.ToArray())
					if (mb._started && mb._enabledNotified && !mb._destroyed)
						Call(mb, "LateUpdate");
				Coroutines.Resume(true);
				RunDestroys();
			}
			finally
			{
				inStep = false;
			}
		}
	}
}

// Stands in for Unity's Input, Gizmos, TouchScreenKeyboard and the Android Java bridge: only a typed key is pressed (for one frame), no keyboard is shown.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		public static Vector3 mousePosition { get { return Vector3.zero; } }

		public static bool GetMouseButton(int button) { return false; }
		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }
		public static bool GetKeyDown(KeyCode key) { return key != KeyCode.None && key == keyDown; }

		internal static KeyCode keyDown;
	}

	public static class Gizmos
	{
		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}
	}

	public class TouchScreenKeyboard
	{
		public static Rect area { get { return new Rect(0f, 0f, 0f, 0f); } }
	}

	public class AndroidJavaObject : IDisposable
	{
		readonly Dictionary<string, object> _values = new Dictionary<string, object>();

		public AndroidJavaObject(string className, params object[] args)
		{
		}

		public void Call(string methodName, params object[] args)
		{
			if (methodName == "getWindowVisibleDisplayFrame" && args.Length > 0 && args[0] is AndroidJavaObject rect)
			{
				rect._values["width"] = Screen.width;
				rect._values["height"] = Screen.height;
			}
		}

		public T Call<T>(string methodName, params object[] args)
		{
			return Answer<T>(methodName);
		}

		public T Get<T>(string fieldName)
		{
			return Answer<T>(fieldName);
		}

		public T GetStatic<T>(string fieldName)
		{
			return Answer<T>(fieldName);
		}

		/// <summary>
		/// Gives a value stored by the window-frame call, a new empty object when one is asked for,
		/// else the type's default; nothing reaches Java as it does in Unity.
		/// </summary>
		T Answer<T>(string name)
		{
			if (_values.TryGetValue(name, out object value) && value is T t)
				return t;
			if (typeof(T) == typeof(AndroidJavaObject))
				return (T)(object)new AndroidJavaObject(name);
			return default(T);
		}

		public void Dispose()
		{
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}

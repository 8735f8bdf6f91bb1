/*
 * Turns one typed command line into an action on the live hierarchy and returns a short report.
 * Clicks, typed text and dropdown choices find their target by a slash path among active objects,
 * and press calls a public method by type name through reflection. Key and wait run engine frames
 * but are refused while a frame is already running, and screen prints the active hierarchy with
 * its visible text and control states. A line with no known command goes to Engine.console when
 * one is set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace UnityStandIn
{
	// Typed lines that stand in for touches, and the printed hierarchy that stands in for the picture.
	static class TypedInput
	{
		internal static string Run(string line)
		{
			string trimmed = line.Trim();
			if (trimmed.Length == 0)
				return "";
			int space = trimmed.IndexOf(' ');
			string cmd = space < 0 ? trimmed : trimmed.Substring(0, space);
			string rest = space < 0 ? "" : trimmed.Substring(space + 1).Trim();
			switch (cmd)
			{
				case "click":
					return Click(rest);
				case "press":
					return Press(rest);
				case "type":
					int s = rest.IndexOf(' ');
					return Type(s < 0 ? rest : rest.Substring(0, s), s < 0 ? "" : rest.Substring(s + 1));
				case "screen":
					return Screen();
				case "wait":
					if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
						return "wait: seconds expected";
					if (World.inStep)
						return "wait: not inside a frame";
					Engine.RunFor(seconds);
					return "";
				case "quit":
					Engine.Quit();
					return "";
				case "key":
					if (!Enum.TryParse(rest, out KeyCode key) || key == KeyCode.None)
						return "key: key name expected";
					if (World.inStep)
						return "key: not inside a frame";
					Input.keyDown = key;
					try
					{
						Engine.Step();
					}
					finally
					{
						Input.keyDown = KeyCode.None;
					}
					return "pressed key " + key;
			}
			return Engine.console != null ? Engine.console(trimmed) : "unknown command: " + trimmed;
		}

		static string Find<T>(string path, out T found) where T : Component
		{
			found = null;
			List<T> matches = new List<T>();
			foreach (GameObject go in World.FindAllByPath(path))
			{
				T c = go.GetComponent<T>();
				if (c != null)
					matches.Add(c);
			}
			if (matches.Count == 1)
			{
				found = matches[0];
				return null;
			}
			if (matches.Count == 0)
				return "no active " + typeof(T).Name + " at " + path;
			StringBuilder sb = new StringBuilder("ambiguous " + path + ":");
			foreach (T m in matches)
				sb.Append("\n  ").Append(World.PathOf(m.gameObject));
			return sb.ToString();
		}

		static string Click(string path)
		{
			string error = Find(path, out Selectable target);
			if (error != null)
				return error.Replace("Selectable", "Button or Toggle");
			if (!target.isActiveAndEnabled || !target.interactable)
				return "not interactable: " + World.PathOf(target.gameObject);
			if (target is Toggle toggle)
			{
				toggle.isOn = !toggle.isOn;
				return "toggled " + World.PathOf(target.gameObject) + (toggle.isOn ? " on" : " off");
			}
			if (target is Button button)
			{
				World.Safe(() => button.onClick.Invoke());
				return "clicked " + World.PathOf(target.gameObject);
			}
			return "not a Button or Toggle: " + World.PathOf(target.gameObject);
		}

		static string Press(string typeAndMethod)
		{
			int space = typeAndMethod.IndexOf(' ');
			string argument = space < 0 ? null : typeAndMethod.Substring(space + 1).Trim();
			typeAndMethod = space < 0 ? typeAndMethod : typeAndMethod.Substring(0, space);
			int dot = typeAndMethod.LastIndexOf('.');
			if (dot < 0)
				return "press <Type>.<Method>";
			string typeName = typeAndMethod.Substring(0, dot), method = typeAndMethod.Substring(dot + 1);
			foreach (GameObject go in World.All(true))
				foreach (Component c in go._components.ToArray())
				{
					System.Type t = c.GetType();
					if (t.Name != typeName && t.FullName != typeName)
						continue;
					MethodInfo m = argument == null
						? t.GetMethod(method, BindingFlags.Public | BindingFlags.Instance, null, System.Type.EmptyTypes, null)
						: Array.Find(t.GetMethods(BindingFlags.Public | BindingFlags.Instance), x => x.Name == method && x.GetParameters().Length == 1);
					if (m == null)
						return "no public method " + method + (argument == null ? "()" : "(one argument)") + " on " + t.FullName;
					try
					{
						m.Invoke(c, argument == null ? null : new[] { Convert.ChangeType(argument, m.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) });
					}
					catch (TargetInvocationException e)
					{
						Debug.LogException(e.InnerException ?? e);
					}
					return "pressed " + typeAndMethod + " on " + World.PathOf(go);
				}
			return "no active " + typeName;
		}

		static string Type(string path, string text)
		{
			Dropdown dropdown = null;
			foreach (GameObject go in World.FindAllByPath(path))
				dropdown = dropdown ?? go._components.Find(c => c is Dropdown) as Dropdown;
			if (dropdown != null)
			{
				int option = dropdown.options.FindIndex(o => o.text == text);
				if (option < 0)
					return "no option " + text + " in " + World.PathOf(dropdown.gameObject);
				dropdown.value = option;
				return "chose " + text + " in " + World.PathOf(dropdown.gameObject);
			}
			string error = Find(path, out InputField field);
			if (error != null)
				return error;
			field.text = text;
			World.Safe(() => field.onEndEdit.Invoke(field.text));
			return "typed into " + World.PathOf(field.gameObject);
		}

		static string Screen()
		{
			StringBuilder sb = new StringBuilder();
			foreach (GameObject root in World.roots.ToArray())
				if (root.activeInHierarchy)
					Print(root, 0, sb);
			return sb.ToString().TrimEnd('\n');
		}

		static void Print(GameObject go, int depth, StringBuilder sb)
		{
			sb.Append(' ', depth * 2).Append(go.name);
			foreach (Component c in go._components)
			{
				if (c is Behaviour b && !b.enabled)
					continue;
				switch (c)
				{
					case Text t:
						sb.Append(" \"").Append((t.text ?? "").Replace("\n", "\\n")).Append('"');
						break;
					case Button button:
						sb.Append(button.interactable ? " [button]" : " [button, off]");
						break;
					case Toggle toggle:
						sb.Append(toggle.isOn ? " [toggle on]" : " [toggle off]");
						break;
					case InputField input:
						sb.Append(" [input \"").Append(input.text).Append("\"]");
						break;
				}
			}
			sb.Append('\n');
			foreach (Transform child in go.transform._children)
				if (child.gameObject._activeSelf)
					Print(child.gameObject, depth + 1, sb);
		}
	}
}

// Stands in for the Opencoding console's command handlers: a typed line "<name> <arguments>" runs the registered method of that name.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityStandIn;

namespace Opencoding.CommandHandlerSystem
{
	[AttributeUsage(AttributeTargets.Method)]
	public class CommandHandlerAttribute : Attribute
	{
		public string Name { get; set; }
		public string Description { get; set; }
	}

	public static class CommandHandlers
	{
		private static readonly Dictionary<string, KeyValuePair<object, MethodInfo>> _handlers = new Dictionary<string, KeyValuePair<object, MethodInfo>>(StringComparer.OrdinalIgnoreCase);

		public static void RegisterCommandHandlers(object target)
		{
			foreach (var method in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				var attribute = method.GetCustomAttribute<CommandHandlerAttribute>();
				if (attribute != null)
					_handlers[attribute.Name ?? method.Name] = new KeyValuePair<object, MethodInfo>(target, method);
			}
			// Opencoding takes commands typed into its in-game console; here lines arrive only
			// through Engine.console.
			Engine.console = Execute;
		}

		public static void UnregisterCommandHandlers(object target)
		{
			foreach (var name in _handlers.Where(h => h.Value.Key == target).Select(h => h.Key).ToList())
				_handlers.Remove(name);
		}

		private static string Execute(string line)
		{
			var words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
			KeyValuePair<object, MethodInfo> handler;
			if (words.Length == 0 || !_handlers.TryGetValue(words[0], out handler))
				return "Unknown command: " + line.Trim() + ". Commands: " + string.Join(", ", _handlers.Keys.OrderBy(k => k));

			var parameters = handler.Value.GetParameters();
			var given = words.Length > 1 && parameters.Length > 0 ? words[1].Split(' ', parameters.Length, StringSplitOptions.RemoveEmptyEntries) : new string[0];
			var arguments = new object[parameters.Length];
			try
			{
				for (int i = 0; i < parameters.Length; i++)
				{
					if (i < given.Length)
						arguments[i] = Convert.ChangeType(given[i], parameters[i].ParameterType, CultureInfo.InvariantCulture);
					else if (parameters[i].HasDefaultValue)
						arguments[i] = parameters[i].DefaultValue;
					else
						return "Usage: " + words[0] + " " + string.Join(" ", parameters.Select(p => "<" + p.Name + ">"));
				}
				var result = handler.Value.Invoke(handler.Key, arguments);
				return result == null ? string.Empty : result.ToString();
			}
			catch (TargetInvocationException e)
			{
				return e.InnerException.ToString();
			}
			catch (FormatException e)
			{
				return e.Message;
			}
		}
	}
}

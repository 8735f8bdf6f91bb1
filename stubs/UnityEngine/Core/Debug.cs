// Stands in for UnityEngine.Debug: messages go to standard output with their kind.
using System;

namespace UnityEngine
{
	public enum LogType
	{
		Error,
		Assert,
		Warning,
		Log,
		Exception
	}

	public class Debug
	{
		static readonly object _lock = new object();

		[ThreadStatic]
		static bool _inCallback;

		public static bool isDebugBuild
		{
			get { return true; }
		}

		static void Write(LogType type, string message, string stackTrace)
		{
			lock (_lock)
				Console.Out.WriteLine("[" + type + "] " + message);
			if (_inCallback)
				return;
			_inCallback = true;
			try
			{
				Application.OnLog(message, stackTrace, type);
			}
			catch (Exception)
			{
			}
			finally
			{
				_inCallback = false;
			}
		}

		static string Text(object message)
		{
			return message == null ? "Null" : message.ToString();
		}

		public static void Log(object message)
		{
			Write(LogType.Log, Text(message), "");
		}

		public static void LogWarning(object message)
		{
			Write(LogType.Warning, Text(message), "");
		}

		/// <summary>
		/// The context is ignored here, while Unity uses it to highlight the object in the editor.
		/// </summary>
		public static void LogWarning(object message, Object context)
		{
			LogWarning(message);
		}

		public static void LogError(object message)
		{
			Write(LogType.Error, Text(message), Environment.StackTrace);
		}

		public static void LogError(object message, Object context)
		{
			LogError(message);
		}

		public static void LogException(Exception exception)
		{
			Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message + "\n" + exception.StackTrace, exception.StackTrace ?? "");
		}
	}
}

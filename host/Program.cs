/*
 * Starts the game from the command line: an optional first argument replaces the default server
 * URL, and an optional second becomes Application.absoluteURL. A kiss folder under local app data
 * is created and passed to Engine.Reset, KISS_PUSH (if set) becomes the opened-from notification,
 * and the built root is activated before Engine.Run reads standard input.
 */
using System;
using System.IO;
using System.Linq;
using System.Web;
using UnityEngine;
using UnityStandIn;

namespace Kiss.Host
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			string serverUrl = args.Length > 0 ? args[0] : SceneBuilder.defaultServerUrl;
			string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "kiss");
			Directory.CreateDirectory(dataPath);
			Engine.Reset(dataPath);
			Application.absoluteURL = args.Length > 1 ? args[1] : string.Empty;
			UTNotifications.Manager.openedFrom = Push(Environment.GetEnvironmentVariable("KISS_PUSH"));
			SceneBuilder.Build(serverUrl).SetActive(true);
			Engine.Run(Console.In);
		}

		// The push the device opened the game from: its data as a query string (type=league_prize&extra=7&is_offline=true).
		private static UTNotifications.ReceivedNotification Push(string data)
		{
			if (string.IsNullOrWhiteSpace(data))
				return null;
			var fields = HttpUtility.ParseQueryString(data);
			// Segments without '=' have a null key, which ToDictionary would reject, so they are
			// dropped; a repeated key yields its values joined by commas.
			return new UTNotifications.ReceivedNotification(fields.AllKeys.Where(k => k != null).ToDictionary(k => k, k => fields[k]));
		}
	}
}

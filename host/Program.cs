using System;
using System.IO;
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
			SceneBuilder.Build(serverUrl).SetActive(true);
			Engine.Run(Console.In);
		}
	}
}

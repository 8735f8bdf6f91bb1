using System;
using System.IO;
using UnityStandIn;

namespace Kiss.Host
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			string serverUrl = args.Length > 0 ? args[0] : SceneBuilder.defaultServerUrl;
			string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "kiss");
			Directory.CreateDirectory(dataPath);
			Engine.Reset(dataPath);
			SceneBuilder.Build(serverUrl).SetActive(true);
			Engine.Run(Console.In);
		}
	}
}

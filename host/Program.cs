using System;
using System.IO;
using UnityStandIn;

namespace Kiss.Host
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "kiss");
			Directory.CreateDirectory(dataPath);
			Engine.Reset(dataPath);
			Engine.Run(Console.In);
		}
	}
}

using System;
using System.IO;
using UnityStandIn;

namespace Kiss.Tests
{
	public static class World
	{
		public static string Fresh()
		{
			string path = Path.Combine(Path.GetTempPath(), "kiss-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(path);
			Engine.Reset(path);
			return path;
		}
	}
}

// Stand-in for the game's server: its command line, the url it listens on, and the events typed on standard input pushed to the game.
using System;

namespace GameServerStandIn
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			string url = "http://127.0.0.1:5080";
			for (int i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "--urls")
				{
					url = args[i + 1];
				}
			}
			Server server = Server.Start(url);
			server.onLog += Console.WriteLine;
			Console.WriteLine($"Game server stand-in at {server.url}/ (socket {server.url}{Server.socketPath}); type '<method> <json>' to push an event, 'quit' to stop.");
			string line;
			while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
			{
				line = line.Trim();
				if (line.Length == 0)
				{
					continue;
				}
				int space = line.IndexOf(' ');
				try
				{
					server.Push(space < 0 ? line : line.Substring(0, space), space < 0 ? null : line.Substring(space + 1));
				}
				catch (Exception e)
				{
					Console.WriteLine("not pushed: " + e.Message);
				}
			}
			server.Stop();
		}
	}
}

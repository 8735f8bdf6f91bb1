using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using GameServerStandIn;
using Kiss.UI;
using Kiss.UI.Support;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

namespace Kiss.Tests
{
	internal static class ServerData
	{
		public static string Copy(params (string name, string json)[] patches)
		{
			string target = Path.Combine(Path.GetTempPath(), "kiss-tests", Guid.NewGuid().ToString("N") + "-data");
			World.CopyServerData(target);
			foreach (var (name, json) in patches)
			{
				Patch(target, name, json);
			}
			return target;
		}

		public static void Patch(string folder, string name, string json)
		{
			string path = Path.Combine(folder, name + ".json");
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			JsonObject data = File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)).AsObject() : new JsonObject();
			foreach (var field in JsonNode.Parse(json).AsObject().ToList())
			{
				data[field.Key] = field.Value?.DeepClone();
			}
			File.WriteAllText(path, data.ToJsonString());
		}

		public static Game StartInLobby(string folder)
		{
			var game = new Game(startServer: false);
			try
			{
				game.server = Server.Start(game.url, folder);
				game.Start();
				game.WaitFor<LobbyScreenView>();
				return game;
			}
			catch
			{
				game.Dispose();
				throw;
			}
		}
	}

	public class ViewInputTests
	{
		private static bool FooterShows(string text)
		{
			return Engine.Input("screen").Contains("_errorText \"" + text + "\"");
		}

		private static bool TicketSent(Game game)
		{
			return game.server.log.Any(l => l.StartsWith("HTTP POST api/support/createTicket"));
		}

		[Fact]
		public void FeedbackSendChecksTheFieldsFirstAndThanksOnceTheServerHasTheTicket()
		{
			string data = ServerData.Copy(("api/SmartOptions/get", "{\"ticketSubjects\":[{\"subject_id\":4,\"title\":\"Payments\"}]}"));
			using (Game game = ServerData.StartInLobby(data))
			{
				Engine.Input("press DebugUtils.ShowFeedbackScreen");
				game.WaitFor<FeedbackScreenView>();

				Engine.Input("press FeedbackScreenView.OnSendButtonPressed");
				Assert.True(FooterShows("Please fill in all fields before sending"));
				Engine.RunFor(0.5f);
				Assert.False(TicketSent(game));

				Engine.Input("type _fieldEmail ann@example.com");
				Engine.Input("type _fieldComments No coins after purchase");
				UnityEngine.Object.FindObjectOfType<FeedbackScreenView>().GetComponentInChildren<Dropdown>().value = 1;
				Assert.Contains("Label \"Payments\"", Engine.Input("screen"));
				Engine.Input("press FeedbackScreenView.OnSendButtonPressed");

				Assert.True(Engine.RunUntil(() => FooterShows("Thank you! Your message has been sent."), 10f));
				string ticket = game.server.log.Single(l => l.StartsWith("HTTP POST api/support/createTicket"));
				Assert.Contains("\"subjectId\":4", ticket);
				Assert.Contains("\"name\":\"Local User\"", ticket);
				Assert.Contains("\"email\":\"ann@example.com\"", ticket);
				Assert.Contains("\"comment\":\"No coins after purchase\"", ticket);
			}
		}
	}
}

/*
 * Drives the feedback form from the lobby. Sending first fails the field check with nothing sent.
 * After the fields and subject are filled, a ticket is created and a thank-you shown.
 */
using System.Linq;
using Kiss.UI;
using Kiss.UI.Support;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

namespace Kiss.Tests
{
	public class ViewInputTests
	{
		/// <summary>
		/// Checks the form's error text line, which also carries the thank-you message.
		/// </summary>
		private static bool FooterShows(string text)
		{
			return Engine.Input("screen").Contains("_errorText \"" + text + "\"");
		}

		[Fact]
		public void FeedbackSendChecksTheFieldsFirstAndThanksOnceTheServerHasTheTicket()
		{
			using (Game game = Game.Answering(("api/SmartOptions/get", "{\"ticketSubjects\":[{\"subject_id\":4,\"title\":\"Payments\"}]}")).StartInLobby())
			{
				Engine.Input("press ProfilePanel.OnSettingsButtonPressed");
				game.WaitFor<Kiss.UI.PlayerProfileSettings.ProfileSettingsScreenView>();
				Engine.Input("press ProfileSettingsScreenView.OnFeedbackButtonPressed");
				game.WaitFor<FeedbackScreenView>();

				Engine.Input("press FeedbackScreenView.OnSendButtonPressed");
				Assert.True(FooterShows("Please fill in all fields before sending"));
				Engine.RunFor(0.5f);
				// Half a second after the failed check, no createTicket request has been sent.
				Assert.False(game.Sent("api/support/createTicket"));

				Engine.Input("type _fieldEmail ann@example.com");
				Engine.Input("type _fieldComments No coins after purchase");
				// The subject dropdown is set directly. Index 1 shows the "Payments" subject from
				// the options reply, and the ticket later carries its subject_id, 4.
				UnityEngine.Object.FindObjectOfType<FeedbackScreenView>().GetComponentInChildren<Dropdown>().value = 1;
				Assert.Contains("Label \"Payments\"", Engine.Input("screen"));
				Engine.Input("press FeedbackScreenView.OnSendButtonPressed");

				Assert.True(Engine.RunUntil(() => FooterShows("Thank you! Your message has been sent."), 10f));
				// Single also checks that the ticket was posted exactly once.
				string ticket = game.server.log.Single(l => l.StartsWith("HTTP POST api/support/createTicket"));
				Assert.Contains("\"subjectId\":4", ticket);
				// The name is not typed in the form; it comes from the local account.
				Assert.Contains("\"name\":\"Local User\"", ticket);
				Assert.Contains("\"email\":\"ann@example.com\"", ticket);
				Assert.Contains("\"comment\":\"No coins after purchase\"", ticket);
			}
		}
	}
}

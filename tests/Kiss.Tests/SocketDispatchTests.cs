/*
 * Pushes two socket frames into a running lobby: one whose method has no event and one for the ad
 * points reward. It checks that only the known frame reaches a listener registered through
 * BackendConnection.AddEventsListener, with its fields parsed. The unknown method must be logged
 * as an error naming it, and the connection must stay Connected. The listener is removed in
 * finally so it does not outlive the test.
 */
using System;
using System.Collections.Generic;
using Kiss.Network;
using Kiss.Network.Events;
using Kiss.UI;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace Kiss.Tests
{
	public class SocketDispatchTests
	{
		[Fact]
		public void FrameReachesTheListenerOfItsMethodsEventAndAnUnknownMethodIsDropped()
		{
			using (var game = new Game())
			{
				game.StartInLobby();
				var connection = game.root.GetComponent<BackendConnection>();
				var received = new List<AdPointsReward>();
				var errors = new List<string>();
				Action<AdPointsReward> listener = e => received.Add(e);
				// Errors are collected through Unity's log callback, because the dropped frame
				// shows up only as an error message.
				Application.logMessageReceived += (message, stack, type) =>
				{
					if (type == LogType.Error)
					{
						errors.Add(message);
					}
				};
				BackendConnection.AddEventsListener(listener);
				try
				{
					game.server.Push("ad_points.unknown", "{\"product\":1,\"count\":7}");
					game.server.Push("ad_points.reward", "{\"product\":2,\"count\":25}");
					// Waits up to ten seconds for the first delivery, then runs 0.3 s more so that
					// a second, unwanted delivery would still be counted.
					Assert.True(Engine.RunUntil(() => received.Count > 0, 10f), "the event did not reach its listener");
					Engine.RunFor(0.3f);

					AdPointsReward reward = Assert.Single(received);
					Assert.Equal(25UL, reward.count);
					// The numeric product 2 in the frame must arrive as ProductType.Chance.
					Assert.Equal(ProductType.Chance, reward.product);
					Assert.Contains(errors, e => e.Contains("ad_points.unknown"));
					Assert.Equal(BackendConnection.State.Connected, connection.currentState);
				}
				finally
				{
					connection.RemoveListener(listener);
				}
			}
		}
	}
}

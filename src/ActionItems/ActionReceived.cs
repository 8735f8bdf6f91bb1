/*
 * Carries the actions.got_action event: an action id, the sending player's full profile, the
 * receiver's id, the room id and a message string, all read from same-named JSON keys.
 */
using Kiss.Config;
using Kiss.Network.Events;
using Kiss.Player;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Kiss.ActionItems
{
	[EventMethodName("actions.got_action")]
	public class ActionReceived : IEvent
	{
		[JsonProperty]
		public int actionId { get; private set; }
		[JsonProperty]
		public Profile sender     { get; private set; }
		[JsonProperty]
		public ulong receiverId { get; private set; }
		[JsonProperty]
		public int roomId { get; private set; }
		[JsonProperty]
		public string message { get; private set; }
	}
}

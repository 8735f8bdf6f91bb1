/*
 * Payload of the offline_room_kiss.received event: a full player profile and an integer timeout.
 */
using Kiss.Network.Events;
using Kiss.Player;
using Newtonsoft.Json;

namespace Kiss.Network.Events
{
	[EventMethodName("offline_room_kiss.received")]
	public class OfflineRoomKissReceived : IEvent
	{
		[JsonProperty]
		public Profile profile { get; private set; }
		[JsonProperty]
		public int timeout { get; private set; }
	}
}

/*
 * Payload of the kick.kicked event: the sender and receiver user ids and the room id.
 */
using Kiss.Network.Events;
using Kiss.Player;
using Newtonsoft.Json;

namespace Kiss.Network.Events
{
	[EventMethodName("kick.kicked")]
	public class KickKicked : IEvent
	{
		[JsonProperty]
		public ulong senderId {get; private set;}
		[JsonProperty]
		public ulong receiverId {get; private set;}
		[JsonProperty]
		public int roomId {get; private set;}
	}
}

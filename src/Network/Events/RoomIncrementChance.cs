/*
 * Payload of the room.incrementedChance event: the round id as a string, the sender and from-user
 * ids, an integer percent and the room id.
 */
using Kiss.Network.Events;
using Kiss.Player;
using Newtonsoft.Json;

namespace Kiss.Network.Events
{
	[EventMethodName("room.incrementedChance")]
	public class RoomIncrementChance : IEvent
	{
		[JsonProperty]
		public string roundId { get; private set; }
		[JsonProperty]
		public ulong senderId { get; private set; }
		[JsonProperty]
		public ulong fromUserId { get; private set; }
		[JsonProperty]
		public int percent { get; private set; }
		[JsonProperty]
		public int roomId { get; private set; }
	}
}

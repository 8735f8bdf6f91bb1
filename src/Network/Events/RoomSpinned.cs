/*
 * Payload of the room.spinned event: the room id, a string round id, and the from and to user ids.
 */
using Kiss.Network.Events;
using Kiss.Player;
using Newtonsoft.Json;

namespace Kiss.Network.Events
{
	[EventMethodName("room.spinned")]
	public class RoomSpinned : IEvent
	{
		[JsonProperty]
		public int roomId { get; private set; }
		[JsonProperty]
		public string roundId { get; private set; }
		[JsonProperty]
		public ulong fromUserId { get; private set; }
		[JsonProperty]
		public ulong toUserId { get; private set; }
	}
}

/*
 * Payload of the room.answered event: the answer and the answer before it, the from, to, sender
 * and receiver user ids, the room id, a string round id and a fractional timeoutAnswered value.
 */
using Kiss.Network.Events;
using Newtonsoft.Json;

namespace Kiss.Network.Events
{
	[EventMethodName("room.answered")]
	public class RoomAnswered : IEvent
	{
		[JsonProperty]
		public int answer { get; private set; }
		[JsonProperty]
		public int answerBefore { get; private set; }
		[JsonProperty]
		public ulong fromUserId { get; private set; }
		[JsonProperty]
		public ulong receiverId { get; private set; }
		[JsonProperty]
		public ulong senderId { get; private set; }
		[JsonProperty]
		public ulong toUserId { get; private set; }
		[JsonProperty]
		public int roomId { get; private set; }
		[JsonProperty]
		public string roundId { get; private set; }
		[JsonProperty]
		public float timeoutAnswered { get; private set; }
	}
}

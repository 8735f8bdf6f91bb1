/*
 * Payload of the room.changed event: a room id and whether the move came from a queue.
 */
using Kiss.Network.Events;
using Kiss.Player;
using Newtonsoft.Json;

namespace Kiss.Network.Events
{
	[EventMethodName("room.changed")]
	public class RoomChanged : IEvent
	{
		[JsonProperty]
		public int roomId { get; private set; }
		[JsonProperty]
		public bool fromQueue { get; private set; }

		/// <summary>
		/// Lets code build the event with both values already set.
		/// </summary>
		public RoomChanged(int roomId, bool fromQueue)
		{
			this.roomId = roomId;
			this.fromQueue = fromQueue;
		}
	}
}

/*
 * The queue.exit event, carrying only the room id.
 */
using Kiss.Network.Events;
using Newtonsoft.Json;

namespace Kiss.Network.Events
{
	[EventMethodName("queue.exit")]
	public class QueueExit : IEvent
	{
		[JsonProperty]
		public int roomId { get; private set; }
	}
}

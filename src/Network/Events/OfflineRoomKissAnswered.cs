/*
 * The offline_room_kiss.answered event, carrying a single integer answer code.
 */
using Kiss.Network.Events;
using Kiss.Player;
using Newtonsoft.Json;

namespace Kiss.Network.Events
{
	[EventMethodName("offline_room_kiss.answered")]
	public class OfflineRoomKissAnswered : IEvent
	{
		[JsonProperty]
		public int answer { get; private set; }
	}
}

/*
 * The offline_room_kiss.exit event, carrying only the room id.
 */
using Kiss.Network.Events;
using Kiss.Player;
using Newtonsoft.Json;

namespace Kiss.Network.Events
{
	[EventMethodName("offline_room_kiss.exit")]
	public class OfflineRoomKissExit : IEvent
	{
		[JsonProperty]
		public int roomId { get; private set; }
	}
}

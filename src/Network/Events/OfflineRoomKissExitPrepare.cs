/*
 * The offline_room_kiss.exitPrepare event, carrying only an integer delay value.
 */
using Kiss.Network.Events;
using Kiss.Player;
using Newtonsoft.Json;

namespace Kiss.Network.Events
{
	[EventMethodName("offline_room_kiss.exitPrepare")]
	public class OfflineRoomKissExitPrepare : IEvent
	{
		[JsonProperty]
		public int delay { get; private set; }
	}
}

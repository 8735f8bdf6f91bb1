/*
 * The room.userExit event, kept as public fields: the room id and the leaving user's id.
 */
using Kiss.Network.Events;
using Kiss.Player;
using Newtonsoft.Json;

namespace Kiss.Network.Events
{
	[EventMethodName("room.userExit")]
	public class RoomUserExit : IEvent
	{
		[JsonProperty]
		public int roomId;
		[JsonProperty]
		public ulong userId;
	}
}

/*
 * Payload of the room.league_points event: the room id, the user's points, the tour points from
 * tour_points, and the user id.
 */
using Kiss.Network.Events;
using Kiss.Player;
using Newtonsoft.Json;

namespace Kiss.Network.Events
{
	[EventMethodName ("room.league_points")]
	public class RoomUpdateLeaguePoints : IEvent
	{
		[JsonProperty]
		public int roomId      { get; private set; }
		[JsonProperty]
		public ulong points    { get; private set; }
		[JsonProperty("tour_points")]
		public ulong tourPoints{ get; private set; }
		[JsonProperty]
		public ulong userId    { get; private set; }
	}
}

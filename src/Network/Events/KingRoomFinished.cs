/*
 * Payload of the king_room_finish event: the winner's profile, an integer reward, a last_round
 * flag kept under its JSON name, a now value and the round id.
 */
using Kiss.Network.Events;
using Kiss.Player;
using Newtonsoft.Json;

namespace Kiss.Network.Events
{
	[EventMethodName ("king_room_finish")]
	public class KingRoomFinished : IEvent
	{
		[JsonProperty]
		public Profile winner{get; private set;}
		[JsonProperty]
		public int reward{get; private set;}
		[JsonProperty]
		public bool last_round{get; private set;}
		[JsonProperty]
		public int now{get; private set;}
        [JsonProperty("round_id")]
        public int roundId{get; private set;}
	}
}

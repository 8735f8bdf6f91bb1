/*
 * Payload of the king_room_state event: a list of per-player points, the time_left value, the
 * current king's user id, a now value, the round id and the max_prize value.
 */
using System.Collections.Generic;
using Kiss.Network.Events;
using Kiss.Player;
using Newtonsoft.Json;

namespace Kiss.Network.Events 
{
	[EventMethodName ("king_room_state")]
	public class KingRoomState : IEvent
	{
		[JsonProperty]
		public List<KingOfTheRoomPlayerData> players{get; private set;}
		[JsonProperty("time_left")]
		public int timeLeft{get; private set;}
		[JsonProperty]
		public ulong king{get; private set;}
		[JsonProperty]
		public int now{get; private set;}
        [JsonProperty("round_id")]
        public int roundId{get; private set;}
        [JsonProperty("max_prize")]
        public int maxPrize{get; private set;}
	}

	/// <summary>
	/// One row of the players list, pairing a user id read from user_id with an integer point
	/// total; the constructor sets both.
	/// </summary>
	public class KingOfTheRoomPlayerData
	{
		public KingOfTheRoomPlayerData(ulong userId, int points)
		{
			this.userId = userId;
			this.points = points;
		}

		[JsonProperty("user_id")]
		public ulong userId { get; private set; }
		[JsonProperty]
		public int points { get; private set; }
	}
}

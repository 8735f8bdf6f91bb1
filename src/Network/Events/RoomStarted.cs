/*
 * Payload of the room.started event: the starting user's id, room and round ids, a kisses map
 * keyed by strings, and a userIds list built by hand in OnDeserialized.
 */
using System.Collections.Generic;
using static Kiss.Game;
using Kiss.Network.Events;
using Kiss.Player;
using Kiss.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Kiss.Network.Events
{
	[EventMethodName("room.started")]
	public class RoomStarted : IEvent
	{
		[JsonProperty]
		public ulong fromUserId { get; private set; }
		[JsonProperty]
		public int roomId { get; private set; }
		[JsonProperty]
		public string roundId { get; private set; }
		/// <summary>
		/// Has no JsonProperty, so Json.NET leaves it unset; OnDeserialized replaces it every time.
		/// </summary>
		public List<ulong> userIds { get; private set; }
		[JsonProperty]
		public Dictionary<string, ulong> kisses { get; private set; }

		/// <summary>
		/// Adds one entry per element of userIds and writes 0 for empty ones so positions stay
		/// aligned: [5, null, 7] gives 5, 0, 7, and a missing key gives an empty list.
		/// </summary>
		public override void OnDeserialized(JToken data)
		{
			userIds = new List<ulong>();

			var usersProperty = data["userIds"];
			if (usersProperty != null)
			{
				foreach (var user in usersProperty)
				{
					if (user.IsNullOrEmpty())
					{
						userIds.Add(default(ulong));
					}
					else
					{
						userIds.Add(user.ToObject<ulong>());
					}
				}
			}
		}
	}
}

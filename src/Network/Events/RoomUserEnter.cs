/*
 * Payload of the room.userEnter event: a seat position, the room id and the entering user's
 * profile.
 */
using System.Runtime.Serialization;
using Kiss.Network.Events;
using Kiss.Player;
using Newtonsoft.Json;

namespace Kiss.Network.Events
{
	[EventMethodName("room.userEnter")]
	public class RoomUserEnter : IEvent
	{
		[JsonProperty]
		public int position;
		[JsonProperty]
		public int roomId;
		[JsonProperty]
		public Profile user;

		/// <summary>
		/// Runs the profile's post-load step, skipped when user is null.
		/// </summary>
		public override void OnDeserialized(global::Newtonsoft.Json.Linq.JToken data)
		{
			if (user != null)
			{
            	user.OnDeserialized();
			}
		}
	}
}

/*
 * Payload of the kick.saved event, with the same sender, receiver and room id fields as
 * kick.kicked.
 */
using Kiss.Network.Events;
using Kiss.Player;
using Newtonsoft.Json;

namespace Kiss.Network.Events
{
	[EventMethodName("kick.saved")]
	public class KickSaved : IEvent
	{
		[JsonProperty]
		public ulong senderId {get; private set;}
		[JsonProperty]
		public ulong receiverId {get; private set;}
		[JsonProperty]
		public int roomId {get; private set;}
	}
}

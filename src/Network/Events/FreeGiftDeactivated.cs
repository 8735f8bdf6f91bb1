/*
 * Payload of the gift.newbieFreeGift event: sender and receiver ids from snake_case keys plus the
 * room id.
 */
using Kiss.Network.Events;
using Newtonsoft.Json;

namespace Kiss.Network.Events
{
	[EventMethodName("gift.newbieFreeGift")]
	public class FreeGiftDeactivated : IEvent
	{
		[JsonProperty("sender_id")]
		public ulong senderId {get; private set;}
		[JsonProperty("receiver_id")]
		public ulong receiverId {get; private set;}
		[JsonProperty]
		public int roomId {get; private set;}
	}
}

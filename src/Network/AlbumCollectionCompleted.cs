/*
 * Payload of the sticker_collection_completed event: a user id and a collection id, both read from
 * snake_case keys.
 */
using Kiss.Network.Events;
using Newtonsoft.Json;

namespace Kiss.Network
{
	[EventMethodName("sticker_collection_completed")]
	public class AlbumCollectionCompleted : IEvent
	{
		[JsonProperty("user_id")]
		public ulong userId{get; private set;}
		[JsonProperty("collection_id")]
		public int collectionId{get; private set;}
	}
}

/*
 * The sticker_received event, kept as two public fields: a user id and a sticker id.
 */
using Kiss.Network.Events;
using Newtonsoft.Json;

namespace Kiss.Network
{
	[EventMethodName("sticker_received")]
	public class AlbumStickerReceived : IEvent
	{
		[JsonProperty("user_id")]
		public ulong userId;
		[JsonProperty("sticker_id")]
		public int stickerId;
	}
}

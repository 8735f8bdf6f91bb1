/*
 * Payload of the chat.new event: the chat message data, read from the chatMessage key, and the
 * room id.
 */
using Kiss.Room;
using Kiss.Network.Events;
using Newtonsoft.Json;

namespace Kiss.Network.Events
{
	[EventMethodName("chat.new")]
	public class ChatNew : IEvent
	{
		[JsonProperty("chatMessage")]
		public ChatMessageData message { get; private set; }
		[JsonProperty]
		public int roomId { get; private set; }
	}
}

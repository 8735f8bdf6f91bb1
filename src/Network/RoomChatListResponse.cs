/*
 * Chat list reply; messages starts as an empty list, so it is not null when the reply lacks list.
 */
using System.Collections.Generic;
using Kiss.Room;
using Newtonsoft.Json;

namespace Kiss.Network
{
	public class RoomChatListResponse
	{
		[JsonProperty("list")]
		public List<ChatMessageData> messages = new List<ChatMessageData>();
	}
}

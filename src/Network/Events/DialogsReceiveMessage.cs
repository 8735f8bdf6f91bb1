/*
 * Payload of the messenger.receive_message event, whose message key wraps the message itself, the
 * sender profile, an unread count and a ward flag.
 */
using Kiss.Dialogs;
using Kiss.Network.Events;
using Kiss.Player;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Kiss.Network.Events
{
	[EventMethodName("messenger.receive_message")]
	public class DialogsReceiveMessage : IEvent
	{
		[System.Serializable]
		public class MessageData
		{
			[JsonProperty]
			public Message message { get; private set; }
			[JsonProperty]
			public Profile sender { get; private set; }
			[JsonProperty("unreaded_count")]
			public int unreadedCount { get; private set; }
			[JsonProperty("is_ward")]
			public bool isWard { get; private set; }
		}

		[JsonProperty]
		public MessageData message { get; private set; }

		/// <summary>
		/// Runs the sender profile's own post-load step only when the token has a sender under
		/// message, so an event without one never touches message.sender.
		/// </summary>
		public override void OnDeserialized(JToken data)
		{
			JToken messageToken = data["message"];
			if (messageToken != null)
			{
				JToken senderToken = messageToken["sender"];
				if (senderToken != null)
				{
					message.sender.OnDeserialized();
				}
			}
		}
	}
}

/*
 * Payload of the room.newMultipleGifts event: the sender's id, a list of gift receivers and an
 * extra-data object holding admin chat messages.
 */
using Kiss.Artifacts;
using Kiss.Basic;
using Kiss.Network.Events;
using Kiss.Player;
using Kiss.Room;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Kiss.Network.Events
{
	[EventMethodName("room.newMultipleGifts")]
    public class GiftsReceived : IEvent
	{
		[JsonProperty]
		public ulong senderId {get; private set;}
		[JsonProperty]
		public List<GiftReceiver> receivers {get; private set;}
		[JsonProperty]
		public AdditionalData additional {get; private set;}

		[Serializable]
		public class AdditionalData
		{
			/// <summary>
			/// Starts as an empty list, so it is not null when the JSON has no adminMessages.
			/// </summary>
			public List<ChatGiftMessageData> adminMessages = new List<ChatGiftMessageData>(); 
		}
	}
}

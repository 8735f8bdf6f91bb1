/*
 * The inventory.received event, whose single item carries an id and a type, both as plain strings.
 */
using System;
using Kiss.Network.Events;
using Newtonsoft.Json;

namespace Kiss.Network.Events
{
	[EventMethodName("inventory.received")]
	public class InventoryReceived : IEvent
	{
		[JsonProperty]
		public Item item{get; private set;}

		[Serializable]
		public class Item
		{
			public string id;
			public string type;
		}
	}
}

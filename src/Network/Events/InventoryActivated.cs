/*
 * Payload of the inventory.activated event: the user id from user_id and the activated goods as
 * one ExpiredGood.
 */
using Kiss.Artifacts;
using Kiss.Network.Events;
using Newtonsoft.Json;

namespace Kiss.Network.Events
{
	[EventMethodName("inventory.activated")]
	public class InventoryActivated : IEvent
	{
		[JsonProperty("user_id")]
		public ulong userId{get; private set;}
		[JsonProperty]
		public ExpiredGood goods{get; private set;}
	}
}

/*
 * Payload of the inventory.deactivated event: the user id from user_id and the artifact type that
 * was deactivated.
 */
using System;
using Kiss.Artifacts;
using Kiss.Network.Events;
using Newtonsoft.Json;

namespace Kiss.Network.Events
{
	[EventMethodName("inventory.deactivated")]
	public class InventoryDeactivated : IEvent
	{
		[JsonProperty("user_id")]
		public ulong userId{get; private set;}
		[JsonProperty]
		public Artifact.Type type{get; private set;}
	}
}

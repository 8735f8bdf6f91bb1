/*
 * Payload of the prizes.received event as three lists: timed goods, products and gift packs, each
 * read from its same-named key.
 */
using System.Collections.Generic;
using Kiss.Artifacts;
using Kiss.Basic;
using Kiss.Network.Events;
using Kiss.Player;
using Newtonsoft.Json;

namespace Kiss.Network.Events
{
	[EventMethodName("prizes.received")]
    public class PrizesReceived : IEvent
	{
		[JsonProperty]
		public List<ExpiredGood> goods {get; private set;}
		[JsonProperty]
		public List<Products> products {get; private set;}
		[JsonProperty]
		public List<GiftPack> gifts {get; private set;}
	}
}

/*
 * The magicbox.purchased event, carrying only an integer id.
 */
using Newtonsoft.Json;

namespace Kiss.Network.Events
{
	[EventMethodName("magicbox.purchased")]
	public class MagicboxPurchased : IEvent
	{
		[JsonProperty]
		public int id { get; private set; }
	}
}

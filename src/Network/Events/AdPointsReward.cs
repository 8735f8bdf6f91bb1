/*
 * Payload of the ad_points.reward event, naming a product type and giving an unsigned count for
 * it.
 */
using Kiss.Network.Events;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Kiss.Network.Events
{
	[EventMethodName("ad_points.reward")]
	public class AdPointsReward : IEvent
	{
		[JsonProperty]
		public ProductType product { get; private set; }
		[JsonProperty]
		public ulong count { get; private set; }
	}
}

/*
 * The ad_points.update event: a list of strings read from the ad_points_available key.
 */
using System.Collections.Generic;
using Kiss.Network.Events;
using Newtonsoft.Json;

namespace Kiss.Network.Events
{
	[EventMethodName("ad_points.update")]
	public class AdPointsUpdate : IEvent
	{
		[JsonProperty("ad_points_available")]
		public List<string> adPointsAvailable {get; private set;}
	}
}

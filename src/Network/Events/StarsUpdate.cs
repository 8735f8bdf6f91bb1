/*
 * The stars.update event, reading a StarsState object from the league_data key.
 */
using Kiss.Network.Events;
using Newtonsoft.Json;
using Kiss.Leagues;

namespace Kiss.Network.Events
{
	[EventMethodName("stars.update")]
	public class StarsUpdate : IEvent
	{
		[JsonProperty("league_data")]
		public StarsState state {get; private set;}
	}
}

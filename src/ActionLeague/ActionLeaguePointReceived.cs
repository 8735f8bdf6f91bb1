/*
 * Payload of the actions.got_points event, pairing one int action id with two point counts read
 * from the count and actual_count keys.
 */
using Kiss.Network.Events;
using Newtonsoft.Json;

namespace Kiss.ActionLeague
{
	[EventMethodName ("actions.got_points")]
	public class ActionLeaguePointReceived : IEvent
	{
		[JsonProperty("action")]
		public int actionIds 			  { get; private set; }
		[JsonProperty("count")]
		public int overalPointsCount 	  { get; private set; }
		[JsonProperty("actual_count")]
		public int earnedPointsCount  	  { get; private set; }

		/// <summary>
		/// Arguments go in declaration order: action id, then the count value, then the
		/// actual_count value.
		/// </summary>
		public ActionLeaguePointReceived(
			int actionIds, 
			int overalPointsCount, 
			int earnedPointsCount)
		{
			this.actionIds = actionIds;
			this.overalPointsCount = overalPointsCount;
			this.earnedPointsCount = earnedPointsCount;
		}
	}
}

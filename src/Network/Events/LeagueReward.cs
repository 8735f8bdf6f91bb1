/*
 * The league.reward event, reading a Stats.League object from league_data.
 */
using Newtonsoft.Json;

namespace Kiss.Network.Events
{
	[EventMethodName("league.reward")]
	public class LeagueReward : IEvent
	{
		[JsonProperty("league_data")]
		public Stats.League leagueData {get; private set;}
	}
}

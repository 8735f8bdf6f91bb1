/*
 * The clanLeague.reward event, reading its reward object from the clan_league_rewards key.
 */
using Newtonsoft.Json;

using Kiss.Leagues;

namespace Kiss.Network.Events
{
	[EventMethodName("clanLeague.reward")]
	public class ClanLeagueRewardEvent : IEvent
	{
		[JsonProperty("clan_league_rewards")]
		public ClanLeagueRewards leagueReward {get; private set;}
	}
}

/*
 * The clan_kick event, carrying the full profile of the user concerned.
 */
using Kiss.Network.Events;
using Kiss.Player;
using Newtonsoft.Json;

namespace Kiss.Network.Events
{
	[EventMethodName("clan_kick")]
	public class ClanKickReceived : IEvent
	{
		[JsonProperty]
		public Profile user { get; private set; }
	}
}

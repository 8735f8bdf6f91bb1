/*
 * The clan_leave event, carrying the full profile of the user concerned.
 */
using Kiss.Network.Events;
using Kiss.Player;
using Kiss.UI;
using Newtonsoft.Json;

namespace Kiss.Network.Events
{
	[EventMethodName("clan_leave")]
	public class ClanLeaveReceived : IEvent
	{
		[JsonProperty]
		public Profile user { get; private set; }
	}
}

/*
 * The clan_points event, carrying a single fractional points value as a float.
 */
using Kiss.Network.Events;
using Newtonsoft.Json;
using Kiss.Leagues;

namespace Kiss.Network
{
	[EventMethodName("clan_points")]
    public class ClanPointsUpdated : IEvent
	{
    	[JsonProperty]
	    public float points { get; private set; }
    }
}

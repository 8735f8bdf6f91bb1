/*
 * Payload of the contest.points event: a user's contest points from contest_points and the user's
 * id from userId.
 */
using Newtonsoft.Json;
using Kiss.Network.Events;

namespace Kiss.Network
{
	[EventMethodName ("contest.points")]
	public class ContestPoints : IEvent
	{
		[JsonProperty("contest_points")]
		public ulong contestPoints    { get; private set; }
		[JsonProperty]
		public ulong userId			  { get; private set; }
	}
}

/*
 * Payload of the action_contest.points event: a user's contest point total, read from
 * contest_points, and that user's id.
 */
using Kiss.Network.Events;
using Newtonsoft.Json;

namespace Kiss.ActionLeague
{
	[EventMethodName("action_contest.points")]
	public class ActionLeagueContestPointsReceived : IEvent
	{
		[JsonProperty("contest_points")]
		public ulong contestPoints { get; private set; }
		[JsonProperty]
		public ulong userId { get; private set; }

		/// <summary>
		/// Lets code build the event directly with both values already set.
		/// </summary>
		public ActionLeagueContestPointsReceived(
			ulong contestPoints,
			ulong userId)
		{
			this.contestPoints = contestPoints;
			this.userId = userId;
		}
	}
}

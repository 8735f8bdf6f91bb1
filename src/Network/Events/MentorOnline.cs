/*
 * The mentors.online_mentor event, carrying the mentor's full profile.
 */
using Kiss.Network.Events;
using Kiss.Player;
using Newtonsoft.Json;

namespace Kiss.Network.Events
{
	[EventMethodName("mentors.online_mentor")]
	public class MentorOnline : IEvent
	{
		[JsonProperty]
		public Profile mentor { get; private set; }
	}
}

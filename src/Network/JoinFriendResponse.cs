/*
 * Reply to the join-friend call: result and queue flags plus an error text.
 */
using Newtonsoft.Json;

namespace Kiss.Network
{
	public class JoinFriendResponse
	{
		[JsonProperty]
		public bool result;

		[JsonProperty]
		public bool queue;

		[JsonProperty]
		public string error;
	}
}

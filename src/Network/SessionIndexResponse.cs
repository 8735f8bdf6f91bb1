/*
 * Reply holding the user id and the session id, read from key sid.
 */
using Newtonsoft.Json;

namespace Kiss.Network
{
	public class SessionIndexResponse
	{
		public ulong userId;

		[JsonProperty("sid")]
		public string sessionId;
	}
}

/*
 * Session start reply with the user id, the sid and the is_new flag.
 */
using Newtonsoft.Json;

namespace Kiss.Network
{
	public class SessionStartResponse
	{
		[JsonProperty]
		public ulong userId;

		[JsonProperty]
		public string sid;

		[JsonProperty("is_new")]
		public bool isNew;
	}
}

/*
 * Base for server replies that report only whether the request succeeded.
 */
using Newtonsoft.Json;

namespace Kiss.Network
{
	public abstract class AStatusResponse
	{
		[JsonProperty]
		public bool success;
	}
}

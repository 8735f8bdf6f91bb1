/*
 * GET request to change room; isForeign is sent under the key is_foreign.
 */
using Kiss.Utils;
using Newtonsoft.Json;

namespace Kiss.Network
{
	public class RoomChangeRequest : ServerRequestBase
	{
		public override string requestName
		{
			get
			{
				return "api/room/change";
			}
		}

		[JsonProperty("is_foreign")]
		public bool isForeign;
	}
}

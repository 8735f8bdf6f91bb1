/*
 * GET request to leave the room; now is sent under the key exit_now.
 */
using Kiss.Utils;

namespace Kiss.Network
{
	public class RoomExitRequest : ServerRequestBase
	{
		public override string requestName
		{
			get
			{
				return "api/room/exit";
			}
		}

		[Newtonsoft.Json.JsonProperty("exit_now")]
		public bool now;
	}
}

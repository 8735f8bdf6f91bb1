/*
 * GET request to the kick endpoint that names its target in receiverId.
 */
using Kiss.Utils;

namespace Kiss.Network
{
	public class KickKickRequest : ServerRequestBase
	{
		public override string requestName
		{
			get
			{
				return "api/kick/kick";
			}
		}

		public ulong receiverId;
	}
}

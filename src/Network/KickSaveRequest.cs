/*
 * GET request to the kick-save endpoint that names its target in receiverId.
 */
using Kiss.Utils;

namespace Kiss.Network
{
	public class KickSaveRequest : ServerRequestBase
	{
		public override string requestName
		{
			get
			{
				return "api/kick/save";
			}
		}

		public ulong receiverId;
	}
}

/*
 * GET request for the chat messages of the room given by roomId.
 */
using Kiss.Utils;

namespace Kiss.Network
{
	public class RoomChatListRequest : ServerRequestBase
	{
		public override string requestName
		{
			get
			{
				return "api/chat/list";
			}
		}

		public int roomId;
	}
}

/*
 * POST request that asks the server to seat the player next to a friend, whose id is sent as
 * friend_id.
 */
using Kiss.Utils;
using Newtonsoft.Json;

namespace Kiss.Network
{
	public class JoinFriendRequest : ServerRequestBase
	{
		public override string requestName
		{
			get
			{
				return "api/room/sit_down_to_friend";
			}
		}

		[JsonProperty("friend_id")]
		public ulong friendId;

		public override HTTPMethod httpMethod
		{
			get
			{
				return HTTPMethod.Post;
			}
		}
	}
}

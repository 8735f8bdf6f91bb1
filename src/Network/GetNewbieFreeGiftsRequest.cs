/*
 * POST request for the newbie free gifts of one receiver, sent as receiver_id. The reply nests a
 * list of uint gift values and a friend flag under result.
 */
using System.Collections.Generic;
using Kiss.Utils;
using Newtonsoft.Json;

namespace Kiss.Network
{
	public class GetNewbieFreeGiftsRequest: ServerRequestBase
	{
		[JsonProperty("receiver_id")]
		public ulong receiverId;

		public override string requestName
		{
			get { return "api/gift/getNewbieFreeGifts"; }
		}

		[JsonIgnore]
		public override HTTPMethod httpMethod
		{
			get
			{
				return HTTPMethod.Post;
			}
		}
	}

	public class GetNewbieFreeGiftsResponse
	{
		/// <summary>
		/// Stays null when the reply has no result object.
		/// </summary>
		public Result result;

		public class Result
		{
			[JsonProperty]
			public List<uint> gifts;

			[JsonProperty("is_friend")]
			public bool isFriend;
		}
	}
}

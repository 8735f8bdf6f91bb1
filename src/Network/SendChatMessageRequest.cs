/*
 * POST request that sends a chat message text to a list of receiver ids.
 */
using System.Collections.Generic;
using Kiss.Utils;
using Newtonsoft.Json;

namespace Kiss.Network
{
	public class SendChatMessageRequest : ServerRequestBase
	{
		[JsonIgnore]
		public override string requestName
		{
			get { return "api/chat/send"; }
		}

		public string message;

		[JsonIgnore]
		public override HTTPMethod httpMethod
		{
			get { return HTTPMethod.Post; }
		}

		/// <summary>
		/// Starts empty, so with no ids added it is written as an empty array rather than null.
		/// </summary>
		public List<ulong> receivers = new List<ulong>();
	}
}

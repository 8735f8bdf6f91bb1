/*
 * POST request that sends gifts, with one GiftReceiver entry per receiver in the list.
 */
using System.Collections.Generic;
using Kiss.Basic;
using Kiss.Utils;
using Newtonsoft.Json;

namespace Kiss.Network
{
	public class SendGiftsRequest : ServerRequestBase
	{
		[JsonIgnore]
		public override string requestName
		{
			get { return "api/gift/send"; }
		}

		[JsonIgnore]
		public override HTTPMethod httpMethod
		{
			get { return HTTPMethod.Post; }
		}

		/// <summary>
		/// Starts empty, so with no receivers added it is written as an empty array rather than
		/// null.
		/// </summary>
		public List<GiftReceiver> receivers = new List<GiftReceiver>();
	}
}

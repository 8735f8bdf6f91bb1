/*
 * Builds POST requests to the statistics endpoint, each with an action name and an Options object.
 * The three factory methods differ only in which Options field they fill.
 */
using Kiss.Utils;
using Newtonsoft.Json;

namespace Kiss.Network
{
	public class SendStatisticksRequest : ServerRequestBase
	{
		[System.Serializable]
		public class Options
		{
			[Newtonsoft.Json.JsonProperty]
			public string giftId;

			[Newtonsoft.Json.JsonProperty]
			public string photo;
		}

		[JsonIgnore]
		public override string requestName
		{
			get { return "api/statistics/send"; }
		}

		[JsonIgnore]
		public override HTTPMethod httpMethod
		{
			get { return HTTPMethod.Post; }
		}

		[Newtonsoft.Json.JsonProperty]
		public string action;

		[Newtonsoft.Json.JsonProperty]
		public Options options;

		/// <summary>
		/// Creates an empty Options, so options is not null in the body, and giftId and photo stay
		/// null.
		/// </summary>
		public static SendStatisticksRequest Action(string name)
		{
			return new SendStatisticksRequest { action = name, options = new Options() };
		}

		/// <summary>
		/// Same as Action, but fills options.giftId and leaves photo null.
		/// </summary>
		public static SendStatisticksRequest GiftAction(string name, string giftId)
		{
			return new SendStatisticksRequest { action = name, options = new Options() { giftId = giftId } };
		}

		/// <summary>
		/// Fills options.photo and leaves giftId null.
		/// </summary>
		public static SendStatisticksRequest ActionPhoto(string name, string photo)
		{
			return new SendStatisticksRequest { action = name, options = new Options() { photo = photo } };
		}
	}
}

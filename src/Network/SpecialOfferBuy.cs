/*
 * Parameterless GET request to the offers waste_coins endpoint. Its reply carries a single success
 * flag.
 */
using Newtonsoft.Json;

namespace Kiss.Network
{
	public class SpecialOfferBuy : ServerRequestBase
	{
		public override string requestName
		{
			get
			{
				return "api/offers/waste_coins";
			}
		}
	}

	public class SpecialOfferBuyResponse
	{
		[JsonProperty]
		public bool success;
	}
}

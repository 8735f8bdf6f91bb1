/*
 * Builds the POST to api/payment/iTunes reporting an App Store purchase: receipt, sandbox flag,
 * sale id, place, local price with ISO currency code, and engine preset to unity.
 */
using Kiss.Utils;
using Newtonsoft.Json;

namespace Kiss.Network
{
	public class BuyProductItunesRequest : ServerRequestBase
	{
		[JsonProperty]
        public string receipt;

	    [JsonProperty]
        public bool sandbox;
		
        [JsonProperty]
        public int saleId;
		
        [JsonProperty]
        public string place;

		[JsonProperty]
		public string isoCurrencyCode;

		/// <summary>
		/// Decimal keeps the price exact.
		/// </summary>
		[JsonProperty]
		public decimal localizedPrice;

		[JsonProperty]
	    public string engine = "unity";


		public override string requestName
        {
            get { return "api/payment/iTunes"; }
        }

        [JsonIgnore]
        public override HTTPMethod httpMethod
        {
            get { return HTTPMethod.Post;}
        }
    }
}

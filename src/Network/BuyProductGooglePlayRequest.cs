/*
 * Builds the POST to api/payment/googlePlay that reports a Google Play purchase with its store
 * response, signature, sandbox flag, payload, local price and currency, and source; every field is
 * sent under its own name.
 */
using Kiss.Utils;
using Newtonsoft.Json;

namespace Kiss.Network
{
    public class BuyProductGooglePlayRequest : ServerRequestBase
    {
        [JsonProperty]
        public string response;

        [JsonProperty]
        public bool sandbox;

        [JsonProperty]
        public string signature;

        [JsonProperty]
        public string developerPayload;

        [JsonProperty]
        public string isoCurrencyCode;

        /// <summary>
        /// Kept as decimal so the local price is held exactly, without binary float rounding.
        /// </summary>
        [JsonProperty]
        public decimal localizedPrice;
        
        [JsonProperty]
        public string source;

        [JsonProperty] public string engine = "unity";

        public override string requestName
        {
            get { return "api/payment/googlePlay"; }
        }

        [JsonIgnore]
        public override HTTPMethod httpMethod
        {
            get { return HTTPMethod.Post;}
        }

        public class DeveloperPayload
        {
            [JsonProperty]
            public string realSku;

            [JsonProperty]
            public int saleId;
        }
    }
}

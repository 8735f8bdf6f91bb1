/*
 * Queries the ad reward check endpoint with no body fields and reads back a nested result holding
 * a product type and a count.
 */
using Kiss.Utils;
using Newtonsoft.Json;

namespace Kiss.Network {
    public class CheckAdsRewardRequest : ServerRequestBase {
        public override string requestName {
            get {
                return "api/advertisement/check_reward";
            }
        }
    }
    public class CheckAdsRewardResponse {
        /// <summary>
        /// Binds to the "result" key by field name, and stays null if the reply lacks that key.
        /// </summary>
        public Result result;

        public class Result {
            [JsonProperty]
            public ProductType product { get; private set; }

            [JsonProperty]
            public ulong count { get; private set; }
        }
    }
}

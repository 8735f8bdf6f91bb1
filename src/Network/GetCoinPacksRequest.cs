/*
 * Pairs the request for coin packs with its response, a list of ProductsPack.
 */
using System.Collections.Generic;
using Kiss.Config;
using Kiss.Network;
using Newtonsoft.Json;

namespace Kiss.Network
{
    public class GetCoinPacksResponse
    {
        /// <summary>
        /// JsonProperty lets Newtonsoft fill packs through its private setter.
        /// </summary>
        [JsonProperty]
        public List<ProductsPack> packs { get; private set; }
    }

    public class GetCoinPacksRequest : ServerRequestBase
    {
        public override string requestName
        {
            get { return "api/payment/get_coin_packs"; }
        }
    }
}

/*
 * Pairs a request for the "api/me/getVipInfo" endpoint with a response type whose two fields
 * Newtonsoft.Json fills from the "vip" and "vip_remaining_time" JSON keys.
 */
using Kiss.Network;
using UnityEngine;
using Newtonsoft.Json;

namespace Kiss.Network
{
    public class MeGetVipInfoRequest : ServerRequestBase
    {
        public override string requestName
        {
            get { return "api/me/getVipInfo"; }
        }
    }

    public class MeGetVipInfoResponse
    {
        [JsonProperty("vip")]
        public bool isVip;

        [JsonProperty("vip_remaining_time")]
        public ulong vipRemainingTime;

        public MeGetVipInfoResponse()
        {
        }
    }
}

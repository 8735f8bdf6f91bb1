/*
 * Request for the profile of the user given by userId.
 */
using Kiss.Player;
using Newtonsoft.Json;

namespace Kiss.Network
{
    public class ProfileGetRequest : ServerRequestBase
    {
        public ulong userId;

        [JsonIgnore]
        public override string requestName => "api/profile/get";
    }
}

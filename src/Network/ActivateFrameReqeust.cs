/*
 * Builds a POST to activate an inventory frame; id and level go out under their own field names,
 * since neither has a JsonProperty key.
 */
using Kiss.Utils;
using Newtonsoft.Json;

namespace Kiss.Network
{
    public class ActivateFrameReqeust : ServerRequestBase
    {
        public string id;
        public uint level;

        public override string requestName
        {
            get { return "api/inventory_frames/activate"; }
        }

        [JsonIgnore]
        public override HTTPMethod httpMethod
        {
            get { return HTTPMethod.Post;}
        }
    }
}

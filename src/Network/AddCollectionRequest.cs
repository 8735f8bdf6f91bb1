/*
 * Builds a POST to api/collections/add_collection naming a user, a collection and a count; the ids
 * use snake_case keys while count keeps its field name.
 */
using Kiss.Utils;
using Newtonsoft.Json;

namespace Kiss.Network
{
    public class AddCollectionRequest : ServerRequestBase
    {
        [JsonProperty("user_id")]
        public ulong userId;

        [JsonProperty("collection_id")]
        public uint collectionId;
        
        public int count;

        public override string requestName
        {
            get { return "api/collections/add_collection"; }
        }

        public override HTTPMethod httpMethod
        {
            get { return HTTPMethod.Post; }
        }
    }
}

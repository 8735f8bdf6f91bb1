/*
 * Uploads a new photo to api/me/update_photo by POST and reads back an error string and a URL.
 */
using Kiss.Utils;
using Newtonsoft.Json;

namespace Kiss.Network
{
    public class PhotoUpdateRequest : ServerRequestBase
    {
        [JsonIgnore]
        public override string requestName => "api/me/update_photo";

        /// <summary>
        /// Kept out of the JSON body; it carries the BinaryData mark instead.
        /// </summary>
        [JsonIgnore, BinaryData]
        public byte[] photo;

        [JsonIgnore]
        public override HTTPMethod httpMethod => HTTPMethod.Post;
    }

    public class PhotoUpdateResponse
    {
        [JsonProperty]
        public string error;
        
        [JsonProperty]
        public string url;
    }
}

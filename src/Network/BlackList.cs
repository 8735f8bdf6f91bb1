/*
 * Adds a user to the black list or removes one. Each request posts a user id under "user_id", and
 * each reply carries a single boolean result. The two request classes differ only in their
 * endpoint path.
 */
using Kiss.Utils;
using Newtonsoft.Json;

namespace Kiss.Network {
    public class BlackListAddRequest : ServerRequestBase {
        [JsonProperty("user_id")]
        public ulong id;

        public override string requestName {
            get {
                return "api/blackList/add";
            }
        }
        /// <summary>
        /// Keeps the HTTP method out of the serialized body, so user_id is the only field this
        /// class adds.
        /// </summary>
        [JsonIgnore]
        public override HTTPMethod httpMethod {
            get {
                return HTTPMethod.Post;
            }
        }
    }
    public class BlackListAddResponse {
        [JsonProperty]
        public bool result;
    }

    public class BlackListRemoveRequest : ServerRequestBase {
        [JsonProperty("user_id")]
        public ulong id;

        public override string requestName {
            get {
                return "api/blackList/remove";
            }
        }
        [JsonIgnore]
        public override HTTPMethod httpMethod {
            get {
                return HTTPMethod.Post;
            }
        }
    }
    public class BlackListRemoveResponse {
        [JsonProperty]
        public bool result;
    }
}

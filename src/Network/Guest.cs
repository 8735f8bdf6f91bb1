/*
 * Adds a guest by posting a user id as "user_id" and reading back a boolean result. Lists guests
 * through a request with no body fields that uses the base HTTP method.
 */
using Kiss.Utils;
using Newtonsoft.Json;

namespace Kiss.Network {
    public class GuestAddRequest : ServerRequestBase {
        [JsonProperty("user_id")]
        public ulong id;

        [JsonIgnore]
        public override string requestName {
            get {
                return "api/guest/add";
            }
        }

        [JsonIgnore]
        public override HTTPMethod httpMethod {
            get {
                return HTTPMethod.Post;
            }
        }
    }
    public class GuestAddResponse {
        [JsonProperty]
        public bool result;
    }

    public class GuestsListRequest : ServerRequestBase {
        public override string requestName {
            get {
                return "api/guest/list";
            }
        }
    }
}

/*
 * Contact-list calls: add or delete a user by id, both posted under the key "userId" rather than
 * "user_id", and fetch all contacts, online contacts or top interactions. Only the full-list reply
 * runs a post-deserialization hook, which passes the call on to every ShortProfile it holds. The
 * other two lists are bound as they arrive.
 */
using Kiss.Player;
using Kiss.Utils;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Kiss.Network {
    public class ContactsAddRequest : ServerRequestBase {
        [JsonProperty]
        public ulong userId;

        public override string requestName {
            get {
                return "api/contacts/add_user";
            }
        }

        [JsonIgnore]
        public override HTTPMethod httpMethod {
            get {
                return HTTPMethod.Post;
            }
        }
    }

    public class ContactsDeleteRequest : ServerRequestBase {
        [JsonProperty]
        public ulong userId;

        public override string requestName {
            get {
                return "api/contacts/delete_user";
            }
        }

        [JsonIgnore]
        public override HTTPMethod httpMethod {
            get {
                return HTTPMethod.Post;
            }
        }
    }

    public class ContactsListRequest : ServerRequestBase {
        public override string requestName {
            get {
                return "api/contacts/get_all";
            }
        }
    }
    public class ContactsListResponse : IOnDeserialized {
        [JsonProperty("result")]
        public List<ShortProfile> contacts = new List<ShortProfile>();

        /// <summary>
        /// Calls OnDeserialized on each profile in list order, and does nothing when the list is
        /// empty.
        /// </summary>
        public void OnDeserialized() {
            contacts.ForEach(x => x.OnDeserialized());
        }
    }

    public class ContactsOnlineRequest : ServerRequestBase {
        public override string requestName {
            get {
                return "api/contacts/get_online";
            }
        }
    }
    public class ContactsOnlineResponse {
        /// <summary>
        /// Unlike ContactsListResponse this has no initializer, so it stays null when "result" is
        /// absent.
        /// </summary>
        [JsonProperty]
        public List<ShortProfile> result;
    }

    public class InteractionsOnlineRequest : ServerRequestBase {
        public override string requestName {
            get {
                return "api/contacts/get_top_interactions";
            }
        }
    }
    public class InteractionsOnlineResponse {
        [JsonProperty]
        public List<ShortProfile> result;
    }
}

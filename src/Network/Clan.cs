/*
 * Defines requests and replies for clan operations: create, update, fetch, name check, search,
 * join, leave, invite, accept or reject an invite, remove a member, change the owner, chat, league
 * and prizes. Every request here overrides httpMethod to POST except ClanGetLeagueRequest, which
 * keeps the base default. Most replies are a single error string; CheckClanNameResponse is a
 * boolean and CreateClanResponse adds the new clan id. Attributed fields use snake_case keys, and
 * unattributed public fields go out under their field names.
 */
using Kiss.Utils;
using Kiss.Stats;
using Newtonsoft.Json;

namespace Kiss.Network {
    /// <summary>
    /// Identifies the invite by three values: the sender under "sender_id", the message under
    /// "message_id", and the clan under the plain key "id".
    /// </summary>
    public class AcceptClanInviteRequest : ServerRequestBase {
        [JsonProperty("sender_id")]
        public ulong senderId;

        [JsonProperty("message_id")]
        public int messageId;

        [JsonProperty("id")]
        public int clanId;

        public override string requestName {
            get {
                return "api/clan/accept_clan_invite";
            }
        }

        public override HTTPMethod httpMethod {
            get {
                return HTTPMethod.Post;
            }
        }
    }
    /// <summary>
    /// If the reply has no "error" key, this field stays null.
    /// </summary>
    public class AcceptClanInviteResponse {
        [JsonProperty]
        public string error;
    }

    /// <summary>
    /// Names the member who becomes owner, sent as "user_id".
    /// </summary>
    public class ChangeClanOwnerRequest : ServerRequestBase {
        [JsonProperty("user_id")]
        public ulong userId;

        public override string requestName {
            get {
                return "api/clan/change_owner";
            }
        }

        public override HTTPMethod httpMethod {
            get {
                return HTTPMethod.Post;
            }
        }
    }
    public class ChangeClanOwnerResponse {
        [JsonProperty]
        public string error;
    }

    /// <summary>
    /// Posts a candidate clan name under the key "name" and receives a boolean in
    /// CheckClanNameResponse.
    /// </summary>
    public class CheckClanNameRequest : ServerRequestBase {
        public string name;

        public override string requestName {
            get {
                return "api/clan/check_name";
            }
        }

        public override HTTPMethod httpMethod {
            get {
                return HTTPMethod.Post;
            }
        }
    }
    public class CheckClanNameResponse {
        [JsonProperty]
        public bool result;
    }

    /// <summary>
    /// The only clan request without an httpMethod override, so it uses the base class's method.
    /// Its reply wraps a ClanLeagueData.
    /// </summary>
    public class ClanGetLeagueRequest : ServerRequestBase {
        public override string requestName {
            get {
                return "api/clan/get_league";
            }
        }
    }
    public class ClanGetLeagueResponse {
        /// <summary>
        /// Bound by field name to the "data" key.
        /// </summary>
        public ClanLeagueData data;
    }

    /// <summary>
    /// Posts an unsigned league id under "league_id", and both override properties are kept out of
    /// the JSON body.
    /// </summary>
    public class ClanGetPrizeRequest : ServerRequestBase {
        [JsonProperty("league_id")]
        public uint leagueId;

        [JsonIgnore]
        public override string requestName {
            get {
                return "api/clan/get_prizes";
            }
        }
        [JsonIgnore]
        public override HTTPMethod httpMethod {
            get {
                return HTTPMethod.Post;
            }
        }
    }

    /// <summary>
    /// Carries the same three fields to the same "api/clan/search" path as SearchClanRequest, so
    /// either class produces the same request.
    /// </summary>
    public class ClanSearchRequest : ServerRequestBase {
        public string name;
        /// <summary>
        /// Поле по которому должна быть сортировка
        /// </summary>
        public string sort;

        /// <summary>
        /// Если false то в порядке убывания иначе в порядке возврастания
        /// </summary>
        public bool direction;

        public override string requestName {
            get {
                return "api/clan/search";
            }
        }

        public override HTTPMethod httpMethod {
            get {
                return HTTPMethod.Post;
            }
        }
    }

    /// <summary>
    /// Creates a clan from a closed flag sent as "is_closed", plus a name, a description and an
    /// icon number sent under their field names.
    /// </summary>
    public class CreateClanRequest : ServerRequestBase {
        [JsonProperty("is_closed")]
        public bool isClosed;

        public string name;
        public string description;
        public int icon;

        public override string requestName {
            get {
                return "api/clan/create";
            }
        }

        public override HTTPMethod httpMethod {
            get {
                return HTTPMethod.Post;
            }
        }
    }
    public class CreateClanResponse {
        [JsonProperty]
        public string error;
        /// <summary>
        /// Holds the new clan's id, and stays 0 when the reply omits the key.
        /// </summary>
        [JsonProperty]
        public int id;
    }

    /// <summary>
    /// Posts with no fields of its own to the clan chat endpoint.
    /// </summary>
    public class ChatClanRequest : ServerRequestBase {
        public override string requestName {
            get {
                return "api/clan/get_chat";
            }
        }

        public override HTTPMethod httpMethod {
            get {
                return HTTPMethod.Post;
            }
        }
    }

    public class GetClanRequest : ServerRequestBase {
        /// <summary>
        /// JsonProperty with no name keeps the key "id", and that value selects the clan that
        /// "api/clan/get" returns.
        /// </summary>
        [JsonProperty]
        public int id;

        public override string requestName {
            get {
                return "api/clan/get";
            }
        }

        [JsonIgnore]
        public override HTTPMethod httpMethod {
            get {
                return HTTPMethod.Post;
            }
        }
    }

    /// <summary>
    /// Invites one user, sent as "receiver_id", and the reply is an error string.
    /// </summary>
    public class InviteClanUserRequest : ServerRequestBase {
        [JsonProperty("receiver_id")]
        public ulong receiverId;

        public override string requestName {
            get {
                return "api/clan/invite_user";
            }
        }

        public override HTTPMethod httpMethod {
            get {
                return HTTPMethod.Post;
            }
        }
    }
    public class InviteClanUserResponse {
        [JsonProperty]
        public string error;
    }

    public class JoinClanRequest : ServerRequestBase {
        /// <summary>
        /// Sends the clan id under the key "id" by field name.
        /// </summary>
        public int id;

        public override string requestName {
            get {
                return "api/clan/join";
            }
        }

        public override HTTPMethod httpMethod {
            get {
                return HTTPMethod.Post;
            }
        }
    }
    public class JoinClanResponse {
        [JsonProperty]
        public string error;
    }

    /// <summary>
    /// Posts with no fields of its own, and the reply is an error string.
    /// </summary>
    public class LeaveClanRequest : ServerRequestBase {
        public override string requestName {
            get {
                return "api/clan/leave";
            }
        }

        public override HTTPMethod httpMethod {
            get {
                return HTTPMethod.Post;
            }
        }
    }
    public class LeaveClanResponse {
        [JsonProperty]
        public string error;
    }

    /// <summary>
    /// Matches AcceptClanInviteRequest field for field, so a rejected invite is identified the same
    /// way and only the path differs.
    /// </summary>
    public class RejectClanInviteRequest : ServerRequestBase {
        [JsonProperty("sender_id")]
        public ulong senderId;

        [JsonProperty("message_id")]
        public int messageId;

        [JsonProperty("id")]
        public int clanId;

        public override string requestName {
            get {
                return "api/clan/reject_clan_invite";
            }
        }

        public override HTTPMethod httpMethod {
            get {
                return HTTPMethod.Post;
            }
        }
    }
    public class RejectClanInviteResponse {
        [JsonProperty]
        public string error;
    }

    /// <summary>
    /// Removes the member named by "user_id".
    /// </summary>
    public class RemoveClanUserRequest : ServerRequestBase {
        [JsonProperty("user_id")]
        public ulong userId;

        public override string requestName {
            get {
                return "api/clan/remove_user";
            }
        }

        public override HTTPMethod httpMethod {
            get {
                return HTTPMethod.Post;
            }
        }
    }
    public class RemoveClanUserResponse {
        [JsonProperty]
        public string error;
    }

    /// <summary>
    /// Same fields and path as ClanSearchRequest.
    /// </summary>
    public class SearchClanRequest : ServerRequestBase {
        public string name;

        /// <summary>
        /// Поле по которому должна быть сортировка
        /// </summary>
        public string sort;

        /// <summary>
        /// Если false то в порядке убывания иначе в порядке возврастания
        /// </summary>
        public bool direction;

        public override string requestName {
            get {
                return "api/clan/search";
            }
        }

        public override HTTPMethod httpMethod {
            get {
                return HTTPMethod.Post;
            }
        }
    }

    public class SendMessageToClanChatRequest : ServerRequestBase {
        /// <summary>
        /// The chat text goes out under the key "message".
        /// </summary>
        [JsonProperty]
        public string message;

        public override string requestName {
            get {
                return "api/clan/send_message";
            }
        }

        public override HTTPMethod httpMethod {
            get {
                return HTTPMethod.Post;
            }
        }
    }
    public class SendMessageToClanChatResponse {
        [JsonProperty]
        public string error;
    }

    /// <summary>
    /// Like CreateClanRequest without a name: only the closed flag, the description and the icon
    /// are sent.
    /// </summary>
    public class UpdateClanRequest : ServerRequestBase {
        [JsonProperty("is_closed")]
        public bool isClosed;
        public string description;
        public int icon;

        public override string requestName {
            get {
                return "api/clan/update";
            }
        }

        public override HTTPMethod httpMethod {
            get {
                return HTTPMethod.Post;
            }
        }
    }
    public class UpdateClanResponse {
        [JsonProperty]
        public string error;
    }
}

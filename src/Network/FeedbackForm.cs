/*
 * Three support calls, all posted: a complaint about a user with a numeric reason and a comment, a
 * contact form with device, OS and app version details, and a rating with a message. Unattributed
 * fields go out under their field names, and the device details use snake_case keys.
 */
using Kiss.Utils;
using Newtonsoft.Json;

namespace Kiss.Network {
    public class ComplainSendRequest : ServerRequestBase {
        public ulong userId;
        /// <summary>
        /// Sent as a plain integer under "reason".
        /// </summary>
        public int reason;
        public string comment;

        public override string requestName {
            get {
                return "api/user/complain";
            }
        }

        [JsonIgnore]
        public override HTTPMethod httpMethod {
            get {
                return HTTPMethod.Post;
            }
        }
    }
    public class ComplainSendResponse {
        [JsonProperty]
        public bool result;
    }

    public class FeedbackSendRequest : ServerRequestBase {
        /// <summary>
        /// Mixes naming styles in one body: subjectId, name, email and comment keep their field
        /// names, while the last three fields use snake_case keys.
        /// </summary>
        public int subjectId;
        public string name;
        public string email;
        public string comment;
        [JsonProperty("device_info")]
        public string deviceInfo;
        [JsonProperty("os_info")]
        public string osInfo;
        [JsonProperty("app_version")]
        public string appVersion;

        public override string requestName {
            get {
                return "api/support/createTicket";
            }
        }

        [JsonIgnore]
        public override HTTPMethod httpMethod {
            get {
                return HTTPMethod.Post;
            }
        }
    }
    public class FeedbackSendResponse {
        [JsonProperty]
        public bool result;
    }
    /// <summary>
    /// Posts a numeric rating with a message, and keeps both requestName and httpMethod out of the
    /// body.
    /// </summary>
    public class SendFeedbackRequest : ServerRequestBase {
        public int rating;
        public string message;

        [JsonIgnore]
        public override string requestName {
            get {
                return "api/support/sendFeedback";
            }
        }

        [JsonIgnore]
        public override HTTPMethod httpMethod {
            get {
                return HTTPMethod.Post;
            }
        }
    }
}

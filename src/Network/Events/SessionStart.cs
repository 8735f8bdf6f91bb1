/*
 * Incoming "session.start" event holding the session id from "sid", the user id and a user status.
 */
using Newtonsoft.Json;

namespace Kiss.Network.Events {
    [EventMethodName("session.start")]
    public class SessionStart : IEvent {
        /// <summary>
        /// Resolves to the nested SessionStart.Response, not the namespace-level Response that Ping
        /// uses.
        /// </summary>
        [JsonProperty]
        public Response response { get; private set; }

        [JsonProperty]
        public ServerResponseUserStatus status { get; private set; }

        public class Response {
            [JsonProperty("sid")]
            public string sessionId { get; private set; }

            [JsonProperty]
            public ulong userId { get; private set; }
        }
    }
}

/*
 * Describes a POST to "api/actions/execute" that sends an action id and a receiver id under
 * snake_case keys, and a reply shape whose only member is an error string.
 */
using Kiss.Utils;
using Newtonsoft.Json;

namespace Kiss.ActionItems
{
    public class MakeActionRequest : Kiss.Network.ServerRequestBase
    {
        [JsonProperty("action_id")]
        public int actionId;
        [JsonProperty("receiver_id")]
        public ulong receiverId;

        public override string requestName
        {
            get
            {
                return "api/actions/execute";
            }
        }

        public override HTTPMethod httpMethod
        {
            get
            {
                return HTTPMethod.Post;
            }
        }
    }
    /// <summary>
    /// Implements IErrorResponse, and its sole member is the error string bound from the "error"
    /// key.
    /// </summary>
    public class MakeActionResponse : IErrorResponse
    {
        [JsonProperty]
        public string error { get; set; }
    }
}

/*
 * Sends the chosen sex as an int to api/me/confirm_sex; the response carries only an error string.
 */
using Newtonsoft.Json;

namespace Kiss.Network
{
    public class SexUpdateRequest : ServerRequestBase
    {
        public int sex;

        [JsonIgnore]
        public override string requestName
        {
            get { return "api/me/confirm_sex"; }
        }
    }

    public class SexUpdateResponse
    {
        [JsonProperty]
        public string error;
    }
}

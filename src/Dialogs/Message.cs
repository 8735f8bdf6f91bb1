/*
 * One dialog message for Json.NET: a time, the body kept in msg but written under the JSON key
 * text, a direction flag and lang.
 */
using Newtonsoft.Json;

using Kiss.Utils;

namespace Kiss.Dialogs
{
    public class Message : ReadOnlyProvider<MessageReadOnly>
    {
        public Message()
        {            
        }

        public Message(ulong time, string msg, bool direction, string lang)
        {
            this.time = time;
            this.msg = msg;            
            this.direction = direction;
            this.lang = lang;
        }

        [JsonProperty]
        public ulong time;

        [JsonProperty("text")]
        public string msg;

        [JsonProperty]
        public bool direction;

        [JsonProperty]
        public string lang;
    }
}

/*
 * Summary of one personal conversation as read by Json.NET: the other user's short profile, the
 * last message, the unread count and a ward flag, under snake_case JSON names.
 */
using Kiss.Network;
using Kiss.Player;
using Kiss.Utils;
using Newtonsoft.Json;

namespace Kiss.Dialogs
{
    public class Dialog
    {        
        public Dialog()
        {
        }

        public Dialog(ShortProfile info, Message message)
        {
            userInfo = info;
            lastMessage = message;
        }

        public Dialog(ShortProfile userInfo, Message lastMessage, int unreadedCount, bool isWard)
        {
            this.userInfo = userInfo;
            this.lastMessage = lastMessage;
            this.unreadedCount = unreadedCount;
            this.isWard = isWard;
        }

        /// <summary>
        /// The setter is private, but JsonProperty still lets Json.NET assign it during
        /// deserialization.
        /// </summary>
        [JsonProperty("interlocutor")]
        public ShortProfile userInfo { get; private set; }

        [JsonProperty("last_message")]
        public Message lastMessage { get; set; }

        [JsonProperty("unreaded_count")]
        public int unreadedCount { get; set; }

        [JsonProperty("is_ward")]
        public bool isWard { get; set; }
    }
}

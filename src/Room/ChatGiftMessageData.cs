/*
 * Chat list entry describing a gift between a sender and a receiver, tagged "ChatGiftMessage". The
 * JSON attributes map snake_case keys onto the name and sex fields, and the other fields use their
 * own names.
 */
using Newtonsoft.Json;
using Kiss.UI;

namespace Kiss.Room
{
    [System.Serializable]
    public class ChatGiftMessageData : IScrollElementData
    {
        public int count;
        public uint giftId;
        public string text;
        public ulong receiverId;
        public ulong senderId;
        [JsonProperty("receiver_name")] public string receiverName;
        [JsonProperty("receiver_sex")] public int receiverSex;
        [JsonProperty("sender_name")] public string senderName;
        [JsonProperty("sender_sex")] public int senderSex;

        public override string type
        {
            get { return "ChatGiftMessage"; }
        }
    }
}

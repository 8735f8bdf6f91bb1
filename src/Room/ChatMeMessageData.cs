/*
 * Chat entry holding text and receiver ids, tagged "ChatMeMessage", the same key ChatMessageData
 * returns for the local player's messages.
 */
using System.Collections.Generic;
using UnityEngine;
using Kiss.UI;

namespace Kiss.Room
{
    [System.Serializable]
    public class ChatMeMessageData : IScrollElementData
    {
        public string text;
        public List<ulong> receivers;

        public override string type
        {
            get { return "ChatMeMessage"; }
        }
    }
}

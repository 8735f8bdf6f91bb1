/*
 * Chat list entry carrying text, tagged "KOTRChatSystemMessage" so KOTRTechChatMessageView draws
 * it.
 */
using UnityEngine;

namespace Kiss.Room
{
    [System.Serializable]
    public class KOTRChatSystemMessageData : UI.IScrollElementData
    {
        public string text;

        public override string type
        {
            get { return "KOTRChatSystemMessage"; }
        }
    }
}

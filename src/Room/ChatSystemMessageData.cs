/*
 * Chat list entry carrying system text, tagged "ChatSystemMessage" to select its view.
 */
using Kiss.UI;

namespace Kiss.Room
{
    [System.Serializable]
    public class ChatSystemMessageData : IScrollElementData
    {
        public string text;

        public override string type
        {
            get { return "ChatSystemMessage"; }
        }
    }
}

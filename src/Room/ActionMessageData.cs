/*
 * Chat list entry carrying action text, tagged with the type key "ActionChatMessage".
 */
using Kiss.UI;

namespace Kiss.Room
{
    [System.Serializable]
    public class ActionMessageData : IScrollElementData
    {
        public string text;

        public override string type
        {
            get { return "ActionChatMessage"; }
        }
    }
}

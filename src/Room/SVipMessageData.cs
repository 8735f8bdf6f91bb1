/*
 * Chat list entry carrying text, tagged "SVipChatMessage" to select its view.
 */
using Kiss.UI;
using UnityEngine;

namespace Kiss.Room
{
    [System.Serializable]
    public class SVipMessageData : IScrollElementData
    {
        public string text;

        public override string type
        {
            get { return "SVipChatMessage"; }
        }
    }
}

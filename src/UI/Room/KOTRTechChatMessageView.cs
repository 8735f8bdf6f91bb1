/*
 * Fills a chat row with the text of the KOTRChatSystemMessageData passed to SetupData.
 */
using Kiss.Room;
using UnityEngine;

namespace Kiss.UI.Room
{
    public class KOTRTechChatMessageView : IScrollElementWidget
    {
        [SerializeField]public TextWithImages _text;

        public override void SetupData(IScrollElementData data)
        {
            // The data must be a KOTRChatSystemMessageData, because the cast result is used
            // directly.
            var messageData = data as KOTRChatSystemMessageData;
            _text.textWithImages = messageData.text;
        }
    }
}

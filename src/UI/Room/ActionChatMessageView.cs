/*
 * Fills a chat row with the text of an ActionMessageData; data of any other type is ignored and
 * the row keeps its previous text.
 */
using Kiss.Room;
using UnityEngine;

namespace Kiss.UI.Room
{
    public class ActionChatMessageView : IScrollElementWidget
    {
        [SerializeField]private TextWithImages _text;

        public override void SetupData(IScrollElementData data)
        {
            var messageData = data as ActionMessageData;
            if (messageData == null)
                return;

            _text.textWithImages = messageData.text;
        }
    }
}

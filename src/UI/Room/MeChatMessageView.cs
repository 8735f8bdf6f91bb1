/*
 * Renders the local player's own chat message on a green background, or on a red one with an error
 * icon when the data is flagged as an error. In the error case the background becomes a button
 * that reports the row through the data's onErrorPressed callback.
 */
using Kiss.Room;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Room
{
    public class MeChatMessageView : IScrollElementWidget
    {
        [SerializeField] private TextWithImages _text;
        [SerializeField] private GameObject _errorIc;
        [SerializeField] private ImageEx _back;
        [SerializeField] private SpriteRef _greenBg;
        [SerializeField] private SpriteRef _redBg;

        private IScrollElementData _localData;

        public override void SetupData(IScrollElementData data)
        {
            _localData = data;
            var messageData = data as ChatMessageData;
            if (messageData == null)
                return;
            _text.textWithImages = messageData.text;

            // The type is "ChatMeMessage" only when the sender is the local profile; for other
            // senders the background and button keep their previous state.
            if (messageData.type == "ChatMeMessage")
            {
                SetError(messageData.isError, messageData.onErrorPressed);
            }
        }

        private void SetError(bool isError, System.Action<RectTransform, IScrollElementData> onErrorPressed)
        {
            _back.sprite = isError ? _redBg.sprite : _greenBg.sprite;
            _errorIc.SetActive(isError);

            var btn = _back.GetComponent<Button>();
            btn.interactable = isError;
            // Listeners are replaced only in the error case; a row without an error just disables
            // the button, so any old listener cannot fire.
            if (isError)
            {
                btn.onClick.RemoveAllListeners();
                btn.onClick.AddListener(() => onErrorPressed(_back.rectTransform, _localData));
            }
        }
    }
}

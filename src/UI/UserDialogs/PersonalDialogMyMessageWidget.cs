/*
 * Binds a message the player sent to its list element: the text, the time shown as hours and
 * minutes, and a background and error icon chosen by isError.
 */
using Kiss.Stats;
using Kiss.Utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Kiss.UI.UserDialogs
{
    public class PersonalDialogMyMessageWidget : IScrollElementWidget
    {
        [SerializeField] private TextWithImages _messageTxt;
        [SerializeField] private TextWithImages _dateTxt;
        [SerializeField] private GameObject _errorIc;

        [SerializeField] private ImageEx _back;
        [SerializeField] private SpriteRef _myBg;
        [SerializeField] private SpriteRef _errorBg;

        public override void SetupData(IScrollElementData data)
        {
            var msgData = data as PersonalDialogMyMessageData;
            // Data of any other type leaves the widget showing its previous content.
            if (msgData == null) return;

            _messageTxt.textWithImages = msgData.message;
            _dateTxt.textWithImages =
                Extensions.ConvertDateToFormat(msgData.time, Extensions.DateFormats.minutesHours);
            _back.sprite = msgData.isError ? _errorBg.sprite : _myBg.sprite;
            _errorIc.SetActive(msgData.isError);
            var button = _back.GetComponent<Button>();
            button.interactable = msgData.isError;
            if (msgData.isError)
            {
                // Earlier listeners are dropped so that only this message's error handler runs;
                // for messages without an error the button is only made non-interactable.
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(() => { msgData.onErrorPressed(_back.rectTransform, data); });
            }
        }
    }
}

/*
 * Displays one of the player's own clan chat messages as a scroll list entry. Messages typed
 * "ClanChatMeMessage" also get a red or green background, an error icon and a tap handler that
 * reports the failed message.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Kiss.UI;

namespace Kiss.Clans
{
    public class ClanChatMeMessageView : IScrollElementWidget
    {
        [SerializeField] public TextWithImages _text;
        [SerializeField] private GameObject _errorIc;
        [SerializeField] private ImageEx _back;
        [SerializeField] private SpriteRef _greenBg;
        [SerializeField] private SpriteRef _redBg;
        /// <summary>
        /// Read when the error button is tapped, so the callback gets the data from the latest
        /// SetupData, not the data present when the listener was added.
        /// </summary>
        private IScrollElementData _localData;

        public override void SetupData(IScrollElementData data)
        {
            _localData = data;
            var model = data as MessageBody;
            if (model == null)
                return;
            _text.textWithImages = model.text;
            if (model.type == "ClanChatMeMessage")
                SetError(model.isError, model.onErrorPressed);
        }

        private void SetError(bool isError, Action<RectTransform, IScrollElementData> onErrorPressed)
        {
            _back.sprite = isError ? _redBg.sprite : _greenBg.sprite;
            _errorIc.SetActive(isError);
            var button = _back.GetComponent<Button>();
            button.interactable = isError;
            if (isError)
            {
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(() => onErrorPressed(_back.rectTransform, _localData));
            }
        }   
    }
}

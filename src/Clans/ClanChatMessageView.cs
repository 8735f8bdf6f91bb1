/*
 * Displays another player's clan chat message as a scroll list entry: avatar, colored name and
 * text, and, once translated, the original text in a muted color with the translation beneath it.
 * Taps on the avatar and the message go to callbacks carried by the MessageBody. The state
 * property switches the background and controls whether the message can be tapped to start a
 * translation.
 */
using UnityEngine;
using UnityEngine.UI;
using Kiss.UI;
using Kiss.UI.Common;
using Kiss.Config;

namespace Kiss.Clans
{
    public class ClanChatMessageView : IScrollElementWidget
    {
        [SerializeField] private Button _avatarButton;
        [SerializeField] private Button _msgButton;
        [SerializeField] private PlayerAvatar _avatar;
        [SerializeField] private TextWithImages _text;
        [SerializeField] private TextWithImages _translatedText;
        [SerializeField] private ImageEx _back;
        [SerializeField] private SpriteRef _unSelectedBg;
        [SerializeField] private SpriteRef _selectedBg;
        /// <summary>
        /// Rich-text colors for the name and the message text; _colorOrigin replaces the message
        /// color for the original text once a translation is shown.
        /// </summary>
        [SerializeField] private string _colorName = "#ed0c4e";
        [SerializeField] private string _colorMsg = "#1c1c1c";
        [SerializeField] private string _colorOrigin = "#D9D9D9";
        private IScrollElementData _data;
        public RectTransform backRect { get { return _back.rectTransform; } }
        public IScrollElementData data { get { return _data; } }
        private string _lang;
        public string lang { get { return _lang; } }
        private ChatTranslatorMessageState _state = ChatTranslatorMessageState.unselected;
        public ChatTranslatorMessageState state
        {
            get { return _state; }
            set
            {
                // Setting the current state again does nothing, so sprites and interactivity
                // change only on an actual change of state.
                if (value == _state)
                    return;
                switch (value)
                {
                    case ChatTranslatorMessageState.unselected:
                        _back.sprite = _unSelectedBg.sprite;
                        _msgButton.interactable = true;
                        break;
                    // Selected blocks further taps while a translator dropdown is open for this
                    // message; translated keeps taps blocked but restores the normal background.
                    case ChatTranslatorMessageState.selected:
                        _back.sprite = _selectedBg.sprite;
                        _msgButton.interactable = false;
                        break;
                    case ChatTranslatorMessageState.translated:
                        _back.sprite = _unSelectedBg.sprite;
                        _msgButton.interactable = false;
                        break;
                }
                _state = value;
            }
        }

        public override void SetupData(IScrollElementData data)
        {
            _data = data;
            var messageData = data as MessageBody;
            if (messageData == null)
                return;
            _lang = messageData.lang;
            _avatarButton.onClick.RemoveAllListeners();
            _avatarButton.onClick.AddListener(() => onClicked(messageData));
            _msgButton.onClick.RemoveAllListeners();
            _msgButton.onClick.AddListener(() =>
            {
                // A tap starts a translation only when the translator is on, the message language
                // differs from the translator language, and the message is unselected. The state
                // is set to selected before the callback, so a second tap is ignored.
                if (!GameConfig.instance.translatorEnabled || messageData.lang == GameConfig.instance.translatorLang || state != ChatTranslatorMessageState.unselected)
                    return;
                state = ChatTranslatorMessageState.selected;
                messageData.onMsgPressed(_back.rectTransform, data);
            });
            // Players on the local blacklist get a reset avatar instead of having their photo
            // loaded.
            if (Kiss.Stats.PlayerStats.readOnly.blackList != null && Kiss.Stats.PlayerStats.readOnly.blackList.IsPlayerInBlackList(messageData.user.userId))
                _avatar.Reset();
            else
                _avatar.LoadAvatar(messageData.user.photo);
            if (messageData.state != ChatTranslatorMessageState.translated)
            {
                _translatedText.gameObject.SetActive(false);
                // Format slots: {0} name with small icons, {1} text, {2} name color, {3} message
                // color.
                _text.textWithImages = string.Format("<color={2}>{0}: </color><color={3}>{1}</color>",
                    messageData.user.GetNameWithIcons(IconSize.Small), messageData.text, _colorName, _colorMsg);
            }
            else
            {
                _translatedText.gameObject.SetActive(true);
                _text.textWithImages = string.Format("<color={2}>{0}: </color><color={3}>{1}</color>",
                    messageData.user.GetNameWithIcons(IconSize.Small), messageData.text, _colorName, _colorOrigin);
                _translatedText.textWithImages = string.Format("<color={1}>{0}</color>",
                    messageData.translatedText, _colorMsg);
            }
            // Assigned last so the background and button match the state stored in the data.
            state = messageData.state;
        }
    }
}

/*
 * Renders another player's chat message in a room chat list: sender avatar, name with icons and
 * clan emblem, message text, and optionally a translation under it. SetupData binds a
 * ChatMessageData and wires the avatar button to insert the sender's name into the room chat
 * input. It also wires the message button to request a translation through the data's onMsgPressed
 * callback. The state property keeps the background sprite and the message button in step with the
 * translation state.
 */
using Kiss.Room;
using Kiss.Stats;
using Kiss.UI.Dialogs;
using Kiss.Config;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Room
{
    public class ChatMessageView : IScrollElementWidget
    {
        [SerializeField] private PlayerAvatar _avatar;
        [SerializeField] private Button _msgButton;
        [SerializeField] private TextWithImages _text;
        [SerializeField] private TextWithImages _translatedText;
        [SerializeField] private ImageEx _back;
        [SerializeField] private SpriteRef _unSelectedBg;
        [SerializeField] private SpriteRef _selectedBg;
        [SerializeField] private string _colorName = "#ed0c4e";
        [SerializeField] private string _colorMsg = "#1c1c1c";
        [SerializeField] private string _colorOrigin = "#D9D9D9";
        /// <summary>
        /// Last data passed to SetupData, stored even when it is not a ChatMessageData.
        /// </summary>
        private IScrollElementData _data;
        private string _lang;
        private ChatTranslatorMessageState _state = ChatTranslatorMessageState.unselected;

        public RectTransform backRect
        {
            get { return _back.rectTransform; }
        }

        public IScrollElementData data
        {
            get { return _data; }
        }

        public string lang
        {
            get { return _lang; }
        }

        public ChatTranslatorMessageState state
        {
            get { return _state; }
            set
            {
                // Returns early when the value is unchanged, so a row set to its current state
                // keeps its current sprite and button state.
                if (value == _state)
                    return;

                // Only an unselected message can be pressed; selected and translated rows disable
                // the button, so a translation is not requested twice.
                switch (value)
                {
                    case ChatTranslatorMessageState.unselected:
                        _back.sprite = _unSelectedBg.sprite;
                        _msgButton.interactable = true;
                        break;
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
            var messageData = data as ChatMessageData;
            if (messageData == null)
                return;
            // The state is applied through the setter, so a reused row takes the sprite and button
            // state of its new message.
            state = messageData.state;
            _lang = messageData.lang;

            // Rows are reused, so each button's listeners are replaced rather than added to.
            UnityEngine.UI.Button btn = _avatar.GetComponent<Button>();
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(delegate () {AddNameToChat(messageData.user.readOnly);} );

            _msgButton.onClick.RemoveAllListeners();
            _msgButton.onClick.AddListener(() => {

                // Skips the translation request when the translator is off, when the message is
                // already in the translator language, or when the row is not unselected.
                if (!SingletonMonoBehaviour<GameConfig>.instance.translatorEnabled ||
                    messageData.lang == SingletonMonoBehaviour<GameConfig>.instance.translatorLang ||
                    state != ChatTranslatorMessageState.unselected)
                    return;

                // Marks the row selected first, which disables the button; onMsgPressed must be
                // set, because it is called without a null check.
                state = ChatTranslatorMessageState.selected;
                messageData.onMsgPressed(_back.rectTransform, data);
            });

            // Blacklisted senders get a reset avatar in place of their photo, but their text is
            // still shown.
            if (ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.blackList != null &&
                ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.blackList.IsPlayerInBlackList(messageData.user.userId) )
            {
                _avatar.Reset();
            }
            else
            {
                _avatar.LoadAvatar(messageData.user.photo);
            }

            // Untranslated: name and text in the normal colors, with the translation hidden.
            // Translated: the original text uses _colorOrigin and the translation is shown below
            // it in the message color.
            if (messageData.state != ChatTranslatorMessageState.translated)
            {
                _translatedText.gameObject.SetActive(false);
                _text.textWithImages = string.Format("<color={2}>{0}: </color><color={3}>{1}</color>", messageData.user.GetNameWithIconsAndClanEmblem(
                    IconSize.Small, TextWithImages.LevelFrameSide.right), messageData.text, _colorName, _colorMsg);

            }else
            {
                _translatedText.gameObject.SetActive(true);
                _text.textWithImages = string.Format("<color={2}>{0}: </color><color={3}>{1}</color>", messageData.user.GetNameWithIconsAndClanEmblem(
                    IconSize.Small, TextWithImages.LevelFrameSide.right), messageData.text, _colorName, _colorOrigin);
                _translatedText.textWithImages = string.Format("<color={1}>{0}</color>", messageData.translatedText, _colorMsg);
            }
        }

        /// <summary>
        /// Acts only when the current screen is a RoomScreen, whose view is then used as a
        /// RoomScreenView.
        /// </summary>
        private void AddNameToChat(Player.ProfileReadOnly profile)
        {
            RoomScreen roomScreen = SingletonMonoBehaviour<UIManager>.instance.currentScreen as RoomScreen;

            if(roomScreen != null)
            {
                RoomScreenView roomView = roomScreen.view as RoomScreenView;
                roomView.chatView.AddTargetPlayerText(profile);
            }           
        }    
    }
}

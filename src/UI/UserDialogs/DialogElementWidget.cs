/*
 * Renders one chat dialog row in a scrolling list. The row shows the avatar (reset for blacklisted
 * users), online icon, unread counter, name with age, last message with a direction prefix, and
 * the message date. SetupData stores the entry for click reporting and redraws. DialogUpdate only
 * redraws, so later clicks still report the entry given to SetupData.
 */
using Kiss.Stats;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.UserDialogs
{
    public class DialogElementWidget : IScrollElementWidget
    {
        [SerializeField]
        private PlayerAvatar _avatar = null;
        [SerializeField]
        private ImageEx _statusIcon = null;
        [SerializeField]
        private TextWithImages _userName = null;
        [SerializeField]
        private TextWithImages _lastMessage = null;
        [SerializeField]
        private TextWithImages _lastMessageDate = null;
        [SerializeField]
        private Counter _unreadMessagesCounter;

        /// <summary>
        /// This is the entry passed to onClicked, and only SetupData assigns it.
        /// </summary>
        private DialogElementData _data;
    
        public override void SetupData(IScrollElementData data)
        {
            DialogElementData dialogElementData = data as DialogElementData;
            _data = dialogElementData;
            UpdateDialogInfo(data);
        }

        public void DialogUpdate(IScrollElementData data)
        {
            UpdateDialogInfo(data);
        }

        public void OnDialogButtonPressed()
        {
            onClicked(_data);
        }

        private void UpdateDialogInfo(IScrollElementData data)
        {
            DialogElementData dialogData = data as DialogElementData;
        
            BlackListReadOnly blackList = ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.blackList;
            if (blackList != null && blackList.IsPlayerInBlackList(dialogData.dialog.userInfo.userId))
            {
                _avatar.Reset();
            }
            else
            {
                _avatar.LoadAvatar(dialogData.dialog.userInfo.photo);
            }

            UpdateStatusIcon(dialogData.dialog.userInfo.isOnline);

            _unreadMessagesCounter.count = dialogData.dialog.unreadedCount;
            int age = dialogData.dialog.userInfo.age;
            // An age of zero or below is left out, so the text is either "name, 30" or just
            // "name".
            _userName.textWithImages = dialogData.dialog.userInfo.firstName + (age > 0 ? ", " + age : string.Empty);
        
            // The prefix from the message direction is placed before the message text.
            _lastMessage.textWithImages = GetLastMessageDirectionString(dialogData.dialog.lastMessage.direction) + dialogData.dialog.lastMessage.msg;

            // The message time uses the shared combined date format.
            _lastMessageDate.textWithImages = dialogData.dialog.lastMessage.time.ConvertDateToFormat(Extensions.DateFormats.combined);
        }
    
        /// <summary>
        /// A true direction gets no prefix. False gets the localized "You" label followed by a
        /// colon, wrapped in a color tag for #094a83.
        /// </summary>
        private string GetLastMessageDirectionString(bool dir)
        {
            if (dir)
            {
                return string.Empty;
            }
            return "<color=\"#094a83\">" + LocalizationData.instance.GetString("you", "You") + ": </color>";
        }

        private void UpdateStatusIcon(bool online)
        {
            // The status icon is active only while the user is online.
            if (online)
            {
                _statusIcon.gameObject.SetActive(true);
            }
            else
            {
                _statusIcon.gameObject.SetActive(false);
            }
        }
    }
}

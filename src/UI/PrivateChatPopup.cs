/*
 * Header popup for an incoming private message. It shows the sender's name and message, loads the
 * sender's avatar unless the sender is blacklisted, and auto-hides through a timer coroutine.
 * Pressing chat opens the personal dialog screen for the stored sender profile and hides the
 * popup.
 */
using System.Collections;
using Kiss.Network.Events;
using Kiss.Player;
using Kiss.Stats;
using Kiss.UI.UserDialogs;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI
{
    public class PrivateChatPopup : IHeaderPopup
    {
        [SerializeField]
        private PlayerAvatar _avatar;

        [SerializeField]
        private TextWithImages _text;

        [SerializeField]
        private TextWithImages _name;

        /// <summary>
        /// Set in Show, so OnChatPressed opens the dialog with the sender of the message shown
        /// last.
        /// </summary>
        private ShortProfileReadOnly _networkProfileReadOnly;

        public void Show(DialogsReceiveMessage receivedDialog, float time)
        {
            _networkProfileReadOnly = receivedDialog.message.sender.readOnly;
            visible = true;

            // When there is no blacklist, the avatar is loaded; a blacklisted sender gets a reset
            // avatar instead of their photo.
            if (PlayerStats.readOnly.blackList != null && PlayerStats.readOnly.blackList.IsPlayerInBlackList(_networkProfileReadOnly.userId))
            {
                _avatar.Reset();
            }
            else
            {
                _avatar.LoadAvatar(_networkProfileReadOnly.photo);
            }

            _name.textWithImages = _networkProfileReadOnly.GetNameWithIcons(IconSize.Small);
            _text.textWithImages = receivedDialog.message.message.msg;

            // Restarts the auto-hide countdown, so a newer message gets its full display time.
            StopAllCoroutines();            
            StartCoroutine(TimerLoop(time));
        }

        public void OnChatPressed()
        {
            SingletonMonoBehaviour<UIManager>.instance.ShowScreen<PersonalDialogScreen>(_networkProfileReadOnly);
            visible = false;
        }

        public void OnClosePressed()
        {
            StopAllCoroutines();
            visible = false;
        }

        private IEnumerator TimerLoop(float time)
        {
            float step = 0.2f;
            while (time > 0)
            {
                time -= step;
                yield return new WaitForSeconds(step);
            }
            // Hides after about time seconds in 0.2 s steps; a non-positive time hides it
            // immediately.
            visible = false;
        }
    }
}

/*
 * Connects the kiss, gift and text notification processors with game code outside the notification
 * classes. Clicks on kiss and gift notifications are forwarded to the single callback registered
 * through AddKissAnswerReceiver or AddGiftPressedReceiver; kiss answers coming in are executed as
 * commands on the kiss processor's invoker, and ResetTextProcessor clears the text processor and
 * hides its shown notification. With verbose logging on, each method logs its name.
 */
using Kiss.Player;
using Kiss.Room;
using System;
using UnityEngine;

namespace Kiss.InGameNotification
{
    class NotificationBridge : INotificationBridge, IDisposable
    {
        private readonly IInGameNotificationSetting _settings;

        /// <summary>
        /// One receiver per event: each Add...Receiver call replaces the previous callback rather
        /// than adding to it.
        /// </summary>
        private Action<PlayerAnswer> _onUserAnswered;

        private Action<Profile, RectTransform, RectTransform> _onGiftPopupPressed;

        private Action<Profile> _onMentorPopupPressed;
    
        public NotificationBridge(IInGameNotificationSetting settings)
        {
            _settings = settings;
            _settings.notificationProcessorKiss.onKissClicked += KissNotificationProcessor_OnKissClicked;
            _settings.notificationProcessorGift.onGiftClicked += GiftNotificationProcessor_OnGiftClicked;
        }

        private void GiftNotificationProcessor_OnGiftClicked(Profile senderProfile, RectTransform giftReceiver)
        {
            if (_settings.isVerboseLoggingEnabled)
            {
                Debug.Log("[GiftNotificationProcessor_OnGiftClicked] ");
            }
            // Invokes the callback directly, so AddGiftPressedReceiver must have been called
            // before the first gift click; the view's stickerPlace is passed as the third
            // argument.
            _onGiftPopupPressed(senderProfile, giftReceiver, _settings.inGameNotificationControllerView.stickerPlace);
        }

        public void AddGiftPressedReceiver(Action<Profile, RectTransform, RectTransform> onGiftPopupPressed)
        {
            if (_settings.isVerboseLoggingEnabled)
            {
                Debug.Log("[AddGiftPressedReceiver] ");
            }
            _onGiftPopupPressed = onGiftPopupPressed;
        }

        public void AddKissAnswerReceiver(Action<PlayerAnswer> onUserAnswered)
        {
            if (_settings.isVerboseLoggingEnabled)
            {
                Debug.Log("[AddKissAnswerReceiver] ");
            }
            _onUserAnswered = onUserAnswered;
        }

        public void ProvidePartnerKissAnswer(PlayerAnswer answer)
        {
            if (_settings.isVerboseLoggingEnabled)
            {
                Debug.Log("[ProvidePartnerKissAnswer] ");
            }
            _settings.notificationProcessorKiss.commandsInvoker.Execute(new NotificationCommandKissPartnerAnswer(answer));
        }

        public void ProvideMyKissAnswer()
        {
            if (_settings.isVerboseLoggingEnabled)
            {
                Debug.Log("[ProvideMyKissAnswer] ");
            }
            _settings.notificationProcessorKiss.commandsInvoker.Execute(new NotificationCommandKissMyAnswer());
        }

        public void Dispose()
        {
            _settings.notificationProcessorKiss.onKissClicked -= KissNotificationProcessor_OnKissClicked;
        }

        private void KissNotificationProcessor_OnKissClicked(PlayerAnswer answer)
        {
            if (_settings.isVerboseLoggingEnabled)
            {
                Debug.Log("[KissNotificationProcessor_OnKissClicked] ");
            }
            // Invokes the callback directly, so AddKissAnswerReceiver must have been called before
            // the first kiss click.
            _onUserAnswered(answer);
        }

        public void ResetTextProcessor()
        {
            if (_settings.isVerboseLoggingEnabled)
            {
                Debug.Log("[ResetTextProcessor] ");
            }
            _settings.notificationProcessorText.Reset();
            // Hides only a notification shown for the text processor; notifications of other kinds
            // stay on screen.
            _settings.notificationsShower.HideCurrentlyShownedNotificationIn(CurrentProcessorType.Text);
        }
    }
}

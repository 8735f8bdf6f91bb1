/*
 * Data holder for a direct-message notification: sender, text, blacklist flag, an isSending flag
 * and the two shared delays.
 */
using Kiss.Player;

namespace Kiss.InGameNotification
{
    public class NotificationModelMessage : INotificationModelMessage, INotificationModelBase
    {
        public NotificationModelMessage()
        {
        }

        public NotificationModelMessage(Profile senderProfile, string message, bool isPlayerInBlackList, bool isSending)
        {
            sender = senderProfile;
            this.message = message;
            this.isPlayerInBlackList = isPlayerInBlackList;
            this.isSending = isSending;
        }

        public Profile sender
        {
            get;
            set;
        }

        public string message
        {
            get;
            set;
        }

        public bool isPlayerInBlackList
        {
            get;
            set;
        }

        /// <summary>
        /// Set from the constructor's isSending argument; the parameterless constructor leaves it
        /// false.
        /// </summary>
        public bool isSending
        {
            get;
            set;
        }

        public float beforeShowingDelay
        {
            get;
            set;
        }

        public float showingDelay
        {
            get;
            set;
        }
    }
}

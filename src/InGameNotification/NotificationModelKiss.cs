/*
 * Data holder for a kiss notification: sender, blacklist flag, the partner's answer, a timer and
 * the two shared delays.
 */
using Kiss.Player;
using Kiss.Room;

namespace Kiss.InGameNotification
{
    public class NotificationModelKiss : INotificationModelKiss, INotificationModelBase
    {
        public NotificationModelKiss()
        {
        }

        /// <summary>
        /// Sets showingDelay but not beforeShowingDelay; partnerKissAnswer and timer keep their
        /// defaults until assigned.
        /// </summary>
        public NotificationModelKiss(Profile senderProfile, float showingDelay, bool isPlayerInBlackList)
        {
            sender = senderProfile;
            this.showingDelay = showingDelay;
            this.isPlayerInBlackList = isPlayerInBlackList;
        }

        public Profile sender
        {
            get;
            set;
        }

        public bool isPlayerInBlackList
        {
            get;
            set;
        }

        public PlayerAnswer partnerKissAnswer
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

        public float timer
        {
            get;
            set;
        }
    }
}

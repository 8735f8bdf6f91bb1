/*
 * Data holder for a chat notification, carrying only the sender profile and the two shared delays;
 * the parameterless constructor leaves the sender null.
 */
using Kiss.Player;

namespace Kiss.InGameNotification
{
    public class NotificationModelChat : INotificationModelChat, INotificationModelBase
    {
        public NotificationModelChat()
        {
        }

        public NotificationModelChat(Profile sender)
        {
            this.sender = sender;
        }

        public Profile sender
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

/*
 * Plain text notification model holding a message and the two shared delays, both of which start
 * at 0 unless set.
 */
namespace Kiss.InGameNotification
{
    public class NotificationModelText : INotificationModelText, INotificationModelBase
    {
        public NotificationModelText()
        {
        }

        public NotificationModelText(string message)
        {
            this.message = message;
        }

        public string message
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

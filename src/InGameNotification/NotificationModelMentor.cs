/*
 * Data holder for a mentor notification: the mentor's profile, an action count and receiver
 * transform, and the two shared delays; the profile constructor leaves the count at 0 and the
 * receiver null.
 */
using Kiss.Player;
using UnityEngine;

namespace Kiss.InGameNotification
{
    public class NotificationModelMentor : INotificationModelMentor, INotificationModelBase
    {
        public NotificationModelMentor()
        {
        }

        public NotificationModelMentor(Profile mentor)
        {
            this.mentor = mentor;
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

        public Profile mentor
        {
            get;
            set;
        }

        public int actionCount
        {
            get;
            set;
        }

        public RectTransform actionReceiver
        {
            get;
            set;
        }
    }
}

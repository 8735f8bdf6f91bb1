/*
 * Data holder for a role notification: whether the action-league button is shown, the role image
 * reference, a message and the two shared delays.
 */
using Kiss.Basic;

namespace Kiss.InGameNotification
{
    public class NotificationModelRole : INotificationModelRole, INotificationModelBase
    {
        public NotificationModelRole()
        {
        }

        /// <summary>
        /// The delays are not constructor arguments and stay at 0 until set.
        /// </summary>
        public NotificationModelRole(bool isActionLeagueButtonVisible, SpriteRef roleImg, string message)
        {
            this.isActionLeagueButtonVisible = isActionLeagueButtonVisible;
            this.roleImg = roleImg;
            this.message = message;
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

        public bool isActionLeagueButtonVisible
        {
            get;
            set;
        }

        public SpriteRef roleImg
        {
            get;
            set;
        }

        public string message
        {
            get;
            set;
        }
    }
}

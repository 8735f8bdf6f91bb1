/*
 * Data holder for a reward notification: the product type and amount of the reward, and the two
 * shared delays.
 */
using Kiss.Basic;

namespace Kiss.InGameNotification
{
    public class NotificationModelReward : INotificationModelReward, INotificationModelBase
    {
        public NotificationModelReward() { }

        /// <summary>
        /// count is unsigned, so a negative amount cannot be stored.
        /// </summary>
        public NotificationModelReward(ProductType rewardType, uint count)
        {
            this.rewardType = rewardType;
            this.count = count;
        }

        public ProductType rewardType
        {
            get;
            set;
        }

        public uint count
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

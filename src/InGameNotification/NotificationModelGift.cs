/*
 * Data holder for a gift notification: sender profile, gift id and count, whether the sender is
 * blacklisted, a target RectTransform and the two shared delays.
 */
using Kiss.Player;
using UnityEngine;

namespace Kiss.InGameNotification
{
    public class NotificationModelGift : INotificationModelGift, INotificationModelBase
    {
        public NotificationModelGift() { }

        public NotificationModelGift(Profile senderProfile, uint giftId, uint giftCount, bool isPlayerInBlackList)
        {
            sender = senderProfile;
            this.giftId = giftId;
            this.giftCount = giftCount;
            this.isPlayerInBlackList = isPlayerInBlackList;
        }

        public Profile sender
        {
            get;
            set;
        }

        public uint giftId
        {
            get;
            set;
        }

        public uint giftCount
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
        /// Not set by either constructor; it stays null until assigned, unlike the other gift
        /// fields.
        /// </summary>
        public RectTransform giftReceiver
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

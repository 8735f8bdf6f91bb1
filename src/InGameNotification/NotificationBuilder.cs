/*
 * Assembles one notification setting through chained calls. CreateNotificationSetting makes a
 * builder holding a fresh NotificationSetting, and each Add method writes its fields and returns
 * the same builder. Build then hands the setting on, for example to NotificationCreator, which
 * picks a processor from the fields that are filled.
 */
using Kiss.Player;


namespace Kiss.InGameNotification
{
    public class NotificationBuilder : INotificationBuilder
    {
        private INotificationSetting _setting;


        /// <summary>
        /// Private, so CreateNotificationSetting is the only way to get a builder and the only
        /// place _setting is assigned.
        /// </summary>
        private NotificationBuilder()
        {

        }

        public static INotificationBuilder CreateNotificationSetting()
        {
            return new NotificationBuilder()
                        {
                            _setting = new NotificationSetting()
                        };
        }

        public INotificationBuilder AddMessage(string message)
        {
            _setting.message = message;
            return this;
        }


        public INotificationBuilder AddSendingFlag(bool isSending)
        {
            _setting.isSending = isSending;
            return this;
        }


        public INotificationBuilder AddSenderProfile(Profile senderProfile)
        {
            _setting.senderProfile = senderProfile;
            return this;
        }

        /// <summary>
        /// Shares the count field with AddReward, so when both are called the count from the later
        /// call wins.
        /// </summary>
        public INotificationBuilder AddGift(uint id, uint count)
        {
            _setting.giftId = id;
            _setting.count = count;
            return this;
        }

        public INotificationBuilder AddAlbumsStickerId(int stickerId)
        {
            _setting.albumStickerId = stickerId;
            return this;
        }
        /// <summary>
        /// Writes appearingDelay, which NotificationCreator treats as the kiss marker whenever it
        /// is non-zero and a sender is set.
        /// </summary>
        public INotificationBuilder AddShowingDelay(float time)
        {
            _setting.appearingDelay = time;
            return this;
        }

        public INotificationBuilder AddBeforeShowingDelay(float time)
        {
            _setting.beforeShowDelay = time;
            return this;
        }

        public INotificationBuilder AddReward(ProductType type, uint count)
        {
            _setting.rewardType = type;
            _setting.count = count;
            return this;
        }


        public INotificationBuilder AddRole(bool isActionLeagueButtonVisible, SpriteRef roleImg)
        {
            _setting.isActionLeagueButtonVisible = isActionLeagueButtonVisible;
            _setting.roleImg = roleImg;
            return this;
        }


        public INotificationBuilder AddType(NotificationType type)
        {
            _setting.type = type;
            return this;
        }


        /// <summary>
        /// Returns the held setting object itself, since _setting is interface-typed, so Add calls
        /// made on this builder after Build still change what was returned.
        /// </summary>
        public INotificationSetting Build()
        {
            return _setting;
        }
    }
}

/*
 * Fluent builder for the notification settings: a static factory creates the settings from a
 * Game's room state, player stats, backend connection and config plus a view, each Add method sets
 * one processor or value and returns the builder for chaining, and Build initialises the view with
 * the shared settings and every processor's commands invoker. Build reads all nine processors, so
 * every Add...NotificationProcessor call must come before it.
 */
using Kiss.InGameNotification;
using UnityEngine.Events;

namespace Kiss.InGameNotification
{
    public class InGameNotificationSettingBuilder : IInGameNotificationSettingBuilder
    {
        private IInGameNotificationSetting _setting;
        /// <summary>
        /// Passed unchanged to every processor constructor below.
        /// </summary>
        private const int _countMax = 50;

        /// <summary>
        /// Private so instances come only from CreateInGameNotificationSetting, which always
        /// supplies _setting.
        /// </summary>
        private InGameNotificationSettingBuilder() { }

        public static InGameNotificationSettingBuilder CreateInGameNotificationSetting(Game game, IInGameNotificationControllerView inGameNotificationControllerView)
        {
            return new InGameNotificationSettingBuilder()
            {
                _setting = new InGameNotificationSetting(game.roomState, game.playerStats, game.backendConnection, game.gameConfig, inGameNotificationControllerView)
            };
        }

        public IInGameNotificationSettingBuilder AddMessageNotificationProcessor()
        {
            _setting.notificationProcessorMessage = new NotificationProcessorMessage(_countMax);
            return this;
        }

        public IInGameNotificationSettingBuilder AddKissNotificationProcessor()
        {
            _setting.notificationProcessorKiss = new NotificationProcessorKiss(_countMax);
            return this;
        }

        public IInGameNotificationSettingBuilder AddGiftNotificationProcessor()
        {
            _setting.notificationProcessorGift = new NotificationProcessorGift(_countMax);
            return this;
        }

        public IInGameNotificationSettingBuilder AddChatNotificationProcessor()
        {
            _setting.notificationProcessorChat = new NotificationProcessorChat(_countMax);
            return this;
        }

        public IInGameNotificationSettingBuilder AddRewardNotificationProcessor()
        {
            _setting.notificationProcessorReward = new NotificationProcessorReward(_countMax);
            return this;
        }

        public IInGameNotificationSettingBuilder AddAlbumStickerNotificationProcessor()
        {
            _setting.notificationProcessorAlbumSticker = new NotificationProcessorAlbumSticker(_countMax);
            return this;
        }

        public IInGameNotificationSettingBuilder AddTextNotificationProcessor()
        {
            _setting.notificationProcessorText = new NotificationProcessorText(_countMax);
            return this;
        }

        public IInGameNotificationSettingBuilder AddRoleNotificationProcessor()
        {
            _setting.notificationProcessorRole = new NotificationProcessorRole(_countMax);
            return this;
        }

        public IInGameNotificationSettingBuilder AddMentorNotificationProcessor()
        {
            _setting.notificationProcessorMentor = new NotificationProcessorMentor(_countMax);
            return this;
        }

        /// <summary>
        /// Stored on the settings as delay, in seconds.
        /// </summary>
        public IInGameNotificationSettingBuilder AddNotificationAppearingDelay(float delayInSec)
        {
            _setting.delay = delayInSec;
            return this;
        }

        /// <summary>
        /// Seconds between the last album sticker animation and the animator flush in the
        /// controller.
        /// </summary>
        public IInGameNotificationSettingBuilder AddAlbumStickerFlushDelay(float flushDelay)
        {
            _setting.flushDelay = flushDelay;
            return this;
        }

        public IInGameNotificationSettingBuilder AddVerboseLogging(bool isVerboseLoggingEnabled)
        {
            _setting.isVerboseLoggingEnabled = isVerboseLoggingEnabled;
            return this;
        }

        /// <summary>
        /// This and the next three methods write into the sharedNotificationSettings object that
        /// Build passes to the view's Init.
        /// </summary>
        public IInGameNotificationSettingBuilder AddNotificationMoveTime(float time)
        {
            _setting.sharedNotificationSettings.notificationMoveTime = time;
            return this;
        }

        public IInGameNotificationSettingBuilder AddNotificationCollapsingSwipeMaxTime(float swipeMaxTime)
        {
            _setting.sharedNotificationSettings.notificationCollapsingSwipeMaxTime = swipeMaxTime;
            return this;
        }

        public IInGameNotificationSettingBuilder AddNotificationCollapsingSwipeMinOffset(float swipeMinOffset)
        {
            _setting.sharedNotificationSettings.notificationCollapsingSwipeMinOffset = swipeMinOffset;
            return this;
        }

        public IInGameNotificationSettingBuilder AddNotificationCollapsingSpeed(float speed)
        {
            _setting.sharedNotificationSettings.notificationCollapsingSpeed = speed;
            return this;
        }

        /// <summary>
        /// Throws a NullReferenceException if any of the nine processors was not added, since each
        /// one's commandsInvoker is read. The controller must be created with the returned settings
        /// afterwards, because its bridge subscribes to the kiss and gift processors.
        /// </summary>
        public IInGameNotificationSetting Build()
        {
            _setting.inGameNotificationControllerView.Init(_setting.sharedNotificationSettings,
                                                           _setting.notificationProcessorKiss.commandsInvoker,
                                                           _setting.notificationProcessorMessage.commandsInvoker,
                                                           _setting.notificationProcessorChat.commandsInvoker,
                                                           _setting.notificationProcessorGift.commandsInvoker,
                                                           _setting.notificationProcessorReward.commandsInvoker,
                                                           _setting.notificationProcessorAlbumSticker.commandsInvoker,
                                                           _setting.notificationProcessorText.commandsInvoker,
                                                           _setting.notificationProcessorRole.commandsInvoker,
                                                           _setting.notificationProcessorMentor.commandsInvoker);
            return _setting;
        }
    }
}

/*
 * Turns a filled notification setting into a model for at most one in-game notification processor.
 * CreateNotification tests the injected processors in a fixed priority order and enqueues on the
 * first one whose processor exists and whose required setting fields are present. The sender's
 * blacklist status is looked up at creation time for message, kiss and gift models. A setting that
 * matches nothing is only logged, and only when verbose logging is on.
 */
using Kiss.Albums;
using Kiss.Player;
using UnityEngine;


namespace Kiss.InGameNotification
{
    public class NotificationCreator : INotificationCreator
    {
        private readonly IInGameNotificationSetting _settings;


        public NotificationCreator(IInGameNotificationSetting settings)
        {
            _settings = settings;
        }


        /// <summary>
        /// Branch order decides the kind. A setting with a sender profile and a non-empty message
        /// becomes a message notification even if it also carries a gift or a delay. With a sender
        /// and no message, a non-zero appearingDelay makes a kiss, then a gift id and count make a
        /// gift, then type mentor, and otherwise it falls to chat. Example: sender set, message
        /// empty, delay 0, giftId 5, count 2 gives a gift; the same with count 0 gives chat.
        /// </summary>
        public void CreateNotification(INotificationSetting settings)
        {
            if (_settings.notificationProcessorMessage != null &&
                !string.IsNullOrEmpty(settings.message) &&
                settings.senderProfile != null)
            {
                if (_settings.isVerboseLoggingEnabled)
                    Debug.Log("[NotificationCreator] notificationProcessorMessage");
                _settings.notificationProcessorMessage
                    .EnqueNotification(new NotificationModelMessage(settings.senderProfile,
                                                                    settings.message,
                                                                    _settings.gamePlayerStats.blackList
                                                                             .IsPlayerInBlackList(settings.senderProfile
                                                                                                          .userId),
                                                                    settings.isSending));
            }
            else
            if (_settings.notificationProcessorKiss != null &&
                settings.senderProfile != null &&
                settings.appearingDelay != 0f)
            {
                if (_settings.isVerboseLoggingEnabled)
                    Debug.Log("[NotificationCreator] notificationProcessorKiss");
                _settings.notificationProcessorKiss
                    .EnqueNotification(new NotificationModelKiss(settings.senderProfile,
                                                                 settings.appearingDelay,
                                                                 _settings.gamePlayerStats.blackList
                                                                          .IsPlayerInBlackList(settings.senderProfile
                                                                                                       .userId)));
            }
            else
            if (_settings.notificationProcessorGift != null &&
                settings.senderProfile != null &&
                settings.giftId != 0 &&
                settings.count != 0)
            {
                if (_settings.isVerboseLoggingEnabled)
                    Debug.Log("[NotificationCreator] notificationProcessorGift");
                _settings.notificationProcessorGift
                    .EnqueNotification(new NotificationModelGift(settings.senderProfile, settings.giftId,
                                                                 settings.count,
                                                                 _settings.gamePlayerStats.blackList
                                                                          .IsPlayerInBlackList(settings.senderProfile
                                                                                                       .userId)));
            }
            else
            if (_settings.notificationProcessorMentor != null &&
                settings.senderProfile != null &&
                settings.type == NotificationType.mentor)
            {
                if (_settings.isVerboseLoggingEnabled)
                    Debug.Log("[NotificationCreator] notificationProcessorMentor");
                _settings.notificationProcessorMentor
                    .EnqueNotification(new NotificationModelMentor(settings.senderProfile));
            }
            else
            if (_settings.notificationProcessorChat != null &&
                settings.senderProfile != null)
            {
                // Catches every sender-bearing setting the branches above rejected, so the reward,
                // sticker, role and text branches below see a sender only when the chat processor
                // is null.
                if (_settings.isVerboseLoggingEnabled)
                    Debug.Log("[NotificationCreator] notificationProcessorChat");
                _settings.notificationProcessorChat.EnqueNotification(new NotificationModelChat(settings.senderProfile));
            }
            else
            if (_settings.notificationProcessorReward != null &&
                settings.rewardType != ProductType.Unknown &&
                settings.count != 0)
            {
                // Needs a known product type and a non-zero count; count is the same field that
                // AddGift writes.
                if (_settings.isVerboseLoggingEnabled)
                    Debug.Log("[NotificationCreator] notificationProcessorReward");
                _settings.notificationProcessorReward
                    .EnqueNotification(new NotificationModelReward(settings.rewardType, settings.count));
            }
            else
            if (_settings.notificationProcessorAlbumSticker != null &&
                settings.albumStickerId != 0)
            {
                // Chosen by any non-zero sticker id; an id found in no collection still produces a
                // notification, with an empty name.
                if (_settings.isVerboseLoggingEnabled)
                    Debug.Log("[NotificationCreator] notificationProcessorAlbumSticker");
                var stickerIconURL = _settings.gameConfig.albums.GetStickerIconURL(settings.albumStickerId, true);
                var stickerName = GetStickerName(settings.albumStickerId);
                _settings.notificationProcessorAlbumSticker
                    .EnqueNotification(new NotificationModelAlbumSticker(stickerIconURL, stickerName));
            }
            else
            if (_settings.notificationProcessorRole != null &&
                settings.roleImg != null &&
                !string.IsNullOrEmpty(settings.message))
            {
                // Needs both an image and a non-empty message; a role setting that also has a
                // sender is taken by the message branch first whenever a message processor exists.
                if (_settings.isVerboseLoggingEnabled)
                    Debug.Log("[NotificationCreator] notificationProcessorRole");
                _settings.notificationProcessorRole.EnqueNotification(new NotificationModelRole(settings.isActionLeagueButtonVisible, settings.roleImg, settings.message));
            }
            else
            if (_settings.notificationProcessorText != null &&
                !string.IsNullOrEmpty(settings.message))
            {
                // Last resort for any remaining non-empty message.
                if (_settings.isVerboseLoggingEnabled)
                    Debug.Log("[NotificationCreator] notificationProcessorText");
                _settings.notificationProcessorText.EnqueNotification(new NotificationModelText(settings.message));
            }
            else
            {
                // Logs the whole setting's string form so an unmatched combination of fields can
                // be diagnosed.
                if (_settings.isVerboseLoggingEnabled)
                    Debug.Log("[NotificationCreator] NotificationSetting: " + settings);
            }
        }

        /// <summary>
        /// Linear search over every collection and sticker that returns the first matching name, so
        /// its cost grows with the total sticker count; an id present nowhere yields string.Empty.
        /// </summary>
        private string GetStickerName(int stickerId)
        {
            foreach (var collection in _settings.gameConfig.albums.collections)
            {
                foreach (var sticker in collection.stickers)
                {
                    if (sticker.id == stickerId)
                    {
                        return sticker.name;
                    }
                }
            }
            return string.Empty;
        }
    }
}

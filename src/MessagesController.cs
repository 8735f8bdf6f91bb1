/*
 * Sends chat messages to another player through the backend and reports the outcome of quick
 * messages as in-game notifications. SetupDependencies must run before either send method, because
 * both reach the backend connection and the notification controller through the stored game. The
 * personal send hands its result to the caller's state, while the quick send checks its own result
 * and shows a success or failure notification. Quick message text is looked up by id in the game
 * config.
 */
using System;
using System.Collections;
using Kiss.Network;
using Kiss.Network.Events;
using Kiss.Player;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss {
    public class MessagesController {
        Game _game;

        public MessagesController () {

        }

        public void SetupDependencies (Game game) {
            _game = game;
        }

        /// <summary>
        /// Run this as a coroutine. The caller owns requestState and reads the response or error
        /// from it once the yield finishes.
        /// </summary>
        public IEnumerator SendPersonalMessage (ProgressWithResultState<DialogSendMessageResponse> requestState, ulong userId, string msg) {
            DialogSendMessageRequest request = new DialogSendMessageRequest () {
                receiverId = userId,
                text= msg
            };
            yield return _game.backendConnection.SendServerRequestAsync<DialogSendMessageRequest, DialogSendMessageResponse>(requestState, request);
        }

        /// <summary>
        /// The request's result is tracked in a child state taken from the caller's progress state,
        /// so the caller's state also reflects this step.
        /// </summary>
        public IEnumerator SendQuickMessage (ProgressState state, Profile userProfile, string msgId, QuickPlaces place) {
            var requestState = state.SubProgressWithResult<QuickMessageSendResponse>(1);
            var request = new QuickMessageSendRequest()
            {
                receiverId = userProfile.userId,
                msgId = msgId,
                placement = place.ToString()
            };
            yield return _game.backendConnection.SendServerRequestAsync<QuickMessageSendRequest, QuickMessageSendResponse>(requestState, request);
            // This runs only after the yield above, so it sees the final result of the request.
            if (requestState.isFailed)
            {
                Debug.LogError("Failed to send message - " + requestState.error);
                _game.inGameNotificationController.notificationCreator.CreateNotification(InGameNotification.NotificationBuilder.CreateNotificationSetting().AddMessage(Kiss.Utils.LocalizationData.instance.GetString("text_popup_chat_error", "Message could not be sent")).Build());
            }else
            {
                // The gender passed in is the receiver's profile gender, so the quoted text uses
                // the receiver's gendered variant. If the id is not in the config, the quote is
                // empty.
                _game.inGameNotificationController.notificationCreator.CreateNotification(InGameNotification.NotificationBuilder.CreateNotificationSetting().AddSenderProfile(userProfile).AddMessage(Kiss.Utils.LocalizationData.instance.GetString("unity_quick_message_sended", "Sended: \"{message}\"").Replace("{message}", GetMessageById(msgId, userProfile.gender))).AddSendingFlag(true).Build());
            }
        }
        /// <summary>
        /// Finds the first config entry with a matching msgId. Female gets txtFemale and every
        /// other value gets txtMale. A missing id returns an empty string rather than null.
        /// </summary>
        public string GetMessageById (string id, Gender sex)
        {
            var quickMsg = SingletonMonoBehaviour<Config.GameConfig>.instance.quickMessagesConfig.list.Find(x => x.msgId == id);
            if (quickMsg != null)
                return (sex == Gender.Female) ? quickMsg.txtFemale : quickMsg.txtMale;
            return string.Empty;
        }
    }
}

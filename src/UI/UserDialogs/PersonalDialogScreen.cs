/*
 * Drives a one-to-one chat screen. On showing, it takes the partner's id from the profile
 * parameter and binds the view to the locally cached dialog, creating an empty one if none exists.
 * After showing, it asks the backend for the latest messages and merges only the unseen ones.
 * Older pages are fetched when the view reports the top was reached, incoming messages arrive
 * through a backend event, and sent messages appear at once and are then cached with the server's
 * copy. Changes go both into the shared dialog list in player stats and into the view.
 * Subscriptions made in OnShowing are removed in OnHiding, and translation results come back
 * through translator events that update the view.
 */
using System.Collections;
using System.Collections.Generic;
using Kiss.Config;
using Kiss.Dialogs;
using Kiss.Network;
using Kiss.Network.Events;
using Kiss.Player;
using Kiss.Stats;
using Kiss.Statistics;
using Kiss.UI.PlayerProfile;
using Kiss.UI.Support;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.UI.UserDialogs
{
    [ScreenResource("PersonalDialogScreen", typeof(PersonalDialogScreenView))]
    public class PersonalDialogScreen : AScreenViewModel<PersonalDialogScreenView>
    {
        /// <summary>
        /// Holds the latest older-page request so a second one is not started while it is still
        /// processing.
        /// </summary>
        private AsyncTask _messagesLoadingTask;
        /// <summary>
        /// Entry for userId inside the player's shared dialog list; whether its message list is
        /// empty decides between a first load and an incremental load.
        /// </summary>
        private PersonalDialogData _cachedDialog;

        /// <summary>
        /// The screen instance survives hiding, so fields carry over between showings;
        /// _cachedDialog is replaced on every showing, userId only when a profile is passed.
        /// </summary>
        public override bool destroyingOnHide
        {
            get { return false; }
        }

        public override bool canGoBack
        {
            get { return true; }
        }

        public ulong userId { get; private set; }

        public override IEnumerator OnShowing(ProgressState state, object parameter)
        {
            _view.HideDialogsStub();
            _view.OnProfileInitialize(parameter);

            // Any other parameter type leaves userId as it was from the previous showing, or 0 on
            // the very first one.
            if (parameter is ShortProfileReadOnly)
            {
                var profile = parameter as ShortProfileReadOnly;
                userId = profile.userId;
            }

            // A cached dialog is shown before the network load; otherwise an empty entry is
            // registered, which makes the later LoadMessages take its first-load branch.
            if (_game.playerStats.dialogs.ContainsDialogById(userId))
            {
                _cachedDialog = _game.playerStats.dialogs.list.Find(x => x.userId == userId);
                _view.SetMessages(_cachedDialog.messages);
            }
            else
            {
                _cachedDialog = new PersonalDialogData();
                _cachedDialog.userId = userId;
                _game.playerStats.dialogs.list.Add(_cachedDialog);
                _view.ClearScroller();
            }

            _view.ResetBar();

            CheckUserInBlacklist();

            // These subscriptions are paired with the removals in OnHiding; changing one side
            // without the other would leave a handler running more than once after repeated
            // showings.
            BackendConnection.AddEventsListener<DialogsReceiveMessage>(OnMessageReceived);
            _game.translatorController.onTranslationReceived += OnTranslateReceived;
            _game.translatorController.onTranslationError += OnTranslationError;
            yield break;
        }

        public override IEnumerator OnHiding(ProgressState state)
        {
            _game.backendConnection.RemoveListener<DialogsReceiveMessage>(OnMessageReceived);
            _game.translatorController.onTranslationReceived -= OnTranslateReceived;
            _game.translatorController.onTranslationError -= OnTranslationError;
            yield return state.SafeContinue(base.OnHiding(state));
        }

        public void LoadAdditionMessages()
        {
            // Only one older-page load runs at a time; a repeated top-reached signal while one is
            // processing is ignored.
            if (_messagesLoadingTask == null || _messagesLoadingTask.state != AsyncTask.State.Processing)
            {
                // The true argument makes LoadMessages request from an offset equal to the cached
                // message count.
                _messagesLoadingTask = new FunctionalTaskWithParameter<bool>(LoadMessages, true);
                _messagesLoadingTask.Start();
            }
        }

        public void Back()
        {
            FunctionalTask loadSchedule = new FunctionalTask(
                UIManager.instance.ShowPreviousScreen);

            // The second argument is true only when the screen one step back is not cached.
            LoadingScreen.instance.Show(loadSchedule, !UIManager.instance.IsPreviousScreenCached(1), false);
        }

        public void OpenProfile(ShortProfileReadOnly profile)
        {
            Statistic.Send(LogKeys.profileOpen, string.Empty, "fromMessages");
            var loadTask = new FunctionalTaskWithParameter<object>(
                UIManager.instance.ShowScreenAsync<ProfileScreen>,
                profile);

            LoadingScreen.instance.Show(loadTask, true, false);
        }


        /// <summary>
        /// Asks the backend to clear the history with this partner. Only a successful response
        /// whose result is true removes the local dialog and returns to the previous screen; a
        /// failed request or a false result leaves everything as it is.
        /// </summary>
        public IEnumerator ClearStory()
        {
            ProgressState state = new ProgressState();
            ProgressWithResultState<DialogClearStoryResponse> requestState = state.SeparateSubProgressWithResult<DialogClearStoryResponse>();

            var request = new DialogClearStoryRequest();
            request.id = userId;

            yield return requestState.SafeContinue(_game.backendConnection.SendServerRequestAsync<DialogClearStoryRequest, DialogClearStoryResponse>(requestState, request));

            if (!requestState.isFailed && requestState.result != null)
            {
                if (requestState.result.result)
                {
                     _game.playerStats.dialogs.list.RemoveAll(x => x.userId == userId);
                    Back();
                }
            }

            state.Complete();
        }

        public void AddInBlacklist()
        {
            _game.playerStats.blackList.AddToBlackList(userId);
            _view.ShowUnblockUserBtn();
        }

        public void RemoveFromBlacklist()
        {
            _game.playerStats.blackList.DeleteFromBlackList(userId);
            _view.ShowBlockUserBtn();
        }

        public void OpenComplainForm(ShortProfileReadOnly userInfo)
        {
            Statistic.Send(LogKeys.profileComplainClick, string.Empty, "fromDialog");
            UIManager.instance.ShowScreen<ComplainScreen>(userInfo);
        }

        /// <summary>
        /// Adds the message to the view at once, then sends it. On failure that view entry is
        /// flagged so the user can retry or delete it, and a notification is shown. On success the
        /// message returned by the server, not the local one, is appended to the cache.
        /// </summary>
        public IEnumerator SendMessageInDialog(string msg)
        {
            Statistic.Send(LogKeys.personalChatSendMessageClick);
            _view.HideDialogsStub();

            // The false flag marks the message as outgoing; the view's ConvertMessage turns it
            // into one of the player's own entries.
            List<Message> newMessage = new List<Message>()
            {
                 new Message(Extensions.GetUnixTime(),
                            msg,
                            false,
                            SingletonMonoBehaviour<GameConfig>.instance.translatorLang)
            };
            var newMessageData = _view.AddNewMessage(newMessage);

            ProgressWithResultState<DialogSendMessageResponse> requestState = new ProgressWithResultState<DialogSendMessageResponse>();
            yield return requestState.SafeContinue(_game.messagesController.SendPersonalMessage(requestState, userId, msg));

            if (requestState.isFailed)
            {
                Debug.LogError("Failed to send message - " + requestState.error);
                Statistic.Send(LogKeys.messageErrSend, "messenger", string.Empty);
                _view.MarkIncorrectMessage(newMessageData[0]);
                _game.inGameNotificationController.notificationCreator.CreateNotification(
                    InGameNotification.NotificationBuilder
                    .CreateNotificationSetting()
                    .AddMessage(LocalizationData.instance.GetString("text_popup_chat_error", "Message could not be sent"))
                    .Build());
            }
            else
            {
                newMessage = new List<Message>();
                newMessage.Add(requestState.result.message);
                // false is the mode used for messages added at the bottom, matching where the
                // message sits in the view.
                CacheDialog(newMessage, false);
            }
        }

        protected override IEnumerator OnPostShowing(ProgressState state)
        {
            // Fetches the newest page first, so the view's tutorial check runs over loaded
            // messages.
            yield return state.SafeContinue(LoadMessages(state, false));
            _view.CheckTutorial();
        }

        /// <summary>
        /// Fetches a page and merges it in one of three ways. A first load (empty cache) caches the
        /// page and replaces the view contents. A top-reached load asks from offset = cached count
        /// and puts the page on top of both cache and view. Any other load asks from offset 0 and
        /// appends only the messages newer than the last cached one. state is completed whether or
        /// not the request succeeded.
        /// </summary>
        protected IEnumerator LoadMessages(ProgressState state, bool topReached = false)
        {
            // Read before the request, so messages added by events during the wait do not change
            // the branch taken.
            bool firstMessagesLoad = _cachedDialog.messages.Count == 0;
            ProgressWithResultState<PersonalDialogListResponse> requestState = state.SeparateSubProgressWithResult<PersonalDialogListResponse>();
            var request = new PersonalDialogListRequest();
            request.userId = userId;
            // Example: with 40 messages cached, a top-reached call asks for offset 40; other calls
            // ask from 0, the newest page.
            request.offset = topReached ? _cachedDialog.messages.Count : 0;

            yield return requestState.SafeContinue(_game.backendConnection.SendServerRequestAsync<PersonalDialogListRequest, PersonalDialogListResponse>(requestState, request));

            if (!requestState.isFailed && requestState.result != null)
            {
                if (firstMessagesLoad)
                {
                    CacheDialog(requestState.result.messages);
                    _view.SetMessages(requestState.result.messages);
                }
                else if (topReached)
                {
                    CacheDialog(requestState.result.messages);
                    _view.AddUploadedMessages(requestState.result.messages);
                }
                else if (_cachedDialog.messages.Count != 0)
                {
                    // The response is searched for the time of the newest cached message, and
                    // everything after the match counts as new. Example: last cached time 100 and
                    // response times 90, 100, 110, 120 give startIdx 2 and new messages 110, 120.
                    // With no match startIdx stays 0 and the whole page is appended.
                    var lastCachedMessageDate = _cachedDialog.messages[_cachedDialog.messages.Count - 1].time;
                    var startIdx = 0;

                    for (int i = 0; i < requestState.result.messages.Count; i++)
                    {
                        if (requestState.result.messages[i].time == lastCachedMessageDate)
                        {
                            startIdx = i + 1;
                            break;
                        }
                    }
                    var newMessages = requestState.result.messages.GetRange(startIdx, requestState.result.messages.Count - startIdx);
                    CacheDialog(newMessages, false);
                    _view.AddNewMessage(newMessages);
                }

                // The empty-dialog stub appears only when a first load returns no messages.
                if (firstMessagesLoad && requestState.result.messages.Count == 0)
                {
                    _view.ShowDialogsStub();
                }
                else
                {
                    _view.HideDialogsStub();
                }
            }

            state.Complete();
        }

        /// <summary>
        /// atStart is true for first and older-page loads and false for messages added at the
        /// bottom.
        /// </summary>
        private void CacheDialog(List<Message> messages, bool atStart = true)
        {
            _game.playerStats.dialogs.AddMessagesInDialogById(userId, messages, atStart);
        }

        private void CheckUserInBlacklist()
        {
            // Only switches to the unblock button; a user not on the list keeps whatever button
            // state the view already has.
            if (PlayerStats.readOnly.blackList != null
            && PlayerStats.readOnly.blackList.IsPlayerInBlackList(userId))
            {
                _view.ShowUnblockUserBtn();
            }
        }

        /// <summary>
        /// Backend push handler: only messages whose sender is the current partner are cached and
        /// shown; others, and any null part, are ignored.
        /// </summary>
        private void OnMessageReceived(DialogsReceiveMessage data)
        {
            if (data != null
            && data.message != null
            && data.message.sender != null
            && data.message.sender.userId == userId)
            {
                CacheDialog(new List<Message>() { data.message.message }, false);
                _view.HideDialogsStub();
                _view.AddNewMessage(new List<Message>() { data.message.message });
            }
        }

        /// <summary>
        /// Starts the translation without waiting; the result or error arrives later through the
        /// translator events subscribed in OnShowing.
        /// </summary>
        public void SendMsgToTranslator(string msg, string lang, string place)
        {
            var loadTask = new FunctionalTaskWith3Parameters<string, string, string>(RequestTranslate, msg, lang, place);
            loadTask.Start();
        }

        private IEnumerator RequestTranslate(ProgressState state, string msg, string lang, string place)
        {
            yield return state.SafeContinue(_game.translatorController.RequestTranslate(state, msg, lang, place));
        }

        private void OnTranslateReceived(string translate)
        {
            _view.SetTranslateText(translate);
        }

        /// <summary>
        /// A translation error goes through the view's cancel path, which deselects the message and
        /// hides the translator dropdown.
        /// </summary>
        private void OnTranslationError()
        {
            _view.OnCancelButtonPressed();
        }
    }
}

/*
 * Drives the client side of a room. Coroutine methods send backend requests (get, search, change,
 * join friend, exit, kick, chat) and report through a ProgressState. Handlers registered in
 * SubscribeRoomEvents receive server pushes, drop most events whose roomId differs from the
 * current room, and forward the rest to RoomState. SetupDependencies must run first, because it
 * supplies the connection, stats and notification controller and subscribes the handlers. In the
 * Meta status, InitializeRoom and ReloadCurrentRoom only ask the server to search, then wait on
 * _roomChangeWaitingCb, which OnRoomGetted releases once a RoomChanged event has led to fresh room
 * data.
 */
using Kiss.Network;
using Kiss.Network.Events;
using Newtonsoft.Json.Linq;
using System.Collections;
using UnityEngine;

namespace Kiss.Room
{
    public class RoomController : IRoomController
    {
        /// <summary>
        /// Gates only the progress Debug.Log calls; the LogError calls in InitializeChat and
        /// SendChat run regardless.
        /// </summary>
        private bool _verboseLogging = true;
        /// <summary>
        /// Created at the start of each initialize or reload, continued once by OnRoomGetted and
        /// then set to null, so later room data cannot continue a finished wait.
        /// </summary>
        private Mellemex.Utils.WaitCallback _roomChangeWaitingCb;
        private BackendConnection _backendConnection;
        private Stats.PlayerStats _playerStats;
        private InGameNotification.IInGameNotificationController _inGameNotificationController;

        public RoomController()
        {
        }

        public void SetupDependencies(
            RoomState roomState,
            BackendConnection backendConnection,
            Stats.PlayerStats playerStats,
            InGameNotification.IInGameNotificationController inGameNotificationController)
        {
            // Fields are assigned before subscribing because the event handlers use _playerStats,
            // _backendConnection and _inGameNotificationController.
            SetupDependencies(roomState);
            _backendConnection = backendConnection;
            _playerStats = playerStats;
            _inGameNotificationController = inGameNotificationController;
            SubscribeRoomEvents();
        }

        public override IEnumerator InitializeRoom(Mellemex.Utils.ProgressState state)
        {
            if (_verboseLogging)
                Debug.Log("Initializing room...");

            // Created before the search request, so a RoomChanged and OnRoomGetted sequence that
            // arrives during or right after the search finds a waiter to continue instead of
            // seeing null.
            _roomChangeWaitingCb = new Mellemex.Utils.WaitCallback();

            // In the Meta status the room is not fetched directly; the server is asked to search,
            // and the room data arrives through the RoomChanged event path.
            if (_playerStats.state == Kiss.Player.RoomStatus.Meta)
            {
                yield return state.SafeContinue(SearchRoom(state.SubProgress(0.5f)));

                // Failure is read from the parent state after SafeContinue, not from the
                // sub-progress.
                if (state.isFailed)
                {
                    state.error = "Failed to search room";
                    state.Complete();

                    yield break;
                }

                // Suspends until OnRoomGetted calls Continue; there is no timeout here, so
                // completion depends on that event arriving for the matching room.
                yield return _roomChangeWaitingCb;
            }
            else
            {
                // Every failed attempt increments tries and then waits 1.5 s. The sixth failure
                // makes tries 6, which is greater than 5, so at most six requests are sent before
                // the error is reported.
                int tries = 0;
                Mellemex.Utils.ProgressWithResultState<RoomStartState> requestState = null;

                do
                {
                    // Each attempt gets a fresh sub-progress with 0.9 weight, so a failed
                    // attempt's state does not carry into the next one.
                    requestState = state.SubProgressWithResult<RoomStartState>(0.9f);
                    yield return requestState.SafeContinue(_backendConnection.SendServerRequestAsync<RoomGetRequest, RoomStartState>(requestState, new RoomGetRequest()));

                    if (requestState.isFailed)
                    {
                        tries++;
                        if (tries > 5)
                        {
                            state.error = "Failed to get room";
                            state.Complete();

                            yield break;
                        }

                        yield return new WaitForSeconds(1.5f);
                    }
                }
                while (!requestState.isSuccess);

                // Reached only after a successful response, so result is set here.
                _roomState.InitializeRoom(requestState.result);
            }

            // Completed only after RoomState holds the room, so whoever waits on state sees it
            // initialized.
            state.Complete();

            if (_verboseLogging)
                Debug.Log("Room initialization completed!");
        }

        public override IEnumerator ReloadCurrentRoom(Mellemex.Utils.ProgressState state)
        {
            if (_verboseLogging)
                Debug.Log("Reloading room...");

            // Same ordering reason as in InitializeRoom: the waiter must exist before the search
            // can trigger OnRoomGetted.
            _roomChangeWaitingCb = new Mellemex.Utils.WaitCallback();

            if (_playerStats.state == Kiss.Player.RoomStatus.Meta)
            {
                yield return state.SafeContinue(SearchRoom(state.SubProgress(0.5f)));

                if (state.isFailed)
                {
                    state.error = "Failed to search room";
                    state.Complete();

                    yield break;
                }

                yield return _roomChangeWaitingCb;
            }
            else
            {
                // Unlike InitializeRoom there is no retry: a single failed request ends the reload
                // with an error.
                var requestState = state.SubProgressWithResult<RoomStartState>(0.9f);
                yield return requestState.SafeContinue(_backendConnection.SendServerRequestAsync<RoomGetRequest, RoomStartState>(requestState, new RoomGetRequest()));

                if (requestState.isFailed)
                {
                    state.error = "Failed to reload room";
                    state.Complete();

                    yield break;
                }

                _roomState.InitializeRoom(requestState.result);
            }

            state.Complete();

            // Chat loads as a separate task after the reload has completed, so a chat failure
            // cannot fail the reload; InitializeChat only logs its error.
            Mellemex.Utils.FunctionalTask chatTask = new Mellemex.Utils.FunctionalTask(InitializeChat);
            chatTask.Start();

            if (_verboseLogging)
                Debug.Log("Room reloaded!");
        }

        public override IEnumerator InitializeChat(Mellemex.Utils.ProgressState state)
        {
            if (_verboseLogging)
                Debug.Log("Initializing room chat...");

            // Neither path calls state.Complete or sets state.error; a failure is only logged.
            var requestState = state.SeparateSubProgressWithResult<RoomChatListResponse>(1.0f);

            RoomChatListRequest parameters = new RoomChatListRequest();
            // The room id comes from the RoomState singleton's read-only view rather than from
            // _roomState.
            parameters.roomId = Mellemex.Utils.ReadOnlySingletonMonoBehaviour<RoomState, RoomStateReadOnly>.readOnly.roomId;

            yield return requestState.SafeContinue(_backendConnection.SendServerRequestAsync<RoomChatListRequest, RoomChatListResponse>(requestState, parameters));

            if (requestState.isFailed)
            {
                Debug.LogError("Failed to initialize room chat:" + requestState.error);
                yield break;
            }

            _roomState.OnChatInitialized(requestState.result.messages);

            if (_verboseLogging)
                Debug.Log("Room chat initialized!");
        }

        public override IEnumerator SearchRoom(Mellemex.Utils.ProgressState state)
        {
            if (_verboseLogging)
                Debug.Log("Searching room...");

            // The response body is not read; the found room reaches the client through RoomChanged
            // and then OnRoomGetted.
            var requestState = state.SubProgressWithResult<JObject>(1.0f);

            yield return requestState.SafeContinue(_backendConnection.SendServerRequestAsync<RoomSearchRequest, JObject>(requestState, new RoomSearchRequest()));
        }

        public override IEnumerator ChangeRoom(bool isForeign, Mellemex.Utils.ProgressState state)
        {
            if (_verboseLogging)
                Debug.Log("Changing room (" + (isForeign ? "foreign" : "not foreign") + ")...");

            // As with SearchRoom, the new room is applied by the event handlers, not from this
            // response.
            var requestState = state.SubProgressWithResult<JObject>(1.0f);

            yield return requestState.SafeContinue(_backendConnection.SendServerRequestAsync<RoomChangeRequest, JObject>(requestState, new RoomChangeRequest { isForeign = isForeign }));
        }

        public override IEnumerator JoinFriend(ulong friendId, Mellemex.Utils.ProgressState state)
        {
            if (_verboseLogging)
                Debug.Log("Joining a friend, ID: " + friendId);

            var requestState = state.SubProgressWithResult<JoinFriendResponse>(1.0f);

            yield return requestState.SafeContinue(
                _backendConnection.SendServerRequestAsync<JoinFriendRequest, JoinFriendResponse>(
                    requestState,
                    new JoinFriendRequest
                    {
                        friendId = friendId
                    }));

            // A transport failure or an empty response ends silently, with no notification.
            if (requestState.isFailed || requestState.result == null)
            {
                yield break;
            }

            // A non-empty error string produces a statistic and a localized notification. There is
            // no return here, so the queue flag below is still checked.
            if (!string.IsNullOrEmpty(requestState.result.error))
            {
                Statistic.Send(Statistics.LogKeys.interactionContactOffline);
                _inGameNotificationController.notificationCreator.CreateNotification(
                    InGameNotification.NotificationBuilder.CreateNotificationSetting()
                    .AddMessage(Utils.LocalizationData.instance.GetString("join_to_friend_error", "You can not join this friend"))
                    .Build());
            }


            // When the friend's room cannot be entered yet, RoomState is told the player is
            // queued. A later RoomChanged with fromQueue clears friendToJoin, and QueueExit is
            // routed to OnJoinFriendQueueExit.
            if (requestState.result.queue)
            {
                _roomState.OnPlayerEnterQueueToJoinAFriend();
            }
        }

        public override IEnumerator RemoveFromQueue(Mellemex.Utils.ProgressState state)
        {
            if (_verboseLogging)
                Debug.Log("Leaving queue to join a friend");

            var requestState = state.SubProgressWithResult<JObject>(1.0f);

            yield return requestState.SafeContinue(
                _backendConnection.SendServerRequestAsync<RemoveFromQueueRequest, JObject>(
                    requestState,
                    new RemoveFromQueueRequest()));
        }

        public override IEnumerator ExitRoom(bool now, Mellemex.Utils.ProgressState state)
        {
            if (_verboseLogging)
                Debug.Log("Exiting room " + (now ? "now" : "not now"));

            var parameters = new RoomExitRequest
            {
                now = now
            };

            var requestState = state.SubProgressWithResult<JObject>(1.0f);

            yield return requestState.SafeContinue(_backendConnection.SendServerRequestAsync<RoomExitRequest, JObject>(requestState, parameters));

            // Only an immediate exit clears local room state here, and it does so without checking
            // requestState; for a non-immediate exit the local state is left untouched.
            if (now)
                _roomState.OnRoomExit();
        }

        public override IEnumerator IncrementChance(Mellemex.Utils.ProgressState state)
        {
            var requestState = state.SubProgressWithResult<JObject>(1.0f);
            yield return state.SafeContinue(_backendConnection.SendServerRequestAsync<RoomIncrementChanceRequest, JObject>(requestState, new RoomIncrementChanceRequest()));
        }

        public override void AnswerMePlayer(PlayerAnswer answer)
        {
            // In offline mode the answer goes to the local controller. Otherwise it is sent
            // without progress or callback, so a failed request is not surfaced from here.
            if (OfflineRoomController.instance.offlineRoomEnabled)
            {
                OfflineRoomController.instance.AnswerMePlayer(answer, 0);
            }
            else
            {
                var parameters = new RoomAnswerRequest(answer);
                _backendConnection.SendServerRequestAsync<RoomAnswerRequest, JObject>(parameters);
            }
        }

        public override IEnumerator KickUser(Mellemex.Utils.ProgressState state, ulong userId)
        {
            var requestState = state.SubProgressWithResult<JObject>(1.0f);

            yield return state.SafeContinue(_backendConnection.SendServerRequestAsync<KickKickRequest, JObject>(requestState, new KickKickRequest { receiverId = userId }));
        }

        public override IEnumerator KickSaveUser(Mellemex.Utils.ProgressState state, ulong userId)
        {
            var requestState = state.SubProgressWithResult<JObject>(1.0f);

            yield return state.SafeContinue(_backendConnection.SendServerRequestAsync<KickSaveRequest, JObject>(requestState, new KickSaveRequest() { receiverId = userId }));
        }

        public override IEnumerator SendChat(string message, System.Collections.Generic.List<ulong> receivers)
        {
            // The message is added to RoomState before sending. On failure OnIncorrectChatMessage
            // is told about that same object, and OnChatMessage drops the server echo of the
            // player's own messages so the message is not shown twice.
            Statistic.Send(Statistics.LogKeys.roomSendChatMessageClick);

            var chatMessage = new ChatMessageData()
            {
                receivers = receivers,
                text = message,
                user = _playerStats.profile
            };

            _roomState.OnChatMessage(chatMessage);

            // A local ProgressState is created because SendChat receives none from its caller.
            Mellemex.Utils.ProgressState state = new Mellemex.Utils.ProgressState();

            var requestState = state.SeparateSubProgressWithResult<SendChatMessageResponse>(1.0f);

            var request = new SendChatMessageRequest
            {
                message = message,
                receivers = receivers
            };

            yield return _backendConnection.SendServerRequestAsync<SendChatMessageRequest, SendChatMessageResponse>(requestState, request);

            if (requestState.isFailed)
            {
                Debug.LogError("Failed to send chat message - " + requestState.error);
                Statistic.Send(Statistics.LogKeys.messageErrSend, "chat_room", string.Empty);

                _inGameNotificationController.notificationCreator.CreateNotification(
                    InGameNotification.NotificationBuilder.CreateNotificationSetting()
                    .AddMessage(Utils.LocalizationData.instance.GetString("text_popup_chat_error", "Message could not be sent"))
                    .Build());

                _roomState.OnIncorrectChatMessage(chatMessage);
            }
        }

        public override void ResumeRoom()
        {
            _roomState.ResumeRoom();
        }

        public override void OnRoomChanged(RoomChanged data)
        {
            if (_verboseLogging)
                Debug.Log("Room changed, getting room data");

            // Outside the room screen, while a friend join is pending, the room screen is opened
            // through the loading screen, passing whether it is not yet cached.
            if (UI.UIManager.instance.currentScreen.GetType() != typeof(UI.Room.RoomScreen) && _playerStats.friendToJoin != null)
            {
                Mellemex.Utils.FunctionalTask task = new Mellemex.Utils.FunctionalTask(UI.UIManager.instance.ShowScreenAsync<UI.Room.RoomScreen>);
                UI.LoadingScreen.instance.Show(task, !UI.UIManager.instance.IsScreenCached<UI.Room.RoomScreen>(), false);
            }

            // Cleared only after the check above, so that check still sees the pending friend.
            if (data.fromQueue)
                _playerStats.friendToJoin = null;

            // The room id is updated before requesting data, so OnRoomGetted's IsRoomCorrect
            // accepts the new room's response while any response still carrying the previous id is
            // dropped.
            _roomState.OnRoomChanged(data.roomId);
            _backendConnection.SendServerRequestAsync<RoomGetRequest, RoomStartState>(new RoomGetRequest(), OnRoomGetted);
        }

        public override void OnUserEnter(RoomUserEnter data)
        {
            if (!IsRoomCorrect(data.roomId))
                return;

            _roomState.OnUserEnter(data.user, data.position);

            if (_verboseLogging)
                Debug.Log("User entered to " + data.position);
        }

        public override void OnUserExit(RoomUserExit data)
        {
            if (!IsRoomCorrect(data.roomId))
                return;

            _roomState.OnUserExit(data.userId);

            if (_verboseLogging)
                Debug.Log("Exited user " + data.userId);
        }

        /// <summary>
        /// Callback for the RoomGetRequest sent by OnRoomChanged. It ignores data for any other
        /// room, reinitializes RoomState, and then releases a pending InitializeRoom or
        /// ReloadCurrentRoom exactly once.
        /// </summary>
        void OnRoomGetted(RoomStartState data)
        {
            if (!IsRoomCorrect(data.roomId))
                return;

            if (_verboseLogging)
                Debug.Log("Room data received, initializing state");

            _roomState.InitializeRoom(data);

            if (_roomChangeWaitingCb != null)
            {
                _roomChangeWaitingCb.Continue();
                _roomChangeWaitingCb = null;
            }
        }

        public override void OnRoundStarted(RoomStarted data)
        {
            if (!IsRoomCorrect(data.roomId))
                return;

            _roomState.OnRoundStarted(data.fromUserId, data.roomId, data.roundId, data.userIds, data.kisses);
        }

        public override void OnRoundSpinned(RoomSpinned data)
        {
            if (!IsRoomCorrect(data.roomId))
                return;

            _roomState.OnRoundSpinned(data.roomId, data.roundId, data.fromUserId, data.toUserId);
        }

        public override void OnPlayerAnswered(RoomAnswered data)
        {
            if (!IsRoomCorrect(data.roomId))
                return;

            _roomState.OnPlayerAnswered(data.answer, data.answerBefore, data.fromUserId, data.receiverId, data.senderId, data.toUserId, data.roomId, data.roundId, data.timeoutAnswered);
        }

        public override void OnPlayerIncrementChance(RoomIncrementChance data)
        {
            if (!IsRoomCorrect(data.roomId))
                return;

            _roomState.OnPlayerIncrementChance(data.roundId, data.senderId, data.fromUserId, data.percent);
        }

        public override void OnPlayerUpdateLeaguePoints(RoomUpdateLeaguePoints data)
        {
            if (!IsRoomCorrect(data.roomId))
                return;

            _roomState.OnPlayerUpdateLeaguePoints(data.roomId, data.points, data.tourPoints, data.userId);
        }

        public override void OnPlayerKicked(KickKicked data)
        {
            if (!IsRoomCorrect(data.roomId))
                return;

            _roomState.OnPlayerKicked(data.senderId, data.receiverId);
        }

        public override void OnPlayerKickSaved(KickSaved data)
        {
            if (!IsRoomCorrect(data.roomId))
                return;

            _roomState.OnPlayerKickSaved(data.senderId, data.receiverId);
        }

        /// <summary>
        /// Gifts, inventory, contest points and VIP limit events carry no roomId check and are
        /// applied whatever room is current.
        /// </summary>
        public override void OnGiftsReceived(GiftsReceived data)
        {
            _roomState.OnGiftsReceived(data.senderId, data.receivers, data.additional.adminMessages);
        }

        public override void OnFreeGiftDeactivated(FreeGiftDeactivated data)
        {
            if (!IsRoomCorrect(data.roomId))
                return;

            _roomState.OnFreeGiftDeactivated(data.receiverId, data.senderId);
        }

        public override void OnPlayerInventoryActivated(InventoryActivated data)
        {
            _roomState.OnInventoryActivated(data.userId, data.goods);
        }

        public override void OnPlayerInventoryDeactivated(InventoryDeactivated data)
        {
            _roomState.OnInventoryDeactivated(data.userId, data.type);
        }

        public override void OnChatMessage(ChatNew data)
        {
            if (!IsRoomCorrect(data.roomId))
                return;

            // The player's own messages are skipped because SendChat already added them locally.
            if (data.message.user.userId != _playerStats.profile.userId)
                _roomState.OnChatMessage(data.message);
        }

        public override void OnPlayerUpdateContestPoints(ContestPoints data)
        {
            _roomState.OnPlayerUpdateContestPoints(data.userId, data.contestPoints);
        }

        public override void OnJoinFriendQueueExit(QueueExit data)
        {
            if (!IsRoomCorrect(data.roomId))
                return;

            _roomState.OnJoinFriendQueueExit();
        }

        public override void OnVipKissLimitReached(VipKissLimit data)
        {
            UI.KissUI.instance.ShowVipKissLimitReachedDialog();
        }

        public override void OnActionReceived(ActionItems.ActionReceived data)
        {
            if (!IsRoomCorrect(data.roomId))
                return;

            _roomState.OnActionReceived(data.actionId, data.message, data.sender.userId, data.receiverId);
        }

        /// <summary>
        /// Compares against RoomState's current id; for example, an event for room 12 while
        /// RoomState is on room 15 returns false and the handler does nothing.
        /// </summary>
        private bool IsRoomCorrect(int roomId)
        {
            return roomId == _roomState.roomId;
        }

        /// <summary>
        /// Registers each push handler with the static BackendConnection listener registry; it runs
        /// from SetupDependencies after the fields have been set.
        /// </summary>
        private void SubscribeRoomEvents()
        {
            BackendConnection.AddEventsListener<RoomChanged>(OnRoomChanged);
            BackendConnection.AddEventsListener<RoomUserEnter>(OnUserEnter);
            BackendConnection.AddEventsListener<RoomUserExit>(OnUserExit);
            BackendConnection.AddEventsListener<KickKicked>(OnPlayerKicked);
            BackendConnection.AddEventsListener<KickSaved>(OnPlayerKickSaved);
            BackendConnection.AddEventsListener<GiftsReceived>(OnGiftsReceived);
            BackendConnection.AddEventsListener<FreeGiftDeactivated>(OnFreeGiftDeactivated);
            BackendConnection.AddEventsListener<InventoryActivated>(OnPlayerInventoryActivated);
            BackendConnection.AddEventsListener<InventoryDeactivated>(OnPlayerInventoryDeactivated);

            BackendConnection.AddEventsListener<RoomStarted>(OnRoundStarted);
            BackendConnection.AddEventsListener<RoomSpinned>(OnRoundSpinned);
            BackendConnection.AddEventsListener<RoomAnswered>(OnPlayerAnswered);
            BackendConnection.AddEventsListener<RoomIncrementChance>(OnPlayerIncrementChance);
            BackendConnection.AddEventsListener<RoomUpdateLeaguePoints>(OnPlayerUpdateLeaguePoints);
            BackendConnection.AddEventsListener<ChatNew>(OnChatMessage);
            BackendConnection.AddEventsListener<ContestPoints>(OnPlayerUpdateContestPoints);
            BackendConnection.AddEventsListener<QueueExit>(OnJoinFriendQueueExit);
            BackendConnection.AddEventsListener<VipKissLimit>(OnVipKissLimitReached);
        }
    }
}

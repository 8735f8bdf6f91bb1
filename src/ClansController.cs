/*
 * Connects clan features between the backend and the rest of the game. Push events for chat
 * messages, joins, leaves and kicks arrive through handlers registered in SetupDependencies and
 * are raised again as public events. Before that, the local clan data is cleared if the local
 * player is the one who left or was kicked. The public coroutines each send one server request and
 * report through a progress state. Most first check the player's clan membership, then map a
 * missing result or a server error onto the state's error and, on success, update the shared
 * PlayerStats profile. SetupDependencies must run first, because every handler and request uses
 * the stored connection and stats.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Kiss.Clans;
using Kiss.InGameNotification;
using Kiss.Player;
using Kiss.Stats;
using Kiss.Network;
using Kiss.Network.Events;
using Kiss.Utils;
using Mellemex.Utils;

namespace Kiss {
    public class ClansController {

        // Notification events
        public event Action<MessageBody> onClanChatNewMessageReceived;
        /// <summary>
        /// Raised when sending a chat message fails, with the message that was already shown
        /// locally.
        /// </summary>
        public event Action<MessageBody> onIncorrectMessageInClanChat;
        /// <summary>
        /// Raised with the profile of a user who joined the clan.
        /// </summary>
        public event Action<Profile> onUserJoinReceived;
        /// <summary>
        /// Raised with the departing user's profile; the flag is true for a kick and false for a
        /// voluntary leave.
        /// </summary>
        public event Action<Profile, bool> onClanUserExitReceived;
        /// <summary>
        /// Raised after CreateClan succeeds, once the profile holds the new clan's id, icon and
        /// name.
        /// </summary>
        public event Action onUserCreatedClan;

        /// <summary>
        /// Connection, stats and notification controller, set in SetupDependencies and used by the
        /// handlers and requests.
        /// </summary>
        private BackendConnection _backendConnection;
        private PlayerStats _playerStats;
        private InGameNotificationController _inGameNotificationController;

        

        /// <summary>
        /// Stores the collaborators and registers handlers for the clan chat, join, leave and kick
        /// push events.
        /// </summary>
        public void SetupDependencies(
            BackendConnection backendConnection, 
            PlayerStats playerStats, 
            InGameNotificationController inGameNotificationController) {

            _inGameNotificationController = inGameNotificationController;
            _playerStats = playerStats;

            _backendConnection = backendConnection;
            BackendConnection.AddEventsListener<ClanChatNewMessageReceived>(OnClanChatNewMessageReceived);
            BackendConnection.AddEventsListener<ClanJoinReceived>(OnClanJoinReceived);
            BackendConnection.AddEventsListener<ClanLeaveReceived>(OnClanLeaveReceived);
            BackendConnection.AddEventsListener<ClanKickReceived>(OnClanKickReceived);
        }

        /// <summary>
        /// A leave by the local player clears the local clan data before listeners hear about it,
        /// so they already see the player outside the clan.
        /// </summary>
        private void OnClanLeaveReceived(ClanLeaveReceived dataLeave) {
            if (dataLeave.user.userId == _playerStats.profile.userId) {
                ResetClan();
            }

            if (onClanUserExitReceived != null) {
                onClanUserExitReceived(dataLeave.user, false); 
            }
            
        }

        /// <summary>
        /// A kick of the local player clears the clan data and shows a notification built from the
        /// unity_clan_kick localization key.
        /// </summary>
        private void OnClanKickReceived(ClanKickReceived dataKick) {
            if (dataKick.user.userId == _playerStats.profile.userId) {
                ResetClan();

                INotificationBuilder notifi = NotificationBuilder.CreateNotificationSetting()
                    .AddMessage(
                        LocalizationData.instance.GetString("unity_clan_kick", "You were expelled from the club")
                    );

                _inGameNotificationController.notificationCreator.CreateNotification(notifi.Build());
            }

            // The event is raised for every kick, whether or not it concerned the local player,
            // with the flag set to true.
            if (onClanUserExitReceived != null) {
                onClanUserExitReceived(dataKick.user, true); 
            }
        }

        private void OnClanJoinReceived(ClanJoinReceived dataJoin) {
            if (onUserJoinReceived != null) {
                onUserJoinReceived(dataJoin.user);   
            }
        }

        /// <summary>
        /// The player's own messages are dropped here because SendMessageToChat already raises
        /// onClanChatNewMessageReceived for them before sending; raising the server's copy as well
        /// would report the same message twice. The sender is compared with the read-only player
        /// stats profile, not with the stored _playerStats.
        /// </summary>
        private void OnClanChatNewMessageReceived(ClanChatNewMessageReceived message) {
            if (onClanChatNewMessageReceived != null && message.user.userId != ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile.userId) {
                onClanChatNewMessageReceived(new MessageBody(message.text, message.time, message.user, message.lang));
            }
        }

        /// <summary>
        /// Raises the chat event for a locally built message; SendMessageToChat uses it to show the
        /// player's own message at once.
        /// </summary>
        private void OnClanChatNewMessageReceived(MessageBody message) {
            if (onClanChatNewMessageReceived != null) {
                onClanChatNewMessageReceived(message);   
            }
        }

        /// <summary>
        /// Lets listeners react to a locally shown message whose send failed.
        /// </summary>
        private void OnIncorrectMessageInClanChat(MessageBody message) {
            if (onIncorrectMessageInClanChat != null) {
                onIncorrectMessageInClanChat(message);
            }
        }
        ///////////  Server requests ///////////
        ///////////////////////////////////////
        public IEnumerator GetMyClan(ProgressWithResultState<ClanData> state)
        {
            // Fetches the player's own clan by the profile's clanId; outside a clan it sets an
            // error and ends without sending a request.
            if (!_playerStats.profile.isInClan) {
                state.error = "User isn't in clan";
                yield break;
            }

            yield return state.SafeContinue(_backendConnection.SendServerRequestAsync<GetClanRequest, ClanData>(state, new GetClanRequest {
                id = _playerStats.profile.clanId
            }));
            // On success the clan becomes the stats' current clan, and its id, icon and name are
            // copied into the profile. Its points are written as the remote clan-league score.
            if (state.isSuccess) {
                _playerStats.clan = state.result;
                _playerStats.profile.clanId = _playerStats.clan.id;
                _playerStats.profile.clanIconId = _playerStats.clan.icon;
                _playerStats.profile.clanName = _playerStats.clan.name;
                _playerStats.clanLeague.score.remote = _playerStats.clan.points;
            }
        }


        /// <summary>
        /// Sends the request with the caller's state, so the ClanData result lands directly in it.
        /// </summary>
        public IEnumerator GetClan(ProgressWithResultState<ClanData> state, int id) {
            yield return state.SafeContinue(_backendConnection.SendServerRequestAsync<GetClanRequest, ClanData>(state, new GetClanRequest {
                id = id
            }));
        }


        /// <summary>
        /// Searches clans by name. Sorting.None is sent as the sort name "default", and any other
        /// value as its enum name text; the direction flag is passed through unchanged.
        /// </summary>
        public IEnumerator SearchClans(ProgressWithResultState<List<ShortClanData>> state, string searchString, Sorting sorting, bool direction) {
            string sortName = "default";
            if (sorting != Clans.Sorting.None) {
                sortName = sorting.ToString();
            }
            SearchClanRequest parameters = new SearchClanRequest {
                name = searchString,
                sort = sortName,
                direction = direction
            };
            yield return state.SafeContinue(_backendConnection.SendServerRequestAsync<SearchClanRequest, List<ShortClanData>>(state, parameters));
        }


        /// <summary>
        /// Reports true only when the request succeeded, returned a body and that body's result
        /// flag is true; any failure or empty reply yields false rather than an error. The request
        /// runs on a separate sub-state given a weight of 1.
        /// </summary>
        public IEnumerator CheckClanName(ProgressWithResultState<bool> state, string name) {
            CheckClanNameRequest parameters = new CheckClanNameRequest {
                name = name
            };
            ProgressWithResultState<CheckClanNameResponse> requestState = state.SeparateSubProgressWithResult<CheckClanNameResponse>(1f);
            yield return state.SafeContinue(_backendConnection.SendServerRequestAsync<CheckClanNameRequest, CheckClanNameResponse>(requestState, parameters));
            state.result = requestState.isSuccess && requestState.result != null && requestState.result.result;
            state.Complete();
        }


        /// <summary>
        /// Accepts a clan invite identified by sender, message and clan. The call runs on a
        /// sub-state with full weight. After a successful call, a missing body becomes the error
        /// "empty result" and a non-empty server error text is copied into the state. The local
        /// profile is not changed here.
        /// </summary>
        public IEnumerator AcceptInvite(ProgressState state,  ulong senderId, int messageId, int clanId) {
            AcceptClanInviteRequest parameters = new AcceptClanInviteRequest {
                senderId = senderId,
                messageId = messageId,
                clanId = clanId
            };
            
            ProgressWithResultState<AcceptClanInviteResponse> requestState = state.SubProgressWithResult<AcceptClanInviteResponse>(1f);
            yield return state.SafeContinue(_backendConnection.SendServerRequestAsync<AcceptClanInviteRequest, AcceptClanInviteResponse>(requestState, parameters));

            if (requestState.isSuccess) {
                if (requestState.result == null) {
                    state.error = "empty result";
                } else if (!string.IsNullOrEmpty(requestState.result.error)) {
                    state.error = requestState.result.error;
                }
            }
            state.Complete();
        }


        /// <summary>
        /// Rejects an invite; the result is mapped onto the state exactly as in AcceptInvite.
        /// </summary>
        public IEnumerator RejectInvite(ProgressState state,  ulong senderId, int messageId, int clanId) {
            RejectClanInviteRequest parameters = new RejectClanInviteRequest {
                senderId = senderId,
                messageId = messageId,
                clanId = clanId
            };
            
            ProgressWithResultState<RejectClanInviteResponse> requestState = state.SubProgressWithResult<RejectClanInviteResponse>(1f);
            yield return state.SafeContinue(_backendConnection.SendServerRequestAsync<RejectClanInviteRequest, RejectClanInviteResponse>(requestState, parameters));

            if (requestState.isSuccess) {
                if (requestState.result == null) {
                    state.error = "empty result";
                } else if (!string.IsNullOrEmpty(requestState.result.error)) {
                    state.error = requestState.result.error;
                }
            }
            state.Complete();
        }


        /// <summary>
        /// Invites another user into the player's clan; a player outside a clan gets "User not in
        /// clan" and no request is sent.
        /// </summary>
        public IEnumerator InviteUser(ProgressState state, ulong userId) {
            if (!_playerStats.profile.isInClan) {
                state.error = "User not in clan";
                state.Complete();
                yield break;
            }

            InviteClanUserRequest parameters = new InviteClanUserRequest {
                receiverId = userId
            };
            
            ProgressWithResultState<InviteClanUserResponse> requestState = state.SubProgressWithResult<InviteClanUserResponse>(1f);
            yield return state.SafeContinue(_backendConnection.SendServerRequestAsync<InviteClanUserRequest, InviteClanUserResponse>(requestState, parameters));

            if (requestState.isSuccess) {
                if (requestState.result == null) {
                    state.error = "empty result";
                } else if (!string.IsNullOrEmpty(requestState.result.error)) {
                    state.error = requestState.result.error;
                }
            }
            state.Complete();
        }


        /// <summary>
        /// Joins a clan; the request is refused locally when the profile already shows membership.
        /// </summary>
        public IEnumerator Join(ProgressState state, int clanId) {
            if (_playerStats.profile.isInClan) {
                state.error = "User already in clan";
                state.Complete();
                yield break;
            }

            JoinClanRequest parameters = new JoinClanRequest {
                id = clanId
            };
            
            ProgressWithResultState<JoinClanResponse> requestState = state.SubProgressWithResult<JoinClanResponse>(1f);
            yield return state.SafeContinue(_backendConnection.SendServerRequestAsync<JoinClanRequest, JoinClanResponse>(requestState, parameters));

            if (requestState.isSuccess) {
                if (requestState.result == null) {
                    state.error = "empty result";
                } else if (!string.IsNullOrEmpty(requestState.result.error)) {
                    state.error = requestState.result.error;
                } else {
                    // Only the clan id is stored here; the icon and name are left as they were,
                    // and GetMyClan is the method in this class that fills them from the server.
                    _playerStats.profile.clanId = clanId;
                }
            }
            state.Complete();
        }


        /// <summary>
        /// Leaves the current clan; local clan data is cleared only after the server answers
        /// without an error.
        /// </summary>
        public IEnumerator Leave(ProgressState state) {
            if (!_playerStats.profile.isInClan) {
                state.error = "User not in clan";
                state.Complete();
                yield break;
            }

            LeaveClanRequest parameters = new LeaveClanRequest();
            
            ProgressWithResultState<LeaveClanResponse> requestState = state.SubProgressWithResult<LeaveClanResponse>(1f);
            yield return state.SafeContinue(_backendConnection.SendServerRequestAsync<LeaveClanRequest, LeaveClanResponse>(requestState, parameters));

            if (requestState.isSuccess) {
                if (requestState.result == null) {
                    state.error = "empty result";
                } else if (!string.IsNullOrEmpty(requestState.result.error)) {
                    state.error = requestState.result.error;
                } else {
                    ResetClan();
                }
            }
            state.Complete();
        }


        /// <summary>
        /// Hands clan ownership to another member. Unlike AcceptInvite, Join and Leave, this
        /// replaces a server error text with the generic error "failed".
        /// </summary>
        public IEnumerator ChangeOwner(ProgressState state, ulong userId) {
            if (!_playerStats.profile.isInClan) {
                state.error = "User not in clan";
                state.Complete();
                yield break;
            }

            ChangeClanOwnerRequest parameters = new ChangeClanOwnerRequest {
                userId = userId
            };
            
            ProgressWithResultState<ChangeClanOwnerResponse> requestState = state.SubProgressWithResult<ChangeClanOwnerResponse>(1f);
            yield return state.SafeContinue(_backendConnection.SendServerRequestAsync<ChangeClanOwnerRequest, ChangeClanOwnerResponse>(requestState, parameters));

            if (requestState.isSuccess) {
                if (requestState.result == null) {
                    state.error = "empty result";
                } else if (!string.IsNullOrEmpty(requestState.result.error)) {
                    state.error = "failed";
                }
            }
            state.Complete();
        }


        /// <summary>
        /// Removes a member from the clan; errors are mapped as in ChangeOwner.
        /// </summary>
        public IEnumerator RemoveUser(ProgressState state, ulong userId) {
            if (!_playerStats.profile.isInClan) {
                state.error = "User not in clan";
                state.Complete();
                yield break;
            }

            RemoveClanUserRequest parameters = new RemoveClanUserRequest {
                userId = userId
            };
            
            ProgressWithResultState<RemoveClanUserResponse> requestState = state.SubProgressWithResult<RemoveClanUserResponse>(1f);
            yield return state.SafeContinue(_backendConnection.SendServerRequestAsync<RemoveClanUserRequest, RemoveClanUserResponse>(requestState, parameters));

            if (requestState.isSuccess) {
                if (requestState.result == null) {
                    state.error = "empty result";
                } else if (!string.IsNullOrEmpty(requestState.result.error)) {
                    state.error = "failed";
                }
            }
            state.Complete();
        }


        /// <summary>
        /// Creates a clan from the given settings, with no membership check before the request. On
        /// success the profile takes the id returned by the server and the icon and name that were
        /// sent, and then onUserCreatedClan is raised.
        /// </summary>
        public IEnumerator CreateClan(
            ProgressState state, 
            bool isClosed, 
            string name, 
            string description, 
            int icon) {
            
            CreateClanRequest parameters = new CreateClanRequest {
                isClosed = isClosed, 
                name = name, 
                description = description, 
                icon = icon
            };
            
            ProgressWithResultState<CreateClanResponse> requestState = state.SubProgressWithResult<CreateClanResponse>(1f);
            yield return state.SafeContinue(_backendConnection.SendServerRequestAsync<CreateClanRequest, CreateClanResponse>(requestState, parameters));

            if (requestState.isSuccess) {
                if (requestState.result == null) {
                    state.error = "empty result";
                } else if (!string.IsNullOrEmpty(requestState.result.error)) {
                    state.error = requestState.result.error;
                } else {
                    _playerStats.profile.clanId = requestState.result.id;
                    _playerStats.profile.clanIconId = icon;
                    _playerStats.profile.clanName = name;

                    if (onUserCreatedClan != null) {
                        onUserCreatedClan();
                    }
                }
            }
            state.Complete();
        }


        /// <summary>
        /// Changes the closed flag, description and icon of the player's clan; this request carries
        /// no name. On success only the icon is mirrored into the profile.
        /// </summary>
        public IEnumerator UpdateClan(ProgressState state, bool isClosed, string description, int icon) {
            if (!_playerStats.profile.isInClan) {
                state.error = "User not in clan";
                state.Complete();
                yield break;
            }

            UpdateClanRequest parameters = new UpdateClanRequest {
                isClosed = isClosed,
                description = description,
                icon = icon
            };
            
            ProgressWithResultState<UpdateClanResponse> requestState = state.SubProgressWithResult<UpdateClanResponse>(1f);
            yield return state.SafeContinue(_backendConnection.SendServerRequestAsync<UpdateClanRequest, UpdateClanResponse>(requestState, parameters));

            if (requestState.isSuccess) {
                if (requestState.result == null) {
                    state.error = "empty result";
                } else if (!string.IsNullOrEmpty(requestState.result.error)) {
                    state.error = "failed";
                } else {
                    _playerStats.profile.clanIconId = icon;
                }
            }
            state.Complete();
        }


        /// <summary>
        /// Loads the clan chat history into the caller's state; outside a clan it sets an error and
        /// sends nothing.
        /// </summary>
        public IEnumerator GetChat(ProgressWithResultState<List<MessageBody>> state) {
            if (!_playerStats.profile.isInClan) {
                state.error = "User isn't in clan";
                yield break;
            }

            yield return state.SafeContinue(_backendConnection.SendServerRequestAsync<ChatClanRequest, List<MessageBody>>(state, new ChatClanRequest()));
        }


        /// <summary>
        /// Sends a chat message. The message is raised locally before the request so it appears at
        /// once, and the push handler filters out the server's copy. Only the text is sent to the
        /// server.
        /// </summary>
        public IEnumerator SendMessageToChat(ProgressState state, MessageBody message) {
            if (!_playerStats.profile.isInClan) {
                state.error = "User isn't in clan";
                state.Complete();
                yield break;
            }

            OnClanChatNewMessageReceived(message);  
            
            SendMessageToClanChatRequest request = new SendMessageToClanChatRequest(){
                message = message.text
            };

            ProgressWithResultState<SendMessageToClanChatResponse> requestState = state.SubProgressWithResult<SendMessageToClanChatResponse>(1f);
            yield return state.SafeContinue(_backendConnection.SendServerRequestAsync<SendMessageToClanChatRequest, SendMessageToClanChatResponse>(requestState, request));

            // A successful call that returns an error body only sets "failed"; the notification
            // and failure event below run only when the request itself failed.
            if (requestState.isSuccess) {
                if (requestState.result == null) {
                    state.error = "empty result";
                } else if (!string.IsNullOrEmpty(requestState.result.error)) {
                    state.error = "failed";
                }
            } else {
                // The user is told the send failed, and then listeners get the message that was
                // already shown so they can react to it.
                INotificationBuilder notifiSettings = NotificationBuilder.CreateNotificationSetting()
                    .AddMessage(
                        LocalizationData.instance.GetString("text_popup_chat_error", "Message could not be sent")
                    );

                _inGameNotificationController.notificationCreator.CreateNotification(notifiSettings.Build());

                OnIncorrectMessageInClanChat(message);
            } 
            

            state.Complete();
        }

        /// <summary>
        /// Clears the current clan and the profile's clan fields, setting id and icon to 0 and the
        /// name to empty; called when the local player leaves or is kicked.
        /// </summary>
        private void ResetClan() {
            _playerStats.clan = null;
            _playerStats.profile.clanId = 0;
            _playerStats.profile.clanIconId = 0;
            _playerStats.profile.clanName = string.Empty;
        }
    }
}

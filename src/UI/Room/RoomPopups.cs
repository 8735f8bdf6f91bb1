/*
 * Turns a few room events into in-game notifications or dialogs for the local player. It registers
 * itself with the room state when constructed and unregisters in Dispose or the finalizer. It
 * keeps a copy of the seat list from OnRoomEnter, updates it on user enter and exit, and stores
 * the answer timeout. The spin, answer, kick and chat handlers compare the local user id from
 * player stats with the profiles found at the relevant seats. Most other events are left empty.
 */
using System;
using System.Collections.Generic;
using Kiss.InGameNotification;
using Kiss.Player;
using Kiss.Room;
using Kiss.Stats;
using Kiss.UI.Dialogs;
using Mellemex.Utils;

namespace Kiss.UI.Room
{
    public class RoomPopups : IRoomEventsDelegate, IDisposable
    {
        private IInGameNotificationController _inGameNotificationController;

        /// <summary>
        /// Indexed by seat position, and a seat is set to null when its user exits. OnUserEnter and
        /// OnUserExit write by index, so a position must be below the count set by OnRoomEnter.
        /// </summary>
        private List<Kiss.Room.Player> _players = new List<Kiss.Room.Player>();

        /// <summary>
        /// Stored from the integer answer timeout and used as the showing delay for both spin
        /// notifications.
        /// </summary>
        private float _answersTimeout;

        public RoomPopups(IInGameNotificationController inGameNotificationController)
        {
            _inGameNotificationController = inGameNotificationController;
            RoomState.readOnly.AddEventsDelegate(this);
        }

        ~RoomPopups()
        {
            // Runs when the object is collected, whether or not Dispose already ran, and repeats
            // the same unregistration.
            RoomState.readOnly.RemoveEventsDelegate(this);
        }

        public void Dispose()
        {
            RoomState.readOnly.RemoveEventsDelegate(this);
        }

        #region RoomEvents

        public void OnRoomEnter(List<Kiss.Room.Player> players, int timeoutChance, int timeoutSpinning, int timeoutAnswer, int timeoutAfterAnswer, int bottleId, bool isResuming)
        {
            // The list is rebuilt element by element, so later changes to the caller's list do not
            // reach these seats.
            _players.Clear();
            for (int i = 0; i < players.Count; i++)
            {
                _players.Add(players[i]);
            }

            _answersTimeout = timeoutAnswer;
        }

        public void OnUserEnter(int position, Kiss.Room.Player player)
        {
            _players[position] = player;
        }

        public void OnUserExit(int position)
        {
            _players[position] = null;
        }

        public void OnRoundStarted()
        { }

        public void OnChanceTimeout()
        { }

        public void OnRoundSpinBottle()
        {
            if (PlayerStats.readOnly.profile != null)
            {
                ulong currentUserId = PlayerStats.readOnly.profile.userId;
                // Each getter returns null for an empty or out-of-range seat, which counts as "not
                // the local player" instead of throwing.
                bool isPlayerSpin = (GetSpinningPlayer() == null ? false : GetSpinningPlayer().userId == currentUserId);
                bool isPlayerSpinned = (GetSpinnedToPlayer() == null ? false : GetSpinnedToPlayer().userId == currentUserId);

                //Отображение оповещения после прекращения верчения бутылки
                if (isPlayerSpinned == true)
                {
                    // The local player is the target, so the notification shows the spinner's
                    // profile after one second and uses the answer timeout as its showing delay.
                    // If the same user both spins and is the target, both notifications are
                    // created.
                    var setting = NotificationBuilder.CreateNotificationSetting()
                                                    .AddSenderProfile(GetSpinningPlayer())
                                                    .AddBeforeShowingDelay(1.0f)
                                                    .AddShowingDelay(_answersTimeout)
                                                    .Build();
                    _inGameNotificationController.notificationCreator.CreateNotification(setting);
                }

                //При запуске бутылки показывает уведомление о ожидании ответа
                if (isPlayerSpin == true)
                {
                    // Mirrors the case above, but shows the profile of the player the bottle
                    // points to.
                    var setting = NotificationBuilder.CreateNotificationSetting()
                                                    .AddSenderProfile(GetSpinnedToPlayer())
                                                    .AddBeforeShowingDelay(1.0f) //Для того, чтобы анимации текста и бутылки вообще не пересекались
                                                    .AddShowingDelay(_answersTimeout)
                                                    .Build();
                    _inGameNotificationController.notificationCreator.CreateNotification(setting);
                }
            }
        }

        public void OnRoundPlayerAnswered(int position, Kiss.Room.PlayerAnswer answer)
        {
            if (PlayerStats.readOnly.profile != null)
            {
                ulong currentUserId = PlayerStats.readOnly.profile.userId;
                // A position beyond the seat count gives null, which later prevents any
                // forwarding.
                Player.Profile answeredPlayerProfile = ((_players != null) && (_players.Count > position)) ? _players[position].profile : null;
                bool isPlayerSpin = (GetSpinningPlayer() == null ? false : GetSpinningPlayer().userId == currentUserId);
                bool isPlayerSpinned = (GetSpinnedToPlayer() == null ? false : GetSpinnedToPlayer().userId == currentUserId);

                if (isPlayerSpin == true || isPlayerSpinned == true)
                {
                    // Only the partner's answer is forwarded, never the local player's own.
                    if ((answeredPlayerProfile != null) && (answeredPlayerProfile.userId != currentUserId))
                    {
                        _inGameNotificationController.notificationBridge.ProvidePartnerKissAnswer(answer);
                    }
                }
            }
        }

        public void OnSpinnedToUserChanged(int position, Kiss.Room.Player player)
        { }

        /// <summary>
        /// senderId and receiverId are used as seat indices here, not user ids. The dialog appears
        /// only when the kicker's seat has a profile and the receiver's seat holds the local user.
        /// </summary>
        public void OnUserKick(int senderId, int receiverId)
        {
            Profile playerKicked = null;
            if (_players[senderId] != null && _players[senderId].profile != null)
                playerKicked = _players[senderId].profile;
            if (playerKicked != null && PlayerStats.readOnly.profile != null && _players[receiverId].profile.userId == PlayerStats.readOnly.profile.userId)
            {

                UIManager.instance.ShowDialog<YouKickedDialog>(playerKicked.readOnly);
            }
        }

        public void OnUserKickSaved(int position)
        { }

        public void OnFreeGiftDeactivated(int position)
        { }

        public void OnSpinningUserChanged(int position, Kiss.Room.Player player)
        { }

        public void OnUserIncrementChance(int position, int percent)
        { }

        public void OnUserIncrementLeaguePoints(int position, ulong points)
        { }

        public void OnGiftsReceived(ulong senderId, List<Basic.GiftReceiver> receivers, List<ChatGiftMessageData> adminMessages)
        { }

        public void OnNewChatMessage(ChatMessageData message)
        {
            // Without a profile the id becomes 0, so only a message that lists 0 as a receiver can
            // raise a notification.
            ulong currentUserId = PlayerStats.readOnly.profile != null ? PlayerStats.readOnly.profile.userId : 0;
            if (message.receivers.Contains(currentUserId))
            {
                // A missing blacklist lets every sender through. Otherwise senders on it are
                // silently skipped.
                if (PlayerStats.readOnly.blackList == null || !PlayerStats.readOnly.blackList.IsPlayerInBlackList(message.user.userId))
                {
                    var setting = NotificationBuilder.CreateNotificationSetting()
                                                    .AddSenderProfile(message.user)
                                                    .Build();
                    _inGameNotificationController.notificationCreator.CreateNotification(setting);
                }
            }
        }

        public void OnIncorrectChatMessage(ChatMessageData message)
        { }

        public void OnPlayerEnterQueueToJoinAFriend()
        { }

        public void OnRoundSpinEnd()
        { }

        public void OnRoundAnsweringEnd()
        { }

        public void OnRoundFinished()
        { }

        public void OnRoomExit()
        { }

        public void OnChatInitialized(List<ChatMessageData> messages)
        { }

        public void OnActionReceived(int actionId, string message, ulong senderId, ulong receiverId)
        { }
        #endregion RoomEvents

        #region PrivateMethods
        private Profile GetSpinningPlayer()
        {
            // Example: with six seats and spinningPlayer.position 3, an occupied seat 3 returns
            // its profile, while position 6 or an empty seat 3 returns null.
            return (RoomState.readOnly.spinningPlayer != null) && (_players != null) && (_players.Count > RoomState.readOnly.spinningPlayer.position) && (_players[RoomState.readOnly.spinningPlayer.position] != null)
                    ? _players[RoomState.readOnly.spinningPlayer.position].profile : null;
        }

        private Profile GetSpinnedToPlayer()
        {
            // Same bounds and null checks as GetSpinningPlayer, but applied to the seat the bottle
            // points to.
            return (RoomState.readOnly.spinnedToPlayer != null) && (_players != null) && (_players.Count > RoomState.readOnly.spinnedToPlayer.position) && (_players[RoomState.readOnly.spinnedToPlayer.position] != null)
                   ? _players[RoomState.readOnly.spinnedToPlayer.position].profile : null;
        }
        #endregion PrivateMethods
    }
}

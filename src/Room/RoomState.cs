/*
 * Tracks one game room: the players by seat position, the spinning and spun-to players of the
 * current round, and the round phase. It forwards most changes to registered IRoomEventsDelegate
 * listeners. Network-driven handlers change this state, and most of them ignore calls until
 * InitializeRoom marks the room ready. A RoomLoop coroutine watches the shared RoundState every
 * frame; once a handler sets Begin, Spin or WaitingAnswers, it locks the state, waits the
 * configured timeouts and raises the matching phase events, and it ends each round through
 * OnCompleteRound. RoomStateReadOnly wraps the instance as a read-only view and registers its own
 * adaptor delegate.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

using Mellemex.Utils;
using Kiss.Player;
using Kiss.Config;
using Kiss.Basic;
using Kiss.Stats;
using Kiss.Artifacts;
using Kiss.UI.Dialogs;

using Random = UnityEngine.Random;

namespace Kiss.Room
{
    /// <summary>
    /// SetupDependencies must run before any handler, because it is the only place roundState is
    /// created; players is also rebuilt later by InitializeRoom.
    /// </summary>
    public class RoomState : ReadOnlySingletonMonoBehaviour<RoomState, RoomStateReadOnly>
    {
        /// <summary>
        /// Gates only the Debug.Log traces; Debug.LogError calls are written regardless.
        /// </summary>
        public bool verboseLogging = true;

        /// <summary>
        /// Seat count checked by OnUserEnter. OnUserEnter writes into players by index, so the list
        /// must already hold an entry at that position, which InitializeRoom builds from
        /// data.players.
        /// </summary>
        const int _positionsCount = 12;

        /// <summary>
        /// Zero means no room, which is what isInRoom tests.
        /// </summary>
        public int roomId { get; private set; }
        public bool isInRoom { get { return roomId != 0; } }
        /// <summary>
        /// Becomes false in OnRoomChanged and true near the end of InitializeRoom; most handlers
        /// return early while it is false.
        /// </summary>
        public bool isRoomReady { get; private set; }
		/// <summary>
		/// Inside InitializeRoom a parameter with the same name hides this field, so the field does
		/// not decide whether RoomLoop starts there; the shown code reads it only through
		/// RoomStateReadOnly.
		/// </summary>
		[HideInInspector]
		public bool isTutorial = false;

		/// <summary>
		/// A HashSet means a delegate added twice still gets each event once. Callbacks must not
		/// add or remove delegates while an event is being raised, because changing a HashSet
		/// during foreach throws.
		/// </summary>
		HashSet<IRoomEventsDelegate> _eventsDelegates = new HashSet<IRoomEventsDelegate>();

        /// <summary>
        /// The list index equals the seat position; a seat becomes null after OnUserExit.
        /// </summary>
        public List<Player> players { get; private set; }

        public string roundId { get; private set; }

        /// <summary>
        /// Set only through CheckSpinningPlayer and CheckSpinnedToPlayer, and cleared by
        /// OnCompleteRound.
        /// </summary>
        public Player spinningPlayer { get; private set; }
        public Player spinnedToPlayer { get; private set; }

        /// <summary>
        /// Shared between the handlers, which set the phase, and RoomLoop, which locks the phase
        /// and advances it.
        /// </summary>
        public RoundState roundState { get; private set; }
        /// <summary>
        /// Null means no loop is running; InitializeRoom starts a new loop only in that case.
        /// </summary>
        Coroutine _roomloopCoroutine;

        PlayerStats _playerStats;

        /// <summary>
        /// Compared by reference in InitializeRoom to tell a new room from re-entry, and replayed
        /// by ResumeRoom.
        /// </summary>
        public RoomStartState roomStartState { get; private set; }

        public void SetupDependencies(PlayerStats playerStats)
        {
            _playerStats = playerStats;
            players = new List<Player>();
            roundState = new RoundState();
        }

        public void AddEventsDelegate(IRoomEventsDelegate eventsDelegate)
        {
            _eventsDelegates.Add(eventsDelegate);
        }

        public void RemoveEventsDelegate(IRoomEventsDelegate eventsDelegate)
        {
            _eventsDelegates.Remove(eventsDelegate);
        }

		/// <summary>
		/// Runs one pass per frame. Each phase block runs only when roundState matches and is not
		/// locked, and LockState stops the same phase from running again on the next frame. Begin
		/// does not advance the phase itself; OnRoundSpinned moves it to Spin. Spin moves on to
		/// WaitingAnswers locally. For example, with timeoutAnswer 10 and timeoutAfterAnswer 3, if
		/// both players answer 4 s in, OnRoundFinished fires about 7 s after answering began.
		/// </summary>
		public IEnumerator RoomLoop(RoomStartState data)
		{
            // Starts idle, so nothing happens until OnRoundStarted sets Begin.
            roundState.roundState = RoundStateEnum.Unknown;

            while (true)
            {
                if (roundState.roundState == RoundStateEnum.Begin && !roundState.isLocked) 
                {
                    if (verboseLogging) Debug.Log("__Rounds State: " + roundState.roundState);

					roundState.LockState();
					foreach (var eventHandler in _eventsDelegates)
                    {
                        eventHandler.OnRoundStarted();
                    }

                    // The coroutine is suspended here, so a Spin phase set by the server during
                    // this wait is handled only after the chance timeout ends.
                    yield return new WaitForSeconds(data.gameSettings.timeoutChance);

					foreach (var eventHandler in _eventsDelegates)
                    {
                        eventHandler.OnChanceTimeout();
                    }
                }

                if (roundState.roundState == RoundStateEnum.Spin && !roundState.isLocked) 
                {
                    if (verboseLogging) Debug.Log("__Rounds State: " + roundState.roundState);

					roundState.LockState();
					foreach (var eventHandler in _eventsDelegates)
                    {
                        eventHandler.OnRoundSpinBottle();
                    }

                    yield return new WaitForSeconds(data.gameSettings.timeoutSpinning);

                    // The phase advances here on the timer, not through a server message; whether
                    // the WaitingAnswers block below runs in this same pass depends on isLocked.
                    roundState.roundState = RoundStateEnum.WaitingAnswers;

					foreach (var eventHandler in _eventsDelegates) 
                    {
                        eventHandler.OnRoundSpinEnd();
                    }
                }

                if (roundState.roundState == RoundStateEnum.WaitingAnswers && !roundState.isLocked) 
                {
                    if (verboseLogging) Debug.Log("__Rounds State: " + roundState.roundState);

					roundState.LockState();
					// Yielding a nested IEnumerator makes Unity run it to completion before this
					// loop continues.
					yield return WaitAnswersAndTimeout(data.gameSettings.timeoutAnswer);

					foreach (var eventHandler in _eventsDelegates) 
					{
						eventHandler.OnRoundAnsweringEnd();
					}

					yield return new WaitForSeconds(data.gameSettings.timeoutAfterAnswer);

					foreach (var eventHandler in _eventsDelegates) 
					{
						eventHandler.OnRoundFinished();
					}

                    // Resets both players' answers and sets WaitingNextRound, so the loop idles
                    // until the next OnRoundStarted.
                    OnCompleteRound();
                }

                yield return new WaitForEndOfFrame();
            }
		}

		/// <summary>
		/// Replaces the local user's Player.profile with the current PlayerStats profile object,
		/// matched by userId; the other seats are untouched. The method needs _playerStats.profile
		/// to be non-null.
		/// </summary>
		public void UpdateUserProfile()
		{
			foreach(var player in players)
			{
				if (player != null && player.profile != null && player.profile.userId == _playerStats.profile.userId)
				{
					player.profile = _playerStats.profile;
				}
			}
		}

		/// <summary>
		/// Records the new id and blocks incoming events until InitializeRoom runs. It neither
		/// clears players nor stops the loop.
		/// </summary>
		public void OnRoomChanged(int roomId)
        {
            this.roomId = roomId;
            isRoomReady = false;
        }

        /// <summary>
        /// Null data is ignored. New data, meaning a different object, rebuilds the seats and stops
        /// the old loop. The same object, as in ResumeRoom, keeps the seats and only re-sends
        /// OnRoomEnter. In both cases the room becomes ready and a loop is started if none is
        /// running and the call is not a tutorial.
        /// </summary>
        public void InitializeRoom( RoomStartState data, bool isTutorial = false, bool isResuming = false )
        {
            if (data == null ) return;

            if ( roomStartState != data )
            {
                roundState.roundState = RoundStateEnum.Unknown;

                roomId = data.roomId;

                // Each entry gets its list index as its seat position. A null entry falls to the
                // else branch and is still wrapped in a Player.
                int index = 0;
                players = new List<Player>();
                foreach ( var player in data.players )
                {
                    // The local user gets the shared PlayerStats profile object instead of the
                    // server copy, so changes to the own profile show in the room.
                    if (player != null && player.userId == _playerStats.profile.userId)
                        players.Add(new Player(_playerStats.profile, index++));
                    else
                        players.Add(new Player(player, index++));
                }

                // Stopping the loop here makes the check below start a fresh one with this data's
                // timeouts.
                if (_roomloopCoroutine != null)
                {
                    StopCoroutine(_roomloopCoroutine);
                    _roomloopCoroutine = null;
                }

                if (verboseLogging) Debug.Log("Room changed: " + roomId);
            }

            foreach (var eventHandler in _eventsDelegates)
            {
                eventHandler.OnRoomEnter( players, 
                                        data.gameSettings.timeoutChance,
                                        data.gameSettings.timeoutSpinning,
                                        data.gameSettings.timeoutAnswer,
                                        data.gameSettings.timeoutAfterAnswer,
                                        data.bottleId, isResuming );
            }

            isRoomReady = true;
            // For the same data with a loop already running, the loop is not restarted.
            if (_roomloopCoroutine == null && !isTutorial) 
                _roomloopCoroutine = StartCoroutine(RoomLoop(data));


            // Assigned last, so the comparison above always sees the previous data.
            roomStartState = data;
        }

        /// <summary>
        /// Passes the stored object, so InitializeRoom keeps the existing seats. It restarts the
        /// loop only if none is running, for example after OnRoomExit stopped it, and it does
        /// nothing if no room was ever initialized.
        /// </summary>
        public void ResumeRoom()
        {
            InitializeRoom(roomStartState, false, true);
        }

        public void OnChatInitialized(List<ChatMessageData> messages)
        {
            foreach (var eventHandler in _eventsDelegates)
            {
                eventHandler.OnChatInitialized(messages);
            }
        }

        /// <summary>
        /// Overwrites whatever occupies the seat. Positions outside 0–11 are logged and rejected.
        /// </summary>
        public void OnUserEnter(Profile user, int position)
        {
            if (!isRoomReady)
            {
                if (verboseLogging) Debug.Log("Room: skipping user enter - room isn't ready");
                return;
            }

            if (position < 0 || position >= _positionsCount)
            {
                Debug.LogError("Room: Can't add user on position " + position);
                return;
            }

            // Marks the newcomer as able to receive a free newbie gift when their list of allowed
            // senders contains the local user's id.
            if (user.canReceiveFreeNewbieGiftFrom != null && PlayerStats.readOnly.profile != null && user.canReceiveFreeNewbieGiftFrom.Contains(PlayerStats.readOnly.profile.userId))
				user.canReceiveFreeNewbieGift = true;
            
            players[position] = new Player(user, position);

            foreach (var eventHandler in _eventsDelegates)
            {
                eventHandler.OnUserEnter(position, players[position]);
            }

            if (verboseLogging) Debug.Log("Room: user " + user.userId + " entered to position " + position);
        }

        /// <summary>
        /// Empties the seat rather than removing it, so the other players keep their positions and
        /// indexes. An unknown id is logged and ignored.
        /// </summary>
        public void OnUserExit(ulong userId)
        {
            if (!isRoomReady)
            {
                if (verboseLogging) Debug.Log("Room: skipping user exit - room isn't ready");
                return;
            }

            int position = players.FindIndex(x => { return x != null && x.profile != null && x.profile.userId == userId; });
            if (position < 0)
            {
                Debug.LogError("Room: Can't remove user with id " + userId + ": there are no players in room with that id");
                return;
            }

            players[position] = null;

            foreach (var eventHandler in _eventsDelegates)
            {
                eventHandler.OnUserExit(position);
            }

            if (verboseLogging) Debug.Log("Room: user " + userId + " exited from " + position);
        }

        /// <summary>
        /// Only notifies the delegates and stops the loop. roomId, players and isRoomReady stay as
        /// they are, so the handlers keep accepting events.
        /// </summary>
        public void OnRoomExit()
        {
            foreach (var eventHandler in _eventsDelegates)
            {
				eventHandler.OnRoomExit();
            }

            if (verboseLogging) Debug.Log("Room exited");

            if (_roomloopCoroutine != null)
            {
                StopCoroutine(_roomloopCoroutine);
                _roomloopCoroutine = null;
            }
        }

        /// <summary>
        /// Kiss keys are decimal user-id strings; ulong.Parse throws on a non-numeric key. Ids not
        /// seated in the room are skipped.
        /// </summary>
        public void OnRoundStarted(ulong fromUserId, int roomId, string roundId, List<ulong> userIds, Dictionary<string, ulong> kisses = null)
        {
            if (!isRoomReady)
            {
                if (verboseLogging) Debug.Log("Room: skipping round started - room isn't ready");
                return;
            }

            if (this.roomId != roomId)
            {
                Debug.LogError("Room: wrong room id. Current is " + this.roomId + ", received " + roomId);
                return;
            }

            if (kisses != null)
            {
                foreach(var item in kisses)
                {
                    var playerId = ulong.Parse(item.Key);
                    var player = FindUserPlayer(playerId);
                    if (player != null)
                    {
                        player.profile.kissesCount = item.Value;
                    }
                }
            }

            CheckSpinningPlayer(fromUserId);
            // Looking up id 0 clears spinnedToPlayer unless some seated profile has userId 0.
            CheckSpinnedToPlayer(0);
            this.roundId = roundId;

            // RoomLoop sees Begin on its next pass and starts the chance phase.
            roundState.roundState = RoundStateEnum.Begin;

            if (spinningPlayer == null) Debug.LogError("Room: Bad round start operations - not found user with id " + fromUserId);

            if (verboseLogging) Debug.Log("Room: round stared. Selected user: " + fromUserId + "(" + spinningPlayer.profile.userId + " - " + spinningPlayer.position + "), round id:" + roundId);
        }

        /// <summary>
        /// Sets both round players and switches to Spin. RoomLoop then raises the spin events, and
        /// after timeoutSpinning it moves to WaitingAnswers.
        /// </summary>
        public void OnRoundSpinned(int roomId, string roundId, ulong fromUserId, ulong toUserId)
        {
            if ( !isRoomReady )
            {
                if (verboseLogging) Debug.Log("Room: skipping round spinned - room isn't ready");
                return;
            }

            if (this.roomId != roomId)
            {
                Debug.LogError("Room: wrong room id. Current is " + this.roomId + ", received " + roomId);
                return;
            }

            CheckSpinningPlayer(fromUserId);
            CheckSpinnedToPlayer(toUserId);

            this.roundId = roundId;

            roundState.roundState = RoundStateEnum.Spin;

            if (spinningPlayer == null) Debug.LogError("Room: Bad round start operations - not found spinned user with id " + fromUserId);
            if (spinnedToPlayer == null) Debug.LogError("Room: Bad round start operations - not found spinned to user with id " + toUserId);

            if (verboseLogging) Debug.Log("Room: round spinned. Spinned to user: " + toUserId + "(" + spinnedToPlayer.profile.userId + " - " + spinnedToPlayer.position + "), round id:" + roundId);
        }

        /// <summary>
        /// The sender must be the spinning or the spun-to player; otherwise the answer is logged
        /// and dropped. A No answer adds one to receiverId's kissesCount and may open the rate
        /// dialog when the local user is the receiver.
        /// </summary>
        public void OnPlayerAnswered(int answer, int answerBefore, ulong fromUserId, ulong receiverId, ulong senderId, ulong toUserId, int roomId, string roundId, float timeoutAnswered)
        {
            if (!isRoomReady)
            {
                if (verboseLogging) Debug.Log("Room: skipping user answered - room isn't ready");
                return;
            }

            // Any value other than (int)PlayerAnswer.Yes, including unexpected ones, counts as No.
            PlayerAnswer playerAnswer = (answer == (int)PlayerAnswer.Yes) ? PlayerAnswer.Yes : PlayerAnswer.No;

            CheckSpinningPlayer(fromUserId);
            CheckSpinnedToPlayer(toUserId);

            this.roundId = roundId;

            var player = FindUserPlayer(senderId);
            if ( player != spinningPlayer && player != spinnedToPlayer )
            {
                Debug.LogError("Room: wrong room answer ids. fromUserId:" + fromUserId + ", senderId:" + senderId + ", toUserId:" + toUserId);
                return;
            }

            player.OnAnswered(playerAnswer);

            foreach (var eventHandler in _eventsDelegates)
            {
                eventHandler.OnRoundPlayerAnswered(player.position, playerAnswer);
            }

			if (playerAnswer == PlayerAnswer.No && PlayerStats.readOnly.profile != null && receiverId == PlayerStats.readOnly.profile.userId)
				RateUsDialog.CheckDlg();
			
			if (playerAnswer == PlayerAnswer.No)
			{
				var targetPlayer = FindUserPlayer (receiverId);
                if (targetPlayer != null)
                    targetPlayer.profile.kissesCount++;
			}

            if (verboseLogging) Debug.Log("Room: player " + senderId + " answered:" + playerAnswer);
        }

        /// <summary>
        /// The player receives a fraction and the delegates receive the raw value; for example,
        /// percent 25 becomes 0.25f for Player.IncrementChance.
        /// </summary>
        public void OnPlayerIncrementChance(string roundId, ulong senderId, ulong fromUserId, int percent)
        {
            if (!isRoomReady)
            {
                if (verboseLogging) Debug.Log("Room: skipping user increment chance - room isn't ready");
                return;
            }

            var player = FindUserPlayer(senderId);
            if ( player == null )
            {
                Debug.LogError("Room: can't increment chance for user " + senderId + ": user not found in room");
                return;
            }

            player.IncrementChance(percent / 100.0f);

            foreach (var eventHandler in _eventsDelegates)
            {
                eventHandler.OnUserIncrementChance(player.position, percent);
            }

            if (verboseLogging) Debug.Log("Room: player " + senderId + " incremented chance to " + percent + "%");
        }

        /// <summary>
        /// Points are always stored. Tour points go to the remote value only for other users, and
        /// only when a local profile is loaded.
        /// </summary>
        public void OnPlayerUpdateLeaguePoints(int roomId, ulong points, ulong tourPoints, ulong userId)
        {
            if ( !isRoomReady )
            {
                if (verboseLogging) Debug.Log("Room: skipping user update leagure - room isn't ready");
                return;
            }

            var player = FindUserPlayer(userId);
            if ( player == null )
            {
                Debug.LogError("Room: can't increment league points for user " + userId + ": user not found in room");
                return;
            }

            player.profile.points = points;

			if(PlayerStats.readOnly.profile != null && userId != PlayerStats.readOnly.profile.userId)
				player.profile.tourPoints.remote = tourPoints;

            foreach (var eventHandler in _eventsDelegates)
            {
                eventHandler.OnUserIncrementLeaguePoints(player.position, points);
            }

            if (verboseLogging) Debug.Log("Room: player " + userId + " incremented league points to " + points);
        }

		/// <summary>
		/// Unlike most handlers, this one has no ready check. If the sender is not seated, the
		/// initiator position falls back to 0, which is also a real seat.
		/// </summary>
		public void OnPlayerKicked(ulong senderId, ulong receiverId)
		{
            var kickedPlayer = FindUserPlayer(receiverId);
			if ( kickedPlayer == null )
			{
				Debug.LogError("Room: can't kick user " + receiverId + ": user not found in room");
				return;
			}

            kickedPlayer.Kick();

			var kickingPlayer = FindUserPlayer(senderId);
            int initiatorPos = kickingPlayer != null ? kickingPlayer.position : 0;

			foreach (var eventHandler in _eventsDelegates)
			{
                eventHandler.OnUserKick(initiatorPos, kickedPlayer.position);
			}
		}

		/// <summary>
		/// The saved user must be seated; the sender is not looked up.
		/// </summary>
		public void OnPlayerKickSaved(ulong senderId, ulong receiverId)
		{
			var player = FindUserPlayer(receiverId);
			if ( player == null )
			{
				Debug.LogError("Room: can't kick save user " + receiverId + ": user not found in room");
				return;
			}

			player.KickSave();

			foreach (var eventHandler in _eventsDelegates)
			{
                eventHandler.OnUserKickSaved(player.position);
			}
		}

		/// <summary>
		/// Gifts are added to seated profiles only when someone other than the local user sent them
		/// and a local profile is loaded. Gift ids missing from the config are logged and skipped.
		/// The delegates always receive the full receiver list.
		/// </summary>
		public void OnGiftsReceived(ulong senderId, List<GiftReceiver> receivers, List<ChatGiftMessageData> adminMessages)
		{
            if(PlayerStats.readOnly.profile != null && senderId != PlayerStats.readOnly.profile.userId)
			{
                var unknownReceivers = new List<GiftReceiver>();
				foreach(var receiver in receivers)
				{
					var player = players.Find(x => x != null && x.profile != null && x.profile.userId == receiver.receiverId);
					if (player == null)
					{
						unknownReceivers.Add(receiver);
						continue;
					}

					foreach(var goods in receiver.gifts)
					{
						var gift = GameConfig.instance.gifts.Find(goods.giftId);
						if (gift == null)
						{
							Debug.LogError("Cant add received gift: " + goods.giftId + " - not found in config");
							continue;
						}

						// The gift count is cast to int before being added.
						player.profile.AddGifts(gift, (int)goods.count, senderId, null);
					}
				}
			}

			foreach (var eventHandler in _eventsDelegates)
			{
				eventHandler.OnGiftsReceived(senderId, receivers, adminMessages);
			}
		}

		/// <summary>
		/// A senderId of 0 always applies. A non-zero sender other than the local user is ignored;
		/// for example, (receiver, 0) deactivates the gift, while (receiver, otherId) returns
		/// early.
		/// </summary>
		public void OnFreeGiftDeactivated(ulong receiverId, ulong senderId = 0)
		{
            if (senderId != 0 && PlayerStats.readOnly.profile != null && senderId != PlayerStats.readOnly.profile.userId)
				return;

            var player = FindUserPlayer(receiverId);
			if (player == null)
			{
				Debug.LogError("Room: can't deactivate novice free gift for " + receiverId + ": user not found in room");
				return;
			}

            player.DeactivateFreeGift();

			foreach (var eventHandler in _eventsDelegates)
			{
                eventHandler.OnFreeGiftDeactivated(player.position);
			}
		}

		/// <summary>
		/// Events about the local user are ignored here; only other players' active goods are
		/// switched.
		/// </summary>
		public void OnInventoryActivated(ulong userId, Artifacts.ExpiredGood good)
		{
            if (PlayerStats.readOnly.profile != null && userId == PlayerStats.readOnly.profile.userId)
				return;

			var player = FindUserPlayer(userId);
			if (player == null)
			{
                Debug.LogError("Can not activate item in inventory for " + userId + " - user not found on the table");
				return;
			}

			player.profile.SwitchActiveGood(good.readOnly);
		}

		/// <summary>
		/// An unseated user is ignored silently, whereas activation logs an error.
		/// </summary>
		public void OnInventoryDeactivated(ulong userId, Artifact.Type artifact)
		{
            if (PlayerStats.readOnly.profile != null && userId == PlayerStats.readOnly.profile.userId)
                return;

            var player = FindUserPlayer(userId);
            if (player == null)
                return;

            player.profile.DeactivateGood(artifact);
		}

		public void OnChatMessage(ChatMessageData message)
		{
			foreach (var eventHandler in _eventsDelegates)
			{
				eventHandler.OnNewChatMessage(message);
			}
		}

		public void OnIncorrectChatMessage(ChatMessageData message)
		{
			foreach (var eventHandler in _eventsDelegates)
			{
				eventHandler.OnIncorrectChatMessage(message);
			}
		}

        /// <summary>
        /// Сервер отдает актуальное значение баллов
        /// </summary>
        /// <param name="userId">User identifier.</param>
        /// <param name="contestPoints">Contest points.</param>
        public void OnPlayerUpdateContestPoints(ulong userId, ulong contestPoints)
        {
            // The local user's own value is skipped; for others, the server value goes to the
            // remote side, and unknown ids are ignored silently.
            if (PlayerStats.readOnly.profile != null && userId == PlayerStats.readOnly.profile.userId)
                return;

            var player = FindUserPlayer(userId);
            if (player != null)
            {
                player.profile.contestPoints.remote = contestPoints;
            }
        }

        public void OnPlayerEnterQueueToJoinAFriend()
        {
            foreach (var eventHander in _eventsDelegates)
            {
                eventHander.OnPlayerEnterQueueToJoinAFriend();
            }
        }

        /// <summary>
        /// Only clears the pending friend to join; no delegates are notified.
        /// </summary>
        public void OnJoinFriendQueueExit()
        {
            _playerStats.friendToJoin = null;
        }

        public void OnActionReceived(int actionId, string message, ulong senderId, ulong receiverId)
        {
            foreach (var eventHandler in _eventsDelegates)
            {
                eventHandler.OnActionReceived(actionId, message, senderId, receiverId);
            }
		}

		/// <summary>
		/// Returns the first seated player whose profile has this id, skipping empty seats and null
		/// profiles, or null if none matches.
		/// </summary>
		public Player FindUserPlayer(ulong userId)
		{
			return players.Find(x => { return x != null && x.profile != null && x.profile.userId == userId; });
		}

		/// <summary>
		/// Resets both players' answers before clearing them, so the next round starts with Nothing
		/// answers.
		/// </summary>
		public void OnCompleteRound()
		{
			if (verboseLogging) Debug.Log("__Reset__");

			if (spinningPlayer != null)
				spinningPlayer.ResetAnswer();
			else
				Debug.Log("Spinnig playerr is null");

			if (spinnedToPlayer != null)
				spinnedToPlayer.ResetAnswer();
			else
				Debug.Log("Spinned to playerr is null");

			spinningPlayer = null;
			spinnedToPlayer = null;

			roundState.roundState = RoundStateEnum.WaitingNextRound;

			if (verboseLogging) Debug.Log("Room: round " + roundId + " completed");
		}

		/// <summary>
		/// Ends once both answers have been seen or the time is used up. Because the test is &gt;=
		/// 0, the loop runs one more frame at exactly zero. A null round player never counts as
		/// answered, so a missing target makes the phase wait the full timeout. Once an answer is
		/// seen its flag stays true, even if the answer is reset later.
		/// </summary>
		public IEnumerator WaitAnswersAndTimeout(float answersEstimateTime)
		{
			if (verboseLogging) Debug.Log("__1__WaitAnswersAndTimeout");

			bool spinningPlayerAnswerAccepted = false;
			bool spinnedToPlayerAnswerAccepted = false;
			while ( !( spinningPlayerAnswerAccepted && spinnedToPlayerAnswerAccepted ) && answersEstimateTime >= 0 )
			{
				if ( spinningPlayer != null && spinningPlayer.answer != PlayerAnswer.Nothing && !spinningPlayerAnswerAccepted )
					spinningPlayerAnswerAccepted = true;

				if ( spinnedToPlayer != null && spinnedToPlayer.answer != PlayerAnswer.Nothing && !spinnedToPlayerAnswerAccepted)
					spinnedToPlayerAnswerAccepted = true;

				// Time.deltaTime is the last frame's duration; for example, 10 s at about 0.016 s
				// per frame is roughly 625 iterations.
				answersEstimateTime -= Time.deltaTime;

				yield return new WaitForEndOfFrame();
			}

            if (verboseLogging) Debug.Log("__2__WaitAnswersAndTimeout");
		}

        /// <summary>
        /// Acts only when the player actually changes. A repeated id keeps any answer already given
        /// this round, while a new player has its answer reset and the delegates are notified. A
        /// lookup that finds nobody clears the field without a delegate event.
        /// </summary>
        protected void CheckSpinningPlayer( ulong userId )
        {
            var spinningPlayer = FindUserPlayer(userId);
            if ( spinningPlayer != this.spinningPlayer )
            {
                this.spinningPlayer = spinningPlayer;
                if (this.spinningPlayer != null)
                {
                    this.spinningPlayer.ResetAnswer();

					foreach (var eventHandler in _eventsDelegates)
					{
						eventHandler.OnSpinningUserChanged(spinningPlayer.position, spinningPlayer);
					}
                }

                if (verboseLogging) Debug.Log("Room: spinning user changed to " + userId);
            }
        }

        /// <summary>
        /// Same rules as CheckSpinningPlayer; OnRoundStarted passes 0 here to clear the target.
        /// </summary>
        protected void CheckSpinnedToPlayer( ulong userId )
        {
            var spinnedToPlayer = FindUserPlayer(userId);
            if (spinnedToPlayer != this.spinnedToPlayer)
            {
                this.spinnedToPlayer = spinnedToPlayer;
                if (this.spinnedToPlayer != null)
                {
                    this.spinnedToPlayer.ResetAnswer();

					foreach (var eventHandler in _eventsDelegates)
					{
						eventHandler.OnSpinnedToUserChanged(spinnedToPlayer.position, spinnedToPlayer);
					}
				}

                if (verboseLogging) Debug.Log("Room: spinned to user changed to " + userId);
            }
        }
    }

	/// <summary>
	/// Each property reads through to the live RoomState, so values change as the room changes.
	/// </summary>
	public class RoomStateReadOnly
	{
        RoomState _roomState;

        /// <summary>
        /// Registers the adaptor on the wrapped instance during construction, so the adaptor
        /// receives every room event from then on.
        /// </summary>
        public RoomStateReadOnly(RoomState roomState)
        {
            _roomState = roomState;

            RoomEventsDelegateAdaptor = new RoomEventsDelegateAdaptor();
            _roomState.AddEventsDelegate(RoomEventsDelegateAdaptor);
        }

        public int roomId { get { return _roomState.roomId; } }
        public bool isInRoom { get { return roomId != 0; } }
        public bool isRoomReady { get { return _roomState.isRoomReady; } }
		public bool isTutorial { get { return _roomState.isTutorial; } }
        /// <summary>
        /// Builds a new list on every call, a snapshot that keeps null seats as null entries.
        /// </summary>
        public ReadOnlyCollection<PlayerReadOnly> players { get { return _roomState.players == null ? null : _roomState.players.Select(x => x == null ? null : x.readOnly).ToList().AsReadOnly(); } }

        /// <summary>
        /// Returns the mutable RoundState object itself, not a copy.
        /// </summary>
        public RoundState roundState { get { return _roomState.roundState; } }
        public string roundId { get { return _roomState.roundId; } }

        public PlayerReadOnly spinningPlayer { get { return _roomState.spinningPlayer != null ? _roomState.spinningPlayer.readOnly : null; } }
        public PlayerReadOnly spinnedToPlayer { get { return _roomState.spinnedToPlayer != null ? _roomState.spinnedToPlayer.readOnly : null; } }

        public RoomEventsDelegateAdaptor RoomEventsDelegateAdaptor { get; private set; }

        public void AddEventsDelegate(IRoomEventsDelegate eventsDelegate)
        {
            _roomState.AddEventsDelegate(eventsDelegate);
        }

        public void  RemoveEventsDelegate(IRoomEventsDelegate eventsDelegate)
        {
            _roomState.RemoveEventsDelegate(eventsDelegate);
        }
    }
}

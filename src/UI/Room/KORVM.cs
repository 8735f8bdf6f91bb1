/*
 * Connects the king-of-the-room competition to the room screen, dialogs and chat. Init caches the
 * read-only player and room state and subscribes to room, controller and help-button events;
 * Uninit removes exactly that set of handlers. Timer visibility depends on a flag: spin changes
 * set it, answers and spin ends clear it, and it only takes effect while a round is running. Crown
 * and own-score badges only ever go up until RemoveElements resets the shown values at round end
 * or when the competition is disabled.
 */
using System;
using Kiss.Network.Events;
using Kiss.Player;
using Kiss.Room;
using Kiss.Stats;
using Kiss.UI.Dialogs;
using Mellemex.Utils;

namespace Kiss.UI.Room {
    public class KORVM {

        private KingOfTheRoomController _kingOfTheRoomController;
        private RoomScreenView _roomScreenView;
        private KissUI _kissDialogs;
        private PlayerStatsReadOnly _playerStatsReadOnly;
        private RoomStateReadOnly _roomStateReadOnly;

        /// <summary>
        /// Whether the local timer should be visible. It is recorded even between rounds, so
        /// OnKORRoundStarted can apply it later.
        /// </summary>
        private bool _canShowTimer;
        /// <summary>
        /// Highest crown and own-score values shown so far. Smaller updates are ignored; both are
        /// reset to 0 by RemoveElements.
        /// </summary>
        private int _visibleCrownPoints;
        private int _visibleMePoints;

        /// <summary>
        /// Current king, or null after a round ends; OnMyScoresChanged leaves that king's slot
        /// alone.
        /// </summary>
        private KingOfTheRoomPlayerData _theKing;

        #region Init

        /// <summary>
        /// Call once before competition events matter, and pair it with Uninit so handlers do not
        /// pile up.
        /// </summary>
        public void Init (KissUI kissDialogs, KingOfTheRoomController kingOfTheRoomController, RoomScreenView roomScreenView) {
            _kissDialogs = kissDialogs;
            _kingOfTheRoomController = kingOfTheRoomController;
            _roomScreenView = roomScreenView;

            _playerStatsReadOnly = ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly;
            _roomStateReadOnly = ReadOnlySingletonMonoBehaviour<RoomState, RoomStateReadOnly>.readOnly;

            Subscribe();
        }

        public void Uninit () {
            Unsubscribe();
        }

        private void Subscribe () {
            _roomStateReadOnly.RoomEventsDelegateAdaptor.SpinningUserChanged += ShowTimer;
            _roomStateReadOnly.RoomEventsDelegateAdaptor.PlayerAnswered += OnPlayerAnswered;
            _roomStateReadOnly.RoomEventsDelegateAdaptor.RoundSpinEnd += OnRoundSpinEnd;

            _kingOfTheRoomController.competitionStarted += OnKORCompetitionStarted;
            _kingOfTheRoomController.kingUpdated += OnKingUpdated;
            _kingOfTheRoomController.roundStarted += OnKORRoundStarted;
            _kingOfTheRoomController.roundFinished += OnKORRoundFinished;
            _kingOfTheRoomController.myScoresChanged += OnMyScoresChanged;
            _kingOfTheRoomController.disableCompetition += OnCompetitionDisbaled;

            _roomScreenView.HelpButtonPressed += ShowKingOfTheRoomHelp;
        }

        private void Unsubscribe () {
            _roomStateReadOnly.RoomEventsDelegateAdaptor.SpinningUserChanged -= ShowTimer;
            _roomStateReadOnly.RoomEventsDelegateAdaptor.PlayerAnswered -= OnPlayerAnswered;
            _roomStateReadOnly.RoomEventsDelegateAdaptor.RoundSpinEnd -= OnRoundSpinEnd;


            _kingOfTheRoomController.competitionStarted -= OnKORCompetitionStarted;
            _kingOfTheRoomController.kingUpdated -= OnKingUpdated;
            _kingOfTheRoomController.roundStarted -= OnKORRoundStarted;
            _kingOfTheRoomController.roundFinished -= OnKORRoundFinished;
            _kingOfTheRoomController.myScoresChanged -= OnMyScoresChanged;
            _kingOfTheRoomController.disableCompetition -= OnCompetitionDisbaled;

            _roomScreenView.HelpButtonPressed -= ShowKingOfTheRoomHelp;
        }

        #endregion

        /// <summary>
        /// Hides the timer when the spun-to player is someone else. When the spin lands on the
        /// local player, OnRoundSpinEnd hides it instead.
        /// </summary>
        private void OnPlayerAnswered () {
            if (_roomStateReadOnly.spinnedToPlayer.profile != null && _roomStateReadOnly.spinnedToPlayer.profile.userId != _playerStatsReadOnly.profile.userId) {
                HideTimer();
            }
        }

        private void OnRoundSpinEnd () {
            if (_roomStateReadOnly.spinnedToPlayer != null && _roomStateReadOnly.spinnedToPlayer.profile != null && _roomStateReadOnly.spinnedToPlayer.profile.userId == _playerStatsReadOnly.profile.userId) {
                HideTimer();
            }
        }

        private void OnCompetitionDisbaled () {
            RemoveElements();
        }

        /// <summary>
        /// Outside a round only the flag changes; OnKORRoundStarted shows or hides the timer from
        /// it later.
        /// </summary>
        private void ShowTimer () {
            _canShowTimer = true;

            //We'll show timer when roundStart arrive
            //Normally case
            if (!_kingOfTheRoomController.RoundInProgress) {
                return;
            }

            _roomScreenView.ShowKingOfTheRoomTimer();
        }

        /// <summary>
        /// Same rule as ShowTimer: outside a round the cleared flag is applied when the next round
        /// starts.
        /// </summary>
        private void HideTimer () {
            _canShowTimer = false;

            //Normally case
            if (!_kingOfTheRoomController.RoundInProgress) {
                return;
            }

            _roomScreenView.HideKingOfTheRoomTimer();
        }

        private void OnKORCompetitionStarted () {
            _kissDialogs.ShowDialogImmediately<KingOfTheRoomCompetitionStartedDialog>(null);

            SendCompetitionStarted();
        }

        /// <summary>
        /// Only the local player's slot is updated, and not while the local player is king. For
        /// example, with 5 shown, a score of 3 is ignored and 7 is shown.
        /// </summary>
        private void OnMyScoresChanged (int scores) {
            EnumeratePlayerSlots(playerSlot => {
                //We should not hide the crown near the king
                if (_theKing == null || _theKing.userId != playerSlot.player.profile.userId) {
                    if (playerSlot.player.profile.userId == _playerStatsReadOnly.profile.userId) {
                        if (scores >= _visibleMePoints) {
                            _visibleMePoints = scores;
                            playerSlot.SetKORScores(scores);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Clears the king and all badges before any dialog. On the last round the completed dialog
        /// is chained to run after the round dialog.
        /// </summary>
        private void OnKORRoundFinished (KingRoomFinished roundResultData) {
            _theKing = null;

            RemoveElements();

            Action continueAfterDialogDoneAction = null;

            if (roundResultData.last_round) {
                continueAfterDialogDoneAction = () => {
                    _kissDialogs.ShowDialogImmediately<KingOfTheRoomCompetitionCompletedDialog>(null);
                };
            }

            //Probably round wasn't finished correctly by backend fault (player leave, maybe something wrong)
            if (roundResultData.winner == null) {
                if (roundResultData.last_round) {
                    _kissDialogs.ShowDialogImmediately<KingOfTheRoomCompetitionCompletedDialog>(null);
                }

                return;
            }

            if (roundResultData.winner.userId == _playerStatsReadOnly.profile.userId) {
                _kissDialogs.ShowDialogImmediately<KingOfTheRoomRoundWinDialog>(new KingOfTheRoomRoundWinDialogData(roundResultData.reward, continueAfterDialogDoneAction));
            } else {
                _kissDialogs.ShowDialogImmediately<KingOfTheRoomRoundEndedDialog>(new KingOfTheRoomRoundEndedDialogData(roundResultData.winner.photo, roundResultData.winner.firstName, roundResultData.winner.gender, roundResultData.reward, continueAfterDialogDoneAction));
            }

            SendRoundFinishedMessage(roundResultData.winner, roundResultData.reward);
        }

        private void SendCompetitionStarted () {
            _roomScreenView.chatView.OnKOTRCompetitionStarted();
        }

        private void SendRoundFinishedMessage (Profile winnerProfile, int prize) {
            _roomScreenView.chatView.OnKOTRRoundFinished(winnerProfile, prize);
        }

        /// <summary>
        /// Walks every slot, empty ones included, unlike EnumeratePlayerSlots.
        /// </summary>
        private void RemoveElements () {
            _visibleMePoints = 0;
            _visibleCrownPoints = 0;
            _roomScreenView.HideKingOfTheRoomTimer();
            foreach (var playerSlot in _roomScreenView.playerSlots) {
                playerSlot.Depose();
                playerSlot.HideKORScores();
            }
        }

        /// <summary>
        /// The countdown is always started, then hidden at once if the flag is off, so ShowTimer
        /// can reveal a running timer later.
        /// </summary>
        private void OnKORRoundStarted (int timeLeft) {
            _roomScreenView.StartKingOfTheRoomTimer(timeLeft);
            if (!_canShowTimer) {
                _roomScreenView.HideKingOfTheRoomTimer();
            }
        }

        /// <summary>
        /// Every other slot is deposed. The king's slot is only re-crowned when points are at least
        /// the last shown value; for example, with 4 shown and 3 points, the old crown stays.
        /// _theKing is updated either way.
        /// </summary>
        private void OnKingUpdated (KingOfTheRoomPlayerData theKing) {
            _theKing = theKing;
            EnumeratePlayerSlots(playerSlot => {
                if (playerSlot.player.profile.userId == theKing.userId) {
                    if (theKing.points >= _visibleCrownPoints) {
                        _visibleCrownPoints = theKing.points;
                        playerSlot.Crown(theKing.points);
                    }
                }
                else {
                    playerSlot.Depose();
                }
            });
        }

        /// <summary>
        /// Skips empty or invalid seats, so callbacks can read player.profile.userId without null
        /// checks.
        /// </summary>
        private void EnumeratePlayerSlots (Action<PlayerSlot> action) {
            foreach (var playerSlot in _roomScreenView.playerSlots) {
                if (playerSlot.player == null || !playerSlot.player.isValid || playerSlot.player.profile == null || !playerSlot.player.profile.isValid) {
                    continue;
                }

                action(playerSlot);
            }
        }

        /// <summary>
        /// Passes the controller's maxPrize as the dialog data.
        /// </summary>
        public void ShowKingOfTheRoomHelp () {
            _kissDialogs.ShowDialogImmediately<KingOfTheRoomHelpDialog>(_kingOfTheRoomController.maxPrize);
        }
    }
}

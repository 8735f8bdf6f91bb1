/*
 * Tracks a King of the Room competition for the local player from backend events and re-raises it
 * as C# events for UI code. SetupDependencies must run first: it stores the game and the read-only
 * stats and room state, subscribes to room enter and exit and to the backend state, finish,
 * room-change and league-point events, and creates the reward request wrapper. State messages
 * start the competition and the round once, then update the king and the player's own score.
 * Finish messages end the round. _lastMessageTimestamp drops messages older than the newest one
 * handled, and leaving the room clears state and raises disableCompetition.
 */
using System;
using System.Linq;
using Kiss.Network;
using Kiss.Network.Events;
using Kiss.Room;
using Kiss.Stats;
using Kiss.UI.Dialogs;
using Mellemex.Utils;

namespace Kiss
{
    public class KingOfTheRoomController
    {
        /// <summary>
        /// Each event starts with an empty handler, so it can be raised without a null check.
        /// </summary>
        public event Action competitionStarted = () => { };
        public event Action<int> roundStarted = (a) => { };
        public event Action<KingRoomFinished> roundFinished = (a) => { };
        public event Action<KingOfTheRoomPlayerData> kingUpdated = (a) => { };
        public event Action<int> myScoresChanged = (a) => { };
        public event Action disableCompetition = () => { };

        public ServerRequestWrapper<KORRewardCollectRequest, KORRewardCollectResponse> rewardCollector {
            get;
            private set;
        }

        public bool RoundInProgress {
            get;
            private set;
        }

        public int maxPrize {
            get;
            private set;
        }

        private PlayerStatsReadOnly _playerStatsReadOnly;
        private RoomStateReadOnly _roomStateReadOnly;
        private Game _game;

        private bool _competitionInProgress;
        private KingOfTheRoomPlayerData _currentKing;

        /// <summary>
        /// Field initializer reads the player's league points when the controller is constructed,
        /// so the read-only stats singleton must already exist then. It is read again on each state
        /// message that includes the local player.
        /// </summary>
        private ulong _myCurrentLeaguePoints = ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile.points;

        /// <summary>
        /// Set only by OnRoomEnter and cleared by ResetState; backend events are ignored while it
        /// is false.
        /// </summary>
        private bool _inRoom;
        /// <summary>
        /// Server time (now) of the last accepted state or finish message; messages with a smaller
        /// now count as stale.
        /// </summary>
        private int _lastMessageTimestamp;
        private int _roundId;
        private int _myCurrentKingPoints;  // local player score in KOR

        public void SetupDependencies(Game game)
        {
            _playerStatsReadOnly = ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly;
            _roomStateReadOnly = ReadOnlySingletonMonoBehaviour<RoomState, RoomStateReadOnly>.readOnly;
            _game = game;

            _roomStateReadOnly.RoomEventsDelegateAdaptor.RoomEnter += OnRoomEnter;
            _roomStateReadOnly.RoomEventsDelegateAdaptor.RoomExit += OnRoomExit;
            BackendConnection.AddEventsListener<KingRoomState>(KingOfTheRoomStateChanged);
            BackendConnection.AddEventsListener<KingRoomFinished>(OnKingOfTheRoomFinished);
            // A RoomChanged event is handled like leaving the room, so state stays reset until the
            // next RoomEnter.
            BackendConnection.AddEventsListener<RoomChanged>((_) => OnRoomExit());
            BackendConnection.AddEventsListener<RoomUpdateLeaguePoints>(LeaguePointChanged);

            rewardCollector = new ServerRequestWrapper<KORRewardCollectRequest, KORRewardCollectResponse>(_game);
        }

        public void Initialize()
        {
            // A positive uncollectedReward in config opens the round-win dialog at startup with
            // that amount and a null second argument.
            if (_game.gameConfig.kingOfTherRoomConfig.uncollectedReward > 0)
            {
                _game.uiManager.ShowDialog<KingOfTheRoomRoundWinDialog>(new KingOfTheRoomRoundWinDialogData(_game.gameConfig.kingOfTherRoomConfig.uncollectedReward, null));
            }
        }

        private void OnRoomExit()
        {
            ResetState();
            disableCompetition();
        }

        private void OnRoomEnter()
        {
            _inRoom = true;
        }

        private void KingOfTheRoomStateChanged(KingRoomState kingRoomState)
        {
            if (!_inRoom)
            {
                return;
            }

            // Equal timestamps pass. With a last value of 100, an incoming 99 is dropped and an
            // incoming 100 is processed.
            if (_lastMessageTimestamp > (int)kingRoomState.now)
            {
                return;
            }
            _lastMessageTimestamp = (int)kingRoomState.now;

            maxPrize = kingRoomState.maxPrize;
            _roundId = kingRoomState.roundId;

            // competitionStarted and roundStarted fire only on the first state message after a
            // reset or a finished round, because both flags stay true until FinishRound or
            // ResetState.
            if (!_competitionInProgress)
            {
                _competitionInProgress = true;
                competitionStarted();
            }

            if (!RoundInProgress)
            {
                RoundInProgress = true;
                roundStarted(kingRoomState.timeLeft);
            }

            // With no players, the king and score updates are skipped, but the round flags above
            // are already set.
            if (!kingRoomState.players.Any())
            {
                return;
            }

            KingOfTheRoomPlayerData newKing = kingRoomState.players.FirstOrDefault(x => x.userId == kingRoomState.king);

            // The king is replaced only when found among the players with at least minScores
            // points; otherwise the previous king stays. With minScores 10, a king with 9 points
            // is ignored.
            if (newKing != null && newKing.points >= _game.gameConfig.kingOfTherRoomConfig.minScores)
            {
                _currentKing = newKing;
                kingUpdated(_currentKing);
            }

            // Both the KOR score and the league-point baseline are captured here, so
            // LeaguePointChanged can measure later increases against them.
            KingOfTheRoomPlayerData myPlayerData = kingRoomState.players.Find(it => it.userId == _playerStatsReadOnly.profile.userId);

            if (myPlayerData != null)
            {
                _myCurrentKingPoints = myPlayerData.points;
                _myCurrentLeaguePoints = ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile.points;
                myScoresChanged(myPlayerData.points);
            }

        }

        private void LeaguePointChanged(RoomUpdateLeaguePoints data)
        {
            // Only the local player's updates count, and only while in a room with a running
            // competition and a nonzero KOR score from an earlier state message.
            if (data.userId != ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile.userId || !_inRoom || !_competitionInProgress || _myCurrentKingPoints == 0)
            {
                return;
            }

            // The gain over the league points captured at the last state message is added to the
            // last known KOR score. With baseline 500, new points 530 and KOR score 40, listeners
            // get 70. Only increases are reported.
            int scoresDiff = (int)(data.points - _myCurrentLeaguePoints);
            if (scoresDiff > 0)
            {
                // When the local player is king, a copy of the king with the raised points goes
                // through kingUpdated; _currentKing itself is not changed.
                if (_currentKing != null && _currentKing.userId == ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile.userId)
                {
                    kingUpdated(new KingOfTheRoomPlayerData(
                        userId: _currentKing.userId,
                        points: _currentKing.points + scoresDiff));
                }
                else
                {
                    myScoresChanged(_myCurrentKingPoints + scoresDiff);
                }
            }
        }

        private void OnKingOfTheRoomFinished(KingRoomFinished kingRoomFinished)
        {
            if (!_inRoom)
            {
                return;
            }

            // A finish message older than the last accepted one does not end the round, but if the
            // local player won it, the win dialog still opens with the reward.
            if (_lastMessageTimestamp > (int)kingRoomFinished.now)
            {
                if (kingRoomFinished.winner.userId == _playerStatsReadOnly.profile.userId)
                {
                    _game.uiManager.ShowDialog<KingOfTheRoomRoundWinDialog>(new KingOfTheRoomRoundWinDialogData(kingRoomFinished.reward, null));
                }
                return;
            }
            _lastMessageTimestamp = (int)kingRoomFinished.now;

            FinishRound(kingRoomFinished);
        }

        private void FinishRound(KingRoomFinished kingRoomFinished)
        {
            _currentKing = null;
            RoundInProgress = false;

            // After the last round the competition ends, so the next state message raises
            // competitionStarted again; otherwise only roundStarted fires.
            _competitionInProgress = !kingRoomFinished.last_round;
            roundFinished(kingRoomFinished);
        }

        private void ResetState()
        {
            // Clears flags and scores but not _lastMessageTimestamp or maxPrize, so messages older
            // than those seen before leaving are still dropped after entering again.
            _inRoom = false;
            _competitionInProgress = false;
            RoundInProgress = false;
            _currentKing = null;
            _myCurrentKingPoints = 0;
        }
    }
}

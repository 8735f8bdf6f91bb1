/*
 * Tracks the player's part in a timed action contest. It listens for backend push messages about
 * roles, points and performed actions, copies them into the player's profile action state, and
 * raises them again as C# events for other code. Coroutine request methods fetch the contest state
 * (polling every 30 seconds until a contest comes back), send actions with an up-front local coin
 * deduction, and report dialogs or prize acceptance. One FunctionalTask counts down to the contest
 * finish time once per second and clears the role state at zero. Action animation prefabs load
 * from remote asset bundles, and waiters are released through per-action WaitCallback objects.
 */
using Kiss.ActionItems;
using Kiss.Config;
using Kiss.InGameNotification;
using Kiss.Network;
using Kiss.Player;
using Kiss.Stats;
using Kiss.UI;
using Kiss.Utils;
using Newtonsoft.Json.Linq;
using Opencoding.CommandHandlerSystem;
using Opencoding.Console;
using Mellemex.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Kiss.ActionLeague {
    [Obsolete("No longer used")]
    public class ActionLeagueController : SingletonMonoBehaviour<ActionLeagueController> {

        #region Setup data
        /// <summary>
        /// Cache entry for one action id. PrepareActionAnimation fills bundle and prefab, and
        /// GetLeagueActionAnimationCallback can create the entry earlier so callers can wait before
        /// loading has started.
        /// </summary>
        public class LeagueActionAnimation {
            public int id;
            public RemoteAssetBundle.Reference bundle;
            public GameObject prefab;
            /// <summary>
            /// Created together with the entry so a waiter can hold it before any bundle exists;
            /// PrepareActionAnimation calls Continue only after the prefab has loaded from a bundle
            /// without error.
            /// </summary>
            public WaitCallback callback = new WaitCallback();
        }

        [Header("Options")]
        [SerializeField] bool _verboseLogging;
        /// <summary>
        /// Indexed directly by role id, with index 0 used as the no-role and out-of-range fallback.
        /// </summary>
        [SerializeField] SpriteRef[] _roleIcons;
        /// <summary>
        /// Indexed by action id minus one, because action ids start at 1; index 0 is also the
        /// fallback icon.
        /// </summary>
        [SerializeField] SpriteRef[] _allActions;
        /// <summary>
        /// Indexed by role id minus one when the player has a role; index 0 is returned when there
        /// is no role.
        /// </summary>
        [SerializeField] SpriteRef[] _rolePointIcons;
        #endregion

        #region Members
        /// <summary>
        /// Set by SetupTimer to true while the current time is still before finishTime.
        /// </summary>
        bool _isActive;
        ContestStats _contestStats = new ContestStats();
        BackendConnection _backendConnection;
        PlayerStats _playerStats;
        /// <summary>
        /// Non-null while the countdown coroutine runs; SetupTimer checks it so only one countdown
        /// is started at a time.
        /// </summary>
        FunctionalTask _timerTask;
        /// <summary>
        /// Remaining contest time, recomputed whenever finishTime is assigned and on every
        /// countdown tick.
        /// </summary>
        TimeSpan _timeLeft;
        GameConfig _gameConfig;
        DateTime _finishTime;
        IInGameNotificationController _inGameNotificationController;
        /// <summary>
        /// Assigning this property also refreshes _timeLeft. For example, a finish at 10:00:30
        /// assigned at 10:00:00 gives 30 seconds left.
        /// </summary>
        private DateTime finishTime {
            get {
                return _finishTime;
            }
            set {
                _finishTime = value;
                _timeLeft = _finishTime - DateTime.Now;
            }
        }
        public ContestStats contestStats {
            get {
                return _contestStats;
            }
            set {
                _contestStats = value;
            }
        }
        /// <summary>
        /// Seconds to wait between polls in GetActionContestState when a request fails or returns
        /// no contest.
        /// </summary>
        const float retryGetContestDelay = 30f;
        const float _timeUpdateInterval = 1f;
        #endregion

        /// <summary>
        /// Shared by GetLeagueActionAnimationCallback and PrepareActionAnimation; both look up the
        /// id before adding, so each of them adds at most one entry per id.
        /// </summary>
        public List<LeagueActionAnimation> loadedLeagueActions = new List<LeagueActionAnimation>();

        #region Signals
        public event Action<int, SpriteRef> onActionLeagueRoleReceived;
        public event Action<int> onActionLeaguePointReceivedOveral;
        public event Action<int> onActionLeaguePointReceivedEarned;
        public event Action<ulong> onActionLeagueContestPointsReceived;
        /// <summary>
        /// Arguments are sender id, receiver id, action id and message, taken from the backend
        /// ActionReceived message.
        /// </summary>
        public event Action<ulong, ulong, int, string> onActionReceived;
        /// <summary>
        /// Arguments are sender id, receiver id and action id; MakeAction raises this before the
        /// server request is sent.
        /// </summary>
        public event Action<ulong, ulong, int> onActionReceivedInstant;
        /// <summary>
        /// Arguments are action id, the action's icon, the sender profile and the message, raised
        /// only for actions whose receiver is this player.
        /// </summary>
        public event Action<int, SpriteRef, Profile, string> onActionReceivedToMe;
        public event Action<string> onActionLeaguePrepareCompleatedReceived;
        public event Action<string> onActionLeagueMainCompleatedReceived;
        public event Action<TimeSpan> onTimerChaged;
        #endregion

        /// <summary>
        /// Returns the waiter for an action's animation. If the id has no entry yet, a bare entry
        /// without a bundle is added, so a later PrepareActionAnimation for that id fills that same
        /// entry and calls Continue on its callback.
        /// </summary>
        public WaitCallback GetLeagueActionAnimationCallback(int actionId) {
            var storedAction = loadedLeagueActions.Find(x => x.id == actionId);
            if (storedAction != null) {
                return storedAction.callback;
            } else {
                var newAction = new LeagueActionAnimation();
                newAction.id = actionId;
                loadedLeagueActions.Add(newAction);
                return newAction.callback;
            }
        }

        /// <summary>
        /// Must run before Initialize and before any request or handler, because all of them read
        /// these fields without null checks.
        /// </summary>
        public void SetupDependencies(BackendConnection backendConnection, PlayerStats playerStats, GameConfig gameConfig, InGameNotificationController inGameNotificationController) {
            _inGameNotificationController = inGameNotificationController;
            _gameConfig = gameConfig;
            _backendConnection = backendConnection;
            _playerStats = playerStats;
        }

        #region Initialize
        /// <summary>
        /// Each listener is removed before it is added, so calling Initialize again does not
        /// register a handler twice. The timer is then started from the stored profile timeout, and
        /// animations for every configured action are preloaded.
        /// </summary>
        public void Initialize() {
            _backendConnection.RemoveListener<ActionLeagueRoleReceived>(OnActionLeagueRoleReceived);
            _backendConnection.RemoveListener<ActionLeaguePointReceived>(OnActionLeaguePointReceived);
            _backendConnection.RemoveListener<ActionLeagueContestPointsReceived>(OnActionLeagueContestPointsReceived);
            _backendConnection.RemoveListener<ActionCompleatedReceived>(OnActionCompleatedReceived);
            _backendConnection.RemoveListener<ActionReceived>(OnActionReceived);

            _backendConnection.AddListener<ActionLeagueRoleReceived>(OnActionLeagueRoleReceived);
            _backendConnection.AddListener<ActionLeaguePointReceived>(OnActionLeaguePointReceived);
            _backendConnection.AddListener<ActionLeagueContestPointsReceived>(OnActionLeagueContestPointsReceived);
            _backendConnection.AddListener<ActionCompleatedReceived>(OnActionCompleatedReceived);
            _backendConnection.AddListener<ActionReceived>(OnActionReceived);
            SetupTimer();

            // Preloading is skipped when the config, its contest section or its action list is
            // missing.
            if (_gameConfig != null && _gameConfig.contestAction != null && _gameConfig.contestAction.actions != null) {
                StartCoroutine(PrepareActionAnimation(_gameConfig.contestAction.actions.Select(x => x.id).ToList()));
            }

        }
        #endregion

        #region Action League Role
        public SpriteRef GetActionIcon(ActionLeagueData actionState) {
            // Takes the id of the counter with the highest count. OrderByDescending is stable, so
            // among tied counts the one earliest in the list wins.
            int id = actionState.overalActionCounters.OrderByDescending(element => element.count).FirstOrDefault().id;
            return GetActionIcon(id);
        }
        public SpriteRef GetActionIcon(int id) {
            // Action ids are 1-based. With five icons, id 5 maps to index 4, while id 0, a
            // negative id or id 6 falls back to index 0.
            if (id >= 1 && id < _allActions.Count() + 1) {
                return _allActions[id - 1];
            }
            return _allActions[0];
        }
        public SpriteRef GetMyActionIcon() {
            // Same highest-count choice as the overload above, applied to the local player's own
            // overall counters.
            int id = _playerStats.profile.actionState.overalActionCounters.OrderByDescending(element => element.count).FirstOrDefault().id;
            return GetActionIcon(id);
        }
        public SpriteRef GetPointsIcon() {
            return GetPointsIcon(_playerStats.profile.actionState);
        }
        /// <summary>
        /// Uses an offset of one: role 2 maps to index 1. A null state or a player without a role
        /// gets index 0.
        /// </summary>
        public SpriteRef GetPointsIcon(ActionLeagueData actionState) {
            if (actionState == null || !actionState.isIHaveRole) {
                return _rolePointIcons[0];
            }
            return _rolePointIcons[actionState.roleIdInActionLeague - 1];
        }
        /// <summary>
        /// Uses the role id as the index without an offset, so the role id must lie inside
        /// _roleIcons; a null state or no role gives index 0.
        /// </summary>
        public SpriteRef GetRoleIcon(ActionLeagueData actionState) {
            if (actionState == null || !actionState.isIHaveRole) {
                return _roleIcons[0];
            }
            return _roleIcons[actionState.roleIdInActionLeague];
        }
        /// <summary>
        /// Role ids outside 0 to length minus one fall back to index 0.
        /// </summary>
        public SpriteRef GetRoleIcon(int id) {
            if (id >= 0 && id < _roleIcons.Count()) {
                return _roleIcons[id];
            }
            return _roleIcons[0];
        }
        /// <summary>
        /// Maps the action to its role through the GameConfig singleton instance, not through the
        /// injected _gameConfig.
        /// </summary>
        public SpriteRef GetRoleIconByActionId(int id) {
            return GetRoleIcon(SingletonMonoBehaviour<GameConfig>.instance.contestAction.GetRoleIdByActionId(id));
        }
        public TimeSpan GetTimeLeft() {
            return _timeLeft;
        }
        #endregion

        #region Requests
        /// <summary>
        /// Sends a one-off notice to the backend. The response is not read here; any failure is
        /// handled only through SafeContinue on the child state.
        /// </summary>
        public IEnumerator ReportMainStageDialogShown(ProgressState state) {
            if (_verboseLogging) {
                Debug.Log("[ActionLeagueController] ReportMainStageDialogShown");
            }
            var parameters = new MainStageDialogShownRequest();
            var requestState = state.SeparateSubProgressWithResult<JObject>(0.9f);
            yield return requestState.SafeContinue(_backendConnection.SendServerRequestAsync<MainStageDialogShownRequest, JObject>(requestState, parameters));
        }

        /// <summary>
        /// Claims the prize for the given league id and completes the child state once the request
        /// has finished.
        /// </summary>
        public IEnumerator AcceptPrizeForActionContest(ProgressState state, string leagueId) {
            if (_verboseLogging) {
                Debug.Log("[ActionLeagueController] AcceptPrizeForActionContest");
            }
            var parameters = new ContestAcceptPrizeRequest {
                id = leagueId
            };
            var requestState = state.SeparateSubProgressWithResult<JObject>(0.9f);
            yield return requestState.SafeContinue(_backendConnection.SendServerRequestAsync<ContestAcceptPrizeRequest, JObject>(requestState, parameters));
            requestState.Complete();
        }

        /// <summary>
        /// Keeps requesting the contest until a response succeeds and carries a non-null contest,
        /// then stores it and applies it with SetupSettings. Each failed or empty attempt completes
        /// its own child state and waits 30 seconds, so this coroutine does not end while the
        /// server reports no contest.
        /// </summary>
        public IEnumerator GetActionContestState(ProgressState state) {
            if (_verboseLogging) {
                Debug.Log("[ActionLeagueController] GetActionContestState");
            }
            while (true) {
                var requestState = state.SeparateSubProgressWithResult<JObject>(0.9f);
                yield return requestState.SafeContinue(_backendConnection.SendServerRequestAsync<ActionContestGetRequest, JObject>(requestState, new ActionContestGetRequest()));
                if (requestState.isSuccess) {
                    var contestStats = requestState.result.ToObject<ContestStats>();
                    if (contestStats.contest != null) {
                        _contestStats = contestStats;
                        SetupSettings(_contestStats);
                        requestState.Complete();
                        break;
                    }
                }
                requestState.Complete();
                yield return new WaitForSeconds(retryGetContestDelay);
            }
        }

        /// <summary>
        /// Same polling loop as the overload above, but it also places a read-only wrapper of the
        /// accepted stats in state.result before it stops.
        /// </summary>
        public IEnumerator GetActionContestState(ProgressWithResultState<ContestStatsReadOnly> state) {
            if (_verboseLogging) {
                Debug.Log("[ActionLeagueController] GetActionContestState");
            }
            while (true) {
                var requestState = state.SeparateSubProgressWithResult<JObject>(0.9f);
                yield return requestState.SafeContinue(_backendConnection.SendServerRequestAsync<ActionContestGetRequest, JObject>(requestState, new ActionContestGetRequest()));
                if (requestState.isSuccess) {
                    var contestStats = requestState.result.ToObject<ContestStats>();
                    if (contestStats.contest != null) {
                        _contestStats = contestStats;
                        SetupSettings(_contestStats);
                        state.result = new ContestStatsReadOnly(_contestStats);
                        requestState.Complete();
                        break;
                    }
                }
                requestState.Complete();
                yield return new WaitForSeconds(retryGetContestDelay);
            }
        }
        #endregion

        #region Additional requests
        /// <summary>
        /// Validates the action, checks funds and rejects self-targeting, with each of these
        /// finishing the state early. It then raises the instant event, may show a hint about
        /// getting a role, starts the animation preload, deducts coins locally and sends the
        /// request. The deduction is undone if the request fails.
        /// </summary>
        public IEnumerator MakeAction(ProgressState state, int actionId, ulong receiverId, uint actionsCount = 1) {
            if (_verboseLogging) {
                Debug.Log("[ActionLeagueController] MakeAction, actionId: " + actionId);
            }

            // A missing action list or an unknown action id ends the coroutine without sending
            // anything or charging coins.
            if (_gameConfig.contestAction.actions == null) {
                state.Complete();
                yield break;
            }

            var action = _gameConfig.contestAction.actions.Find(x => x.id == actionId);

            if (action == null) {
                state.Complete();
                yield break;
            }

            // Total cost for the batch. For example, cost 50 and count 3 give 150; with 100 coins
            // the dialog reports 50 missing.
            var requiredCoinsAmount = action.cost * actionsCount;

            if (ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.money < requiredCoinsAmount) {
                var showAmount = requiredCoinsAmount - ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.money;
                KissUI.instance.ShowNotEnoughMoneyDialog(NotEnoughMoneyReason.BuyGift, showAmount);
                state.Complete();
                yield break;
            }

            // NOTE: Not allow to send the action to self (and get money back).
            if (receiverId == _playerStats.profile.userId) {
                state.Complete();
                yield break;
            }

            // Raised before the server answers, so listeners see the action even when the request
            // later fails.
            onActionReceivedInstant.Dispatch(_playerStats.profile.userId, receiverId, actionId);


            // NOTE: Check if user is on already action stage(role refresh)
            if (_playerStats.profile.actionState != null && !_playerStats.profile.actionState.isIHaveRole) {
                // Progress already recorded toward a role for this action; it stays 0 when there
                // are no counters or none for this id.
                int currentActionCountersPoints = 0;
                if (_playerStats.profile.actionState.currentActionCounters != null) {
                    var actionCounter = _playerStats.profile.actionState.currentActionCounters.Find(x => x.id == actionId);
                    if (actionCounter != null) {
                        currentActionCountersPoints = actionCounter.count;
                    }
                }
                // The hint is further limited to the contest's preparation stage.
                if (!_playerStats.profile.actionState.isIHaveRole && contestStats.contest.isPrepare) {
                    var actionConfig = _gameConfig.contestAction.actions.Find(x => x.id == actionId);
                    // The check counts the actions being sent now. With limit 10, 3 already
                    // counted and 2 sent, 10 > 5, so the message says 5 more. Once the sum reaches
                    // the limit, no hint is shown.
                    if (actionConfig != null && actionConfig.limit > (currentActionCountersPoints + actionsCount)) {//could get new role

                        var notificationText = LocalizationData.instance.GetString("unity_actionleague_action_notification", 
                            "Execute the action \"{action}\" {count} more times to get the role {role}.")
                            .Replace("{action}", actionConfig.name)
                            .Replace("{count}", (actionConfig.limit - currentActionCountersPoints - actionsCount).ToString())
                            .Replace("{role}", _gameConfig.contestAction.roles.Find(x => x.id == actionConfig.role).name);

                        // The role id from the action config goes through the range-checked
                        // overload, so an unknown role shows icon 0.
                        var rollIcon = GetRoleIcon(actionConfig.role);

                        _inGameNotificationController.notificationCreator.CreateNotification(NotificationBuilder.CreateNotificationSetting().AddRole(false, rollIcon).AddMessage(notificationText).Build());
                    }
                }
            }

            // Play animation
            StartCoroutine(PrepareActionAnimation(new List<int> { actionId }));

            // Coins are taken locally before the request so the balance updates at once;
            // localRequiredCoinsAmount is the amount the revert closure adds back.
            _playerStats.money.local -= requiredCoinsAmount;
            var localRequiredCoinsAmount = requiredCoinsAmount;
            var revertLocalCoins = new RevertAction(() => _playerStats.money.local += localRequiredCoinsAmount);

            var parameters = new MakeActionRequest {
                actionId = actionId,
                receiverId = receiverId
            };
            var requestState = state.SubProgressWithResult<MakeActionResponse>(1f);
            // The request reports into requestState, while the outer state is the one whose
            // SafeContinue is awaited.
            yield return state.SafeContinue(_backendConnection.SendServerRequestAsync<MakeActionRequest, MakeActionResponse>(requestState, parameters));

            // On failure only the local coin deduction is undone; the instant event and any hint
            // notification have already gone out.
            if (!requestState.CheckOnSuccess()) {
                Debug.LogError("Failed to send make action request");

                revertLocalCoins.ApplyRevert();
            }
            
            state.Complete();
        }
        #endregion

        #region Server messages
        /// <summary>
        /// Messages for other users are ignored. A message for this player stores the new role,
        /// marks the preparation stage and clears the current counters, then waits for a fresh
        /// contest state before raising the event and notifications. A message with user id 0 uses
        /// the role already in the profile without changing it.
        /// </summary>
        void OnActionLeagueRoleReceived(ActionLeagueRoleReceived receivedData) {
            if (_verboseLogging) {
                Debug.Log("[ActionLeagueController] LeagueRoleReceived, role: " + receivedData.role);
            }

            if (receivedData.userId != _playerStats.profile.userId && receivedData.userId != 0) {
                return;
            }

            if (receivedData.userId == _playerStats.profile.userId) {
                _playerStats.profile.actionState.roleIdInActionLeague = receivedData.role;
                _playerStats.profile.actionState.isPrepareOfActionLeague = true;
                _playerStats.profile.actionState.currentActionCounters = null;

                // Runs the polling GetActionContestState, so the completion handler may fire only
                // after one or more 30-second retries.
                var contestStateTask = new FunctionalTask(GetActionContestState);
                contestStateTask.onCompleted += () => {
                    var icon = GetRoleIcon(_playerStats.profile.actionState);
                    int role = _playerStats.profile.actionState.roleIdInActionLeague;
                    onActionLeagueRoleReceived.Dispatch(role, icon);

                    // These checks run after the contest state refresh, so they see the new role
                    // and contest data.
                    KissNotifications.CheckActionLeagueAlmostReceivedRoleNotification();
                    KissNotifications.CheckActionLeagueMainFinishedNotification();
                    KissNotifications.CheckActionLeaguePrizesNotification();

                    var roleName = SingletonMonoBehaviour<GameConfig>.instance.contestAction.GetRoleById(role).name;
                    var notificationText = LocalizationData.instance.GetString("unity_role_received", "You have a new role: <b>{role}</b>").Replace("{role}", roleName);
                    _inGameNotificationController.notificationCreator.CreateNotification(NotificationBuilder.CreateNotificationSetting().AddRole(true, icon).AddMessage(notificationText).Build());
                    
                    // Drops the closure's reference to the task once its completion work is done.
                    contestStateTask = null;
                };
                contestStateTask.Start();
            }
            else {
                var icon = GetRoleIcon(_playerStats.profile.actionState);
                int role = _playerStats.profile.actionState.roleIdInActionLeague;
                onActionLeagueRoleReceived.Dispatch(role, icon);

                var roleName = SingletonMonoBehaviour<GameConfig>.instance.contestAction.GetRoleById(role).name;
                var notificationText = LocalizationData.instance.GetString("unity_role_received", "You have a new role: <b>{role}</b>").Replace("{role}", roleName);
                _inGameNotificationController.notificationCreator.CreateNotification(NotificationBuilder.CreateNotificationSetting().AddRole(true, icon).AddMessage(notificationText).Build());
            }
        }

        /// <summary>
        /// Stores the server's absolute counts, not increments. The overall counter for the action
        /// is always updated; the current counter toward a role is updated only while the player
        /// has no role.
        /// </summary>
        void OnActionLeaguePointReceived(ActionLeaguePointReceived receivedData) {
            if (_verboseLogging) {
                Debug.Log("[ActionLeagueController] LeaguePointReceived, earnedPointsCount: " + receivedData.earnedPointsCount + ", count: " + receivedData.overalPointsCount);
            }
            // Counter lists may be null in the profile and are created on first use.
            if (_playerStats.profile.actionState.overalActionCounters == null) {
                _playerStats.profile.actionState.overalActionCounters = new List<RoleAchievingCounters>();
            }
            // actionIds is used here as a single action id to match a counter.
            var actionOveralCounter = _playerStats.profile.actionState.overalActionCounters.Find(x => x.id == receivedData.actionIds);
            if (actionOveralCounter == null) {
                _playerStats.profile.actionState.overalActionCounters.Add(new RoleAchievingCounters {
                    id = receivedData.actionIds,
                    count = receivedData.overalPointsCount
                });
            } else {
                actionOveralCounter.count = receivedData.overalPointsCount;
            }

            onActionLeaguePointReceivedOveral.Dispatch(receivedData.overalPointsCount);

            // Once a role is held, earned points no longer touch the current counters and the
            // earned event is not raised.
            if (!_playerStats.profile.actionState.isIHaveRole) {
                if (_playerStats.profile.actionState.currentActionCounters == null) {
                    _playerStats.profile.actionState.currentActionCounters = new List<RoleAchievingCounters>();
                }
                var actionCounter = _playerStats.profile.actionState.currentActionCounters.Find(x => x.id == receivedData.actionIds);
                if (actionCounter == null) {
                    _playerStats.profile.actionState.currentActionCounters.Add(new RoleAchievingCounters {
                        id = receivedData.actionIds,
                        count = receivedData.earnedPointsCount
                    });
                } else {
                    actionCounter.count = receivedData.earnedPointsCount;
                }

                onActionLeaguePointReceivedEarned.Dispatch(receivedData.earnedPointsCount);

                KissNotifications.CheckActionLeagueAlmostReceivedRoleNotification();
            }
        }

        /// <summary>
        /// Only points addressed to this player are stored and announced; the value replaces the
        /// stored points.
        /// </summary>
        void OnActionLeagueContestPointsReceived(ActionLeagueContestPointsReceived receivedData) {
            if (_verboseLogging) {
                Debug.Log("[ActionLeagueController] ContestPointsReceived, contestPoints: " + receivedData.contestPoints);
            }
            if (_playerStats.profile.userId == receivedData.userId) {
                _playerStats.profile.actionState.pointsOfActionLeague = receivedData.contestPoints;
                onActionLeagueContestPointsReceived.Dispatch(receivedData.contestPoints);
            }
        }
        #endregion

        #region Actions
        /// <summary>
        /// Copies the contest's finish time into the profile and restarts the timer from it. A null
        /// contest id means no running contest: role, points and stage are cleared, and the
        /// counters are cleared only when an event name was stored. Otherwise the player's points
        /// come from their entry in the user list, or 0 when absent.
        /// </summary>
        private void SetupSettings(ContestStats contestStats) {
            if (_playerStats.profile == null || _playerStats.profile.actionState == null || contestStats == null || contestStats.contest == null) {
                return;
            }
            _playerStats.profile.actionState.timeoutOfActionLeague = contestStats.contest.finishTime;
            finishTime = DateUtils.ConvertToDateTime(_playerStats.profile.actionState.timeoutOfActionLeague);
            SetupTimer();

            if (contestStats.contest.id == null) {
                if (_playerStats.profile.actionState.actionEventName != null) {
                    _playerStats.profile.actionState.currentActionCounters = null;
                    _playerStats.profile.actionState.actionEventName = null;
                }
                _playerStats.profile.actionState.roleIdInActionLeague = 0;
                _playerStats.profile.actionState.pointsOfActionLeague = 0;
                _playerStats.profile.actionState.isPrepareOfActionLeague = false;
            } else {
                var user = contestStats.users.Find(x => x.user.userId == _playerStats.profile.userId);
                _playerStats.profile.actionState.pointsOfActionLeague = user != null ? user.user.contestPoints.value : 0;
                _playerStats.profile.actionState.actionEventName = contestStats.contest.id;
                _playerStats.profile.actionState.isPrepareOfActionLeague = contestStats.contest.isPrepare;
            }
        }

        /// <summary>
        /// Called from Initialize and SetupSettings. Assigning finishTime refreshes _timeLeft; a
        /// countdown starts only when the finish is still in the future and none is running. A
        /// countdown already running picks up the new finishTime on its next tick.
        /// </summary>
        private void SetupTimer() {
            if (_playerStats.profile.actionState == null) {
                return;
            }
            if (_verboseLogging) {
                Debug.Log("[ActionLeagueController] SetupTimer");
            }
            finishTime = DateUtils.ConvertToDateTime(_playerStats.profile.actionState.timeoutOfActionLeague);
            _isActive = DateTime.Compare(DateTime.Now, finishTime) < 0;
            if (_isActive && _timerTask == null) {
                _timerTask = new FunctionalTask(CompleteTimer);
                _timerTask.Start();
            }
        }

        private IEnumerator CompleteTimer(ProgressState state) {
            // Stops once less than one whole second remains. Each pass waits one second and then
            // recomputes the time from finishTime, so a moved deadline takes effect on the next
            // tick.
            while (_timeLeft.TotalSeconds >= 1) {
                yield return new WaitForSeconds(_timeUpdateInterval);
                _timeLeft = finishTime - DateTime.Now;
                onTimerChaged.Dispatch(_timeLeft);
            }
            // Cleared before Reset so a later SetupTimer can start a fresh countdown.
            _timerTask = null;
            Reset();
            if (_verboseLogging) {
                Debug.Log("[ActionLeagueController] completed by timer");
            }
            onTimerChaged.Dispatch(TimeSpan.Zero);
        }
        /// <summary>
        /// Loads ids one after another. An entry that already has a bundle is only awaited, and an
        /// empty URL template stops the whole loop, so the remaining ids are skipped.
        /// </summary>
        private IEnumerator PrepareActionAnimation(List<int> ids) {
            foreach (var id in ids) {
                var anim = loadedLeagueActions.Find(x => x.id == id);
                if (anim != null && anim.bundle != null) {
                    yield return anim.bundle;
                    continue;
                }
                if (string.IsNullOrEmpty(SingletonMonoBehaviour<GameConfig>.instance.contestAction.actionsAnimationsTemplate)) {
                    yield break;
                }
                // The template placeholders are filled with the texture format (PVRTC on iPhone,
                // ETC elsewhere), the action id and the current resolution name.
                var bundleUrl = SingletonMonoBehaviour<GameConfig>.instance.contestAction.actionsAnimationsTemplate
                    .Replace("{format}", Application.platform == RuntimePlatform.IPhonePlayer ? "PVRTC" : "ETC")
                    .Replace("{id}", id.ToString())
                    .Replace("{resolution}", Kiss.Utils.Resolution.currentName);
                if (anim == null) {
                    anim = new LeagueActionAnimation();
                    loadedLeagueActions.Add(anim);
                    anim.id = id;
                }
                anim.bundle = RemoteAssetBundle.GetAssetBundle(bundleUrl, this.gameObject);
                yield return anim.bundle;
                // On failure the failed bundle stays on the entry, so a later call for this id
                // takes the cached branch above instead of loading again, and the callback is not
                // continued.
                if (!String.IsNullOrEmpty(anim.bundle.error) || anim.bundle.bundle == null) {
                    Debug.LogError("Can't load action animation: failed to load from:" + bundleUrl + ", " + anim.bundle.error);
                    continue;
                }
                // Each bundle is expected to contain an asset named Animation.prefab.
                var asyncOp = anim.bundle.bundle.LoadAssetAsync("Animation.prefab");
                yield return asyncOp;
                anim.prefab = asyncOp.asset as GameObject;
                anim.callback.Continue();
            }
        }
        /// <summary>
        /// Clears role, points, timeout and event name after the countdown ends; the action
        /// counters and preparation flag are left as they are.
        /// </summary>
        private void Reset() {
            _playerStats.profile.actionState.roleIdInActionLeague = 0;
            _playerStats.profile.actionState.pointsOfActionLeague = 0;
            _playerStats.profile.actionState.timeoutOfActionLeague = 0;
            _playerStats.profile.actionState.timeoutOfActionLeague = 0;
            _playerStats.profile.actionState.actionEventName = string.Empty;
        }
        #endregion

        /// <summary>
        /// For an action sent to this player, raises the to-me event and shows a notification built
        /// from the sender profile. The general event is raised for every received action.
        /// </summary>
        private void OnActionReceived(ActionReceived data) {
            if (_verboseLogging) {
                Debug.Log("[ActionLeagueController] OnActionReceived");
            }
            if (data.receiverId == _playerStats.profile.userId) {
                onActionReceivedToMe.Dispatch(data.actionId, GetActionIcon(data.actionId), data.sender, data.message);

                var actionIcon = GetActionIcon(data.actionId);
                _inGameNotificationController.notificationCreator.CreateNotification(NotificationBuilder.CreateNotificationSetting().AddSenderProfile(data.sender).Build());
            }

            onActionReceived.Dispatch(data.sender.userId, data.receiverId, data.actionId, data.message);
        }

        /// <summary>
        /// Contest ids that parse as integers are skipped here. For other ids, the contest state is
        /// fetched again before raising the preparation or main stage completion event.
        /// </summary>
        private void OnActionCompleatedReceived(ActionCompleatedReceived data) {
            if (_verboseLogging) {
                Debug.Log("[ActionLeagueController] OnActionCompleatedReceived");
            }
            int outInt;
            if (int.TryParse(data.contestId, out outInt)) {
                // NOTE: do nothing, handle this messages in EventController
            } else {
                var contestStateTask = new FunctionalTask(GetActionContestState);
                // Preparation end shows the main-stage dialog; main end checks contest rewards
                // instead.
                if (data.isPrepare) {
                    contestStateTask.onCompleted += () => {
                        ShowSuccessPopup();
                        onActionLeaguePrepareCompleatedReceived.Dispatch(data.contestId);

                        contestStateTask = null;
                    };
                }
                else {
                    contestStateTask.onCompleted += () => {
                        onActionLeagueMainCompleatedReceived.Dispatch(data.contestId);
                        KissUI.instance.CheckContestRewards();
                        contestStateTask = null;
                    };
                }
                contestStateTask.Start();
            }
        }

        /// <summary>
        /// Shows the main-stage dialog unless the contest is already marked as notified. The
        /// variant without a timer is used only when the player's contest points reach the first
        /// configured action's limit and the player holds a role; every other case passes the
        /// remaining time.
        /// </summary>
        public void ShowSuccessPopup() {
            if (_contestStats != null && !_contestStats.contest.isActionPrepareTourFinishedNotified){
                var userInContest = _contestStats.users.Find(x => x.user.userId == _playerStats.profile.userId);
                if (userInContest != null && _gameConfig.contestAction.actions != null && _gameConfig.contestAction.actions.Count > 0) {
                    // For example, with limit 10, 12 points and a role, the dialog opens without a
                    // time; with 8 points it shows the time left.
                    if ((ulong)userInContest.user.contestPoints >= (ulong)_gameConfig.contestAction.actions[0].limit && _playerStats.profile.actionState.isIHaveRole) {
                        KissUI.instance.ShowActionLeagueMainStageStartedDialog();
                    } else {
                        KissUI.instance.ShowActionLeagueMainStageStartedDialog(GetTimeLeft());
                    }
                }else{
                    KissUI.instance.ShowActionLeagueMainStageStartedDialog(GetTimeLeft());
                }
            }
        }
    }
}

/*
 * Keeps the player's daily tasks in step with the daily task config held in GameConfig. It builds
 * DailyTask objects for the enabled entries and derives a status by comparing collected medals
 * with the total. It also handles the super prize request and refreshes the daily module when the
 * day ends. SetupDependencies must run before Initialize, which subscribes to DailyTaskSwitch,
 * builds the task list, computes the status and starts the end-of-day timer. When that timer
 * fires, it raises onFinishDay, requests the "daily_quests" module and, on success, calls Clear
 * and then Initialize again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Kiss.Basic;
using Kiss.Config;
using Kiss.Network;
using Kiss.Network.Events;
using Kiss.Player;
using Kiss.Stats;
using Kiss.UI;
using Kiss.UI.Room;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss
{
    public class DailyTaskController
    {
        /// <summary>
        /// Raised after a DailyTaskSwitch event has rebuilt the enabled list and recomputed the
        /// status.
        /// </summary>
        public Action onActiveTasksUpdate;
        /// <summary>
        /// Raised at the end of every UpdateStatus call, after _status has been assigned.
        /// </summary>
        public Action onStatusUpdate;
        /// <summary>
        /// Raised once the timer reaches the config's finish time, before the module refresh
        /// request is sent.
        /// </summary>
        public Action onFinishDay;

        private DailyTaskStatus _status;

        private List<DailyTask> _dailyTasksEnabled;
        /// <summary>
        /// Starts from the config value in Initialize and becomes true only after a successful
        /// super prize request; UpdateStatus uses it to choose between done and closed.
        /// </summary>
        private bool _rewardCollected = false;

        private BackendConnection _backendConnection;
        private PlayerStats _playerstats;

        /// <summary>
        /// Kept so SetUpdateCoroutine can stop a running timer before starting a new one, leaving
        /// at most one pending refresh.
        /// </summary>
        private Coroutine _updateFullTasksTimer;
        /// <summary>
        /// Set from availableDailyTasks in Initialize, but replaced by the number of enabled tasks
        /// after a DailyTaskSwitch.
        /// </summary>
        private int _dailyTasksCount;
        /// <summary>
        /// Only the most recent callback is kept, so a second call made before the first request
        /// finishes replaces it.
        /// </summary>
        private Action _onCollectSuperPrize;


        public DailyTaskStatus status
        {
            get { return _status; }
        }

        public List<DailyTask> dailyTasksEnabled
        {
            get { return _dailyTasksEnabled; }
        }

        public int dailyTasksCount
        {
            get { return _dailyTasksCount; }
        }

        public void SetupDependencies(BackendConnection backendConnection, PlayerStats playerStats)
        {
            _backendConnection = backendConnection;
            _playerstats = playerStats;
        }

        /// <summary>
        /// Returns without touching the list, listener or timer when daily tasks are disabled or
        /// the config is absent. The listener is added here, so UpdateFullConfig calls Clear first
        /// to avoid a second subscription.
        /// </summary>
        public void Initialize()
        {
            if (!SingletonMonoBehaviour<GameConfig>.instance.dailyTaskEnabled ||
                SingletonMonoBehaviour<GameConfig>.instance.dailyTaskConfig == null)
            {
                return;
            }

            _rewardCollected = SingletonMonoBehaviour<GameConfig>.instance.dailyTaskConfig.rewardCollected;

            _backendConnection.AddListener<DailyTaskSwitch>(OnDailyTaskSwitch);

            _dailyTasksCount = SingletonMonoBehaviour<GameConfig>.instance.dailyTaskConfig.availableDailyTasks;

            SetupActiveDailyTask();
            UpdateStatus();
            SetUpdateCoroutine();
        }

        /// <summary>
        /// Reads the list built by SetupActiveDailyTask, so it only considers enabled tasks.
        /// </summary>
        public bool isHaveUndoneQuests
        {
            get { return _dailyTasksEnabled.Any(x => x.dailyTaskData.rewardCollected == false); }
        }

        /// <summary>
        /// Counts over every task in the config, disabled ones included, which matches the scope of
        /// totalMedals.
        /// </summary>
        public int medals
        {
            get
            {
                return SingletonMonoBehaviour<GameConfig>.instance.dailyTaskConfig.tasks
                    .Count(x => x.rewardCollected);
            }
        }

        public int totalMedals
        {
            get { return SingletonMonoBehaviour<GameConfig>.instance.dailyTaskConfig.tasks.Count; }
        }

        /// <summary>
        /// From the lobby, it opens the room screen and passes the target through
        /// OpenShopParameter. On any other screen, it opens the shop directly and enables closing
        /// back.
        /// </summary>
        public void OpenGiftCollectionShop(string uiTarget)
        {
            if (SingletonMonoBehaviour<UIManager>.instance.currentScreen.GetType() == typeof(LobbyScreen))
            {
                SingletonMonoBehaviour<UIManager>.instance.ShowScreen<RoomScreen>(new OpenShopParameter
                {
                    targetUi = uiTarget
                });
            }
            else
            {
                SingletonMonoBehaviour<KissUI>.instance.ShowGiftAndCollectionsShopMultiple();
                SingletonMonoBehaviour<KissUI>.instance.giftsAndCollectionsShop.enableCloseBack = true;
            }
        }

        public void CollectDailyTaskSuperReward(Action onComplete)
        {
            _onCollectSuperPrize = onComplete;
            FunctionalTask task = new FunctionalTask(CollectDailySuperPrize);
            task.Start();
        }

        public DateTime GetFinishTime()
        {
            return DateUtils.ConvertToDateTime(SingletonMonoBehaviour<GameConfig>.instance.dailyTaskConfig.finishTime);
        }

        public void DailyTaskCountUpdate(int count)
        {
            _dailyTasksCount = count;
        }

        public Profile GetProfile()
        {
            return _playerstats.profile;
        }

        /// <summary>
        /// On failure it only logs, so the callback is not run and the reward stays uncollected. On
        /// success it runs the callback, marks the reward collected, adds the config's superPrize
        /// to the player's stats and recomputes the status.
        /// </summary>
        private IEnumerator CollectDailySuperPrize(ProgressState state)
        {
            var requestState = state.SubProgressWithResult<DailyTaskSuperPrizeRequest>();

            DailyTaskSuperPrizeRequest parameters = new DailyTaskSuperPrizeRequest();
            yield return state.SafeContinue(
                _backendConnection
                    .SendServerRequestAsync<DailyTaskSuperPrizeRequest, DailyTaskSuperPrizeRequest>(requestState,
                        parameters));
            if (requestState.isFailed)
            {
                Debug.Log("DailyReward receiving prize error!");
                yield break;
            }

            if (_onCollectSuperPrize != null)
            {
                _onCollectSuperPrize();
            }

            _rewardCollected = true;
            _playerstats.AddPrizesBasic(SingletonMonoBehaviour<GameConfig>.instance.dailyTaskConfig.superPrize);

            UpdateStatus();
        }

        /// <summary>
        /// Stops the previous timer first so that a re-initialization does not leave two refreshes
        /// pending.
        /// </summary>
        private void SetUpdateCoroutine()
        {
            if (_updateFullTasksTimer != null)
            {
                CoroutinesHost.StopCoroutine(_updateFullTasksTimer);
            }

            _updateFullTasksTimer = CoroutinesHost.StartCoroutine(UpdateFullConfigTimer());
        }

        private void OpenDailyTaskDialog()
        {
            SingletonMonoBehaviour<KissUI>.instance.ShowTaskListDialog(null, "fromAutoShow");
        }

        private IEnumerator UpdateFullConfigTimer()
        {
            yield return new WaitForSeconds(GetUpdateTime());
            if (onFinishDay != null)
            {
                onFinishDay();
            }

            FunctionalTask task = new FunctionalTask(UpdateFullConfig);
            task.Start();
        }

        /// <summary>
        /// Counts the seconds from local time to the finish time, truncated by the int cast; for
        /// example, 90.7 seconds left gives 90. Returns 0 without a config.
        /// </summary>
        int GetUpdateTime()
        {
            int totalSeconds = 0;
            if (SingletonMonoBehaviour<GameConfig>.instance.dailyTaskConfig != null)
            {
                DateTime finishDateTime = DateUtils.ConvertToDateTime(
                    SingletonMonoBehaviour<GameConfig>.instance.dailyTaskConfig.finishTime);
                totalSeconds = (int) (finishDateTime - DateTime.Now).TotalSeconds;
            }

            return totalSeconds;
        }


        /// <summary>
        /// Rebuilds the list from scratch on each call and skips disabled entries. Each task gets
        /// OpenDailyTaskDialog as its callback.
        /// </summary>
        private void SetupActiveDailyTask()
        {
            DailyTaskConfig dailyTaskConfig = SingletonMonoBehaviour<GameConfig>.instance.dailyTaskConfig;
            _dailyTasksEnabled = new List<DailyTask>();
            foreach (DailyTaskData taskData in dailyTaskConfig.tasks)
            {
                if (!taskData.enabled)
                {
                    continue;
                }

                _dailyTasksEnabled.Add(new DailyTask(taskData, _backendConnection, _playerstats,
                    OpenDailyTaskDialog));
            }
        }

        /// <summary>
        /// Applies the short config to GameConfig before rebuilding, because SetupActiveDailyTask
        /// reads the tasks from there.
        /// </summary>
        private void UpdateDailyTaskEnabled(DailyTaskSwitch data)
        {
            if (data == null)
            {
                return;
            }

            SingletonMonoBehaviour<GameConfig>.instance.UpdateDailyTaskConfig(data.configShort);
            SetupActiveDailyTask();
            DailyTaskCountUpdate(_dailyTasksEnabled.Count);

            UpdateStatus();
        }

        /// <summary>
        /// Example with 5 tasks: 4 collected gives inProgress; 5 collected gives done, or closed
        /// once the super reward is taken. With no tasks, both counts are 0, so the status is done
        /// or closed.
        /// </summary>
        private void UpdateStatus()
        {
            if (medals == totalMedals)
            {
                _status = _rewardCollected ? DailyTaskStatus.closed : DailyTaskStatus.done;
            }
            else
            {
                _status = DailyTaskStatus.inProgress;
            }

            if (onStatusUpdate != null)
            {
                onStatusUpdate();
            }
        }


        private void OnDailyTaskSwitch(DailyTaskSwitch data)
        {
            UpdateDailyTaskEnabled(data);
            if (onActiveTasksUpdate != null)
            {
                onActiveTasksUpdate();
            }
        }

        private IEnumerator UpdateFullConfig(ProgressState state)
        {
            var requestState = state.SubProgressWithResult<ModuleUpdateResponse>();
            // Requests only the daily quests module. A failed request leaves the config unchanged.
            yield return requestState.SafeContinue(
                _backendConnection.SendServerRequestAsync<ModuleUpdateRequest, ModuleUpdateResponse>(requestState,
                    new ModuleUpdateRequest {types = "daily_quests"}));
            if (requestState.isSuccess)
            {
                SingletonMonoBehaviour<GameConfig>.instance.UpdateModules(requestState.result.modules);
                Clear();
                Initialize();
            }
        }

        /// <summary>
        /// Only unsubscribes the switch handler; the task list and status stay as they are until
        /// Initialize rebuilds them.
        /// </summary>
        private void Clear()
        {
            _backendConnection.RemoveListener<DailyTaskSwitch>(OnDailyTaskSwitch);
        }
    }
}

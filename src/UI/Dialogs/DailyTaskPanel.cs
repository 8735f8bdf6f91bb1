/*
 * Runs the daily task dialog: a row of task widgets, a medal counter, a countdown and one of three
 * panels picked by the controller's status. Initialize must run first; it subscribes to the
 * controller's task and status events, fills both super prize panels from game config, then builds
 * the widgets and timer. OnDestroy removes those subscriptions. After the first build, a task
 * update swaps only one finished widget to a new task instead of rebuilding the row. The widgets'
 * info and target buttons call back here, either to swap in the info panel or to move to another
 * screen and then close the dialog through the hide callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kiss.Basic;
using Kiss.Config;
using Kiss.Stats;
using Kiss.UI.Albums;
using Kiss.UI.Clans;
using Kiss.UI.Common;
using Kiss.UI.Contest;
using Kiss.UI.Effects;
using Kiss.UI.Leagues;
using Kiss.UI.Room;
using Kiss.UI.Tasks;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Dialogs
{
    public class DailyTaskPanel : MonoBehaviour
    {
        /// <summary>
        /// Slots in display order; on the first build, slot i shows enabled task i.
        /// </summary>
        [SerializeField]
        private List<DailyTaskWidget> _dailyTaskWidgets;
        [SerializeField, Space(10f)]
        private GameObject _contentPanel;
        [SerializeField]
        private GameObject _progressPanel;
        [SerializeField]
        private DailyTaskInfoPanel _infoPanel;
        [SerializeField]
        private GameObject _completePanel;
        [SerializeField]
        private GameObject _rewardPanel;
        /// <summary>
        /// Gets the same super prize as _superPrizePanel; its rewards are the ones animated when
        /// the super reward is collected.
        /// </summary>
        [SerializeField]
        private PrizesPanelWithSlider _superPrizePanelInCompletePanel;
        [SerializeField]
        private PrizesPanelWithSlider _superPrizePanel;
        /// <summary>
        /// Counts down only while the status is rewardCollected; _timer counts down in every other
        /// status.
        /// </summary>
        [SerializeField]
        private Timer _rewardPanelTimer;
        [SerializeField]
        private Timer _timer;
        [SerializeField]
        private Text _progressText;
        /// <summary>
        /// May be null: the tooltip methods then show nothing, but widgets still receive it.
        /// </summary>
        [SerializeField]
        private PopupWithText _hint;

        private DailyTaskController _dailyTaskController;
        /// <summary>
        /// Cached from the controller by UpdateState so that UpdatePanel reads the status
        /// UpdateState just used.
        /// </summary>
        private DailyTaskStatus _status;
        /// <summary>
        /// Optional; invoked at the end of every target navigation, including unknown targets.
        /// </summary>
        private Action _onHideDialog;

        /// <summary>
        /// The handlers are subscribed before InitState, so a status or task change raised from
        /// here on refreshes the panel.
        /// </summary>
        public void Initialize(DailyTaskController dailyTaskController, Action onHideDialog)
        {
            _dailyTaskController = dailyTaskController;
            _onHideDialog = onHideDialog;
            _dailyTaskController.onActiveTasksUpdate += OnActiveTasksUpdate;
            _dailyTaskController.onStatusUpdate += SetupTimer;
            PrizesBasic superPrizePrizes = SingletonMonoBehaviour<GameConfig>.instance.dailyTaskConfig.superPrize;
            _superPrizePanelInCompletePanel.Initialize(superPrizePrizes);
            _superPrizePanel.Initialize(superPrizePrizes);
            InitState();
        }

        /// <summary>
        /// The controller calls OnCompleteTakeSuperReward once the reward is collected.
        /// </summary>
        public void OnTakeSuperRewardPressed()
        {
            _dailyTaskController.CollectDailyTaskSuperReward(OnCompleteTakeSuperReward);
        }

        private void OnCompleteTakeSuperReward()
        {
            // Rewards are queued from the panel inside the complete panel, and UpdateState runs
            // only after Flush finishes, so panels switch only after the prizes have flown.
            _superPrizePanelInCompletePanel.AddToAnimateRewards();
            SingletonMonoBehaviour<FlyingPrizesAnimator>.instance.Flush(null, () =>
            {
                UpdateState();
            });
        }

        public void OnShowMedalTooltip(RectTransform rect)
        {
            // The second argument is the English text used by GetString as the fallback for this
            // key.
            string key = "unity_dailyquests_helper_superprize_medals";
            string text = Utils.LocalizationData.instance.GetString(key, "Complete quests and collect all the medals to get a super prize.");
            Rect screenRect = rect.GetScreenRect();
            if (_hint != null)
            {
                _hint.Show(screenRect, text);
            }
        }

        public void OnShowTimerTooltip(RectTransform rect)
        {
            string key = "unity_dailyquests_helper_superprize_timer";
            string text = Utils.LocalizationData.instance.GetString(key, "Manage to collect all the medals before the end of the timer to get a super prize.");
            Rect screenRect = rect.GetScreenRect();
            if (_hint != null)
            {
                _hint.Show(screenRect, text);
            }
        }

        #region Private methods

        private void InitState()
        {
            SetupTimer();
            UpdateState(true);
        }

        /// <summary>
        /// Also the onStatusUpdate handler, so reaching rewardCollected hides the main timer and
        /// starts the reward panel's timer, both counting to the controller's finish time.
        /// </summary>
        private void SetupTimer()
        {
            if (_dailyTaskController.status == DailyTaskStatus.rewardCollected)
            {
                _timer.Show(false);
                _rewardPanelTimer.endTime = _dailyTaskController.GetFinishTime();
            }
            else
            {
                _timer.Show(true);
                _timer.endTime = _dailyTaskController.GetFinishTime();
            }
        }

        private void OnActiveTasksUpdate()
        {
            UpdateState();
        }

        /// <summary>
        /// firstTime is true only from InitState; later calls take the incremental UpdateTasks
        /// path.
        /// </summary>
        private void UpdateState(bool firstTime = false)
        {
            _status = _dailyTaskController.status;
            // For example 3 medals out of 5 shows "3/5".
            _progressText.text = $"{_dailyTaskController.medals}/{_dailyTaskController.totalMedals}";

            if (firstTime)
            {
                SetupTasks();
            }
            else
            {
                UpdateTasks();
            }
            UpdatePanel();
        }

        private void OnDestroy()
        {
            _dailyTaskController.onActiveTasksUpdate -= OnActiveTasksUpdate;
            _dailyTaskController.onStatusUpdate -= SetupTimer;
        }

        /// <summary>
        /// At most one panel is active; a status other than these three hides all of them.
        /// </summary>
        private void UpdatePanel()
        {
            _progressPanel.SetActive(_status == DailyTaskStatus.inProgress);
            _completePanel.SetActive(_status == DailyTaskStatus.tasksCompleted);
            _rewardPanel.SetActive(_status == DailyTaskStatus.rewardCollected);
        }

        /// <summary>
        /// Pairs widget i with enabled task i and calls Init only when the widget shows a different
        /// task id. For example, 4 widgets and 3 enabled tasks: widgets 0 to 2 get tasks 0 to 2 and
        /// widget 3 is set complete.
        /// </summary>
        private void SetupTasks()
        {
            for (int i = 0; i < _dailyTaskWidgets.Count; i++)
            {
                DailyTaskWidget widget = _dailyTaskWidgets[i];
                if (i >= _dailyTaskController.dailyTasksEnabled.Count)
                {
                    widget.SetComplete();
                    continue;
                }
                DailyTask task = _dailyTaskController.dailyTasksEnabled[i];
                if (widget.dailyTaskId != task.dailyTaskData.taskId)
                {
                    widget.Init(task, OnInfoPressed, OnTargetUiPressed, _hint);
                }
            }
        }

        /// <summary>
        /// Handles at most one change per call: the first widget whose task id is no longer
        /// enabled, and the first enabled task no widget shows. For example, widgets showing A, B,
        /// C with enabled tasks A, C, D: the widget on B switches to D. With no stale widget
        /// nothing changes, even if a new task exists.
        /// </summary>
        private void UpdateTasks()
        {
            DailyTaskWidget widget = null;
            DailyTask task = null;

            foreach (DailyTaskWidget taskWidget in _dailyTaskWidgets)
            {
                if (_dailyTaskController.dailyTasksEnabled.All(x => x.dailyTaskData.taskId != taskWidget.dailyTaskId))
                {
                    widget = taskWidget;
                    break;
                }
            }

            foreach (DailyTask taskEnabled in _dailyTaskController.dailyTasksEnabled)
            {
                if (_dailyTaskWidgets.All(x => x.dailyTaskId != taskEnabled.dailyTaskData.taskId))
                {
                    task = taskEnabled;
                    break;
                }
            }

            // A stale widget with no new task left to take is marked complete.
            if (widget != null)
            {
                if (task != null)
                {
                    widget.ReplaceTaskToNew(task, OnInfoPressed, OnTargetUiPressed);
                }
                else
                {
                    widget.SetComplete();
                }
            }
        }

        /// <summary>
        /// The info panel gets HideHelp to close itself and OnTargetUiPressed so that its own
        /// target button navigates too.
        /// </summary>
        private void OnInfoPressed(DailyTask task)
        {
            _infoPanel.Initialize(task, HideHelp, OnTargetUiPressed);
            ShowHelp();
        }

        /// <summary>
        /// target is dot-separated and its first word picks the destination; a first word matched
        /// by no case opens nothing but still closes the dialog.
        /// </summary>
        private void OnTargetUiPressed(string target)
        {
            string[] words = target.Split('.');
            if (words.Length == 0)
            {
                Debug.LogError("DailyTaskPanel: Can't parse TargetUi");
                return;
            }

            switch (words[0])
            {
                // Each destination is shown only when the current screen is not already that
                // screen; clan goes to the clan screen for clan members and to clan search
                // otherwise.
                case "clan":
                    if (PlayerStats.readOnly.profile.isInClan)
                    {
                        if (!(UIManager.instance.currentScreen is ClanScreen))
                        {
                            UIManager.instance.ShowScreen<ClanScreen>();
                        }
                    }
                    else
                    {
                        if (!(UIManager.instance.currentScreen is ClanSearchScreen))
                        {
                            UIManager.instance.ShowScreen<ClanSearchScreen>();
                        }
                    }
                    break;
                case "room":
                    if (!(UIManager.instance.currentScreen is RoomScreen))
                    {
                        UIManager.instance.ShowScreen<RoomScreen>();
                    }
                    break;
                case "albums":
                    if (!(UIManager.instance.currentScreen is AlbumScreen))
                    {
                        UIManager.instance.ShowScreen<AlbumScreen>();
                    }
                    break;
                case "leagues":
                    if (!(UIManager.instance.currentScreen is LeaguesScreen))
                    {
                        UIManager.instance.ShowScreen<LeaguesScreen>();
                    }
                    break;
                case "events":
                    if (!(UIManager.instance.currentScreen is ContestScreen))
                    {
                        UIManager.instance.ShowScreen<ContestScreen>();
                    }
                    break;
                case "shop":
                    // The last word is always the page; only with more than two words are the
                    // second and third read as shop type and "self". For example
                    // "shop.collection.other.hats" gives page "hats", type "collection", isSelf
                    // false, while "shop.hats" leaves the type empty and opens nothing.
                    string shopPage = words[words.Length - 1];
                    string shopType = string.Empty;
                    bool isSelf = true;
                    if (words.Length > 2)
                    {
                        shopType = words[1];
                        isSelf = words[2] == "self";
                    }

                    // From the lobby, gift targets move to the room screen carrying the page; on
                    // any other screen the gift shop opens over it at that category.
                    if (shopType == "gift")
                    {
                        if (UIManager.instance.currentScreen.GetType() == typeof(LobbyScreen))
                        {
                            UIManager.instance.ShowScreen<RoomScreen>(new OpenShopParameter { targetUi = shopPage });
                        }
                        else
                        {
                            KissUI.instance.ShowGiftAndCollectionsShopMultiple(category: shopPage);
                            KissUI.instance.giftsAndCollectionsShop.enableCloseBack = true;
                        }

                    }
                    else if (shopType == "collection")
                    {
                        // Own collection: in the lobby the shop opens for the controller's profile
                        // with the lobby player icon and switches to the collections tab; in the
                        // room it opens directly; anywhere else it first moves to the room screen.
                        if (isSelf)
                        {
                            if (UIManager.instance.currentScreen.GetType() == typeof(LobbyScreen))
                            {
                                LobbyScreen screen = UIManager.instance.currentScreen as LobbyScreen;
                                PlayerIcon icon = (screen.view as LobbyScreenView).playerIcon;
                                KissUI.instance.ShowGiftAndCollectionsShop(_dailyTaskController.GetProfile(), icon, "fromDailyTask", false);
                                KissUI.instance.giftsAndCollectionsShop.enableCloseBack = true;
                                KissUI.instance.giftsAndCollectionsShop.SetCollectionsTabVisible();
                            }
                            else if (UIManager.instance.currentScreen.GetType() == typeof(RoomScreen))
                            {
                                RoomScreen screen = UIManager.instance.currentScreen as RoomScreen;
                                screen.OpenShopByParameters(new OpenShopParameter
                                {
                                    targetUi = shopPage,
                                    openCollection = true,
                                    isSelf = true
                                });
                            }
                            else
                            {
                                UIManager.instance.ShowScreen<RoomScreen>(new OpenShopParameter
                                {
                                    targetUi = shopPage,
                                    openCollection = true,
                                    isSelf = true
                                });
                            }
                        }
                        else
                        {
                            // Another player's collection is opened only through the room screen,
                            // so there is no lobby branch.
                            if (UIManager.instance.currentScreen.GetType() == typeof(RoomScreen))
                            {
                                RoomScreen screen = UIManager.instance.currentScreen as RoomScreen;
                                screen.OpenShopByParameters(new OpenShopParameter
                                {
                                    targetUi = shopPage,
                                    openCollection = true,
                                    isSelf = false
                                });
                            }
                            else
                            {
                                UIManager.instance.ShowScreen<RoomScreen>(new OpenShopParameter
                                {
                                    targetUi = shopPage,
                                    openCollection = true,
                                    isSelf = false
                                });
                            }
                        }
                    }
                    break;
            }

            // Called after any target, so the dialog closes once navigation has started.
            if (_onHideDialog != null)
            {
                _onHideDialog.Invoke();
            }
        }

        /// <summary>
        /// The info panel and the main content replace each other; HideHelp reverses this.
        /// </summary>
        private void ShowHelp()
        {
            _contentPanel.SetActive(false);
            _infoPanel.gameObject.SetActive(true);
        }

        private void HideHelp()
        {
            _contentPanel.SetActive(true);
            _infoPanel.gameObject.SetActive(false);
        }
        #endregion
    }
}

/*
 * Shows the player's novice tasks as a list of pooled NoviceTaskWidget instances and keeps that
 * list in step with PlayerStats.readOnly.userTasks. Initialize builds one widget per task and
 * subscribes to onTasksUpdated, and OnHide drops that subscription. A task leaves the list when
 * its widget, after its own fly-away animation, raises skip or take-reward. The panel then removes
 * and pools that widget and tells player stats to skip or finish the task. Each task update waits
 * for running prize animations, then adds widgets for tasks that have none. An info view can
 * replace the list and lead on to the gift shop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Kiss.Advertisement;
using Kiss.Player;
using Kiss.Stats;
using Kiss.UI.Effects;
using Kiss.UI.Tasks;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Dialogs
{
    public class NoviceTaskPanel : MonoBehaviour
    {
        [SerializeField] private NoviceTaskWidget _noviceTaskWidgetPrefab;
        [Space(10)] [SerializeField] private Transform _tasksContentPanel;
        [SerializeField] private NoviceTaskInfoPanel _noviceTaskInfoPanel;
        [SerializeField] private Text _noviceTasksCounter;

        /// <summary>
        /// Widgets currently showing a task; their task ids are matched against the stats list to
        /// find tasks that are new.
        /// </summary>
        private readonly List<NoviceTaskWidget> _tasksWidgets = new List<NoviceTaskWidget>();
        /// <summary>
        /// Deactivated widgets kept for reuse; they keep the event handlers attached when they were
        /// first instantiated.
        /// </summary>
        private readonly List<NoviceTaskWidget> _tasksWidgetsPool = new List<NoviceTaskWidget>();
        private PlayerStats _playerStats;
        private Action<TaskReadOnly> _onHelpOpen;
        private Action _onSwitchToDaily;
        private Action _onHideDialog;
        private Coroutine RemoveWidgetCoroutine;
        private Coroutine ReplaceCurrentTasksCoroutine;

        public void Initialize(PlayerStats playerStats, Action onSwitchToDaily, Action onHideDialog)
        {
            _playerStats = playerStats;
            _onSwitchToDaily = onSwitchToDaily;
            _onHideDialog = onHideDialog;

            // Widgets are built from the static stats task list; the passed playerStats is used
            // only for skip, finish and shop actions.
            Setup();
            SubscribeToTasksUpdates();
            HideHelp();
            UpdateNoviceTasksCounter();
        }

        public void OnSwitchToDailyPressed()
        {
            if (_onSwitchToDaily != null) _onSwitchToDaily();
        }

        public void OnHide()
        {
            UnsubscribeFromTasksUpdates();
        }

        /// <summary>
        /// Polls once per frame until no widget is in its prize or fly-away animation, so new
        /// widgets are not added while a finished task's widget is still leaving.
        /// </summary>
        private IEnumerator UpdateTasksAfterPrizeAnimations()
        {
            while (_tasksWidgets.Any(x => x.isPrizeAnimationPlaying)) yield return new WaitForEndOfFrame();
            yield return UpdateTasks();
        }

        private IEnumerator UpdateTasks()
        {
            // Refreshes each shown widget's skip button from the task it holds.
            foreach (var task in _tasksWidgets)
                task.UpdateSkipButton();

            var newTaskWidgets = CreateWidgetsWithNewTasks();

            foreach (var task in newTaskWidgets)
                task.StartAddAnim();


            yield return ShowNewTasks(newTaskWidgets);
        }

        /// <summary>
        /// Removes the widget at the given index from the shown list, pools it and hides it. An
        /// index of -1 (task not shown) or a null entry ends without change. It has no yield, so it
        /// runs to the end inside the StartCoroutine call that starts it.
        /// </summary>
        private IEnumerator RemoveTaskWidget(int removingWidgetIndex)
        {
            NoviceTaskWidget removingWidget = null;

            if (removingWidgetIndex != -1)
            {
                removingWidget = _tasksWidgets[removingWidgetIndex];
                if (removingWidget == null)
                    yield break;
            }
            else
            {
                yield break;
            }
            _tasksWidgets.Remove(removingWidget);
            AddWidgetToPool(removingWidget);
            removingWidget.gameObject.SetActive(false);

            RemoveWidgetCoroutine = null;
        }

        private IEnumerator ShowNewTasks(List<NoviceTaskWidget> newWidgets)
        {
            if (newWidgets == null || newWidgets.Count == 0)
                yield break;
        }

        private IEnumerator RemoveTaskAndUpdateDialog(TaskReadOnly removingTask)
        {
            // Finds the widget by task id; FindIndex gives -1 when no widget shows this task.
            yield return RemoveWidgetCoroutine = StartCoroutine(
                RemoveTaskWidget(_tasksWidgets.FindIndex(taskWidget => taskWidget.GetTask().taskId == removingTask.taskId))
            );
        }


        private void Setup()
        {
            for (var i = 0; i < PlayerStats.readOnly.userTasks.tasks.Count; i++)
            {
                var widget = GetTaskWidget();
                _tasksWidgets.Add(widget);
                widget.SetTask(PlayerStats.readOnly.userTasks.tasks[i]);
            }
        }

        /// <summary>
        /// Reuses the oldest pooled widget if there is one. Only newly instantiated widgets get the
        /// skip, reward and info handlers, and these stay attached through pooling, so no handler
        /// is added twice.
        /// </summary>
        private NoviceTaskWidget GetTaskWidget()
        {
            NoviceTaskWidget widget = null;
            if (_tasksWidgetsPool.Count == 0)
            {
                widget = Instantiate(_noviceTaskWidgetPrefab.gameObject, _tasksContentPanel).GetComponent<NoviceTaskWidget>();
                widget.onSkipPressed += OnSkipTask;
                widget.onTakeRewardPressed += OnTakeReward;
                widget.onInfoPressed += OnInfoPressed;
            }
            else
            {
                widget = _tasksWidgetsPool[0];
                _tasksWidgetsPool.RemoveAt(0);
            }

            return widget;
        }

        private void AddWidgetToPool(NoviceTaskWidget widget)
        {
            _tasksWidgetsPool.Add(widget);
        }

        private List<NoviceTaskWidget> CreateWidgetsWithNewTasks()
        {
            var newTasks = FindNewTasks();
            var newWidgets = new List<NoviceTaskWidget>();
            if (newTasks != null && newTasks.Count > 0)
                foreach (var task in newTasks)
                {
                    var widget = GetTaskWidget();
                    if (widget != null)
                    {
                        _tasksWidgets.Add(widget);
                        newWidgets.Add(widget);
                        widget.SetTask(task);
                    }
                }

            // Pooled widgets were deactivated on removal, so every widget handed out here is
            // switched back on.
            if (newWidgets.Count > 0)
                foreach (var w in newWidgets)
                    w.gameObject.SetActive(true);

            return newWidgets;
        }

        /// <summary>
        /// Returns the stats tasks whose id no shown widget has, in stats order. Example: stats ids
        /// 1, 2, 3 with widgets for 1 and 3 give a list holding only task 2.
        /// </summary>
        private List<TaskReadOnly> FindNewTasks()
        {
            var newTasks = new List<TaskReadOnly>();

            foreach (var dataTask in PlayerStats.readOnly.userTasks.tasks)
            {
                var newTask = dataTask;
                foreach (var widget in _tasksWidgets)
                    if (widget.GetTask().taskId == dataTask.taskId)
                    {
                        newTask = null;
                        break;
                    }

                if (newTask != null)
                    newTasks.Add(newTask);
            }

            return newTasks;
        }

        private void SubscribeToTasksUpdates()
        {
            PlayerStats.readOnly.userTasks.onTasksUpdated += OnTasksUpdated;
        }

        private void UnsubscribeFromTasksUpdates()
        {
            if (PlayerStats.readOnly.userTasks != null)
                PlayerStats.readOnly.userTasks.onTasksUpdated -= OnTasksUpdated;
        }

        private void OnTasksUpdated()
        {
            // Runs on CoroutinesHost instead of this component; the counter is refreshed at once,
            // without waiting for the widget changes.
            CoroutinesHost.StartCoroutine(UpdateTasksAfterPrizeAnimations());
            UpdateNoviceTasksCounter();
        }

        private void OnSkipTask(TaskReadOnly task)
        {
            // The removal finishes before SkipTask runs, so any task update it raises no longer
            // finds this widget in the shown list.
            StartCoroutine(RemoveTaskAndUpdateDialog(task));
            _playerStats.tasks.SkipTask(task.taskId);
        }

        private void OnTakeReward(TaskReadOnly task)
        {
            // An interstitial ad is shown only when that ad point is active and its probability
            // check passes; the reward flow goes on either way.
            if (Advertising.instance.IsAdPointActive("interstitial_task_reward") &&
                Advertising.instance.CheckAdProbability("interstitial_task_reward"))
                Advertising.instance.ShowStaticAds("interstitial_task_reward");
            
            StartCoroutine(RemoveTaskAndUpdateDialog(task));
            _playerStats.tasks.FinishTask(task.taskId);
        }

        private void OnInfoPressed(TaskReadOnly task)
        {
            // HideHelp is the info panel's close action and returns to the task list; OpenGiftShop
            // is its shop action.
            _noviceTaskInfoPanel.Initialize(task, HideHelp, OpenGiftShop);
            ShowHelp();
        }

        private void ShowHelp()
        {
            _tasksContentPanel.gameObject.SetActive(false);
            _noviceTaskInfoPanel.gameObject.SetActive(true);
        }

        private void HideHelp()
        {
            _tasksContentPanel.gameObject.SetActive(true);
            _noviceTaskInfoPanel.gameObject.SetActive(false);
        }

        private void OpenGiftShop(string uiTarget)
        {
            _playerStats.tasks.OpenGiftAndCollectionShop(uiTarget);
            if (_onHideDialog != null) _onHideDialog();
        }

        private void UpdateNoviceTasksCounter()
        {
            // The count is left blank while the offline room is enabled or the task data is
            // missing.
            if (PlayerStats.readOnly.userTasks != null && PlayerStats.readOnly.userTasks.tasks != null && !OfflineRoomController.instance.offlineRoomEnabled)
                _noviceTasksCounter.text = PlayerStats.readOnly.userTasks.tasks.Count.ToString();
            else
                _noviceTasksCounter.text = string.Empty;
        }
    }
}

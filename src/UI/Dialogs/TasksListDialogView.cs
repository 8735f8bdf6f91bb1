/*
 * Lays out, animates and keeps in sync one widget per task in the player's task list. Initialize
 * builds the widgets from the current list, sizes the container and subscribes to task updates;
 * each update waits for prize animations and any running removal, slides widgets for newly
 * appeared tasks in from the right and animates the container height. Skipping or taking a reward
 * slides that task's widget out to the right, restacks the rest and returns the widget to a pool.
 * The coroutine fields serve as busy flags that UpdateTasks polls, and OnHide restores the
 * reference canvas and drops the subscriptions.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Kiss.UI.Tasks;
using System.Collections;
using Kiss.Advertisement;
using System.Collections.Generic;
using Kiss.Player;
using Kiss.Stats;
using Kiss.Utils;
using System.Linq;
using Mellemex.Utils;

namespace Kiss.UI.Dialogs
{
    public class TasksListDialogView : AnimatedAppearDialogView<TasksListDialog>
    {
        /// <summary>
        /// Vertical gap between neighbouring widgets; counted Count - 1 times in the container
        /// height.
        /// </summary>
        [SerializeField]
        private float _tasksOffset = 10;
        /// <summary>
        /// Space above the first widget, which sits at y = -_topOffset.
        /// </summary>
        [SerializeField]
        private float _topOffset = 10;
        /// <summary>
        /// Space below the last widget, added only to the container height.
        /// </summary>
        [SerializeField]
        private float _bottomOffset = 10;
        /// <summary>
        /// Duration in seconds of the horizontal slides and of the placeholder fade, all shaped by
        /// _horCurve.
        /// </summary>
        [SpaceAttribute(10)]
        [SerializeField]
        private float _animationHorTime = 0.4f;
        /// <summary>
        /// Duration of the vertical restacking and height animations, shaped by _verCurve.
        /// </summary>
        [SerializeField]
        private float _animationVertTime = 0.4f;

        /// <summary>
        /// Container the widgets are instantiated into; its height is the animated list height and
        /// its width is the off-screen x used for slides.
        /// </summary>
        [Header("Components")]
        [SerializeField]
        private RectTransform _tasksTransform;
        /// <summary>
        /// Background whose height is kept equal to the container's and whose rect
        /// UpdateContentRect positions.
        /// </summary>
        [SerializeField]
        private RectTransform _dialogBackTransform;
        /// <summary>
        /// Shown instead of the list when there are no tasks; its height becomes the container
        /// height then, and a CanvasGroup on it, if any, is faded in.
        /// </summary>
        [SerializeField]
        private RectTransform _placeholder;
        /// <summary>
        /// The scrollbar and the ScrollRect are both switched on only when the container is taller
        /// than _maxScrollHeight.
        /// </summary>
        [SerializeField]
        private RectTransform _scrollbar;
        [SerializeField]
        private ScrollRect _scrollRect;

        /// <summary>
        /// Instantiated only when the pool is empty.
        /// </summary>
        [Space(10)]
        [SerializeField]
        private UserTaskWidget _userTaskWidgetPrefab;

        /// <summary>
        /// Minimum distance kept between the top of the background and the top of the dialog.
        /// </summary>
        [Header("Params")]
        [SerializeField]
        private float _dialogBackTopOffset = 0f;
        /// <summary>
        /// Height above which the list scrolls; the background is capped at this height.
        /// </summary>
        [SerializeField]
        private float _maxScrollHeight = 0f;
        /// <summary>
        /// _horCurve and _verCurve map elapsed time divided by duration to the Lerp factor of
        /// horizontal and vertical animations.
        /// </summary>
        [SerializeField]
        private AnimationCurve _horCurve;
        [SerializeField]
        private AnimationCurve _verCurve;

        /// <summary>
        /// Set only by SetReferenceCanvas; OnHide uses it to restore the sorting order and pull the
        /// canvas back.
        /// </summary>
        private Canvas _referenceCanvas;
        private Button _referenceButton;
        /// <summary>
        /// Sorting order the reference canvas had before it was raised to canvasSortingOrder.
        /// </summary>
        private int _lastReferenceCanvasSortingOrder;
        private const int canvasSortingOrder = 1001;
        /// <summary>
        /// Vertical midpoint, in the dialog's space, that the background is centred on.
        /// </summary>
        private float _relativeRectMidY;

        /// <summary>
        /// Widgets currently in the list; list order is the stacking order from top to bottom.
        /// </summary>
        private List<UserTaskWidget> _tasksWidgets = new List<UserTaskWidget>();
        /// <summary>
        /// Widgets taken out of the list, kept with their event handlers attached for reuse by
        /// GetTaskWidget.
        /// </summary>
        private List<UserTaskWidget> _tasksWidgetsPool = new List<UserTaskWidget>();
        /// <summary>
        /// Target y for the entry of _tasksWidgets at the same index, refilled by
        /// CalculateWidgetsYPosition.
        /// </summary>
        private List<float> widgetsYPosition = new List<float>();

        /// <summary>
        /// Each of these holds its coroutine while it runs and is set back to null at its end;
        /// UpdateTasks waits on the removal and restacking ones.
        /// </summary>
        private Coroutine UpdateDialogHeightCoroutine;
        private Coroutine RemoveWidgetCoroutine;
        private Coroutine ReplaceCurrentTasksCoroutine;

        public TasksListDialogView() : base()
        {
        }

        /// <summary>
        /// Raises the given canvas to canvasSortingOrder and brings it to the top, centres the list
        /// on its vertical middle and makes a click on its Button close the dialog. A Button must
        /// be on the canvas object; OnHide undoes the sorting order, the listener and the
        /// bring-to-top.
        /// </summary>
        public void SetReferenceCanvas(Canvas referenceCanvas)
        {
            _referenceCanvas = referenceCanvas;
            _lastReferenceCanvasSortingOrder = _referenceCanvas.sortingOrder;
            _referenceCanvas.sortingOrder = canvasSortingOrder;

            RectTransform referenceRectTransform = referenceCanvas.gameObject.GetComponent<RectTransform>();
            RectTransform dialogTransform = base.transform as RectTransform;
            Rect referenceRelativeRect = referenceRectTransform.GetRelativeRect(dialogTransform);

            // Midpoint of the reference rect: y 200 and height 100 give 250.
            _relativeRectMidY = referenceRelativeRect.y + referenceRelativeRect.height / 2;

            // Repeats the layout done in Initialize, now that the midpoint is known.
            UpdateContentRect();

            _referenceButton = _referenceCanvas.gameObject.GetComponent<Button>();
            _referenceButton.onClick.AddListener(OnTaskButtonClicked);

            UIManager.instance.BringUIToTop(_referenceCanvas.gameObject);
        }

        /// <summary>
        /// Centres the list on the dialog's own rect when no reference canvas is given.
        /// </summary>
        public void SetReferenceSelf()
        {
            RectTransform dialogTransform = base.transform as RectTransform;
            Rect referenceRelativeRect = dialogTransform.GetRelativeRect(dialogTransform);

            _relativeRectMidY = referenceRelativeRect.y + referenceRelativeRect.height / 2;

            UpdateContentRect();
        }

        /// <summary>
        /// Runs before SetReferenceCanvas or SetReferenceSelf, since Setup sets the container
        /// height that UpdateContentRect reads. With no tasks, UpdateContentRect hides the dialog
        /// right away.
        /// </summary>
        public void Initialize()
        {
            Setup();
            UpdateContentRect();
            // The subscription is removed again in OnHide.
            SubscribeToTasksUpdates();
        }

        public override void OnHide()
        {
            base.OnHide();

            // Only set when the dialog was shown with a reference canvas.
            if (_referenceCanvas != null)
            {
                _referenceCanvas.sortingOrder = _lastReferenceCanvasSortingOrder;
                UIManager.instance.PullUIBack(_referenceCanvas.gameObject);
            }
            if (_referenceButton != null)
            {
                _referenceButton.onClick.RemoveListener(OnTaskButtonClicked);
            }

            UnsubscribeFromTasksUpdates();
        }

        /// <summary>
        /// Delays the rebuild until no widget is playing its prize animation, checked once per
        /// frame.
        /// </summary>
        IEnumerator UpdateTasksAfterPrizeAnimations()
        {
            while (_tasksWidgets.Any(x => x.isPrizeAnimationPlaying))
            {
                yield return new WaitForEndOfFrame();
            }
            yield return UpdateTasks();
        }

        /// <summary>
        /// Reconciles the widgets with the player's current task list.
        /// </summary>
        IEnumerator UpdateTasks()
        {
            // Skip buttons on every current widget are refreshed first, before any waiting.
            foreach (var taskWidget in _tasksWidgets)
            {
                taskWidget.UpdateSkipButton();
            }
            // New widgets are created only after a running removal animation has finished.
            while (RemoveWidgetCoroutine != null)
            {
                yield return new WaitForEndOfFrame();
            }
            List<UserTaskWidget> newTaskWidgets = CreateWidgetsWithNewTasks();

            // The placeholder follows the player's task list, not the widget count.
            if (PlayerStats.readOnly.userTasks.tasks.Count == 0)
            {
                StartCoroutine(ShowPlaceholderWithAnimation());
            }
            else
            {
                _placeholder.gameObject.SetActive(false);
            }
            // A height animation already running is stopped and restarted so it aims at the new
            // size.
            if (UpdateDialogHeightCoroutine != null)
            {
                StopCoroutine(UpdateDialogHeightCoroutine);
            }
            UpdateDialogHeightCoroutine = StartCoroutine(UpdateDialogHeightWithAnimation());
            // New widgets slide in only after any restacking of existing widgets has finished.
            while (ReplaceCurrentTasksCoroutine != null)
            {
                yield return new WaitForEndOfFrame();
            }
            yield return ShowNewTasksWithAnimation(newTaskWidgets);
        }

        /// <summary>
        /// Index -1 (task not found) or a null entry ends without change. Otherwise the widget
        /// leaves _tasksWidgets and enters the pool before the slide starts, so later layout no
        /// longer counts it; it then slides from its x to the container width and is deactivated.
        /// </summary>
        IEnumerator RemoveTaskWidgetWithAnimation(int removingWidgetIndex)
        {
            UserTaskWidget removingWidget = null;
            if (removingWidgetIndex != -1)
            {
                removingWidget = _tasksWidgets[removingWidgetIndex];
                if (removingWidget == null)
                {
                    yield break;
                }
            }
            else
            {
                yield break;
            }
            _tasksWidgets.Remove(removingWidget);
            AddWidgetToPool(removingWidget);

            float time = 0f;
            float beginValue = removingWidget.rectTransform.anchoredPosition.x;
            while (time < _animationHorTime)
            {
                float coef = time / _animationHorTime;
                float smoothCoef = _horCurve.Evaluate(coef);
                time += Time.deltaTime;

                // Read every frame, so a resized container moves the end point.
                float targetPositionX = _tasksTransform.rect.width;
                removingWidget.rectTransform.anchoredPosition = new Vector2(
                    Mathf.Lerp(beginValue, targetPositionX, smoothCoef),
                    removingWidget.rectTransform.anchoredPosition.y
                );

                yield return new WaitForEndOfFrame();
            }
            removingWidget.gameObject.SetActive(false);
            // Clears the busy flag that UpdateTasks polls.
            RemoveWidgetCoroutine = null;
        }

        /// <summary>
        /// Slides all new widgets together from the first one's x to 0; CreateWidgetsWithNewTasks
        /// puts them all at the container width beforehand.
        /// </summary>
        IEnumerator ShowNewTasksWithAnimation(List<UserTaskWidget> newWidgets)
        {
            if (newWidgets == null || newWidgets.Count == 0)
            {
                yield break;
            }
            float time = 0f;
            float beginValue = newWidgets[0].rectTransform.anchoredPosition.x;
            while (time < _animationHorTime)
            {
                float coef = time / _animationHorTime;
                float smoothCoef = _horCurve.Evaluate(coef);
                time += Time.deltaTime;

                float targetPositionX = 0;
                foreach (var newWidget in newWidgets)
                {
                    newWidget.rectTransform.anchoredPosition = new Vector2(
                        Mathf.Lerp(beginValue, targetPositionX, smoothCoef),
                        newWidget.rectTransform.anchoredPosition.y
                    );
                }

                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Moves the remaining widgets from their current y to freshly computed stacked positions,
        /// closing the gap left by a removed widget.
        /// </summary>
        IEnumerator ReplaceCurrentTasksWithAnimation()
        {
            // Waits a frame before clearing its flag, so the null is written after the caller has
            // stored this coroutine in ReplaceCurrentTasksCoroutine.
            if (_tasksWidgets.Count == 0)
            {
                yield return null;
                ReplaceCurrentTasksCoroutine = null;
                yield break;
            }
            float time = 0f;
            List<float> beginValueWidgetsY = new List<float>();

            // A snapshot, so widgets added to _tasksWidgets during the animation are not moved and
            // the index pairing with beginValueWidgetsY stays fixed.
            List<UserTaskWidget> currentTasks = new List<UserTaskWidget>();
            foreach (var taskWidget in _tasksWidgets)
            {
                currentTasks.Add(taskWidget);
            }
            foreach (var taskWidget in currentTasks)
            {
                beginValueWidgetsY.Add(taskWidget.rectTransform.anchoredPosition.y);
            }

            // Computed after the removed widget left the list: with heights 100 and offsets 10,
            // the widget formerly at index 2 (y -230) becomes index 1 and moves to y -120.
            CalculateWidgetsYPosition();
            while (time < _animationVertTime)
            {
                float coef = time / _animationVertTime;
                float smoothCoef = _verCurve.Evaluate(coef);
                time += Time.deltaTime;

                for (int i = 0; i < currentTasks.Count; i++)
                {
                    currentTasks[i].rectTransform.anchoredPosition = new Vector2(
                        currentTasks[i].rectTransform.anchoredPosition.x,
                        Mathf.Lerp(beginValueWidgetsY[i], widgetsYPosition[i], smoothCoef)
                    );
                }
                yield return new WaitForEndOfFrame();
            }
            ReplaceCurrentTasksCoroutine = null;
        }

        /// <summary>
        /// Waits one end of frame, then animates the container height from its current value to
        /// CalculateDialogSize, setting the background to the same height each step.
        /// </summary>
        IEnumerator UpdateDialogHeightWithAnimation()
        {
            yield return new WaitForEndOfFrame();
            float newDialogSize = CalculateDialogSize();

            float time = 0f;
            float beginValueDialog = _tasksTransform.rect.height;
            while (time < _animationVertTime)
            {
                float coef = time / _animationVertTime;
                float smoothCoef = _verCurve.Evaluate(coef);
                time += Time.deltaTime;

                _tasksTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathf.Lerp(beginValueDialog, newDialogSize, smoothCoef));
                _dialogBackTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _tasksTransform.rect.height);

                yield return new WaitForEndOfFrame();
            }
            UpdateDialogHeightCoroutine = null;
        }

        IEnumerator RemoveTaskAndUpdateDialogWithAnimation(TaskReadOnly removingTask)
        {
            // StartCoroutine runs the removal up to its first yield before returning, so the
            // widget is already out of _tasksWidgets when the handlers call the model; the stored
            // coroutine marks the removal busy until it ends.
            yield return RemoveWidgetCoroutine = StartCoroutine(RemoveTaskWidgetWithAnimation(_tasksWidgets.FindIndex(taskWidget => taskWidget.GetTask().taskId == removingTask.taskId)));
            // Restacking starts only once the slide-out has completed.
            ReplaceCurrentTasksCoroutine = StartCoroutine(ReplaceCurrentTasksWithAnimation());

            // After a fixed two-second wait, a height animation is started here only if none was
            // started meanwhile, for example by UpdateTasks after a task update.
            float delayForServerResponse = 2f;
            yield return new WaitForSeconds(delayForServerResponse);

            if (UpdateDialogHeightCoroutine == null)
            {
                UpdateDialogHeightCoroutine = StartCoroutine(UpdateDialogHeightWithAnimation());
            }
        }

        /// <summary>
        /// Activates the placeholder and, if it has a CanvasGroup, fades it from 0 to 1 over
        /// _animationHorTime; without one it simply appears.
        /// </summary>
        IEnumerator ShowPlaceholderWithAnimation()
        {
            CanvasGroup placeholderCanvasGroup = _placeholder.GetComponent<CanvasGroup>();
            _placeholder.gameObject.SetActive(true);
            if (placeholderCanvasGroup == null)
            {
                yield break;
            }

            placeholderCanvasGroup.alpha = 0;
            float time = 0f;
            float beginValueDialog = placeholderCanvasGroup.alpha;
            while (time < _animationHorTime)
            {
                float coef = time / _animationHorTime;
                float smoothCoef = _horCurve.Evaluate(coef);
                time += Time.deltaTime;

                placeholderCanvasGroup.alpha = Mathf.Lerp(beginValueDialog, 1, smoothCoef);
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Creates and stacks one widget per task, then sets container and background heights at
        /// once without animation.
        /// </summary>
        private void Setup()
        {
            for (int i = 0; i < PlayerStats.readOnly.userTasks.tasks.Count; i++)
            {
                UserTaskWidget taskWidget = GetTaskWidget();
                _tasksWidgets.Add(taskWidget);
                taskWidget.SetTask(PlayerStats.readOnly.userTasks.tasks[i]);
            }
            for (int i = 0; i < _tasksWidgets.Count; i++)
            {
                _tasksWidgets[i].rectTransform.anchoredPosition = new Vector2(_tasksWidgets[i].rectTransform.anchoredPosition.x, GetWidgetPositionY(i));
            }
            _placeholder.gameObject.SetActive(PlayerStats.readOnly.userTasks.tasks.Count == 0);
            _tasksTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, CalculateDialogSize());
            _dialogBackTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _tasksTransform.rect.height);
        }

        /// <summary>
        /// Goes down from -_topOffset by each earlier widget's height plus _tasksOffset. Heights
        /// 100 and both offsets 10: index 0 is -10, index 2 is -10 - 110 - 110 = -230.
        /// </summary>
        private float GetWidgetPositionY(int index)
        {
            float yPosWidget = -_topOffset;
            for (int i = 0; i < index; i++)
            {
                yPosWidget -= _tasksWidgets[i].rectTransform.rect.height;
                yPosWidget -= _tasksOffset;
            }
            return yPosWidget;
        }

        /// <summary>
        /// Reuses the oldest pooled widget; handlers are attached only on instantiation, so pooled
        /// widgets keep theirs and are not subscribed twice.
        /// </summary>
        private UserTaskWidget GetTaskWidget()
        {
            UserTaskWidget taskWidget = null;
            if (_tasksWidgetsPool.Count == 0)
            {
                taskWidget = Instantiate(_userTaskWidgetPrefab.gameObject, _tasksTransform).GetComponent<UserTaskWidget>();
                taskWidget.onSkipPressed += OnSkipTask;
                taskWidget.onTakeRewardPressed += OnTakeReward;
                taskWidget.onLeagueRulesPressed += OnLeagueRulesPressed;
                taskWidget.onMyLeaguePressed += OnMyLeaguePressed;
                taskWidget.onHelpPressed += OnHelpForSubtask;
            }
            else
            {
                taskWidget = _tasksWidgetsPool[0];
                _tasksWidgetsPool.RemoveAt(0);
            }
            return taskWidget;
        }

        private void AddWidgetToPool(UserTaskWidget widget)
        {
            _tasksWidgetsPool.Add(widget);
        }

        /// <summary>
        /// Appends widgets for tasks not yet shown, recomputes every target y and parks each new
        /// widget, activated, at x = container width, ready to slide in.
        /// </summary>
        private List<UserTaskWidget> CreateWidgetsWithNewTasks()
        {
            List<TaskReadOnly> newTasks = FindNewTasks();
            List<UserTaskWidget> newTaskWidgets = new List<UserTaskWidget>();
            if (newTasks != null && newTasks.Count > 0)
            {
                foreach (var task in newTasks)
                {
                    UserTaskWidget taskWidget = GetTaskWidget();
                    if (taskWidget != null)
                    {
                        _tasksWidgets.Add(taskWidget);
                        newTaskWidgets.Add(taskWidget);
                        taskWidget.SetTask(task);
                    }
                }
            }
            CalculateWidgetsYPosition();
            if (newTaskWidgets.Count > 0)
            {
                float tasksWidth = _tasksTransform.rect.width;
                foreach (var newWidget in newTaskWidgets)
                {
                    // IndexOf maps the new widget to its slot in the recomputed positions.
                    newWidget.rectTransform.anchoredPosition = new Vector2(tasksWidth, widgetsYPosition[_tasksWidgets.IndexOf(newWidget)]);
                    newWidget.gameObject.SetActive(true);
                }
            }
            return newTaskWidgets;
        }


        /// <summary>
        /// Tasks, in list order, whose taskId matches no current widget; an empty list when every
        /// task is shown.
        /// </summary>
        private List<TaskReadOnly> FindNewTasks()
        {
            List<TaskReadOnly> newTasks = new List<TaskReadOnly>();

            foreach (var task in PlayerStats.readOnly.userTasks.tasks)
            {
                TaskReadOnly newTask = task;
                foreach (var widget in _tasksWidgets)
                {
                    if (widget.GetTask().taskId == task.taskId)
                    {
                        newTask = null;
                        break;
                    }
                }
                if (newTask != null)
                {
                    newTasks.Add(newTask);
                }
            }
            return newTasks;
        }

        private void CalculateWidgetsYPosition()
        {
            widgetsYPosition.Clear();
            for (int i = 0; i < _tasksWidgets.Count; i++)
            {
                widgetsYPosition.Add(GetWidgetPositionY(i));
            }
        }

        /// <summary>
        /// Placeholder height when the player has no tasks; otherwise widget heights plus Count - 1
        /// gaps plus top and bottom offsets. Three widgets of 100 with all offsets 10: 300 + 20 +
        /// 10 + 10 = 340.
        /// </summary>
        private float CalculateDialogSize()
        {
            float dialogHeight = 0f;

            if (PlayerStats.readOnly.userTasks.tasks.Count == 0)
            {
                dialogHeight = _placeholder.rect.height;
            }
            else
            {
                foreach (var taskWidget in _tasksWidgets)
                {
                    dialogHeight += taskWidget.rectTransform.rect.height;
                }
                dialogHeight += (_tasksWidgets.Count - 1) * _tasksOffset;
                dialogHeight += _topOffset;
                dialogHeight += _bottomOffset;
            }
            return dialogHeight;
        }

        /// <summary>
        /// Positions the background around _relativeRectMidY with the content height capped at
        /// _maxScrollHeight, and hides the dialog when the task list is missing or empty.
        /// </summary>
        private void UpdateContentRect()
        {
            if (PlayerStats.readOnly.userTasks == null || PlayerStats.readOnly.userTasks.tasks == null || PlayerStats.readOnly.userTasks.tasks.Count < 1)
            {
                Hide();
                return;
            }

            bool needScroll = _tasksTransform.rect.height > _maxScrollHeight;
            _scrollbar.gameObject.SetActive(needScroll);
            _scrollRect.enabled = needScroll;

            float contentHeight = needScroll ? _maxScrollHeight : _tasksTransform.rect.height;

            RectTransform dialogTransform = base.transform as RectTransform;
            Rect backRelativeRect = _dialogBackTransform.GetRelativeRect(dialogTransform);

            // The top edge is the centred content top, capped at dialog height minus
            // _dialogBackTopOffset. Dialog 1000, offset 50, midpoint 800, content 400: min(950,
            // 1000) = 950, so the rect spans y 550 to 950.
            float rectMaxY = Math.Min(dialogTransform.rect.height - _dialogBackTopOffset, _relativeRectMidY + contentHeight / 2);

            // The horizontal extent is kept from the current background rect.
            Rect relativeRect = new Rect();
            relativeRect.xMin = backRelativeRect.xMin;
            relativeRect.yMin = rectMaxY - contentHeight;
            relativeRect.xMax = backRelativeRect.xMax;
            relativeRect.yMax = rectMaxY;

            _dialogBackTransform.SetRelativeRect(dialogTransform, relativeRect);
        }

        private void OnTaskButtonClicked()
        {
            Hide();
        }

        private void SubscribeToTasksUpdates()
        {
            PlayerStats.readOnly.userTasks.onTasksUpdated += OnTasksUpdated;
        }

        private void UnsubscribeFromTasksUpdates()
        {
            if (PlayerStats.readOnly.userTasks != null)
            {
                PlayerStats.readOnly.userTasks.onTasksUpdated -= OnTasksUpdated;
            }
        }

        private void OnTasksUpdated()
        {
            CoroutinesHost.StartCoroutine(UpdateTasksAfterPrizeAnimations());
        }

        public void OnBackButtonPressed()
        {
            _model.ShowPreviousScreen();
        }

        private void OnSkipTask(TaskReadOnly task)
        {
            StartCoroutine(RemoveTaskAndUpdateDialogWithAnimation(task));
            _model.SkipTask(task);
        }
        /// <summary>
        /// An interstitial is shown only if the ad point is active and its probability check
        /// passes; the removal animation and the reward claim run either way.
        /// </summary>
        private void OnTakeReward(TaskReadOnly task)
        {
            if (Advertising.instance.IsAdPointActive("interstitial_task_reward")
               && Advertising.instance.CheckAdProbability("interstitial_task_reward"))
            {
                Advertising.instance.ShowStaticAds("interstitial_task_reward");
            }
            StartCoroutine(RemoveTaskAndUpdateDialogWithAnimation(task));
            _model.TakeReward(task);
        }

        private void OnLeagueRulesPressed()
        {
            _model.OpenLeagueRulesScreen();
        }

        private void OnMyLeaguePressed()
        {
            _model.OpenMyLeagueScreen();
        }

        private void OnHelpForSubtask(Subtask subtask)
        {
            _model.OpenHelpDialog(subtask);
        }
    }
}

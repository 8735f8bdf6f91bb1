/*
 * Renders one daily task card with its title, description, first prize product, stage progress and
 * status-dependent controls, and passes info and navigation clicks to the owner's callbacks. Init
 * binds a task and redraws everything. ReplaceTaskToNew runs a coroutine that plays a fly-away
 * animation, unsubscribes the old task, rebinds and plays a fly-in. Collecting a reward disables
 * the button, flies the prize icon and tells the task to collect; this widget redraws only through
 * Init or SetComplete.
 */
using System;
using System.Collections;
using Kiss.Basic;
using Kiss.Config;
using Kiss.Stats;
using Kiss.UI.Common;
using Kiss.UI.Effects;
using Kiss.UI.Room;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Tasks
{
    public class DailyTaskWidget : MonoBehaviour
    {
        [SerializeField] private TextWithImages _titleText;
        [SerializeField] private TextWithImages _descriptionText;
        [SerializeField] private ProductViewAdditionalImage _rewardView;
        [SerializeField] private RectTransform _rewardIcon;
        [SerializeField] private Text _progressText;
        [SerializeField] private ImageEx _checkMark;
        [SerializeField] private Button _infoBtn;
        [SerializeField] private Text _infoBtnText;

        [SerializeField] private Button _rewardBtn;
        [SerializeField] private GameObject _progressPanel;
        [SerializeField] private GameObject _rewardPanel;

        private Action<DailyTask> _showInfoHandler;
        private Action<string> _openTargetUi;
        private DailyTask _dailyTask;
        private Animator _animator;

        /// <summary>
        /// Seconds waited after the deleteQuest and addQuest animator triggers.
        /// </summary>
        private const float _animFlyAwayTime = 0.45f;
        private const float _animFlyInTime = 0.2f;
        private PopupWithText _hint;

        /// <summary>
        /// 0 means no task is bound; DailyTaskPanel compares this against enabled task ids to find
        /// stale widgets.
        /// </summary>
        public uint dailyTaskId
        {
            get
            {
                if (_dailyTask != null && _dailyTask.dailyTaskData != null)
                {
                    return _dailyTask.dailyTaskData.taskId;
                }
                return 0;
            }
        }

        /// <summary>
        /// Activates the card, stores the hint and callbacks, then redraws; the hint must be set
        /// first because the reward view receives it.
        /// </summary>
        public void Init(DailyTask dailyTask, Action<DailyTask> showInfoHandler, Action<string> openTargetUi, PopupWithText hint)
        {
            gameObject.SetActive(true);
            _hint = hint;
            _dailyTask = dailyTask;
            _showInfoHandler = showInfoHandler;
            _openTargetUi = openTargetUi;
            UpdateStatusAndTaskProgress();
            SetInfoButton();
        }

        public void ReplaceTaskToNew(DailyTask dailyTask, Action<DailyTask> showInfoHandler, Action<string> openTargetUi)
        {
            StartCoroutine(ReplaceTaskToNewAnimation(dailyTask, showInfoHandler, openTargetUi));
        }

        /// <summary>
        /// The button is made non-interactable first, so further clicks cannot collect again. The
        /// reward is the first prize product, with its count widened to long for the animator,
        /// which is flushed at once before the task collects.
        /// </summary>
        public void OnTakeRewardClick()
        {
            _rewardBtn.interactable = false;

            _infoBtn.gameObject.SetActive(false);

            ProductBasic reward = _dailyTask.dailyTaskData.prize.products[0];
            SingletonMonoBehaviour<FlyingPrizesAnimator>.instance.Animate(reward.id, _rewardIcon, (long)reward.count);
            SingletonMonoBehaviour<FlyingPrizesAnimator>.instance.Flush();
            _dailyTask.CollectReward();
        }

        /// <summary>
        /// Shows the same layout as a collected task without touching the bound task.
        /// </summary>
        public void SetComplete()
        {
            _progressPanel.SetActive(false);
            _rewardPanel.SetActive(true);
        }

        public void OnShowMedalTooltip(RectTransform rect)
        {
            string key = "unity_dailyquests_helper_medals";
            string text = LocalizationData.instance.GetString(key, "Get all the medals for the daily tasks and take the super prize");
            Rect screenRect = rect.GetScreenRect();
            if (_hint != null)
            {
                _hint.Show(screenRect, text);
            }
        }

        #region Private methods
        /// <summary>
        /// ReplaceTaskToNewAnimation needs an Animator on this same GameObject.
        /// </summary>
        private void Awake()
        {
            _animator = GetComponent<Animator>();
        }

        /// <summary>
        /// The old task is unsubscribed only after the fly-away wait, then Init rebinds with the
        /// previous hint before the fly-in trigger.
        /// </summary>
        private IEnumerator ReplaceTaskToNewAnimation(DailyTask dailyTask, Action<DailyTask> showInfoHandler, Action<string> openTargetUi)
        {
            _animator.SetTrigger("deleteQuest");
            yield return new WaitForSeconds(_animFlyAwayTime);
            _dailyTask.Unsubscribe();
            Init(dailyTask, showInfoHandler, openTargetUi, _hint);
            _animator.SetTrigger("addQuest");
            yield return new WaitForSeconds(_animFlyInTime);
        }

        /// <summary>
        /// Re-enables the reward button after an earlier collect. Collected tasks show only the
        /// reward panel; in progress shows the stage count, e.g. 1/3; completed shows the check
        /// mark and reward button instead.
        /// </summary>
        private void UpdateStatusAndTaskProgress()
        {
            DailyTaskData dailyTaskData = _dailyTask.dailyTaskData;
            _rewardBtn.interactable = true;
            _titleText.textWithImages = dailyTaskData.title;
            _descriptionText.textWithImages = dailyTaskData.description;
            _rewardView.Initialize(dailyTaskData.prize.products[0], _hint);
            _rewardPanel.SetActive(dailyTaskData.dailyTaskStatus == DailyTaskStatus.rewardCollected);
            _progressPanel.SetActive(dailyTaskData.dailyTaskStatus != DailyTaskStatus.rewardCollected);
            _progressText.gameObject.SetActive(dailyTaskData.dailyTaskStatus == DailyTaskStatus.inProgress);
            _checkMark.gameObject.SetActive(dailyTaskData.dailyTaskStatus == DailyTaskStatus.tasksCompleted);
            _rewardBtn.gameObject.SetActive(dailyTaskData.dailyTaskStatus == DailyTaskStatus.tasksCompleted);
            _progressText.text = $"{dailyTaskData.completedStages}/{dailyTaskData.totalStages}";
        }

        private void SetInfoButton()
        {
            DailyTaskData dailyTaskData = _dailyTask.dailyTaskData;
            // Shown for an in-progress task that lists gifts, or for any task with a target UI.
            _infoBtn.gameObject.SetActive((dailyTaskData.options != null
                                           && dailyTaskData.dailyTaskStatus == DailyTaskStatus.inProgress
                                           && dailyTaskData.options.giftsId != null
                                           && dailyTaskData.options.giftsId.Count > 0)
                                           || !string.IsNullOrEmpty(dailyTaskData.targetUi));
            // Cleared on every bind so reusing the widget does not stack handlers.
            _infoBtn.onClick.RemoveAllListeners();
            // Null options log an error and leave the button without a listener.
            if (dailyTaskData.options == null)
            {
                Debug.LogError("DailyTaskWidget: Options null taskId:" + dailyTaskData.taskId);
                return;
            }
            // Gifts take precedence: they open the info panel under a localized label; otherwise
            // the button navigates to the target UI with the option's button text.
            if (dailyTaskData.options.giftsId != null && dailyTaskData.options.giftsId.Count > 0)
            {
                _infoBtnText.text = LocalizationData.instance.GetString("more_info", "more info");
                _infoBtn.onClick.AddListener(OnInfoClick);
            }
            else
            {
                _infoBtn.onClick.AddListener(OnOpenTargetUiClick);
                _infoBtnText.text = dailyTaskData.options.buttonText;
            }
        }

        private void OnInfoClick()
        {
            if (_showInfoHandler != null)
            {
                _showInfoHandler.Invoke(_dailyTask);
            }
        }

        private void OnOpenTargetUiClick()
        {
            if (_openTargetUi != null)
            {
                _openTargetUi.Invoke(_dailyTask.dailyTaskData.targetUi);
            }
        }
        #endregion
    }
}

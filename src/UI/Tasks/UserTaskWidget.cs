/*
 * Shows one task card: title, first reward's icon and count, medal, skip and take-reward controls,
 * league buttons, and one SubtaskWidget per subtask. SetTask stores the task and rebuilds the
 * card, destroying the previous subtask widgets. Button handlers raise events that carry the task,
 * and skipping first goes through a confirmation popup. Taking the reward starts a flying-prize
 * animation, and isPrizeAnimationPlaying stays true until 1.5 seconds after that animation's flush
 * callback. Reset drops all event subscribers.
 */
using System;
using System.Collections.Generic;
using Kiss.Config;
using Kiss.Player;
using Kiss.Utils;
using Kiss.UI.Shop;
using Kiss.UI.Effects;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Kiss.UI.Tasks
{
    public class UserTaskWidget : MonoBehaviour
    {
        [SerializeField] private ImageEx _medalImage;
        [SerializeField] private Text _titleText;
        [SerializeField] private SpriteRef _coloredMedalTexture;
        [SerializeField] private SpriteRef _grayMedalTexture;

        [SerializeField] private Transform _subtasksTransform;
        [SerializeField] private SubtaskWidget _subtaskWidgetPrefab;

        [SerializeField] private GameObject _skipButton;

        [SerializeField] private RemoteRawImage _rewardIcon;
        [SerializeField] private Text _rewardCountText;

        [SerializeField] private GameObject _takeRewardContainer;
        
        [SerializeField] private GameObject _leagueButtonsContainer;
        [SerializeField] private Button _takeButton;
        

        private RectTransform _rectTransform;
        private TaskReadOnly _task;
        /// <summary>
        /// Non-null from the take press until OnPrizesAnimationCompleted, which covers the
        /// animation plus the 1.5 second delay.
        /// </summary>
        private Coroutine _prizeAnimationCoroutine;
        
        public bool isPrizeAnimationPlaying
        {
            get { return _prizeAnimationCoroutine != null; }
        }

        private List<SubtaskWidget> subtaskWidgetsList = new List<SubtaskWidget>();

        public event Action<TaskReadOnly> onSkipPressed;
        public event Action<TaskReadOnly> onTakeRewardPressed;
        public event Action onLeagueRulesPressed;
        public event Action onMyLeaguePressed;
        public event Action<Subtask> onHelpPressed;

        public RectTransform rectTransform
        {
            get
            {
                if (_rectTransform == null)
                {
                    _rectTransform = GetComponent<RectTransform>();
                }
                return _rectTransform;
            }
        }

        public void SetTask(TaskReadOnly task)
        {
            _task = task;
            Setup();
        }

        public TaskReadOnly GetTask()
        {
            return _task;
        }

        public void OnCloseButtonPressed()
        {
            // onSkipPressed fires only after the player confirms. It reads _task at that moment,
            // so a SetTask made before confirmation reports the newer task.
            SingletonMonoBehaviour<KissUI>.instance.ShowTaskConfirmationPopup(() =>
            {
                if (onSkipPressed != null)
                    onSkipPressed(_task);
            });
        }

        public void OnTakeRewardButtonPressed()
        {
            if (onTakeRewardPressed != null)
                onTakeRewardPressed(_task);
            // Disabled so the reward can't be taken twice while the animation runs, and re-enabled
            // by Setup.
            _takeButton.interactable = false;
            // Only the first reward is animated, and both this and Setup index rewards[0], so a
            // task needs at least one reward.
            SingletonMonoBehaviour<FlyingPrizesAnimator>.instance.Animate(
                _task.rewards[0].type, _rewardIcon.rectTransform, (long)_task.rewards[0].count);
            // Keeps the handle returned by Flush, and the flush callback waits a further 1.5
            // seconds before clearing it.
            _prizeAnimationCoroutine = SingletonMonoBehaviour<FlyingPrizesAnimator>.instance.Flush(() =>
            {
                CoroutinesHost.DelayedInvoke(1.5f, OnPrizesAnimationCompleted);
            });
        }
        
        public void OnLeagueRulesButtonPressed()
        {
            if (onLeagueRulesPressed != null)
                onLeagueRulesPressed();
        }
        
        public void OnMyLeagueButtonPressed()
        {
            if (onMyLeaguePressed != null)
                onMyLeaguePressed();
        }

        public void UpdateSkipButton()
        {
            _skipButton.SetActive(_task.isCanCancel);
        }
        
        public void Reset()
        {
            // Only the events are cleared; the task, the subtask widgets and any running prize
            // animation stay as they are.
            onSkipPressed = null;
            onTakeRewardPressed = null;
            onLeagueRulesPressed = null;
            onMyLeaguePressed = null;
            onHelpPressed = null;
        }
        
        private void Setup()
        {
            _titleText.text = _task.title;
            // The reward image URL is always requested for the Male gender.
            _rewardIcon.Load(SingletonMonoBehaviour<GameConfig>.instance.GetProductImageUrl(_task.rewards[0].type, Gender.Male), 0.3f);
            _rewardCountText.text = _task.rewards[0].count.ToString();
            _medalImage.sprite = _task.isFinished ? _coloredMedalTexture : _grayMedalTexture;
            _skipButton.SetActive(_task.isCanCancel);
            // The take-reward controls appear only for finished tasks and the league buttons only
            // for unfinished league tasks, so the two never show together.
            _takeRewardContainer.SetActive(_task.isFinished);
            _takeButton.interactable = true;
            _leagueButtonsContainer.SetActive(_task.isLeagueTask && !_task.isFinished);

            // The old rows are destroyed before new ones are made, so calling SetTask again does
            // not stack subtask rows.
            foreach (var widget in subtaskWidgetsList)
            {
                Destroy(widget.gameObject);
            }

            subtaskWidgetsList.Clear();
            
            foreach (var subtask in _task.subtasks)
            {
                var newSubtask = Instantiate(_subtaskWidgetPrefab.gameObject, _subtasksTransform).GetComponent<SubtaskWidget>();
                newSubtask.SetSubtask(subtask);
                // Each row's help event is forwarded through OnSubtaskHelpPressed to this card's
                // own onHelpPressed.
                newSubtask.onHelpPressed += OnSubtaskHelpPressed;
                subtaskWidgetsList.Add(newSubtask);
            }

            // Rebuilding immediately lets the card's size reflect the new subtask rows in the same
            // frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
        }

        private void OnSubtaskHelpPressed(Subtask subtask)
        {
            if (onHelpPressed != null)
                onHelpPressed(subtask);
        }
        
        void OnPrizesAnimationCompleted()
        {
            _prizeAnimationCoroutine = null;
        }
    }
}

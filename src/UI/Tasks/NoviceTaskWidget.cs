/*
 * Shows one novice task: its title, the first subtask's description and progress, the first
 * reward, and buttons that depend on whether the task is finished. Skip, after a confirmation
 * popup, and take-reward both end in a fly-away animation. When that animation ends, the widget
 * raises onSkipPressed or onTakeRewardPressed for its owner. Take-reward first plays a
 * flying-prize animation and then waits one more second. isPrizeAnimationPlaying lets the owner
 * hold off list changes until these animations end.
 */
using System.Collections;
using Kiss.Player;
using Kiss.UI.Effects;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

namespace Kiss.UI.Tasks
{
    public class NoviceTaskWidget : MonoBehaviour
    {
        [SerializeField] private TextWithImages _titleText;
        [SerializeField] private TextWithImages _descriptionText;
        [SerializeField] private GameObject _skipButton;
        [SerializeField] private ProductViewAdditionalImage _rewardView;
        [SerializeField] private RectTransform _rewardIcon;
        [SerializeField] private Text _progressText;
        [SerializeField] private ImageEx _checkMark;
        [SerializeField] private Button _infoBtn;
        [SerializeField] private Button _rewardBtn;
        private Animator _animator;
        private Coroutine _flyAwayAnimationCoroutine;
        private Coroutine _flyInAnimationCoroutine;
        /// <summary>
        /// Chooses which event FlyAwayAnimation raises; it is set by the button that started the
        /// removal.
        /// </summary>
        private bool _isTakeReward;

        private RectTransform _rectTransform;
        private TaskReadOnly _task;
        private Coroutine _prizeAnimationCoroutine;
        private const float _animFlyAwayTime = .45f;
        private const float _animFlyInTime = .2f;

        /// <summary>
        /// Stays true from the prize flush through the fly-away, because the fly-away coroutine is
        /// set before the prize coroutine field is cleared.
        /// </summary>
        public bool isPrizeAnimationPlaying => _prizeAnimationCoroutine != null || _flyAwayAnimationCoroutine != null;

        public event System.Action<TaskReadOnly> onSkipPressed;
        public event System.Action<TaskReadOnly> onTakeRewardPressed;
        public event System.Action<TaskReadOnly> onInfoPressed;

        #region Initialize

        /// <summary>
        /// Can be called again on a pooled widget; Setup rewrites every displayed field and
        /// re-enables the reward button.
        /// </summary>
        public void SetTask(TaskReadOnly task)
        {
            _task = task;
            Setup();
        }

        public TaskReadOnly GetTask()
        {
            return _task;
        }

        #endregion

        #region Buttons

        public void OnSkipButtonPressed()
        {
            KissUI.instance.ShowTaskConfirmationPopup(() =>
            {
                _isTakeReward = false;
                OnPrizesAnimationCompleted();
            });
        }

        public void OnTakeRewardButtonPressed()
        {
            _isTakeReward = true;
            // Disabled so a second press cannot start another prize animation for the same reward.
            _rewardBtn.interactable = false;

            FlyingPrizesAnimator.instance.Animate(_rewardView.productType, _rewardIcon,
                (long)_rewardView.count,
                null, null);

            // The value returned by Flush is kept in _prizeAnimationCoroutine, which
            // isPrizeAnimationPlaying checks; completion runs one second after the flush callback.
            _prizeAnimationCoroutine = FlyingPrizesAnimator.instance.Flush(() =>
                {
                    CoroutinesHost.DelayedInvoke(1f, OnPrizesAnimationCompleted);
                }
            );
        }

        public void OnInfoPressed()
        {
            if (onInfoPressed != null)
                onInfoPressed(_task);
        }

        #endregion

        public void UpdateSkipButton()
        {
            // Shown only for a task that can be cancelled and is not yet finished.
            _skipButton.SetActive(_task.isCanCancel && !_task.isFinished);
        }

        public void Reset()
        {
            onTakeRewardPressed = null;
            onInfoPressed = null;
        }

        #region Animation

        public void StartDeleteAnim()
        {
            _flyAwayAnimationCoroutine = StartCoroutine(FlyAwayAnimation());
        }

        public void StartAddAnim()
        {
            _flyInAnimationCoroutine = StartCoroutine(FlyInAnimation());
        }

        private IEnumerator FlyAwayAnimation()
        {
            _animator.SetTrigger("deleteQuest");

            // The event is raised 0.45 s after the deleteQuest trigger, so the animation plays
            // before the owner removes the widget.
            yield return new WaitForSeconds(_animFlyAwayTime);

            if (_isTakeReward)
                onTakeRewardPressed?.Invoke(_task);
            else
                onSkipPressed?.Invoke(_task);

            _flyAwayAnimationCoroutine = null;
        }

        private IEnumerator FlyInAnimation()
        {
            _animator.SetTrigger("replaceQuest");

            yield return new WaitForSeconds(_animFlyInTime);

            _flyInAnimationCoroutine = null;
        }

        #endregion

        private void Awake()
        {
            _animator = GetComponentInChildren<Animator>();
        }

        private void Setup()
        {
            _titleText.textWithImages = _task.title;
            // Only the first subtask and the first reward are shown; both lists must be non-empty.
            _descriptionText.textWithImages = _task.subtasks[0].description;
            _rewardView.Initialize(_task.rewards[0].type, (int) _task.rewards[0].count);
            // The info button needs an unfinished task whose first subtask lists at least one gift
            // id.
            _infoBtn.gameObject.SetActive(!_task.isFinished &&
                                          _task.subtasks[0].giftIds != null &&
                                          _task.subtasks[0].giftIds.Count > 0);
            _rewardBtn.gameObject.SetActive(_task.isFinished);
            _rewardBtn.interactable = true;
            _checkMark.gameObject.SetActive(_task.isFinished);
            _progressText.gameObject.SetActive(!_task.isFinished);

            UpdateSkipButton();

            if (!_task.isFinished)
                _progressText.text = _task.subtasks[0].count + "/" + _task.subtasks[0].total;
        }

        private void OnPrizesAnimationCompleted()
        {
            StartDeleteAnim();
            _prizeAnimationCoroutine = null;
        }


    }
}

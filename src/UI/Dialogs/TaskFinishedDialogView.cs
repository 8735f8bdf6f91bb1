/*
 * Shows a finished task with its first reward and plays the claim. Taking the reward may first
 * show an interstitial ad, then finishes the task, locks the OK button, and flies the prize from
 * the reward icon. When the flight ends, the dialog hides one second later. The flight coroutine
 * is kept so that OnHide can stop it.
 */
using Kiss.Player;
using Kiss.Utils;
using Kiss.UI.Effects;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;
using System;
using Kiss.Config;
using Kiss.Advertisement;

namespace Kiss.UI.Dialogs {
    public class TaskFinishedDialogView : AnimatedAppearDialogView<TaskFinishedDialog> {
        [SerializeField]
        private Text _taskTitleText;
        [SerializeField]
        private RemoteRawImage _rewardIcon;
        [SerializeField]
        private Counter _rewardCounter;
        [SerializeField]
        private Button _okButton;

        private TaskReadOnly _task;
        private Coroutine _prizeAnimationCoroutine;
        /// <summary>
        /// After an ad is shown, further task-reward ads are held off for this many minutes.
        /// </summary>
        private const int _cooldownRewardInMinutes = 5;
        /// <summary>
        /// Coin rewards below this count never trigger an ad.
        /// </summary>
        private const int _minimalRewardInCoins = 10;

        public void SetTask(TaskReadOnly task) { 
            _task = task;
            _taskTitleText.text = "«" + _task.title + "»";
            // Only the first reward is shown and claimed, so a task needs at least one reward.
            _rewardIcon.Load(SingletonMonoBehaviour<GameConfig>.instance.GetProductImageUrl(_task.rewards[0].type, Gender.Male));
            _rewardCounter.count = (int)_task.rewards[0].count;
        }

        public void OnCloseButtonPressed() {
            Hide();
        }

        public void OnTakeRewardButtonPressed() {
            // An ad needs three things together: an active ad point, a passed probability roll,
            // and the cooldown and minimum checks in AdsCanShow.
            if (SingletonMonoBehaviour<Advertising>.instance.IsAdPointActive("interstitial_task_reward") && SingletonMonoBehaviour<Advertising>.instance.CheckAdProbability("interstitial_task_reward") && AdsCanShow()) {
                // The cooldown end is stored as a unix timestamp string, which AdsCanShow parses
                // back.
                var repeatAfter = DateUtils.ConvertToUnixTimestamp(DateTime.Now.AddMinutes(_cooldownRewardInMinutes));
                PlayerPrefs.SetString(PlayerPrefsKeys.taskRewardAdsRepeatTime, repeatAfter.ToString());
                Mellemex.Utils.SingletonMonoBehaviour<Advertising>.instance.ShowStaticAds("interstitial_task_reward");
            }

            _model.FinishTask(_task.taskId);
            // Stays disabled until the next OnShow, so the reward cannot be claimed twice.
            _okButton.interactable = false;

            SingletonMonoBehaviour<FlyingPrizesAnimator>.instance.Animate(_task.rewards[0].type,
                _rewardIcon.rectTransform, (long)_task.rewards[0].count);
            // The flush coroutine is kept so that OnHide can stop it before OnAnimationCompleted
            // runs.
            _prizeAnimationCoroutine = SingletonMonoBehaviour<FlyingPrizesAnimator>.instance.Flush(OnAnimationCompleted);
        }

        public override void OnShow() {
            // Enabled before the base show, so a dialog shown again starts with a usable button.
            _okButton.interactable = true;
            base.OnShow();
        }

        public override void OnHide() {
            base.OnHide();
            // Stopping the flight keeps OnAnimationCompleted from scheduling another Hide after
            // the dialog is already gone.
            if (_prizeAnimationCoroutine != null) {
                CoroutinesHost.StopCoroutine(_prizeAnimationCoroutine);
                _prizeAnimationCoroutine = null;
            }
        }

        /// <summary>
        /// With no stored time, the default "0" lets the first ad through. For example, 5 coins
        /// always return false; otherwise ads return only once the current time reaches the stored
        /// cooldown end.
        /// </summary>
        bool AdsCanShow() {
            if (_task.rewards[0].type == ProductType.Coins && _task.rewards[0].count < _minimalRewardInCoins) {
                return false;
            }

            var now = DateUtils.TimeNowUnixTimestamp();
            var repeatTime = ulong.Parse(PlayerPrefs.GetString(PlayerPrefsKeys.taskRewardAdsRepeatTime, "0"));
            return now >= repeatTime;
        }

        private void OnAnimationCompleted() {
            _prizeAnimationCoroutine = null;
            // The dialog stays open for one more second after the flight ends before hiding.
            CoroutinesHost.DelayedInvoke(1f, Hide);
        }

    }
}

/*
 * View for the round-win dialog. It shows the reward amount and starts collection. On success, it
 * flies league points from the emitter and hides after they land. On failure, it hides at once.
 * Both paths cancel the league panel's manual change mode.
 */
using Kiss.UI.Effects;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Dialogs
{
    public class KingOfTheRoomRoundWinDialogView : AnimatedAppearDialogView<KingOfTheRoomRoundWinDialog>
    {
        [SerializeField] private Text _rewardAmount = null;
        [SerializeField] private RectTransform _animationEmitter = null;

        public override void OnShow()
        {
            base.OnShow();
            _rewardAmount.text = _model.scores.ToString();
        }

        public void OnCollectRewardButtonPressed()
        {
            // The league panel is told before the request so it can wait for the flying points
            // instead of jumping to the new value.
            if (LeagueStatPanel.currentVisible != null)
                LeagueStatPanel.currentVisible.WillManuallyChangeValue();
            _model.CollectReward();
        }

        public void CompleteRewardCollection()
        {
            SingletonMonoBehaviour<FlyingPrizesAnimator>.instance.Animate(ProductType.LeaguePoints, _animationEmitter, _model.scores);
            // Flush runs its callback once the queued animation has finished, so the dialog hides
            // only after the points land.
            SingletonMonoBehaviour<FlyingPrizesAnimator>.instance.Flush(CompleteAnimationAndHide);
        }

        public void FailRewardCollection()
        {
            CompleteAnimationAndHide();
        }

        private void CompleteAnimationAndHide()
        {
            // Runs on both the success and the failure path, so the panel leaves manual mode
            // either way.
            if (LeagueStatPanel.currentVisible != null)
                LeagueStatPanel.currentVisible.CancelManualChanging();
            Hide();
        }
    }
}

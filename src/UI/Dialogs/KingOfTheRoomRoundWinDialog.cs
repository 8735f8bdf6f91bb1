/*
 * Round-win dialog model. OnShow checks the parameter the same way the round-ended dialog does and
 * stores the scores and close callback. The dialog reports that it cannot be closed. CollectReward
 * asks the reward collector to collect, with success and failure callbacks. Each callback routes
 * to the view, which ends by hiding the dialog, and hiding runs the close callback.
 */
using System;
using System.Collections;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.UI.Dialogs
{
    [DialogResource("KingOfTheRoomRoundWinDlg", typeof(KingOfTheRoomRoundWinDialogView))]
    public class KingOfTheRoomRoundWinDialog : ADialogWithStatistics<KingOfTheRoomRoundWinDialogView>
    {
        public int scores { get; private set; }
        private Action _onClose;
        
        /// <summary>
        /// With closing refused, the dialog leaves through the view's Hide, after collection
        /// succeeds or fails.
        /// </summary>
        public override bool canClose { get { return false; } }

        public override IEnumerator OnShow(ProgressState state, object parameter = null)
        {
            if (parameter == null)
            {
                Debug.LogError("Missing parameter");
                return null;
            }
            KingOfTheRoomRoundWinDialogData data = parameter as KingOfTheRoomRoundWinDialogData;
            if (data == null)
            {
                Debug.LogError("Error typecasting parameter");
                return null;
            }
            
            _onClose = data.onClose;
			scores = data.scores;
			
			return base.OnShow(state, parameter);
        }
        
        public override void OnHide()
        {
            if (_onClose != null)
                _onClose();

            base.OnHide();
        }

        /// <summary>
        /// Only the success path leads to the flying points animation; failure just logs and hides.
        /// </summary>
        public void CollectReward()
        {
            _game.kingOfTheRoomController.rewardCollector.CollectReward(
                OnRewardCollectionCompleted,
                OnRewardCollectionFailed
            );
        }

        private void OnRewardCollectionFailed()
        {
            Debug.LogError("Failed to collect reward");
            _view.FailRewardCollection();
        }

        private void OnRewardCollectionCompleted()
        {
            _view.CompleteRewardCollection();
        }
    }
}

/*
 * Dialog model for the free novice coin bonus. After the base show routine, it passes the
 * configured offers data to its view, but only when the bonus is enabled and both the config
 * object and its offers data exist. Picking up the coins sets a PlayerPrefs flag, warns the
 * visible coins panel that its value will change by hand, and starts a task that sends the bonus
 * request to the backend. If the request fails, the view hides. If it succeeds, the view plays its
 * day animation.
 */
using System.Collections;
using Kiss.Config;
using Kiss.Network;
using Kiss.UI.Room;
using UnityEngine;
using Mellemex.Utils;
using Kiss.Utils;

namespace Kiss.UI.Dialogs
{
    [DialogResource("FreeNoviceCoinsDlg", typeof(FreeNoviceCoinsDialogView))]
    public class FreeNoviceCoinsDialog : ADialogWithStatistics<FreeNoviceCoinsDialogView>
    {
        public override bool canClose { get { return false; } }

        public override IEnumerator OnShow(ProgressState state, object parameter = null)
        {
            yield return state.SafeContinue(base.OnShow(state, parameter));
            
            if(SingletonMonoBehaviour<GameConfig>.instance.freeNoviceBonusEnabled && SingletonMonoBehaviour<GameConfig>.instance.freeNoviceBonusConfig != null && SingletonMonoBehaviour<GameConfig>.instance.freeNoviceBonusConfig.freeNoviceBonusOffersData != null)
                _view.Initialize(SingletonMonoBehaviour<GameConfig>.instance.freeNoviceBonusConfig.freeNoviceBonusOffersData);
        }

        public void GetFreeCoins()
        {
            PlayerPrefs.SetInt(PlayerPrefsKeys.freeNoviceCoinsDialogShownFirstTime, 1);

            // CoinsPanel.currentVisible is null when no coins panel is on screen, so the warning
            // is skipped.
            if(CoinsPanel.currentVisible != null)
                CoinsPanel.currentVisible.WillManuallyChangeValue();
            
            FunctionalTask task = new FunctionalTask(RequestServerForCoins);
            task.Start();
        }

        private IEnumerator RequestServerForCoins(ProgressState state)
        {
            GetFreeNoviceBonusRequest request = new GetFreeNoviceBonusRequest();
            ProgressWithResultState<GetFreeNoviceBonusResponse> stateResponse = new ProgressWithResultState<GetFreeNoviceBonusResponse>();
            yield return stateResponse.SafeContinue(_game.backendConnection.SendServerRequestAsync<GetFreeNoviceBonusRequest, GetFreeNoviceBonusResponse>(stateResponse, request));
            
            // Both outcomes end in Hide: directly on failure, or through the animation's callback
            // on success.
            if(stateResponse.isFailed)
                _view.Hide();
            else
                _view.ShowAnim();
        }
    }
}

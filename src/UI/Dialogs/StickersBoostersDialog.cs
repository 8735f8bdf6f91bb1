/*
 * Dialog for buying a sticker booster. On show it sends view statistics with the show parameter as
 * a string and sets up the view. BuyStickers runs as a task. It checks the coin balance, deducts
 * the price locally and sends the buy request. Then it either uncovers the received stickers and
 * stores the new booster state, or returns the coins if the request failed.
 */
using System.Collections;
using System.Collections.Generic;
using Kiss.Albums;
using Kiss.Config;
using Kiss.InGameNotification;
using Kiss.Network;
using Kiss.Stats;
using Kiss.UI.Dialogs.StickersBooster;
using Kiss.UI.Effects;
using Kiss.UI.Room;
using Kiss.Statistics;
using Mellemex.Utils;

namespace Kiss.UI.Dialogs
{
	[DialogResource("StickersBoostersDlg", typeof(StickersBoostersDialogView))]
	public class StickersBoostersDialog : ADialogWithStatistics<StickersBoostersDialogView>
    {
        public StickersBoostersDialog()
		{
		}

        public override IEnumerator OnShow(ProgressState state, object parameter = null)
		{
            Statistic.Send(LogKeys.stickersBoostersDialogView, string.Empty, parameter != null ? parameter as string : string.Empty);
            _view.Initialize(true, _game.inGameNotificationController);
            
            Statistic.Send(LogKeys.saleX2ContestDialogOpened);

            yield return state.SafeContinue(base.OnShow(state, parameter));
		}

		public IEnumerator BuyStickers(ProgressState state)
		{
			// With 30 coins and a 50-coin booster, the not-enough-money dialog asks for 20 more
			// and the task fails with an error.
			if (_game.playerStats.money.value < (ulong)_game.playerStats.stickersBoosters.coins)
			{
				SingletonMonoBehaviour<KissUI>.instance.ShowNotEnoughMoneyDialog(NotEnoughMoneyReason.BuyStickerBooster, (ulong)_game.playerStats.stickersBoosters.coins - _game.playerStats.money.value);
				state.error = "not enough money";
				yield break;
			}

			// Coins are taken before the request so the UI updates at once. The else branch below
			// puts them back if the request fails.
			_game.playerStats.money.local -= (ulong)_game.playerStats.stickersBoosters.coins;
			ProgressWithResultState<BuyStickersBoosterResponse> requestState = state.SeparateSubProgressWithResult<BuyStickersBoosterResponse>(1);
			yield return state.SafeContinue(_game.backendConnection.SendServerRequestAsync<BuyStickersBoosterRequest, BuyStickersBoosterResponse>
				(requestState, new BuyStickersBoosterRequest()));

			if (state.isSuccess)
			{
                yield return state.SafeContinue(_view.Uncover(requestState.result.receivedStickersIds));
				// The new booster state is saved only after the uncover coroutine has finished.
				_game.playerStats.stickersBoosters = requestState.result.stickersBoosters;
			}
			else
			{
				_game.playerStats.money.local += (ulong)_game.playerStats.stickersBoosters.coins;
			}
		}
        #region PrivateFunctions
        private void OnTimerEnd()
        {
            _view.Hide();
        }
        #endregion
    }
}

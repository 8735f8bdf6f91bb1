/*
 * Sells a special offer of league points for coins. The show parameter fills the view. Buying
 * deducts the coins locally, refreshes the visible coins panel and marks the league panel as
 * changing by hand. It then starts the buy request, after which the view either plays the prize
 * animation or hides.
 */
using System.Collections;
using Kiss.Network;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.UI.Dialogs
{
	[DialogResource("SpecialOfferDlg", typeof(SpecialOfferDialogView))]
	public class SpecialOfferDialog : ADialog<SpecialOfferDialogView>
	{
		public SpecialOfferDialog()
		{
		}

		public override IEnumerator OnShow(ProgressState state, object parameter = null)
		{
			yield return state.SafeContinue(base.OnShow(state, parameter));

            if (parameter != null)
            {
                var specialOfferData = parameter as SpecialOfferShow;
                _view.Initialize(specialOfferData);
            }
		}

		#region Public Functions
		public void BuyOffer(ulong cost)
		{
			// The balance is lowered before the server answers, so the coins panel shows the new
			// amount at once.
			_game.playerStats.money.local -= cost;
            if (CoinsPanel.currentVisible != null)
            {
                CoinsPanel.currentVisible.UpdateValue();
            }
            if (LeagueStatPanel.currentVisible != null)
            {
                LeagueStatPanel.currentVisible.WillManuallyChangeValue();
            }

			FunctionalTask task = new FunctionalTask(SpecialOfferBuy);
            task.Start();
		}
		#endregion

		#region Private Functions
		private IEnumerator SpecialOfferBuy(ProgressState state)
		{
			ProgressWithResultState<SpecialOfferBuyResponse> requestState = state.SubProgressWithResult<SpecialOfferBuyResponse>(1);
			yield return state.SafeContinue(_game.backendConnection.SendServerRequestAsync<SpecialOfferBuy, SpecialOfferBuyResponse>(requestState, new SpecialOfferBuy()));

			// On success the view's CompleteBuy ends the league panel's manual change after the
			// points finish flying.
			if (requestState.result.success)
			{
                _view.CompleteBuy();
			}
			else
			{
                _view.Hide();
				Debug.LogError("SpecialOfferBuy.result.success false");
			}
		}
		#endregion
	}
}

/*
 * Runs the x2 league sale dialog. On show it passes the sales controller's league finish time to
 * the view's timer and subscribes to the timer's end, which hides the view. OnHide unsubscribes,
 * so a later show doesn't add a second handler.
 */
using System.Collections;
using Kiss.Sales;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.UI.Dialogs
{
	[DialogResource("SalesX2Dlg", typeof(SalesX2DialogView))]
	public class SalesX2Dialog : ADialogWithStatistics<SalesX2DialogView>
	{
        public SalesX2Dialog()
		{
		}

		public override IEnumerator OnShow(ProgressState state, object parameter = null)
		{
            _view.Initialize(SingletonMonoBehaviour<SalesController>.instance.x2League.finishTime);
			_view.timer.onTimerEnded += OnTimerEnd;
			yield return state.SafeContinue(base.OnShow(state, parameter));
		}

		public override void OnHide()
		{
			base.OnHide();
			_view.timer.onTimerEnded -= OnTimerEnd;
		}

		/// <summary>
		/// Opens the bank when it can be shown, otherwise the IAP-not-initialized dialog.
		/// </summary>
		public void GoToCoinsShop()
		{
			if(BankDialog.CanShow())
			{
				_game.uiManager.ShowDialog<BankDialog>();
			}
			else
			{
				_game.uiManager.ShowDialog<IapsNotInitializedDialog>();
			}
		}

        #region Private Functions
		private void OnTimerEnd()
		{
			_view.Hide();
		}
        #endregion
	}
}

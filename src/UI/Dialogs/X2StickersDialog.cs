/*
 * Runs the stickers-multiplier sales dialog. OnShow fills the view with the configured sale finish
 * time. It subscribes to the view's timer so the dialog hides when the sale ends, logs an open
 * statistic, then continues the base show. GoToAlbums loads the album screen through the loading
 * screen unless it is already current, then hides.
 */
using System.Collections;
using Kiss.Config;
using Kiss.Statistics;
using Kiss.Utils;
using Mellemex.Utils;

namespace Kiss.UI.Dialogs
{
	[DialogResource("SalesX2StickersDlg", typeof(X2StickersDialogView))]
	public class X2StickersDialog : ADialogWithStatistics<X2StickersDialogView>
	{
		public override IEnumerator OnShow(ProgressState state, object parameter = null)
		{
			_view.Initialize(SingletonMonoBehaviour<GameConfig>.instance.sales.stickers.finishTime);
			_view.timer.onTimerEnded += OnTimerEnd;

			Statistic.Send(LogKeys.saleX2StickersDialogOpened);
			yield return state.SafeContinue(base.OnShow(state, parameter));
		}

		public override void OnHide()
		{
			base.OnHide();
			// This removes the handler added in OnShow, so repeated shows do not stack extra timer
			// callbacks.
			_view.timer.onTimerEnded -= OnTimerEnd;
		}

		public void GoToAlbums()
		{
			if (SingletonMonoBehaviour<UIManager>.instance.currentScreen.GetType() != typeof(Albums.AlbumScreen))
			{
				FunctionalTaskWithParameter<string> task = new FunctionalTaskWithParameter<string>(SingletonMonoBehaviour<UIManager>.instance.ShowScreenAsync<Albums.AlbumScreen>, "from_x2_stickers_promo");
				// The second argument is true only when the album screen is not cached yet.
				SingletonMonoBehaviour<LoadingScreen>.instance.Show(task, !SingletonMonoBehaviour<UIManager>.instance.IsScreenCached<Albums.AlbumScreen>());
			}

			_view.Hide();
		}

		private void OnTimerEnd()
		{
			_view.Hide();
		}
	}
}

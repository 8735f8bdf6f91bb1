/*
 * Shows a time-limited album sale offer. The static properties let callers check that the current
 * time lies inside a fixed sale window and that at least 6 hours have passed since the last show.
 * OnShow stores the show time, sets the view's countdown to the window end and subscribes
 * OnTimerEnd so the dialog hides when the countdown runs out; OnHide removes that handler.
 * GoToAlbum opens the album screen behind the loading screen.
 */
using System;
using System.Collections;
using Kiss.UI.Albums;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using Object = System.Object;

namespace Kiss.UI.Dialogs
{
    [DialogResource("SaleAlbumTemporaryDlg", typeof(SaleAlbumTemporaryDialogView))]
    public class SaleAlbumTemporaryDialog : ADialogWithStatistics<SaleAlbumTemporaryDialogView>
    {
        private const long _saleTimeBegin = 1556485201L;
        private const long _saleTimeEnd = 1556658001L;

        public static bool canShowByDate
        {
            get
            {
                // Both bounds are exclusive, so the exact start and end moments of the window do
                // not count.
                return DateTime.Now > DateUtils.ConvertToDateTime(_saleTimeBegin) && DateTime.Now < DateUtils.ConvertToDateTime(_saleTimeEnd);
            }
        }

        public static bool canShowByDelay
        {
            get
            {
                // A missing or unparseable stored time allows the dialog to show.
                DateTime date;
                if(PlayerPrefs.HasKey(PlayerPrefsKeys.aprilSaleShownDate) && DateTime.TryParse(PlayerPrefs.GetString(PlayerPrefsKeys.aprilSaleShownDate), out date))
                {
                    return(DateTime.Now - date).TotalHours >= 6;
                }
                return true;
            }
        }

        public override IEnumerator OnShow(ProgressState state, object parameter = null)
        {
            // Stored as a DateTime.ToString string so canShowByDelay can parse it back.
            PlayerPrefs.SetString(PlayerPrefsKeys.aprilSaleShownDate, DateTime.Now.ToString());
            _view.Initialize(DateUtils.ConvertToDateTime(_saleTimeEnd));
            // Added on each show and removed in OnHide, which keeps handlers from stacking across
            // shows as long as each show ends in OnHide.
            _view.timer.onTimerEnded += OnTimerEnd;

            yield return state.SafeContinue(base.OnShow(state, parameter));
        }

        public override void OnHide()
        {
            base.OnHide();
            _view.timer.onTimerEnded -= OnTimerEnd;
        }

        public void GoToAlbum()
        {
            var task = new FunctionalTaskWithParameter<string>(SingletonMonoBehaviour<UIManager>.instance.ShowScreenAsync<AlbumScreen>, "from_april_sale");
            // Passes "from_april_sale" as the screen parameter, and true as the second argument
            // only when AlbumScreen is not cached yet.
            SingletonMonoBehaviour<LoadingScreen>.instance.Show(task, !SingletonMonoBehaviour<UIManager>.instance.IsScreenCached<AlbumScreen>(), false);
        }

        private void OnTimerEnd()
        {
            _view.Hide();
        }
    }
}

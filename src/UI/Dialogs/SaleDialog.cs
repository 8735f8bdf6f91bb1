/*
 * Shows the coins sale promo with a queue weight of 10. canShowByDelay allows a show when more
 * than 2 hours have passed since the last one, stored as a local time string. OnShow logs the
 * show, stores that time, sets up the view's animation, and can queue the same dialog once more
 * while a sale of the "blackfriday" type is close to its end.
 */
using System;
using System.Collections;
using Kiss.Config;
using Kiss.Statistics;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Dialogs
{
    [DialogResource("SaleDlg", typeof(SaleDialogView))]
    public class SaleDialog : ADialogWithStatistics<SaleDialogView>
    {
        private const int _delayInHours = 2;

        public override int queueWeight
        {
            get { return 10; }
        }

        public static bool canShowByDelay
        {
            get
            {
                var delay = new TimeSpan(_delayInHours, 0, 0);

                DateTime date;
                if(PlayerPrefs.HasKey(PlayerPrefsKeys.coinsSalePromoShownDate) && DateTime.TryParse(PlayerPrefs.GetString(PlayerPrefsKeys.coinsSalePromoShownDate), out date))
                {
                    // Strictly more than 2 hours; a gap of exactly 2 hours still blocks the show.
                    return DateTime.Now - date > delay;
                }

                return true;
            }
        }

        public override IEnumerator OnShow(ProgressState state, object parameter = null)
        {
            Statistic.Send(LogKeys.coinsSalePromoShown);
            PlayerPrefs.SetString(PlayerPrefsKeys.coinsSalePromoShownDate, DateTime.Now.ToString());
            _view.InitializeCustomAnimation();

            // Both sales and coinsSale are checked here because TryRepeatShow reads coinsSale
            // without checking it.
            if(SingletonMonoBehaviour<GameConfig>.instance.sales!=null && SingletonMonoBehaviour<GameConfig>.instance.sales.coinsSale != null)
            {
                TryRepeatShow();
            }

            // OnShow has no yield, so it is not an iterator: the statements above run as soon as
            // it is called, before the caller iterates the returned base enumerator.
            return base.OnShow(state, parameter);
        }

        public void TryRepeatShow()
        {
            if(!string.IsNullOrEmpty(SingletonMonoBehaviour<GameConfig>.instance.sales.coinsSale.type) 
               && SingletonMonoBehaviour<GameConfig>.instance.sales.coinsSale.type == "blackfriday")
            {
                // Queues another show only for an active sale with under 7200 seconds left; for
                // example, 1 hour left gives 3600 and queues it, while 3 hours left gives 10800
                // and does not.
                if(SingletonMonoBehaviour<GameConfig>.instance.sales.coinsSale.isActive && (int)(SingletonMonoBehaviour<GameConfig>.instance.sales.coinsSale.finishTime - DateTime.Now).TotalSeconds < 7200)
                {
                    SingletonMonoBehaviour<KissUI>.instance.ShowDialogWhenPossible<SaleDialog>();
                }
            }
        }  
    }
}

/*
 * Shows the magical kiss promo dialog, records when it was shown, and starts purchases of its
 * pack. The saved show time limits how often the promo may appear, and each show and purchase
 * outcome is sent to statistics.
 */
using Kiss.IAP;
using Kiss.Sales;
using Kiss.Statistics;
using Mellemex.Utils;
using System.Collections;
using UnityEngine;

namespace Kiss.UI.Dialogs
{
    [DialogResource("MagicalKissDlg", typeof(MagicalKissDialogView))]
    public class MagicalKissDialog : ADialogWithStatistics<MagicalKissDialogView>
    {
        /// <summary>
        /// True when no show time is stored or the stored value cannot be parsed; otherwise true
        /// only once 4 hours have passed, so a promo shown at 10:00 is allowed again from 14:00.
        /// </summary>
        public static bool canShowByDelay
        {
            get
            {
                System.DateTime previousDate;
                if (PlayerPrefs.HasKey(PlayerPrefsKeys.magicalKissShownDate) && System.DateTime.TryParse(PlayerPrefs.GetString(PlayerPrefsKeys.magicalKissShownDate), out previousDate))
                {
                    return (System.DateTime.Now - previousDate).TotalHours >= 4;
                }
                return true;
            }
        }

        private string _statisticPlace;

        public override IEnumerator OnShow(ProgressState state, object parameter = null)
        {
            // A string parameter sets the statistics place; any other parameter keeps the previous
            // value.
            if (parameter != null && parameter is string)
            {
                _statisticPlace = (string)parameter;
            }
            Statistic.Send(LogKeys.magicKissPromoShown, string.Empty, _statisticPlace);
            // Saves the current local time as text, which canShowByDelay parses on later checks.
            PlayerPrefs.SetString(PlayerPrefsKeys.magicalKissShownDate, System.DateTime.Now.ToString());
            _view.Initialize(); // need to init before OnShow() for existing flying coins state in correct order
            _view.InitializeCustomAnimation();
            yield return base.OnShow(state, parameter);
        }

        public void PurchasePack(string sku, System.Action onSucceed, System.Action<string> onFailed)
        {
            Statistic.Send(LogKeys.purchasePopupBuyClick, sku);
            // The purchase call is wrapped in a task with the SKU, a fixed source tag and the
            // current magic kiss sale id. All result handlers are attached before Start, so none
            // of them can miss the result.
            var puchasePackTask = new FunctionalTaskWith3Parameters<string, string, int>(MobilePayments.instance.PurchasePack, sku, "magic_kiss", SalesController.instance.magicKiss.saleId);
            puchasePackTask.onCompleted += onSucceed;
            puchasePackTask.onCompleted += () => Statistic.Send(LogKeys.purchaseMagicKissSuccess, sku);
            puchasePackTask.onFailed += onFailed;
            puchasePackTask.onFailed += error => Statistic.Send(LogKeys.purchaseMagicKissFailed, sku, error);
            puchasePackTask.Start();
        }
    }
}

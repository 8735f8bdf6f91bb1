/*
 * Shows the coins-sale promo. The content key, sale percent and finish time come from the coins
 * sale in the game config. The shop button sends a statistic and opens the bank dialog, or the
 * IAPs-not-initialized dialog when the bank can't be shown, then hides this one.
 */
using System;
using Kiss.Config;
using Kiss.Statistics;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Dialogs
{
    public class SaleDialogView : CustomVisualizationAnimatedAppearMultiDialogView<SaleDialog>
    {
        public SaleDialogView()
        {
        }

        public override string GetContentKey()
        {
            return SingletonMonoBehaviour<GameConfig>.instance.sales.coinsSale.type;
        }

        protected override ADialogContentParams GetContentParams()
        {
            int salePercent = SingletonMonoBehaviour<GameConfig>.instance.sales.coinsSale.percent;
            // Seconds left are truncated toward zero, so 90.7 s left gives 90. The value turns
            // negative once the finish time has passed.
            int leftTime = (int)(SingletonMonoBehaviour<GameConfig>.instance.sales.coinsSale.finishTime - DateTime.Now).TotalSeconds;
            return new SaleDialogContentParams { salePercent = salePercent, leftTime = leftTime, hide = Hide };
        }

        public void OnGoToShopPressed()
        {
            Statistic.Send(LogKeys.coinsSalePromoShopClicked);
            if (BankDialog.CanShow())
            {
                SingletonMonoBehaviour<UIManager>.instance.ShowDialog<BankDialog>("sale_promo");
            }
            else
            {
                SingletonMonoBehaviour<UIManager>.instance.ShowDialog<IapsNotInitializedDialog>(null);
            }
            Hide();
        }
    }
}

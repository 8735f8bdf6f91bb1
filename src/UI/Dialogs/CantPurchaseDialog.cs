/*
 * Shows a failed-purchase notice. When a FailedPurchaseInfo is passed, its pack name and
 * transaction id are copied into the view, for display and for the support request.
 */
using System.Collections;
using Mellemex.Utils;
using Kiss.Statistics;
using Kiss.IAP;

namespace Kiss.UI.Dialogs
{
    [DialogResource("CantPurchaseDlg", typeof (CantPurchaseDialogView))]
    public class CantPurchaseDialog : ADialogWithStatistics<CantPurchaseDialogView>
    {
        public override IEnumerator OnShow(ProgressState state, object parameter = null)
        {
            yield return state.SafeContinue(base.OnShow(state, parameter));

            if (parameter != null)
            {
                var info = parameter as FailedPurchaseInfo;
                _view.itemName = info.packName;
                _view.orderId = info.transactionId;
            }
        }
    }
}

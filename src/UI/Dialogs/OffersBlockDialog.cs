/*
 * Runs the dialog that lists the current offers. While the dialog is shown, it subscribes to the
 * offers controller's update event and refreshes the view; OnHide unsubscribes. Each Show method
 * opens the dialog for one offer type, tagged with the same placement string.
 */
using System.Collections;
using Kiss.Config;
using Kiss.Network.Events;
using Kiss.Statistics;
using Kiss.UI.Dialogs;
using Mellemex.Utils;

namespace Kiss.UI.Dialogs
{
    [DialogResource("OffersBlockDlg", typeof(OffersBlockDialogView))]
    public class OffersBlockDialog : ADialogWithStatistics<OffersBlockDialogView>
    {
        const string fromPlc = "fromOffersBlock";

        public override IEnumerator OnShow(ProgressState state, object parameter = null)
        {
            // Paired with the removal in OnHide. Showing without hiding would subscribe the
            // handler twice.
            OffersController.instance.onUpdateOffer += UpdateOffer;
            _view.InitializeCustomAnimation();
            yield return state.SafeContinue(base.OnShow(state, parameter));
        }

        public override void OnHide()
        {
            OffersController.instance.onUpdateOffer -= UpdateOffer;
            base.OnHide();
        }

        public void ShowKissDialog()
        {
            // When the magic kiss sale is inactive nothing opens, though the view still closes
            // after the click.
            if(Sales.SalesController.instance.magicKiss.isActive)
            {
                KissUI.instance.ShowDialogImmediately<MagicalKissDialog>(fromPlc);
            }
        }

        public void ShowMagicBoxDialog()
        {
            if(MagicBoxesController.instance.isBoxesAvailable)
            {
                MagicBoxesController.instance.ShowMagicBoxesDialog(fromPlc, false);
            }
        }

        public void ShowCoinsSaleDialog()
        {
            KissUI.instance.ShowDialogImmediately<SaleDialog>(fromPlc);
        }

        public void ShowNiceOffersDialog(NiceOfferType type)
        {
            // The type is set first so the nice offers dialog opens on the chosen offer.
            NiceOffersController.instance.SetNiceOfferType(type);
            KissUI.instance.ShowDialogImmediately<NiceOffersDialog>(fromPlc);
        }

        void UpdateOffer()
        {
            _view.UpdateOffers();
        }
    }
}

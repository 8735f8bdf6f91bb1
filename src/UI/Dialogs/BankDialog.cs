/*
 * Bank dialog model. Showing it logs the opening place, builds the pack list in the view and
 * publishes itself through currentVisible until hidden. Purchases run as a task through the
 * payments service; on success the caller's callback runs, then the bonus products saved for that
 * purchase are granted. The view is kept across hides, and the dialog is not queued.
 */
using System;
using System.Collections;
using Kiss.Config;
using Kiss.IAP;
using Kiss.Statistics;
using Mellemex.Utils;

namespace Kiss.UI.Dialogs
{
    [DialogResource("BankDlg", typeof(BankDialogView))]
    public class BankDialog : ADialogWithStatistics<BankDialogView>
    {
        private string _statisticPlace;
        private SaleBonus _currentPackBonuses;
        private const string fromPlc = "bankAutoShow";

        public static BankDialog currentVisible { get; private set; }

        public override bool destroyingOnHide
        {
            get { return false; }
        }

        public bool isCoinsAnimating
        {
            get { return _view.isCoinsAnimating; }
        }

        public override bool queued
        {
            get { return false; }
        }

        public static bool CanShow()
        {
            return MobilePayments.instance.isInitialized;
        }

        public override IEnumerator OnShow(ProgressState state, object parameter = null)
        {
            yield return state.SafeContinue(base.OnShow(state, parameter));

            // A non-string parameter keeps the place from the previous show, or null on the first
            // show.
            if (parameter is string)
            {
                _statisticPlace = (string)parameter;
            }

            Statistic.Send(LogKeys.moneyAddClick, string.Empty, _statisticPlace);
            _view.Initialize();
            currentVisible = this;
        }

        public override void OnHide()
        {
            currentVisible = null;
        }

        public void PurchasePack(string skuId, SaleBonus bonuses = null, Action onSucceed = null, Action<string> onFailed = null)
        {
            Statistic.Send(LogKeys.purchasePopupBuyClick, skuId, _statisticPlace);

            // Only the latest pack's bonuses are kept, so AddProductsOfSale grants whatever the
            // last PurchasePack call stored.
            _currentPackBonuses = bonuses;
            var task = new FunctionalTaskWith2Parameters<string, string>((state, sku, place) => MobilePayments.instance.PurchasePack(state, sku, place), skuId, _statisticPlace);
            // Handlers are added in this order, so onSucceed runs before the bonus products are
            // added; onFailed receives the failure string.
            task.onCompleted += onSucceed;
            task.onCompleted += AddProductsOfSale;
            task.onFailed += onFailed;
            task.Start();
        }

        public void BonusButtonAction(string skuId)
        {
            Statistic.Send(LogKeys.purchasePopupBonusClick, skuId, _statisticPlace);
        }

        public void CheckMagicBoxDialog()
        {
            if (!GameConfig.instance.dontShowMagicBoxDialog && MagicBoxesController.instance.isBoxesAvailable)
            {
                MagicBoxesController.instance.ShowMagicBoxesDialog(fromPlc, false);
            }
        }

        void AddProductsOfSale()
        {
            // No bonus, or a bonus without products, grants nothing.
            if (_currentPackBonuses != null && _currentPackBonuses.products != null)
            {
                foreach (var elem in _currentPackBonuses.products)
                {
                    _game.playerStats.AddProduct(elem.productId, (ulong)elem.count);
                }
            }
        }
    }
}

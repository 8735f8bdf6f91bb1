/*
 * Runs the dialog shown when the player lacks coins. OnShow stores the shortfall and the reason
 * from a Parameters object. GetBestPack picks the store pack to offer, and BuyPack runs the
 * purchase as a task that reports back to the view's callbacks. After the view hides,
 * CheckMagicBoxDialog may open the magic boxes dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using Kiss.UI.CoinsStore;
using Kiss.Config;
using Mellemex.Utils;
using Kiss.UI.Effects;
using Kiss.UI.Dialogs;
using Kiss.Utils;
using Kiss.IAP;
using Kiss.Statistics;
using Mellemex.Socnet;

namespace Kiss.UI.Dialogs
{
    [DialogResource("NotEnoughMoneyDlg", typeof(NotEnoughMoneyDialogView))]
    public class NotEnoughMoneyDialog : ADialogWithStatistics<NotEnoughMoneyDialogView>
    {
        public class Parameters
        {
            public ulong value;
            public NotEnoughMoneyReason reason;
        }

        private const string fromPlc = "NotMoneyAutoShow";
        /// <summary>
        /// A default instance means requiredMoney is 0 and the reason is the enum default if the
        /// dialog is shown without Parameters.
        /// </summary>
        private Parameters _parameters = new Parameters();

        public override bool queued
        {
            get { return false; }
        }

        public ulong requiredMoney
        {
            get { return _parameters.value; }
        }
		
        public void BuyPack(string skuId, Action onSuccess, Action<string> onFailed)
        {
            Statistic.Send(LogKeys.popupNeedMoneyBuyClick, skuId, _parameters.reason.ToString());

            if (CoinsPanel.currentVisible != null)
            {
                // Warns the visible coins panel that its value will change by hand. The view's
                // OnFailed undoes this with CancelManualChanging.
                CoinsPanel.currentVisible.WillManuallyChangeValue();
            }
            var task = new FunctionalTaskWith2Parameters<string, string>(
                MobilePayments.instance.PurchasePack,
                skuId,
                _parameters.reason.ToString()
            );
            task.onCompleted += onSuccess;
            task.onFailed += onFailed;
            task.Start();
        }

        public override IEnumerator OnShow(ProgressState state, object parameter = null)
        {
            yield return state.SafeContinue(base.OnShow(state, parameter));
            // Any other parameter type keeps the previously stored Parameters.
            if (parameter is Parameters)
            {
                _parameters = (Parameters)parameter;
            }
        }

        public void CheckMagicBoxDialog()
        {
            if (!GameConfig.instance.dontShowMagicBoxDialog && MagicBoxesController.instance.isBoxesAvailable)
            {
                MagicBoxesController.instance.ShowMagicBoxesDialog(fromPlc, false);
            }
        }

        /// <summary>
        /// Returns the first pack, in the order GetPacksData yields them, whose coin count covers
        /// the shortfall, or the last pack if none does. It returns null when there are no packs.
        /// Example with packs of 100, 500 and 1000 coins: a shortfall of 300 gives 500, and a
        /// shortfall of 5000 gives 1000.
        /// </summary>
        public BankPackData GetBestPack()
        {
            BankPackData bestPack = null;
            foreach(var pack in MobilePayments.instance.GetPacksData())
            {
                bestPack = pack;
                if((ulong)pack.pack.count >= _parameters.value)
                    break;
            }

            return bestPack;
        }
    }
}

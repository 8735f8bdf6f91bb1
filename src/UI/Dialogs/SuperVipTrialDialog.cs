/*
 * Runs the super VIP trial offer: it records that the popup was shown, waits for the payment
 * system, and sells the trial pack. OnShow sends a shown-popup record without waiting for its
 * reply, then lets the view start LoadPack behind a spinner. LoadPack waits for MobilePayments and
 * either fills the view with the trial pack or hides it. PurchasePack runs the store purchase as a
 * task and reports the result through the callbacks given by the view.
 */
using Kiss.IAP;
using Kiss.UI.Vip;
using Mellemex.Utils;
using System.Collections;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Kiss.UI.Dialogs {
	[DialogResource("SuperVipTrialDlg", typeof(SuperVipTrialDialogView))]
	public class SuperVipTrialDialog : ADialogWithStatistics<SuperVipTrialDialogView> {
        public override IEnumerator OnShow(ProgressState state, object parameter = null) {
            yield return base.OnShow(state, parameter);
            ShownPopupSaveRequest request = new ShownPopupSaveRequest() {popup = PopupType.vip};
            // The reply is not awaited; the view starts as soon as the request is sent.
            _game.backendConnection.SendServerRequestAsync<ShownPopupSaveRequest, Newtonsoft.Json.Linq.JObject>(request);

            _view.Initialize();
        }

        /// <summary>
        /// The purchase is tagged with the superVip pack type and the trial popup as its source;
        /// onSuccess and onFailed fire when the task completes or fails.
        /// </summary>
        public void PurchasePack(string skuId, System.Action onSuccess, System.Action<string> onFailed) {
            FunctionalTaskWith3Parameters<string, string, string> purchaseTask = new FunctionalTaskWith3Parameters<string, string, string>(SingletonMonoBehaviour<MobilePayments>.instance.PurchasePack, skuId, PacksTypes.superVip, "fromTrialPopup");
            purchaseTask.onCompleted += onSuccess;
            purchaseTask.onFailed += onFailed;
            purchaseTask.Start();
        }

        /// <summary>
        /// Polls every 0.5 s for up to 5 s, which is at most ten checks. If payments are still not
        /// initialized, it hides the view and returns without completing the state. A missing trial
        /// pack also hides the view, but the state is completed in that case.
        /// </summary>
        public IEnumerator LoadPack(ProgressState state) {
            float waitTimer = 0f;
            while (!SingletonMonoBehaviour<MobilePayments>.instance.isInitialized && waitTimer < 5f) {
                yield return new WaitForSeconds(0.5f);
                waitTimer += 0.5f;
            }

            if (!SingletonMonoBehaviour<MobilePayments>.instance.isInitialized) {
                _view.Hide();
                yield break;
            }

            VipPackData packData = SingletonMonoBehaviour<MobilePayments>.instance.GetSuperVipTrialPackData();
            if (packData == null) {
                _view.Hide();
            }
            else {
                _view.InitializeTrialPack(packData);
            }

            state.Complete();
        }
    }
}

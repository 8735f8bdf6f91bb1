/*
 * Shared view model for the VIP screens. OnShowing records the source it is given and lets the
 * subclass set up its view. PurchasePack starts a payment task tagged as vip or super_vip, and on
 * success it runs the view's callback and drops any queued VipPromoDialog.
 */
using Kiss.Config;
using Kiss.IAP;
using Kiss.Stats;
using Kiss.Utils;
using Mellemex.Utils;
using System;
using System.Collections;

namespace Kiss.UI.Vip
{
  public abstract class VipScreenBase<TView> : AScreenViewModel<TView> where TView : IScreenView
  {
    private Action _onSuccess;
    private string _source;

    protected abstract void InitializeView();

    public override bool canGoBack => true;

    public override IEnumerator OnShowing(ProgressState state, object parameter)
    {
      string source = parameter as string;
      // A null, empty or non-string parameter keeps the source from an earlier showing.
      if (!string.IsNullOrEmpty(source))
        this._source = source;
      this.InitializeView();
      yield break;
    }

    public void GoPrevScreen()
    {
      FunctionalTask task = new FunctionalTask(new Func<ProgressState, IEnumerator>(SingletonMonoBehaviour<UIManager>.instance.ShowPreviousScreen));
      SingletonMonoBehaviour<LoadingScreen>.instance.Show(task, !SingletonMonoBehaviour<UIManager>.instance.IsPreviousScreenCached(1), false);
    }

    public void PurchasePack(string skuId, Action onSuccess, Action<string> onFailed)
    {
      bool superVipEnabled = SingletonMonoBehaviour<GameConfig>.instance.superVipEnabled;
      string type = superVipEnabled ? "super_vip" : "vip";
      // Only the latest success callback is kept, so a second purchase started before the first
      // completes replaces it.
      this._onSuccess = onSuccess;
      string offerSource = string.Empty;
      if (superVipEnabled)
        offerSource = !string.IsNullOrEmpty(this._source) ? this._source : "fromVipPage";
      FunctionalTaskWith3Parameters<string, string, string> task = new FunctionalTaskWith3Parameters<string, string, string>(new Func<ProgressState, string, string, string, IEnumerator>(SingletonMonoBehaviour<MobilePayments>.instance.PurchasePack), skuId, type, offerSource);
      task.onCompleted += new Action(this.OnSuccessPurchasePack);
      task.onFailed += onFailed;
      task.Start();
    }

    private void OnSuccessPurchasePack()
    {
      if (this._onSuccess != null)
        this._onSuccess();
      SingletonMonoBehaviour<KissUI>.instance.RemoveDialogFromQueue(typeof (Kiss.UI.Dialogs.VipPromoDialog));
    }
  }
}

/*
 * Shared view for the VIP screens: Initialize toggles the iOS rules and fills the pack cards with
 * store data, wiring each card's buy callback to the subclass's OnPurchasePackPressed. The help
 * button opens a web view, and the terms and policy buttons go through KissUI.
 */
using Kiss.Config;
using Kiss.IAP;
using Kiss.Stats;
using Mellemex.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Vip
{
  public abstract class VipScreenBaseView<TModel> : AScreenView<TModel> where TModel : IScreenViewModel
  {
    [SerializeField]
    protected List<VipPack> _packs;
    [SerializeField]
    protected Text commentText;
    [SerializeField]
    protected GameObject _iOSRules;
    /// <summary>
    /// Number of cards filled by the last Initialize.
    /// </summary>
    protected int _packsAmount;

    protected abstract void OnPurchasePackPressed(string sku, Action onSucceed, Action<string> onFailed);

    public virtual void Initialize()
    {
      this._iOSRules.SetActive(Application.platform == RuntimePlatform.IPhonePlayer);
      // Cards are first shown or hidden by the purchase flag alone, and the checks below may hide
      // them again.
      foreach (VipPack pack in this._packs)
        pack.gameObject.SetActive(SingletonMonoBehaviour<GameConfig>.instance.isVipPurchaseEnabled);
      if (!SingletonMonoBehaviour<GameConfig>.instance.isVipPurchaseEnabled)
      {
        if (this.commentText != null)
          this.commentText.gameObject.SetActive(false);
      }
      else
      {
        bool superVipEnabled = SingletonMonoBehaviour<GameConfig>.instance.superVipEnabled;
        IEnumerable<VipPackData> packsData = superVipEnabled ? SingletonMonoBehaviour<MobilePayments>.instance.GetSuperVipPacksData() : SingletonMonoBehaviour<MobilePayments>.instance.GetVipPacksData();
        // Every card is hidden when there is no pack data, when the player is already super VIP,
        // or when the player is VIP while super VIP is off. Because && binds tighter, isVip
        // matters only when super VIP is disabled.
        if (packsData == null || packsData.ToList<VipPackData>().Count == 0 || ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.isSuperVip || ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.isVip && !superVipEnabled)
        {
          foreach (VipPack pack in this._packs)
            pack.gameObject.SetActive(false);
          this.commentText.gameObject.SetActive(false);
        }
        else
        {
          this._packsAmount = 0;
          foreach (VipPackData vipPackData in packsData)
          {
            // Cards are filled in list order with one card per data item, so _packs needs at least
            // as many entries as packsData yields.
            this._packs[this._packsAmount].Initialize(vipPackData);
            this._packs[this._packsAmount].buyPack = new Action<string, Action, Action<string>>(this.OnPurchasePackPressed);
            ++this._packsAmount;
          }
        }
      }
    }

    public void OnHelpPressed() => SingletonMonoBehaviour<KissUI>.instance.ShowWebView(SingletonMonoBehaviour<GameConfig>.instance.vipSubscriptionsUrl);

    public void OnTermsButtonPressed() => SingletonMonoBehaviour<KissUI>.instance.OpenTermsAndConditions();

    public void OnPolicyButtonPressed() => SingletonMonoBehaviour<KissUI>.instance.OpenConfidentialityPolicy();
  }
}

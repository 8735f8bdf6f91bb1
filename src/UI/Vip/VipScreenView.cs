/*
 * Concrete view for the plain VIP screen that forwards pack purchases and the back button to its
 * VipScreen view model.
 */
using Kiss.Config;
using Mellemex.Utils;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Vip
{
  public class VipScreenView : VipScreenBaseView<VipScreen>
  {
    protected override void OnPurchasePackPressed(string sku, Action onSucceed, Action<string> onFailed) => this._viewModel.PurchasePack(sku, onSucceed, onFailed);

    public void OnBackButtonPressed() => this._viewModel.GoPrevScreen();
  }
}

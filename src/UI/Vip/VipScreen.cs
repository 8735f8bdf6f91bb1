/*
 * Plain VIP screen view model whose only view setup is calling VipScreenView.Initialize when the
 * screen is shown.
 */
using Kiss.IAP;
using Kiss.Stats;
using Mellemex.Utils;

namespace Kiss.UI.Vip
{
  [ScreenResource("VipScreen", typeof (VipScreenView))]
  public class VipScreen : VipScreenBase<VipScreenView>
  {
    protected override void InitializeView() => this._view.Initialize();
  }
}

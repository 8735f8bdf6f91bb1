/*
 * Builds the super VIP screen on top of the shared VIP pack view: after the base setup it picks a
 * reward layout from the configured experiment type, and it shows localized tooltips for the
 * hearts and coins help buttons. Pack purchases and the back button are forwarded to the
 * SuperVipScreen view model.
 */
using Kiss.Config;
using Kiss.Utils;
using Mellemex.Utils;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Vip
{
  [ScreenResource("SuperVipScreen", typeof(SuperVipScreenView))]
  public class SuperVipScreenView : VipScreenBaseView<SuperVipScreen>
  {
    [SerializeField]
    private Kiss.UI.Common.PopupWithText _hint;
    [SerializeField]
    private Text _amountText;
    [SerializeField]
    private SuperVipReward[] _superVipRewards;
    [SerializeField]
    private GameObject _reward;
    [SerializeField]
    private GameObject _rewardsScroll;
    [SerializeField]
    private GameObject _descriptionText;

    public override void Initialize()
    {
      base.Initialize();
      // The description is hidden only on iPhone, the reverse of the iOS rules toggled in the base
      // Initialize.
      this._descriptionText.SetActive(Application.platform != RuntimePlatform.IPhonePlayer);
      // For "svip" a single reward shows the count of the first product in the first rewards
      // variant, while "svip_coins" uses the scroll list instead; any other type leaves both
      // objects as set in the scene.
      if (SingletonMonoBehaviour<GameConfig>.instance.superVipConfig.experimentType == "svip")
      {
        this._reward.SetActive(true);
        this._rewardsScroll.SetActive(false);
        this._amountText.text = SingletonMonoBehaviour<GameConfig>.instance.superVipConfig.rewardsVariants[0].rewards.products[0].count.ToString();
      }
      if (!(SingletonMonoBehaviour<GameConfig>.instance.superVipConfig.experimentType == "svip_coins"))
        return;
      this._reward.SetActive(false);
      this._rewardsScroll.SetActive(true);
      // Reward entry i takes rewardsVariants[i], so the config needs at least as many variants as
      // there are entries.
      for (int index = 0; index < this._superVipRewards.Length; ++index)
        this._superVipRewards[index].Initialize(SingletonMonoBehaviour<GameConfig>.instance.superVipConfig.rewardsVariants[index]);
    }

    protected override void OnPurchasePackPressed(string sku, Action onSucceed, Action<string> onFailed) => this._viewModel.PurchasePack(sku, onSucceed, onFailed);

    public void OnBackButtonPressed() => this._viewModel.GoPrevScreen();

    public void PressHelpHearts(RectTransform rect)
    {
      string text = LocalizationData.instance.GetString("unity_super_vip_tooltip", "Earn <b>4 times more points</b> \nPoints are awarded only for the days you entered.");
      Rect screenRect = rect.GetScreenRect();
      this._hint.Show(screenRect, text, false, (Action) null);
    }

    public void PressHelpCoins(RectTransform rect)
    {
      string text = LocalizationData.instance.GetString("unity_super_vip_tooltip_coins", "Earn <b>4 times more coins</b> \nCoins are awarded only for the days you entered.");
      Rect screenRect = rect.GetScreenRect();
      this._hint.Show(screenRect, text, false, (Action) null);
    }
  }
}

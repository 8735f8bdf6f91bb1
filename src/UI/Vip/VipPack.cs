/*
 * Drives one VIP subscription card: Initialize fills the title, the total price and the per-week
 * price from a VipPackData, and the buy button hands the pack's sku to the buyPack callback set by
 * the owning screen view. The button stays disabled from the press until the success or failure
 * callback turns it back on.
 */
using Kiss.Config;
using Kiss.IAP;
using Kiss.Stats;
using Kiss.Utils;
using Mellemex.Utils;
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace Kiss.UI.Vip
{
  [RequireComponent(typeof (CanvasGroup))]
  public class VipPack : ValidateMonoBehaviour
  {
    [SerializeField]
    private Text _title;
    [SerializeField]
    private Text _costInWeek;
    [SerializeField]
    private Text _cost;
    [SerializeField]
    private bool titleInOneLine;
    [SerializeField]
    private Button _buyButton;
    [SerializeField]
    private GameObject _stiker;
    [SerializeField]
    private Text _stikerText;
    /// <summary>
    /// Set by VipScreenBaseView and invoked with the sku plus success and failure callbacks.
    /// </summary>
    public Action<string, Action, Action<string>> buyPack;
    private VipPackData _data;

    public bool visible
    {
      // Changes only the CanvasGroup's alpha and leaves its interactable and raycast settings
      // untouched.
      set
      {
        CanvasGroup component = this.GetComponent<CanvasGroup>();
        if (!(component != null))
          return;
        component.alpha = value ? 1f : 0f;
      }
    }

    public void Initialize(VipPackData data)
    {
      this.visible = true;
      this._data = data;
      // Integer division of the vipTime seconds by 86400 truncates before the rounding, so 2419200
      // gives 28 days and therefore 4 weeks.
      int days = Mathf.RoundToInt((float) ((ulong) data.pack.vipTime / 60UL / 60UL / 24UL));
      int weeks = days / 7;
      if (this.titleInOneLine)
        this._title.text = LocalizationData.instance.GetString("vip_n_days", "VIP \n{amount} days").Replace("{amount}", days.ToString()).Replace("\n", string.Empty);
      else
        this._title.text = LocalizationData.instance.GetString("vip_n_days", "VIP \n{amount} days").Replace("{amount}", days.ToString());
      string localizedPriceString = data.storeMetadata.localizedPriceString;
      // Swaps the first number in the store price string for the price divided by weeks, rounded
      // to two places: "$8.00" with a price of 8 over 4 weeks becomes "$2".
      string costInWeek = localizedPriceString.Replace(new Regex("\\d+\\s?\\d*\\.?\\,?\\d*").Match(localizedPriceString).Value, Math.Round((double) data.storeMetadata.localizedPrice / (double) weeks, 2).ToString());
      this._costInWeek.text = LocalizationData.instance.GetString("money_in_time", "{amount} in week").Replace("{currency}", string.Empty).Replace("{amount}", costInWeek);
      this._cost.text = localizedPriceString;
      this._buyButton.interactable = true;
      // The sticker is optional, and it is skipped unless both references are set.
      if (!(this._stiker != null) || !(this._stikerText != null))
        return;
      this.InitStiker();
    }

    public void OnBuyButtonPressed()
    {
      if (this.buyPack == null)
        return;
      this._buyButton.interactable = false;
      this.buyPack(this._data.pack.sku, new Action(this.OnPurchased), new Action<string>(this.OnFailed));
    }

    private void OnPurchased()
    {
      if (SingletonMonoBehaviour<GameConfig>.instance.superVipEnabled)
        SingletonMonoBehaviour<KissUI>.instance.ShowSuperVipCongratsDialog();
      this._buyButton.interactable = true;
    }

    private void InitStiker()
    {
      double discount = (double) this._data.pack.discount;
      // A zero or negative discount leaves the sticker's active state untouched.
      if (discount <= 0.0)
        return;
      this._stikerText.text = LocalizationData.instance.GetString("sale", "sale") + " " + discount.ToString() + "%";
      this._stiker.SetActive(true);
    }

    private void OnFailed(string error) => this._buyButton.interactable = true;
  }
}

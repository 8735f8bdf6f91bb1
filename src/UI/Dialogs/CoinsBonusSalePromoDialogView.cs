/*
 * Fills the coins bonus sale promo from config each time the view is enabled and makes the
 * continue button close it.
 */
using Kiss.Config;
using Kiss.UI.Effects;
using Kiss.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Dialogs
{
    public partial class CoinsBonusSalePromoDialogView : AnimatedAppearDialogView<CoinsBonusSalePromoDialog>
    {
        [SerializeField] private Button _continueButton = null;
        [SerializeField] private Text _cost = null;
        [SerializeField] private RawImage _background = null;
        [SerializeField] private Text _oldCost = null;
        [SerializeField] private Text _coinsAmount = null;
        [SerializeField] private Text _discount = null;

        private void OnEnable()
        {
            _continueButton.onClick.AddListener(this.Hide);
            // E.g. a configured discount of 30 reads -30%.
            _discount.text = "-" +GameConfig.instance.coinsBonusSale.discount + "%";
            _coinsAmount.text = GameConfig.instance.coinsBonusSale.coinsAmount.ToString();
            // Both prices are followed by the localized currency string, the old price shown
            // beside the current one.
            _cost.text = $"{GameConfig.instance.coinsBonusSale.price} {LocalizationData.instance.GetString("currency")}";
            _oldCost.text = $"{GameConfig.instance.coinsBonusSale.oldPrice} {LocalizationData.instance.GetString("currency")}";
        }
    }
}

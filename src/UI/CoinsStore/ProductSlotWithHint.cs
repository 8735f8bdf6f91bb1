/*
 * Shows one product in the coins store. It loads an icon from the config's image URL for the
 * product type and size, sets a count label, and picks a localized hint text by product type.
 * Initialize stores the type and count in read-only properties for other code to query, and
 * ChangeCountText can later replace just the label.
 */
using UnityEngine;
using UnityEngine.UI;
using Mellemex.Utils;
using Kiss.Config;
using Kiss.Utils;

namespace Kiss.UI.CoinsStore
{
    public class ProductSlotWithHint : ValidateMonoBehaviour
    {
        [SerializeField] private RemoteRawImage _icon;
        [SerializeField] private Text _count;
        [SerializeField] private HintPopup _hintPopup;
        [SerializeField] private Text _hintPopupText;

        public ProductType productType { get; private set; }
        /// <summary>
        /// Raw count as passed to Initialize; for Premium it is the value that the label divides
        /// down to days.
        /// </summary>
        public int count { get; private set; }
        public RemoteRawImage icon { get { return _icon; } }

        public void Initialize(ProductType productType, int count, ProductSize size)
        {
            // The image URL depends on both the product type and the requested size.
            _icon.Load(SingletonMonoBehaviour<GameConfig>.instance.GetProductImageUrl(productType, size));
            // Premium counts are divided by 60, 60 and 24 with integer division, which truncates
            // before the rounding call: 259200 gives 3 and 100000 gives 1, followed by the
            // localized short day suffix ("d" by default). Every other type shows the number
            // unchanged.
            string countText = productType != ProductType.Premium ? count.ToString() : Mathf.RoundToInt(count / 60 / 60 / 24) + " " + LocalizationData.instance.GetString("day_short", "d");
            _count.text = countText;
            this.productType = productType;
            this.count = count;

            // Each product type picks its own localization key with an English fallback; a type
            // not in this chain leaves the hint text from any earlier call unchanged.
            if (productType == ProductType.Coins)
                _hintPopupText.text = LocalizationData.instance.GetString("hint_coins", "Amount of coins");
            else if (productType == ProductType.Chance)
                _hintPopupText.text = LocalizationData.instance.GetString("hint_chance", "Amount of \"Increase chance\"");
            else if (productType == ProductType.Kick)
                _hintPopupText.text = LocalizationData.instance.GetString("hint_kick", "Amount of \"Kicks\"");
            else if (productType == ProductType.WheelOfFortune)
                _hintPopupText.text = LocalizationData.instance.GetString("hint_wheel", "Amount of \"Wheel of fortune\"");
            else if (productType == ProductType.LeaguePoints)
                _hintPopupText.text = LocalizationData.instance.GetString("hint_league_points", "Amount of league points");
            else if (productType == ProductType.ContestPoints)
                _hintPopupText.text = LocalizationData.instance.GetString("hint_contest_points", "Amount of contest points");
            else if (productType == ProductType.ClanPoints)
                _hintPopupText.text = LocalizationData.instance.GetString("hint_clan_league_points", "Amount of clan points");
            else if (productType == ProductType.Premium)
                _hintPopupText.text = LocalizationData.instance.GetString("hint_premium", "Amount of premium days");
            else if (productType == ProductType.Robber)
                _hintPopupText.text = LocalizationData.instance.GetString("hint_robber", "Amount of \"Robbers\"");
            else if (productType == ProductType.CollectionGifts)
                _hintPopupText.text = LocalizationData.instance.GetString("hint_collection_gifts", "Cost of collection gifts");
            else if (productType == ProductType.SilverKey)
                _hintPopupText.text = LocalizationData.instance.GetString("hint_silver_key", "Amount of silver keys");
            else if (productType == ProductType.GoldKey)
                _hintPopupText.text = LocalizationData.instance.GetString("hint_gold_key", "Amount of gold keys");
            else if (productType == ProductType.AlbumsSticker)
                _hintPopupText.text = LocalizationData.instance.GetString("hint_sticker", "Amount of stickers");
			else if (productType == ProductType.CockyPoints)
                _hintPopupText.text = LocalizationData.instance.GetString("hint_cocky_points", "Amount of Cocky league points");
            else if (productType == ProductType.JollierPoints)
                _hintPopupText.text = LocalizationData.instance.GetString("hint_jollier_points", "Amount of Jollier league points");
            else if (productType == ProductType.RoughPoints)
                _hintPopupText.text = LocalizationData.instance.GetString("hint_rough_points", "Amount of Rough league points");
            else if (productType == ProductType.SmoothiePoints)
                _hintPopupText.text = LocalizationData.instance.GetString("hint_smoothie_points", "Amount of Smoothie league points");
        }

        /// <summary>
        /// Changes only the label; the count property keeps the value from Initialize.
        /// </summary>
        public void ChangeCountText(string countText)
        {
            _count.text = countText;
        }
    }
}

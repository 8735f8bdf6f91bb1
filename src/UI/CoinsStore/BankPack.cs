/*
 * Fills one coin-pack tile in the coin store from a BankPackData and drives its buy and info
 * buttons. SetData must run first. It caches the pack and viewport, applies the active
 * coin-multiplier and price-discount sales from GameConfig, and sets the count, badges, price,
 * pack icon and bonus icon. The buy button passes the pack's sku and bonus to the buyPack delegate
 * along with success and failure callbacks. On success the tile launches flying-prize animations
 * for the coins and for each bonus product, and keeps the returned coroutine so callers can cancel
 * it. The info buttons reparent and fill the shared BankPopupBonus before toggling it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Kiss.Config;
using Kiss.Utils;
using Kiss.UI.Effects;
using Mellemex.Utils;

namespace Kiss.UI.CoinsStore
{
    public class BankPack : ValidateMonoBehaviour
    {
        /// <summary>
        /// One badge slot in the tile. type marks the badge id this slot is reserved for, and -1
        /// marks a generic slot that SetStickers uses for any id that has no free reserved slot.
        /// </summary>
        [Serializable]
        private class Badge
        {
            public UnityEngine.UI.ImageEx badgeImg;
            public TextWithImages badgeText;
            public int type = -1;
        }

        /// <summary>
        /// SetStickers indexes this list directly by badge id, so it needs an entry for every id
        /// the packs can carry.
        /// </summary>
        [UnityEngine.SerializeField] List<UnityEngine.Color32> badgesColors;
        [UnityEngine.SerializeField] UnityEngine.UI.ImageEx _packIcon;
        [UnityEngine.SerializeField] RemoteRawImage _remotePackIcon;
        [UnityEngine.SerializeField] UnityEngine.UI.Text _countText;
        [UnityEngine.SerializeField] UnityEngine.UI.Text _prevCountText;
        [UnityEngine.SerializeField] UnityEngine.UI.Text _priceText;
        [UnityEngine.SerializeField] UnityEngine.UI.Text _oldText;
        [UnityEngine.SerializeField] List<Badge> _badges;

        [UnityEngine.SerializeField] UnityEngine.UI.Text _plusInfo;
        [UnityEngine.SerializeField] UnityEngine.GameObject _infoButton;
        [UnityEngine.SerializeField] UnityEngine.UI.Button _buyButton;
        [UnityEngine.SerializeField] UnityEngine.UI.ImageEx _infoIcon;
        [UnityEngine.SerializeField] UnityEngine.UI.ImageEx _coinsIcon;
        [UnityEngine.SerializeField] BankPopupBonus _bankPopup;
        [UnityEngine.SerializeField] UnityEngine.Sprite _stickerProductIcon;

        /// <summary>
        /// Coins shown and animated after a purchase; this equals pack.count unless the multiplier
        /// sale raises it.
        /// </summary>
        private int _coinsAmount;
        /// <summary>
        /// Scroll viewport passed to the bonus popup, which uses it to flip the popup when it would
        /// overflow the viewport's bottom edge.
        /// </summary>
        private UnityEngine.RectTransform _viewportRT;

        /// <summary>
        /// Purchase handler set by the owner. It receives the sku, the sale bonus, a success
        /// callback and a failure callback, and each of the two callbacks re-enables the buy
        /// button.
        /// </summary>
        public Action<string, SaleBonus, Action, Action<string>> buyPack;
        public Action<string> onBonusButtonPressed;

        public BankPackData data { get { return _data; } }
        protected BankPackData _data;

        public void SetData(BankPackData data, UnityEngine.RectTransform viewportRT)
        {
            // Leaves the previous state untouched when there is no pack to show.
            if (data == null || data.pack == null)
                return;

            _data = data;
            _viewportRT = viewportRT;

            _coinsAmount = _data.pack.count;
            if (GameConfig.instance.sales != null && GameConfig.instance.sales.coinsXNSale != null &&
                GameConfig.instance.sales.coinsXNSale.isActive)
            {
                // Integer math rounds down. A count of 500 with percent 50 gives 500 * 150 / 100 =
                // 750, and a count of 333 with percent 10 gives 36630 / 100 = 366.
                _coinsAmount = _data.pack.count * (GameConfig.instance.sales.coinsXNSale.percent + 100) / 100;
            }

            // SetCountText reads _coinsAmount, so the multiplier must be applied above first.
            SetCountText(data);
            SetStickers(data.pack.stickers, data.pack);
            _infoButton.SetActive(data.pack.saleBonus != null);

            if (_plusInfo != null)
            {
                _plusInfo.gameObject.SetActive(data.pack.saleBonus != null);
            }

            _priceText.text = _data.storeMetadata.localizedPriceString.TruncatePrice();

            if (GameConfig.instance.sales != null && GameConfig.instance.sales.coinsSale != null &&
                GameConfig.instance.sales.coinsSale.isActive)
            {
                // Recovers the pre-discount price from the current one. A price of 4.99 with
                // percent 50 gives 4.99 / 50 * 100 = 9.98, which is shown truncated as 9.
                float fullPrice = (float)_data.storeMetadata.localizedPrice /
                                         (100 - GameConfig.instance.sales.coinsSale.percent) * 100;
                _oldText.gameObject.SetActive(true);
                _oldText.text = ((int)fullPrice).ToString();
            }
            else
            {
                _oldText.gameObject.SetActive(false);
            }

            _packIcon.sprite = BankPackIconsData.instance.GetPackIcon(data.pack.value);
            _packIcon.preserveAspect = true;

            // True only when the bonus holds exactly one product and that product is an album
            // sticker; such a pack shows the local sticker sprite instead of a per-pack bonus
            // icon.
            bool stickerPack = data.pack.saleBonus != null
                               && data.pack.saleBonus.products != null
                               && data.pack.saleBonus.products.Count == 1
                               && data.pack.saleBonus.products.Find(x => x.productId == ProductType.AlbumsSticker) !=
                               null;

            // This branch leaves the active states of _infoIcon and _remotePackIcon as an earlier
            // SetData call set them.
            if (stickerPack)
            {
                _infoIcon.sprite = _stickerProductIcon;
            }
            else
            {
                var sprite = BankPackIconsData.instance.GetBonusIcon(data.pack.value);
                if (sprite != null)
                {
                    _infoIcon.gameObject.SetActive(true);
                    _remotePackIcon.gameObject.SetActive(false);

                    _infoIcon.sprite = sprite;
                }
                else if (GameConfig.instance.coinsBonusSale != null)
                {
                    // There is no local bonus sprite here (GetBonusIcon also returns null while
                    // the christmasEnabled flag is set), so the icon is fetched from the
                    // configured URL template. With neither a sprite nor a template, both icons
                    // stay as they were.
                    _infoIcon.gameObject.SetActive(false);
                    _remotePackIcon.gameObject.SetActive(true);

                    // The {id} placeholder is one-based, so pack value 2 requests id 3.
                    string url = GameConfig.instance.coinsBonusSale.bankBonusesIconsUrlTemplate
                        .Replace("{resolution}", Resolution.currentName)
                        .Replace("{id}", (data.pack.value + 1).ToString());
                    _remotePackIcon.Load(url);
                }
            }

            // Resets the button, which OnBuyButtonPressed disables until a purchase callback
            // arrives.
            _buyButton.interactable = true;

            // StartCoroutine needs an active object, so inactive tiles skip the layout fixup.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(DelayedFixup());
            }
        }

        /// <summary>
        /// Waits 0.01 s, then forces an immediate rebuild of the layout that holds the count text
        /// so it reflects the text set in SetData.
        /// </summary>
        IEnumerator DelayedFixup()
        {
            yield return new UnityEngine.WaitForSeconds(0.01f);
            UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(_countText.transform.parent as UnityEngine.RectTransform);
        }

        public void OnBuyButtonPressed()
        {
            // Ignored until SetData has accepted a pack.
            if (_data == null || _data.pack == null)
                return;

            if (buyPack != null)
            {
                // Tells the visible coin panel that its value will change manually;
                // OnPurchaseFailed or CancelCoinsAnimation undoes this with CancelManualChanging.
                if (CoinsPanel.currentVisible != null)
                    CoinsPanel.currentVisible.WillManuallyChangeValue();

                // Blocks repeat taps until OnPurchaseSucceed or OnPurchaseFailed runs.
                _buyButton.interactable = false;
                buyPack(_data.pack.sku, _data.pack.saleBonus, OnPurchaseSucceed, OnPurchaseFailed);
            }
        }

        /// <summary>
        /// Toggles the bonus popup and repositions it first. Initialize rebuilds the popup contents
        /// only when the pack differs from the one it last showed, and the sku is then reported to
        /// onBonusButtonPressed.
        /// </summary>
        public void OnInfoButtonPressed()
        {
            _bankPopup.transform.SetParent(_infoButton.transform);
            _bankPopup.Initialize(data.pack, _viewportRT);
            _bankPopup.OnInfoButtonPressed();
            if (onBonusButtonPressed != null)
                onBonusButtonPressed(_data.pack.sku);
        }

        /// <summary>
        /// Same as OnInfoButtonPressed, except the popup opens at its current placement without the
        /// overflow check.
        /// </summary>
        public void OnInfoButtonImmobilizePressed()
        {
            _bankPopup.transform.SetParent(_infoButton.transform);
            _bankPopup.Initialize(data.pack, _viewportRT);
            _bankPopup.OnInfoButtonImmobilizePressed();
            if (onBonusButtonPressed != null)
                onBonusButtonPressed(_data.pack.sku);
        }

        /// <summary>
        /// True from a successful purchase until the flying-prize flush completes or
        /// CancelCoinsAnimation runs.
        /// </summary>
        public bool isCoinsAnimationPlaying { get { return _coinsAnimationCoroutine != null; } }
        private UnityEngine.Coroutine _coinsAnimationCoroutine;

        public void CancelCoinsAnimation()
        {
            if (_coinsAnimationCoroutine != null)
            {
                // The coroutine comes from FlyingPrizesAnimator rather than this component, so it
                // is stopped through CoroutinesHost.
                CoroutinesHost.StopCoroutine(_coinsAnimationCoroutine);
                if (CoinsPanel.currentVisible != null)
                    CoinsPanel.currentVisible.CancelManualChanging();     
            }

            _coinsAnimationCoroutine = null;
        }

        /// <summary>
        /// Coins fly from the coins icon using _coinsAmount, so the multiplier sale shows in the
        /// animation; each bonus product flies from the info button with its own count. Flush
        /// returns the coroutine that isCoinsAnimationPlaying tracks, and its completion callback
        /// clears the field.
        /// </summary>
        private void OnPurchaseSucceed()
        {
            _buyButton.interactable = true;

            var infoButtonRectTransform = _infoButton.GetComponent<UnityEngine.RectTransform>();
            FlyingPrizesAnimator.instance.Animate(ProductType.Coins, _coinsIcon.rectTransform, _coinsAmount, null);
            if (_data.pack.saleBonus != null && _data.pack.saleBonus.products != null)
            {
                foreach (var product in _data.pack.saleBonus.products)
                {
                    FlyingPrizesAnimator.instance.Animate(product.productId, infoButtonRectTransform, product.count, null);
                }
            }
            _coinsAnimationCoroutine = FlyingPrizesAnimator.instance.Flush(()=> { _coinsAnimationCoroutine = null; });
        }

        private void OnPurchaseFailed(string error)
        {
            UnityEngine.Debug.Log("OnPurchaseFailed " + error);
            _buyButton.interactable = true;

            // Undoes the WillManuallyChangeValue call made in OnBuyButtonPressed.
            if (CoinsPanel.currentVisible != null)
                CoinsPanel.currentVisible.CancelManualChanging();
        }

        /// <summary>
        /// Shows the base count and sizes the text to that string's preferred width, shifted 10
        /// units right without a bonus or 10 units left with one. Under the multiplier sale, the
        /// main text switches to _coinsAmount and the base count moves to _prevCountText.
        /// </summary>
        protected void SetCountText(BankPackData data)
        {
            _countText.text = _data.pack.count.ToString();

            int x = data.pack.saleBonus == null ? 10 : -10;
            var countTransform = _countText.GetComponent<UnityEngine.RectTransform>();
            countTransform.sizeDelta = new UnityEngine.Vector2(_countText.preferredWidth,
                countTransform.sizeDelta.y);
            countTransform.anchoredPosition = new UnityEngine.Vector2(x, countTransform.anchoredPosition.y);

            if (GameConfig.instance.sales != null && GameConfig.instance.sales.coinsXNSale != null &&
                GameConfig.instance.sales.coinsXNSale.isActive)
            {
                _countText.text = _coinsAmount.ToString();
                _prevCountText.text = _data.pack.count.ToString();
                _prevCountText.gameObject.SetActive(true);
            }
            else
            {
                _prevCountText.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Badge ids 1 and 4 are discount badges and are skipped unless the bonus has a non-zero
        /// percent. Each id takes an unused slot reserved for it, or else an unused generic slot;
        /// when neither is left, the remaining ids are dropped. For example, ids [2, 1] with a 20
        /// percent bonus give a Popular badge and a Profitable-20% badge.
        /// </summary>
        private void SetStickers(List<int> badges, ProductsPack pack)
        {
            if (pack == null)
                return;

            var usedBadges = new List<Badge>();

            for (var i = 0; i < badges.Count; i++)
            {
                var discountBadge = badges[i] == 1 || badges[i] == 4;
                if (discountBadge && (pack.saleBonus == null || pack.saleBonus.percent == 0))
                    continue;

                var badge = _badges.Find(x => !usedBadges.Contains(x) && x.type == badges[i]);
                if (badge == null)
                {
                    badge = _badges.Find(x => !usedBadges.Contains(x) && x.type == -1);
                    if (badge == null)
                        break;
                }

                usedBadges.Add(badge);
                badge.badgeImg.gameObject.SetActive(true);
                // Ids 1 to 4 set a text; any other id keeps whatever text the slot already had.
                badge.badgeImg.color = badgesColors[badges[i]];

                if (badges[i] == 1)
                {
                    badge.badgeText.textWithImages = LocalizationData.instance.GetString("profitable", "Profitable");
                }
                else if (badges[i] == 2)
                {
                    badge.badgeText.textWithImages = LocalizationData.instance.GetString("popular", "Popular");
                }
                else if (badges[i] == 3)
                {
                    badge.badgeText.textWithImages = ":heart: + " + pack.points;
                }
                else if (badges[i] == 4)
                {
                    badge.badgeText.textWithImages = LocalizationData.instance.GetString("bonus", "Bonus");
                }

                if (discountBadge)
                {
                    badge.badgeText.textWithImages += "-" + pack.saleBonus.percent + "%";
                }
            }

            // Hides every slot not claimed above, including slots shown by an earlier call.
            foreach (var banner in _badges)
            {
                banner.badgeImg.gameObject.SetActive(usedBadges.Contains(banner));
            }
        }

    }

    /// <summary>
    /// Pairs a pack from the game config with the store's metadata, which supplies the localized
    /// price.
    /// </summary>
    public class BankPackData
    {
        public ProductsPack pack;
        public UnityEngine.Purchasing.ProductMetadata storeMetadata;

        public BankPackData(ProductsPack pack, UnityEngine.Purchasing.ProductMetadata metadata)
        {
            this.pack = pack;
            this.storeMetadata = metadata;
        }
    }
}

/*
 * One collection row in the album. Initialize stores the row's callbacks and collection, fills the
 * sticker widgets from config plus the player's collected counts, and shows the coin and product
 * prizes. Pressing exchange passes the row to the owner's callback along with completion handlers,
 * and locks the button until a handler calls back. The exchange button is offered only once every
 * sticker in the row has been collected; otherwise an info button takes its place. Sticker presses
 * are forwarded with the row, widget, collection and position.
 */
using UnityEngine;
using Kiss.Albums;
using System.Collections.Generic;
using System.Linq;
using Mellemex.Utils;
using Kiss.UI.Effects;
using Kiss.Config;
using System;
using Collection = Kiss.Albums.Collection;

namespace Kiss.UI.Albums
{
    public class AlbumStickersLine : MonoBehaviour
    {
        [SerializeField] private List<AlbumSticker> _stickers;
        [SerializeField] private UnityEngine.UI.Text _coinsRewardAmount;
        [SerializeField] private UnityEngine.UI.ImageEx _coinRewardIcon;
        [SerializeField] private GameObject _productPanel;
        [SerializeField] private UnityEngine.UI.Text _productAmount;
        [SerializeField] private RemoteRawImage _productRewardIcon;
        [SerializeField] private GameObject _additionalReward;
        [SerializeField] private RectTransform _additionalRewardButtonRect;
        [SerializeField] private UnityEngine.Material _grayscaleMaterial;
        [SerializeField] private UnityEngine.UI.Button _exchangeBtn;
        [SerializeField] private UnityEngine.UI.Button _exchangeInfoBtn;
        
        private Action<AlbumStickersLine> _onAdditionalInfoPressed;
        private Action<AlbumStickersLine> _onExchangeInfoPressed;
        private Action<AlbumStickersLine, Action, Action<string>> _onExchangePressed;
        private Action<AlbumStickersLine, AlbumSticker, Collection, int> _onStickerPressed;

        public List<Good> additionalGoods { get; private set; }
        public Collection collection { get; private set; }

        // POINTS
        public RectTransform additionalPrizesButtonRect { get { return _additionalRewardButtonRect; } }
        public RectTransform exchangeButtonRect { get { return _exchangeBtn.transform as RectTransform; } }

        public void Initialize(Collection config, CollectionStickerCollectedReadOnly collected, Action<AlbumStickersLine> onAdditionalInfoPressed, Action<AlbumStickersLine> onExchangeInfoPressed, Action<AlbumStickersLine, Action, Action<string>> onExchangePressed, Action<AlbumStickersLine, AlbumSticker, Collection, int> onStickerPressed, List<int> newStickers)
        {
            _onAdditionalInfoPressed = onAdditionalInfoPressed;
            _onExchangeInfoPressed = onExchangeInfoPressed;
            _onExchangePressed = onExchangePressed;
            _onStickerPressed = onStickerPressed;
            // additionalGoods must be set before InitializeReward, which uses it to decide whether
            // the extra-rewards block is shown.
            additionalGoods = config.prizes.goods;
            collection = config;

            InitializeStickers(config, collected, newStickers);
            InitializeReward(config);
        }

        public void OnInfoPressed()
        {
            if(_onAdditionalInfoPressed != null)
                _onAdditionalInfoPressed(this);
        }

        public void OnExchangeInfoPressed()
        {
            if(_onExchangeInfoPressed != null)
                _onExchangeInfoPressed(this);
        }

        public void OnExchangePressed()
        {
            if (_onExchangePressed != null)
                _onExchangePressed(this, OnExchangeCompleted, (string err) => OnExchangeCompleted());

            _exchangeBtn.interactable = false;
        }

        void InitializeStickers(Collection config, CollectionStickerCollectedReadOnly collected, List<int> newStickers)
        {
            int stickerIdx = 0;
            bool buttonActive = true;
            // Config stickers map one to one onto _stickers by position, so _stickers needs at
            // least as many entries as the config lists.
            foreach (var stickerCfg in config.stickers)
            {
                // This is a copy of the index made on each pass. The lambda captures iidx because
                // capturing stickerIdx would give every handler the final loop value.
                int iidx = stickerIdx;
                // With no collected data every count is 0. A sticker is marked new only if the
                // player has an entry for it and its id is in newStickers.
                var stickerObj = collected != null ? collected.stickers.FirstOrDefault(x => x.stickerId == stickerCfg.id) : null;
                int collectedCount = stickerObj != null ? stickerObj.count : 0;
                bool isNew = stickerObj != null && newStickers.Contains(stickerObj.stickerId);

                _stickers[stickerIdx].Initialize(stickerCfg, collectedCount, isNew, (AlbumSticker stickerWidget) =>
                {
                    _onStickerPressed(this, stickerWidget, config, iidx);
                });

                // One uncollected sticker hides exchange: with counts 2, 1, 0 the info button is
                // shown instead, while an empty sticker list leaves exchange visible.
                if (collectedCount == 0)
                    buttonActive = false;

                ++stickerIdx;
            }

            _exchangeBtn.interactable = true;
            _exchangeBtn.gameObject.SetActive(buttonActive);
            _exchangeInfoBtn.gameObject.SetActive(!buttonActive);
        }

        void InitializeReward(Collection config)
        {
            if(config != null && config.prizes != null && config.prizes.products != null)
            {
                // The coin amount reads "0" if there is no coin prize; the product panel shows the
                // first non-coin prize, if any.
                var coins = config.prizes.products.Find(x => x.productId == ProductType.Coins);
                _coinsRewardAmount.text = coins != null ? coins.count.ToString() : "0";

                var product = config.prizes.products.Find(x => x.productId != ProductType.Coins);
                if (product == null)
                {
                    _productPanel.SetActive(false);
                }
                else
                {
                    _productPanel.SetActive(true);
                    _productRewardIcon.Load(GameConfig.instance.GetProductImageUrl(product.productId, ProductSize.middle), 0.3f);
                    _productAmount.text = product.count.ToString();
                }
            }

            _additionalReward.SetActive(additionalGoods != null && additionalGoods.Count > 0);
        }

        void OnExchangeCompleted()
        {
            _exchangeBtn.interactable = true;
            var coinsProduct = collection.prizes.products.Find(x => x.productId == ProductType.Coins);
            // Coins fly from the reward icon only when the prize includes coins; Flush runs in
            // every case.
            if (coinsProduct != null)
                SingletonMonoBehaviour<FlyingPrizesAnimator>.instance.Animate(ProductType.Coins, _coinRewardIcon.rectTransform, (long)coinsProduct.count);
            SingletonMonoBehaviour<FlyingPrizesAnimator>.instance.Flush();
        }
    }
}

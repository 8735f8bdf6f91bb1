/*
 * Shows the player's money in a value panel and keeps a sale sticker beside it current. The base
 * panel reads the figure through GetValue and learns of changes from the money event hooked in
 * SubscribeToValueUpdates. When a manual change begins, the panel stops listening and moves its
 * canvas to the Popups sorting layer. PullBack later restores the layer saved in Awake and listens
 * again. The sticker is rebuilt on enable, when the store reports new packs or finishes
 * initializing, and when an active coin sale ends.
 */
using Kiss.Config;
using Kiss.IAP;
using Kiss.Stats;
using Kiss.Utils;
using Mellemex.Utils;
using System;
using UnityEngine;

using Debug = UnityEngine.Debug;

namespace Kiss.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CoinsPanel : ValuePanel
    {
        [SerializeField]
        private SaleSticker _saleSticker;

        [SerializeField]
        private int _frontSortingOrder;

        /// <summary>
        /// Both are set in Awake; _sortingLayerName is the layer the canvas started on, which
        /// PullBack puts back after BringToFront switched it to Popups.
        /// </summary>
        private Canvas _canvas;
        private string _sortingLayerName;

        public static CoinsPanel currentVisible { get; private set; }


        /// <summary>
        /// True while the panel was raised by an explicit BringToFront call; while it holds, source
        /// updates and cancelled manual changes leave the panel in front instead of pulling it
        /// back.
        /// </summary>
        private bool _bringtToFrontManually;

        public void BringToFront()
        {
            UIManager.instance.BringUIToTop(this.gameObject, true, false);
            _canvas.sortingLayerName = "Popups";
            _bringtToFrontManually = true;
        }

        public void PullBack()
        {
            UIManager.instance.PullUIBack(this.gameObject);
            _canvas.sortingLayerName = _sortingLayerName;
            _bringtToFrontManually = false;
            CancelManualChanging();
            // Undoes the unsubscribe done in OnWillManuallyChanged, so money events reach the
            // panel again once it is back on its own layer.
            SubscribeToValueUpdates();
        }

        private void Awake()
        {
            _canvas = GetComponent<Canvas>();
            _sortingLayerName = _canvas.sortingLayerName;
        }

        private void OnEnable()
        {
            base.OnEnable();
            UpdateSaleSticker();
            MobilePayments.instance.packsUpdated += UpdateSaleSticker;
            MobilePayments.instance.storeInitializedAction += UpdateSaleSticker;

            // Holds the most recently enabled instance.
            currentVisible = this;
        }

        private void OnDisable()
        {
            base.OnDisable();
            MobilePayments.instance.packsUpdated -= UpdateSaleSticker;
            MobilePayments.instance.storeInitializedAction -= UpdateSaleSticker;

            // Clear the reference only if it still points here, so disabling an older instance
            // does not clear a newer one enabled after it.
            if (currentVisible == this)
            {
                currentVisible = null;
            }
        }

        /// <summary>
        /// Takes the first matching case: an active coinsSale, then an active coinsXNSale, then a
        /// store sale, else a blank sticker. For timed sales the countdown is the seconds left
        /// until finishTime, truncated; for example, 90.7 s remaining gives 90.
        /// </summary>
        private void UpdateSaleSticker()
        {
            if (GameConfig.instance.sales != null && GameConfig.instance.sales.coinsSale != null && GameConfig.instance.sales.coinsSale.isActive)
            {
                if (GameConfig.instance.sales.coinsSale.type != null &&
                    GameConfig.instance.sales.coinsSale.type == "blackfriday")
                {
                    _saleSticker.Setup("Black Friday",
                    (int)(GameConfig.instance.sales.coinsSale.finishTime - System.DateTime.Now).TotalSeconds, SaleSticker.Type.Black);
                }
                else
                {
                    _saleSticker.Setup(LocalizationData.instance.GetString("coins_sale_sticker", "Sale!"),
                    (int)(GameConfig.instance.sales.coinsSale.finishTime - System.DateTime.Now).TotalSeconds, SaleSticker.Type.Red);
                }
                // Removing before adding keeps a single handler from this panel, even though this
                // method runs many times, and rebuilds the sticker when the sale ends.
                GameConfig.instance.sales.coinsSale.onFinished -= UpdateSaleSticker;
                GameConfig.instance.sales.coinsSale.onFinished += UpdateSaleSticker;
            }
            else if (GameConfig.instance.sales != null && GameConfig.instance.sales.coinsXNSale != null && GameConfig.instance.sales.coinsXNSale.isActive)
            {
                _saleSticker.Setup(LocalizationData.instance.GetString("coins_sale_sticker", "Sale!"),
                    (int)(GameConfig.instance.sales.coinsXNSale.finishTime - System.DateTime.Now).TotalSeconds, SaleSticker.Type.Red);
                GameConfig.instance.sales.coinsXNSale.onFinished -= UpdateSaleSticker;
                GameConfig.instance.sales.coinsXNSale.onFinished += UpdateSaleSticker;
            }
            else if (MobilePayments.instance.isSaleActive)
            {
                // A store sale has no countdown, so 0 seconds is passed; only the sticker style
                // depends on the Christmas flag.
                string text = "+100% " + LocalizationData.instance.GetString("bonus", "bonus");
                if (ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.christmasEnabled)
                {

                    _saleSticker.Setup(text, 0, SaleSticker.Type.CoinsBonusSale);
                }
                else
                {
                    _saleSticker.Setup(text, 0, SaleSticker.Type.Orange);
                }
            }
            else
            {
                // No sale applies, so the sticker gets empty text and no time.
                _saleSticker.Setup(string.Empty, 0, SaleSticker.Type.Orange);
            }
        }

        private void OnMoneyChanged(ulong money)
        {
            OnValueChanged();
        }

        protected override long GetValue()
        {
            return (long)PlayerStats.readOnly.money;
        }

        protected override void SubscribeToValueUpdates()
        {
            PlayerStats.readOnly.onMoneyChanged -= OnMoneyChanged;
            PlayerStats.readOnly.onMoneyChanged += OnMoneyChanged;
        }

        protected override void UnsubscribeFromValueUpdates()
        {
            PlayerStats.readOnly.onMoneyChanged -= OnMoneyChanged;
        }

        protected override void OnWillManuallyChanged()
        {
            // Keeps the explicit-raise flag as it was. BringToFront always sets it, so it is
            // cleared again if it was clear before. Flag false: the panel is raised but the flag
            // stays false, so the next source update or cancel calls PullBack. Flag true: it stays
            // true and the panel remains in front.
            bool _isBringToFrontManual = !this._bringtToFrontManually;
            // Money events are ignored until PullBack subscribes again.
            UnsubscribeFromValueUpdates();
            BringToFront();
            if (_isBringToFrontManual)
            {
                _bringtToFrontManually = false;
            }            
        }

        protected override void OnValueUpdatedFromSource()
        {
            if (_bringtToFrontManually == false)
            {
                PullBack();
            }
        }

        protected override void OnCancelledManuallyChange()
        {
            if (_bringtToFrontManually == false)
            {
                PullBack();
            }
        }
    }
}

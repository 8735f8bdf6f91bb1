/*
 * Fills the dialog asynchronously. OnShow runs InitializeView behind a spinner; it waits for the
 * payments system, then fills in the shortfall text, pack icon, coin count and price. When a coins
 * sale is active it also shows a higher old price. It keeps the pack's sku and count for buying.
 * The buy button stays disabled while a purchase runs. A successful purchase plays flying coins
 * and closes the dialog 1.5 s after they finish. When the hiding animation ends, the model's magic
 * box check runs.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Kiss.UI.CoinsStore;
using Kiss.Utils;
using Kiss.Config;
using Kiss.UI.Dialogs;
using System;
using Mellemex.Utils;
using System.Linq;
using Kiss.Advertisement;
using Kiss.UI.Effects;
using Kiss.IAP;

namespace Kiss.UI.Dialogs
{
    public class NotEnoughMoneyDialogView : AnimatedAppearDialogView<NotEnoughMoneyDialog>
    {
        [SerializeField]
        Text _description;
        [SerializeField]
        ImageEx _icon;
        [SerializeField]
        ImageEx _coinsIcon;
        [SerializeField]
        Text _packCoins;
        [SerializeField]
        Text _oldCost;
        [SerializeField]
        Text _packCost;
        [SerializeField]
        Button _buyButton;
        [SerializeField]
        LoadingSpinner _spinner;
        [SerializeField]
        Button _adsButton;
        [SerializeField]
        GameObject _adsPanel;
        [SerializeField]
        Text _adsCount;

        /// <summary>
        /// Set by InitializeView and read by OnBuyPressed and OnPurchased.
        /// </summary>
        string _sku;
        int _count;
        /// <summary>
        /// Holds the flying-coins flush. It is stopped on show and on hide so a flush from an
        /// earlier purchase is cut off.
        /// </summary>
        Coroutine _coinAnimationCoroutine;

        public override void OnShow()
        {
            base.OnShow();

            _spinner.ShowImmediate(new FunctionalTask(InitializeView));

            // Removing before adding keeps repeated showings from subscribing the handler twice.
            onHidingAnimationComplete -= OnHidingAnimationComplete;
            onHidingAnimationComplete += OnHidingAnimationComplete;
            if (_coinAnimationCoroutine != null)
            {
                CoroutinesHost.StopCoroutine(_coinAnimationCoroutine);
                _coinAnimationCoroutine = null;
            }
        }

        public void OnBuyPressed()
        {
            // Prevents a second purchase while one runs. OnPurchased or OnFailed turns the button
            // back on.
            _buyButton.interactable = false;
            _model.BuyPack(_sku, OnPurchased, OnFailed);
        }

        public void OnAdsButtonPressed()
        {
            Advertising.instance.ShowVideoAds("coins_popup");
        }

        IEnumerator InitializeView(ProgressState state)
        {
            // Polls every half second. The spinner stays up until state.Complete at the end.
            while(!MobilePayments.instance.isInitialized)
            {
                yield return new WaitForSeconds(0.5f);
            }

            var pack = _model.GetBestPack();

            _description.text = GetRequiredMoneyString(_model.requiredMoney);
            _icon.sprite = BankPackIconsData.instance.GetPackIcon(pack.pack.value);
            _packCoins.text = pack.pack.count.ToString();
            if (GameConfig.instance.sales != null && GameConfig.instance.sales.coinsSale != null && GameConfig.instance.sales.coinsSale.isActive)
            {
                // Works back to a pre-sale price: 4.99 with a 30 percent sale gives 4.99 × 1.3 =
                // 6.487. Dividing by 100d keeps the division floating-point.
                double cost = (double)pack.storeMetadata.localizedPrice * (1 + GameConfig.instance.sales.coinsSale.percent / 100d);
                _oldCost.gameObject.SetActive(true);
                _oldCost.text = cost.ToString();
            }
            else
            {
                _oldCost.gameObject.SetActive(false);
            }
            _packCost.text = pack.storeMetadata.localizedPriceString;
            _sku = pack.pack.sku;
            _count = pack.pack.count;

            _buyButton.interactable = true;

            CheckAds();

            state.Complete();
        }

        string GetRequiredMoneyString(ulong amount)
        {
            // The default text holds an {amount} placeholder, which is replaced with the raw
            // number. A shortfall of 250 gives "You are short of 250 Coins".
            string originalString = LocalizationData.instance.GetString("not_enought_money", "You are short of {amount} Coins", Convert.ToInt64(amount));
            string copy = originalString.Replace("{amount}", amount.ToString());
            return copy;
        }

        void OnPurchased()
        {
            _buyButton.interactable = true;

            // Coins fly from the coins icon, using the count of the pack just bought.
            SingletonMonoBehaviour<FlyingPrizesAnimator>.instance.Animate(ProductType.Coins, _coinsIcon.rectTransform, _count);

            // After the flush finishes, a 1.5 s delay runs OnAnimationCompleted, which closes the
            // dialog.
            _coinAnimationCoroutine = SingletonMonoBehaviour<FlyingPrizesAnimator>.instance.Flush(() =>
            {
                CoroutinesHost.DelayedInvoke(1.5f, OnAnimationCompleted);
            });
        }

        void OnFailed(string error)
        {
            _buyButton.interactable = true;

            // Undoes the WillManuallyChangeValue call made by BuyPack, since no coins arrived.
            if (CoinsPanel.currentVisible != null)
            {
                CoinsPanel.currentVisible.CancelManualChanging();
            }
        }

        void OnAnimationCompleted()
        {
            _coinAnimationCoroutine = null;
            Hide();
        }

        public override void OnHide()
        {
            base.OnHide();
            if (_coinAnimationCoroutine != null)
            {
                CoroutinesHost.StopCoroutine(_coinAnimationCoroutine);
                _coinAnimationCoroutine = null;
            }
        }

        void CheckAds()
        {
            // The count shown comes from the "coins_popup" ad point in config, or 1 if none is
            // configured. The panel shows only while that point is active. The button works only
            // once a video is loaded.
            int adds = 0;
            AdPoint point = null;
            if (GameConfig.instance.adPoints != null)
            {
                point = GameConfig.instance.adPoints.FirstOrDefault(x => x.point == "coins_popup");
            }
            if (point != null)
            {
                adds = point.count;
            }
            else
            {
                adds = 1;
            }
            _adsCount.text = adds.ToString();
            _adsPanel.SetActive(Advertising.instance.IsAdPointActive("coins_popup"));
            _adsButton.interactable = Advertising.instance.IsVideoAdsLoaded();
        }

        void OnHidingAnimationComplete()
        {
            // Unsubscribes so the magic box check runs once per showing.
            onHidingAnimationComplete -= OnHidingAnimationComplete;
            _model.CheckMagicBoxDialog();
        }
    }
}

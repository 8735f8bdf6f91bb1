/*
 * Presents the super VIP trial offer and wires its buttons. Initialize shows a spinner while the
 * dialog loads the pack and fills the reward area for the configured experiment type.
 * InitializeTrialPack stores the pack and builds the button caption from the store price. The buy
 * button is disabled during a purchase and enabled again by either callback. Refusing opens a
 * second offer whose answer is logged and then buys or closes.
 */
using Kiss.Config;
using Kiss.Statistics;
using Kiss.UI.Common;
using Kiss.UI.Vip;
using Kiss.Utils;
using Mellemex.Utils;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Dialogs {

	public class SuperVipTrialDialogView : AnimatedAppearDialogView<SuperVipTrialDialog> {
		
		[SerializeField]
		private LoadingSpinner _spinner;
		[SerializeField]
        private Text _dailyBonus;

        [SerializeField]
        private Button _buyButton;
        [SerializeField]
        private Text _buttonDescription;

		[SerializeField]
        private PopupWithText _hint;
        [SerializeField]
        private SuperVipReward[] _superVipRewards;
        [SerializeField]
        private  GameObject _reward;
        [SerializeField]
        private GameObject _rewardsScroll;

        /// <summary>
        /// Set by InitializeTrialPack; OnBuyButtonPressed reads its SKU, so buying needs the pack
        /// to have loaded.
        /// </summary>
        private VipPackData _packData;

        public void Initialize() {
			// The spinner shows while the pack loads, and the reward area is filled right away
			// without waiting for the load.
			_spinner.ShowImmediate(new FunctionalTask(_model.LoadPack));
			InitializedSuperVip();
		}

        private void InitializedSuperVip() {
			// Any experiment type other than these two leaves both reward objects in their prefab
			// state.
			switch (SingletonMonoBehaviour<GameConfig>.instance.superVipConfig.experimentType) {
				case "svip":
                    _reward.SetActive(true);
                    _rewardsScroll.SetActive(false);
					if (_dailyBonus != null) {
						_dailyBonus.text = SingletonMonoBehaviour<GameConfig>.instance.superVipConfig.rewardsVariants[0].rewards.products[0].count.ToString();
					}

					break;
				case "svip_coins":
                    _reward.SetActive(false);
                    _rewardsScroll.SetActive(true);
                    // Each reward widget takes the variant at its own index, so the config needs
                    // at least as many variants as there are widgets.
                    for (int i=0; i<_superVipRewards.Length; i++) {
                        _superVipRewards[i].Initialize(SingletonMonoBehaviour<GameConfig>.instance.superVipConfig.rewardsVariants[i]);
					}
					break;
			}
        }

        /// <summary>
        /// The tooltip is anchored at the screen rectangle of the pressed element.
        /// </summary>
        public void PressHelpHearts (RectTransform rect) {
            var str = LocalizationData.instance.GetString("unity_super_vip_tooltip", "Earn <b>4 times more points</b> \nPoints are awarded only for the days you entered.");
			var screenRect = rect.GetScreenRect();

			_hint.Show(screenRect, str);
		}

        public void PressHelpCoins (RectTransform rect) {
            var str = LocalizationData.instance.GetString("unity_super_vip_tooltip_coins", "Earn <b>4 times more coins</b> \nCoins are awarded only for the days you entered.");

			var screenRect = rect.GetScreenRect();
			_hint.Show(screenRect, str);
        }

        public void OnBuyButtonPressed() {
            // Stays disabled until OnPurchased or OnFailed runs, so repeated taps do not start a
            // second purchase.
            _buyButton.interactable = false; 
            _model.PurchasePack(_packData.pack.sku, OnPurchased, OnFailed);
        }

        public void OnRefuseOrHidePressed() {
            Statistic.Send(LogKeys.sVipRefuseClick);
            // The first callback is the accept answer, logged as 1, which buys and closes; the
            // second is the decline answer, logged as 0, which only closes.
            SingletonMonoBehaviour<KissUI>.instance.ShowSuperVipTrialOffer(() => {
                Statistic.Send(LogKeys.sVipRefuseAnswer, "1", string.Empty);
                OnBuyButtonPressed();
                Hide();
            }, () => {
                Statistic.Send(LogKeys.sVipRefuseAnswer, "0", string.Empty);
                Hide();
            }, LogKeys.sVipRefusePopupShow);
        }

        public void InitializeTrialPack(VipPackData packData) {
            _packData = packData;

            // vipTime is integer-divided by 60, 60 and 24 before rounding.
            int trialHours = Mathf.RoundToInt((float)(_packData.pack.vipTime / 60 / 60 / 24));
            int week = trialHours / 7;

            var packPrice = string.Empty;
            string priceToParse = _packData.storeMetadata.localizedPriceString;
            // The regex matches the first group of digits, with an optional space and an optional
            // dot or comma inside it, and that group is replaced by localizedPrice rounded to two
            // decimals. Currency text around it is kept; for example, "1 299,00 ₽" with price 1299
            // becomes "1299 ₽".
            packPrice = priceToParse.Replace(new Regex(@"\d+\s?\d*\.?\,?\d*").Match(priceToParse).Value, System.Math.Round((double)_packData.storeMetadata.localizedPrice, 2).ToString());

            // {days} is filled with 3, {amount} with the rebuilt price, and {currency} is removed,
            // since the price string already carries its currency.
            _buttonDescription.text = LocalizationData.instance.GetString("unity_super_vip_try_free_button_description", "{days} days free, further {amount}{currency} per week")
                .Replace("{days}", 3.ToString()).Replace("{amount}", packPrice).Replace("{currency}", string.Empty);
        }

        #region PurchaseActions

        /// <summary>
        /// A successful trial removes any queued VIP promo dialog before showing the congratulation
        /// dialog.
        /// </summary>
        private void OnPurchased() {
            Statistic.Send(LogKeys.superVipTrialApplied, string.Empty, "fromPromoPopup");
            _buyButton.interactable = true;
            SingletonMonoBehaviour<KissUI>.instance.RemoveDialogFromQueue(typeof(VipPromoDialog));
            Mellemex.Utils.SingletonMonoBehaviour<KissUI>.instance.ShowSuperVipCongratsDialog();
            Hide();
        }

		private void OnFailed(string error) {
			_buyButton.interactable = true;
        }

        #endregion
    }
}

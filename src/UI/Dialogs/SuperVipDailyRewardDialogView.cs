/*
 * Shows the super VIP daily reward and plays its pickup. OnShow reads the first configured super
 * VIP reward product, switches both the small icon and the chest to the coin or heart version for
 * its type, and shows its count. TakeReward claims the reward through the dialog, flies the prize
 * from the result area, and hides the dialog after the fly animation is flushed.
 */
using Kiss.Basic;
using Kiss.Config;
using Kiss.UI.Effects;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Dialogs {

	public class SuperVipDailyRewardDialogView : AnimatedAppearDialogView<SuperVipDailyRewardDialog> { 
		
		[SerializeField]
		private Text _countText;
        [SerializeField]
        private RectTransform _resultPointsRect;
        [SerializeField]
        private GameObject _heartChest;
        [SerializeField]
        private GameObject _coinsChest;
        [SerializeField]
        private GameObject _heartIcon;
        [SerializeField]
        private GameObject _coinsIcon;

        private ProductBasic _dailyBonus;

        public override void OnShow () {
			base.OnShow();
            _dailyBonus = Mellemex.Utils.SingletonMonoBehaviour<GameConfig>.instance.superVipConfig.rewards.products[0];
            SetProductIcon(_dailyBonus.id);
            _countText.text = _dailyBonus.count.ToString();
		}

        /// <summary>
        /// The icon and the chest always switch together; for types other than Coins and
        /// LeaguePoints, all four objects keep their prefab state.
        /// </summary>
        private void SetProductIcon(ProductType productType) {
            switch (productType) {
                case ProductType.Coins:
                    _coinsIcon.SetActive(true);
                    _heartIcon.SetActive(false);

                    _heartChest.SetActive(false);
                    _coinsChest.SetActive(true);
                    break;
                case ProductType.LeaguePoints:
                    _heartIcon.SetActive(true);
                    _coinsIcon.SetActive(false);

                    _heartChest.SetActive(true);
                    _coinsChest.SetActive(false);
                    break;
            }
        }

        public void TakeReward() {
            _model.TakeReward();
            // Uses the product read in OnShow, so the dialog must have been shown first.
            Mellemex.Utils.SingletonMonoBehaviour<FlyingPrizesAnimator>.instance.Animate(_dailyBonus.id, _resultPointsRect, (long)_dailyBonus.count);
            FlyingPrizesAnimator.instance.Flush(Hide);
        }
    }
}

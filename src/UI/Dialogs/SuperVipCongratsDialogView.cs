/*
 * Shows the super VIP congratulation reward and plays its pickup. On show it reads the first
 * product of the configured super VIP rewards, shows the coin or heart icon for it, and writes its
 * count. TakeReward asks the dialog to claim the reward, flies the prize from the result area, and
 * hides the dialog once the fly animation is flushed.
 */
using Kiss.Config;
using Kiss.Network;
using Kiss.UI.Effects;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Dialogs {

	public class SuperVipCongratsDialogView : AnimatedAppearDialogView<SuperVipCongratsDialog>{
		
		[SerializeField]
		private Text _countText;
        [SerializeField]
        private RectTransform _resultPointsRect;
        [SerializeField]
        private GameObject _heartIcon;
        [SerializeField]
        private GameObject _coinsIcon;

        private Basic.ProductBasic _dailyBonus;

        public override void OnShow () {
			base.OnShow();
            // Only the first product of the configured rewards is shown and animated.
            _dailyBonus = Mellemex.Utils.SingletonMonoBehaviour<GameConfig>.instance.superVipConfig.rewards.products[0];
            SetProductIcon(_dailyBonus.id);
            _countText.text = _dailyBonus.count.ToString();
		}

        /// <summary>
        /// Product types other than Coins and LeaguePoints leave both icons as the prefab set them.
        /// </summary>
        private void SetProductIcon(ProductType productType) {
            switch (productType) {
                case ProductType.Coins:
                    _coinsIcon.SetActive(true);
                    _heartIcon.SetActive(false);
                    break;
                case ProductType.LeaguePoints:
                    _heartIcon.SetActive(true);
                    _coinsIcon.SetActive(false);

                    break;

            }
        }

        public void TakeReward() {
            _model.TakeReward();
            // _dailyBonus is set in OnShow, so this needs the dialog to have been shown.
            Mellemex.Utils.SingletonMonoBehaviour<FlyingPrizesAnimator>.instance.Animate(_dailyBonus.id, _resultPointsRect, (long)_dailyBonus.count);
            FlyingPrizesAnimator.instance.Flush(Hide);
        }
    }
}

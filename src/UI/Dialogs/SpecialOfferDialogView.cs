/*
 * View of the special offer. Initialize stores the offer and writes its coefficient, points and
 * localized price. The buy button passes the coin cost to the dialog, and CompleteBuy flies the
 * league points from the icon before hiding.
 */
using Kiss.Network;
using Kiss.UI.Effects;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Dialogs
{
	public class SpecialOfferDialogView : AnimatedAppearDialogView<SpecialOfferDialog>
	{
		#region SerializedFields
		[SerializeField]
		private Text _btnBuyText;
		[SerializeField]
		private Text _coeffText;
		[SerializeField]
		private Text _countPointsText;
		[SerializeField]
		private RectTransform _iconFrom;
		#endregion

        #region Fields
        private SpecialOfferShow _specialOfferData;
        #endregion

		#region Public Functions
		/// <summary>
		/// Must run before BuyOffer or CompleteBuy, because both read the stored offer.
		/// </summary>
		public void Initialize(SpecialOfferShow specialOfferData)
		{
            _specialOfferData = specialOfferData;
            _coeffText.text = _specialOfferData.coeff.ToString();
            _countPointsText.text = _specialOfferData.points.ToString();
            // The localized string, or the fallback, has {count} replaced with the coin price, so
            // 50 coins gives "Buy for 50".
            _btnBuyText.text = LocalizationData.instance.GetString("unity_special_offer_buy_btn", "Buy for {count}")
                .Replace("{count}", _specialOfferData.coins.ToString());
		}

		public void BuyOffer()
		{
            _model.BuyOffer(_specialOfferData.coins);
		}

        public void CompleteBuy()
        {
			SingletonMonoBehaviour<FlyingPrizesAnimator>.instance.Animate(ProductType.LeaguePoints, _iconFrom, (long)_specialOfferData.points, null, null);
			SingletonMonoBehaviour<FlyingPrizesAnimator>.instance.Flush(() =>
			{     
                if (LeagueStatPanel.currentVisible != null)
				{
					LeagueStatPanel.currentVisible.CancelManualChanging();
				}
				Hide();
			});
        }
        #endregion
	}
}

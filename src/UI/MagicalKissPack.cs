/*
 * Binds one magic kiss store pack to a slot: the store price, the coin counts with and without the
 * free bonus, and a buy button. A buy press warns the visible coins panel of a manual change,
 * disables the button and calls the buyPack delegate. Success re-enables the button and flies the
 * coins, keeping the animation coroutine until its flush callback clears it. Failure re-enables
 * the button and cancels the panel change.
 */
using System;
using static Kiss.Config.Sales.MagicKiss;
using Kiss.IAP;
using Kiss.UI.Effects;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI
{
	public class MagicalKissPack : ValidateMonoBehaviour
	{
		[SerializeField] private Text _amountCoins;
		[SerializeField] private Text _amountCoinsOld;
		[SerializeField] private Text _cost;
		[SerializeField] private Button _buyButton;
		[SerializeField] private ImageEx _coinsIcon;

		public Action<string, Action, Action<string>> buyPack;

		private MagicKissPackData _data;
		private Coroutine _coinsAnimationCoroutine;

		public bool isCoinsAnimationPlaying {
			get {
				return _coinsAnimationCoroutine != null;
			}
		}

		public void Initialize(MagicKissPackData data)
		{
			_data = data;

			var product = MobilePayments.instance.GetStoreProductInfoById(data.sku);
			// A sku the store does not know leaves the button disabled and the texts as they were.
			if (product == null)
			{
				Debug.Log("Failed to get pack " + data.sku);
				_buyButton.interactable = false;
				return;
			}

			_cost.text = product.metadata.localizedPriceString;
			// Shows the total with the bonus; e.g. count 100 and freeCoins 50 give 150 here and
			// 100 as the old amount.
			_amountCoins.text = (data.count + data.freeCoins).ToString();
			_amountCoinsOld.text = data.count.ToString();
			_buyButton.interactable = true;
		}

		public void OnBuyButtonPressed()
		{
			if (buyPack != null)
			{
				if (CoinsPanel.currentVisible != null)
				{
					CoinsPanel.currentVisible.WillManuallyChangeValue();
				}

				_buyButton.interactable = false;
				buyPack(_data.sku, () => OnPurchased(), OnFailed);
			}
		}

		public void CancelCoinsAnimation()
		{
			if (_coinsAnimationCoroutine != null)
			{
				CoroutinesHost.StopCoroutine(_coinsAnimationCoroutine);
			}

			_coinsAnimationCoroutine = null;
		}

		private void OnPurchased()
		{
			_buyButton.interactable = true;
            FlyingPrizesAnimator.instance.Animate(
				ProductType.Coins,
                _coinsIcon.rectTransform,
                (_data.count + _data.freeCoins)
			);

			_coinsAnimationCoroutine = FlyingPrizesAnimator.instance.Flush(() => _coinsAnimationCoroutine = null,
				null);
		}

		private void OnFailed(string error)
		{
			_buyButton.interactable = true;

			if (CoinsPanel.currentVisible != null)
			{
				CoinsPanel.currentVisible.CancelManualChanging();
			}
		}
	}
}

/*
 * Sets up one offer item: the current store price, a previous price derived from it, the player's
 * avatar and one product view per product. The buy button passes the sku, the products and the
 * product icon transforms to the given buy action.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Kiss.Config;
using Kiss.IAP;
using Kiss.Stats;
using Kiss.UI.Effects;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI
{
	public class NiceOfferItemView : MonoBehaviour
	{
		[SerializeField] private Text _priceText;
		[SerializeField] private Text _prevPriceText;
		[SerializeField] private Button _buyButton;
		[SerializeField] private Transform _container;
		[SerializeField] private NiceProductView _niceProductViewPrefab;
		[SerializeField] private PlayerAvatar _playerAvatar;

		private List<Transform> _productsTransforms = new List<Transform>();

		public void Initialize(NiceOffersConfig.NiceOfferItem niceOfferItem, System.Action<string, List<NiceOffersConfig.NiceProduct>, List<Transform>> buyAction)
		{
			var product = MobilePayments.instance.GetStoreProductInfoById(niceOfferItem.sku);
			var newPriceString = product.metadata.localizedPriceString;
			var newPriceValue = product.metadata.localizedPrice;

			var strPrice = string.Empty;
			// The first number in the localized price is replaced by the price divided by
			// priceCoef, rounded to two places; e.g. "$4.99" with coefficient 0.5 becomes "$9.98".
			strPrice = newPriceString.Replace(new Regex(@"\d+\s?\d*\.?\,?\d*").Match(newPriceString).Value, System.Math.Round((double)newPriceValue / niceOfferItem.priceCoef, 2).ToString());

			if (_priceText != null)
			{
				_priceText.text = product.metadata.localizedPriceString;
			}

			if (_prevPriceText != null)
			{
				_prevPriceText.text = strPrice;
			}

			if (_playerAvatar != null && PlayerStats.readOnly.profile != null)
			{
				_playerAvatar.LoadAvatar(PlayerStats.readOnly.profile.photo);
			}

			InitProducts(niceOfferItem.products);

			// Old listeners are cleared so a reinitialized item triggers only its latest action.
			_buyButton.onClick.RemoveAllListeners();

			_buyButton.onClick.AddListener(() =>
			{
				buyAction(niceOfferItem.sku, niceOfferItem.products, _productsTransforms);
			});
		}

		private void InitProducts(List<NiceOffersConfig.NiceProduct> products)
		{
			foreach (var product in products)
			{
				var niceProduct = Instantiate(_niceProductViewPrefab, _container);
				niceProduct.Initialize(product);
				// Transform order follows product order, which the purchase animation relies on to
				// pair icons with products.
				_productsTransforms.Add(niceProduct.GetProductTransform());
			}
		}
	}
}

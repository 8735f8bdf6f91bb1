/*
 * Fills a nice offer content page for the offer type in its parameters: a countdown from the
 * controller's remaining seconds and one item view per offer item. A buy press hands the sku to
 * the owning dialog and keeps that item's products and icon transforms. On success each product is
 * granted and flown from its icon, and the offer is removed once the animation flushes.
 */
using System.Collections.Generic;
using System.Linq;
using Kiss.Config;
using Kiss.UI.Effects;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Dialogs
{
	public class NiceOffersDialogContentParams : ADialogContentParams
	{
		public NiceOfferType type;
	}

	public class NiceOffersDialogContent : ADialogContent
	{
		[SerializeField] private Timer _offerTimer;
		[SerializeField] private NiceOfferItemView[] _niceOfferItemViews;

		private NiceOffersConfig.NiceOffer _niceOffer;
		private List<Transform> _contents;
		private List<NiceOffersConfig.NiceProduct> _products;
		
		public override void Initialize<T>(T content)
		{
			var contentParams = content as NiceOffersDialogContentParams;
			// Any other parameter type leaves the content untouched.
			if(contentParams == null)
				return;

			_niceOffer = GameConfig.instance.niceOffersConfig.niceOffers.FirstOrDefault(x => x.type == contentParams.type);
			InitializeTimer();
			InitializeItems();
		}

		private void InitializeTimer()
		{
			if (_niceOffer == null)
				return;

			var seconds = NiceOffersController.instance.GetLeftTimer(_niceOffer.type);
			// The remaining seconds become an absolute end time on the local clock for the timer.
			_offerTimer.endTime = System.DateTime.Now.AddSeconds(seconds);
		}

		private void InitializeItems()
		{
			if (_niceOffer == null)
			{
				return;
			}

			// Items pair with views by index, so the view array must hold at least as many entries
			// as the offer has items.
			for (int i = 0; i < _niceOffer.niceOfferItems.Count; i++)
			{
				var niceOfferItem = _niceOffer.niceOfferItems[i];
				_niceOfferItemViews[i].Initialize(niceOfferItem, PurchaseItem);
			}
		}

		private void PurchaseItem(string sku, List<NiceOffersConfig.NiceProduct> products, List<Transform> contents)
		{
			var nodel = _model as NiceOffersDialog;
			// The products and transforms are kept for the success callback, which pairs them by
			// index.
			_contents = contents;
			_products = products;
			nodel.PurchasePack(sku, PurchasePackSuccess, PurchasePackFailed);
		}

		private void PurchasePackFailed(string obj)
		{
			Debug.LogError("PurchasePackFailed:" + obj);
		}

		private void PurchasePackSuccess()
		{
			var spriteCount = 0;
			var geDialog = _model as NiceOffersDialog;
			
			foreach (var product in _products)
			{
				geDialog.AddProduct(product);
				
				var path = product.iconPath.Replace("{resolution}", Kiss.Utils.Resolution.currentName);
				FlyingPrizesAnimator.instance.Animate(path, "all", _contents[spriteCount] as RectTransform, product.count);
				spriteCount++;
			}

			FlyingPrizesAnimator.instance.Flush(() =>
			{
				geDialog.RemoveOffer();
			}, null);
		}
	}
}

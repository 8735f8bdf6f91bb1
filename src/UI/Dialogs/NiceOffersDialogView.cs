/*
 * Hosts the nice offer dialog, whose view builds its content from the controller's current offer
 * type. While shown, it listens for offer completion and hides when the completed type is the
 * current one; OnHide removes the listener. Purchases run through the payments service with the
 * string show parameter as the source. Granted products go to player stats, except None and Coins.
 */
using System.Collections;
using System.Collections.Generic;
using Kiss.Config;
using Kiss.IAP;
using Kiss.UI.Effects;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.UI.Dialogs
{
	[DialogResource("NiceOffersDlg", typeof(NiceOffersDialogView))]
	public class NiceOffersDialog : AMultiDialogWithStatistics<NiceOffersDialogView>
	{
		private string _fromParam = string.Empty;

		public override IEnumerator OnShow(ProgressState state, object parameter = null)
		{
			yield return base.OnShow(state, parameter);
			_view.InitializeCustomAnimation();
			NiceOffersController.instance.onCompleted += OnCompleted;

			// Only a string parameter is kept as the purchase source; otherwise the source stays
			// empty.
			if (parameter != null && parameter is string)
			{
				_fromParam = (string) parameter;
			}
		}

		public override void OnHide()
		{
			base.OnHide();
			NiceOffersController.instance.onCompleted -= OnCompleted;
		}

		public void PurchasePack(string skuId, System.Action onSuccess, System.Action<string> onFailed)
		{
			var task = new FunctionalTaskWith2Parameters<string, string>(MobilePayments.instance.PurchasePack, skuId, _fromParam);
			task.onCompleted += onSuccess;
			task.onFailed += onFailed;
			task.Start();
		}
		
		public void AddProduct(NiceOffersConfig.NiceProduct product)
		{
			if (product.productId != ProductType.None && product.productId != ProductType.Coins)
			{
				_game.playerStats.AddProduct(product.productId, (ulong) product.count);
			}
		}

		public void RemoveOffer()
		{
			// Removes whichever offer type is current at the time of the call.
			NiceOffersController.instance.RemoveOffer(NiceOffersController.instance.GetNiceOfferType());
		}

		private void OnCompleted(NiceOfferType type)
		{
			var currentType = NiceOffersController.instance.GetNiceOfferType();
			if (currentType == type)
			{
				_view.Hide();
			}
		}
	}
	
	public class NiceOffersDialogView : CustomVisualizationAnimatedAppearMultiDialogView<NiceOffersDialog>
	{
		public override string GetContentKey()
		{
			// The content key and the content parameters both come from the controller's current
			// offer type.
			return NiceOffersController.instance.GetNiceOfferType().ToString();
		}
		
		protected override ADialogContentParams GetContentParams()
		{
			return new NiceOffersDialogContentParams
			{
				type = NiceOffersController.instance.GetNiceOfferType()
			};
		}
	}
}

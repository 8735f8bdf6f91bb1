/*
 * Shows the current magic kiss sale from the sales controller: title, description with real line
 * breaks, end timer and main picture. It then binds store packs to slots behind a loading spinner.
 * Binding first waits for the payments service, then fills the slots in order, and each slot
 * routes its buy press to the dialog model. Hiding the dialog cancels any coin animation still
 * running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static Kiss.Config.Sales.MagicKiss;
using Kiss.IAP;
using Kiss.Sales;
using Kiss.UI.Effects;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Dialogs
{
	public class MagicalKissDialogView : CustomVisualizationDialogView<MagicalKissDialog>
	{
		[SerializeField] private Text _titleText;
		[SerializeField] private Text _descriptionText;
		[SerializeField] private Timer _timer;
		[SerializeField] private RemoteRawImage _mainPicture;
		[SerializeField] private LoadingSpinner _spinner;
		[SerializeField] private List<MagicalKissPack> _packs;

		private int _packsAmount;

		public bool isCoinsAnimating {
			// True while at least one pack slot still holds a running coin animation coroutine;
			// false when the slot list is empty.
			get { return _packs.Any(x => x.isCoinsAnimationPlaying); }
		}

		public void Initialize()
		{
			_titleText.text = SalesController.instance.magicKiss.titleText;
			_descriptionText.text = SalesController.instance.magicKiss.descriptionText.Replace("\\n", "\n");
			_timer.endTime = SalesController.instance.magicKiss.finishTime;
			_mainPicture.Load(SalesController.instance.magicKiss.urlMainPicture
				.Replace("{sale-id}", "1")
				.Replace("{ext}", Kiss.Utils.Resolution.currentName), 0.3f);

			_spinner.ShowImmediate(new FunctionalTask(LoadPacks));
		}

		public override void OnHide()
		{
			base.OnHide();
			foreach (var pack in _packs)
			{
				pack.CancelCoinsAnimation();
			}
		}

		private void OnPurchasePackPressed(string sku, Action onSucceed, Action<string> onFailed)
		{
			_model.PurchasePack(sku, onSucceed, onFailed);
		}

		private IEnumerator LoadPacks(ProgressState state)
		{
			// Polls every half second until payments are ready, since each slot asks the store for
			// its price while it is bound.
			while (!MobilePayments.instance.isInitialized)
			{
				yield return new WaitForSeconds(0.5f);
			}

			_packsAmount = 0;

			foreach (var pack in SalesController.instance.magicKiss.packs)
			{
				// Null entries and configured packs beyond the slot count are skipped without
				// using a slot; e.g. with 3 slots and packs A, null, B, C, D, the slots get A, B
				// and C.
				if (_packsAmount >= _packs.Count)
				{
					continue;
				}

				if (pack == null)
				{
					continue;
				}

				_packs[_packsAmount].Initialize(pack);
				_packs[_packsAmount].buyPack = OnPurchasePackPressed;
				_packsAmount++;
			}

			state.Complete();
		}
	}
}

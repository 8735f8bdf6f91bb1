/*
 * Fills a sale dialog's content from SaleDialogContentParams: a countdown of leftTime seconds, the
 * sale percent placed in the ribbon and description texts, and a hide callback. The shop button
 * logs a click, opens BankDialog when BankDialog.CanShow passes and IapsNotInitializedDialog
 * otherwise, then runs the hide callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Dialogs
{
	public class SaleDialogContentParams : ADialogContentParams
	{
		public int salePercent;
		public int leftTime;
		public Action hide;
	}

	public class SaleDialogContent : ADialogContent
	{
		[SerializeField] private Text _ribbonText;
		[SerializeField] private Timer _timer;
		[SerializeField] private Text _descriptionText;
		[SerializeField] private Button goToShopButton;

		private Action onHide;
        [SerializeField] private string color = "#f03d6eff";

		public override void Initialize<T>(T content)
		{
			// Expects SaleDialogContentParams, because the result of the cast is used directly
			// below.
			var contentParams = content as SaleDialogContentParams;
			_timer.endTime = DateTime.Now + new TimeSpan(0, 0, contentParams.leftTime);

			StartCoroutine(InsertTextValues(contentParams.salePercent));

			// Uses += so a handler from an earlier Initialize stays attached, and Hide then
			// invokes every one of them.
			onHide += contentParams.hide;
		}

		public void OnGoToShopPressed()
		{
			Statistic.Send(Statistics.LogKeys.coinsSalePromoShopClicked);

			if(BankDialog.CanShow())
			{
				SingletonMonoBehaviour<UIManager>.instance.ShowDialog<BankDialog>("sale_promo");
			}
			else
			{
				SingletonMonoBehaviour<UIManager>.instance.ShowDialog<IapsNotInitializedDialog>();
			}

			Hide();
		}

		public void Hide()
		{
			if(onHide != null)
			{
				onHide();
			}
		}

		/// <summary>
		/// Checks again each frame until two placeholder replacements have been counted, so a text
		/// whose {percent} appears after Initialize still gets filled. Example: salePercent 30 puts
		/// "-30%" in the ribbon and a colored "-30%" in the description.
		/// </summary>
		private IEnumerator InsertTextValues(int salePercent)
		{
			int valuesInserted = 0;

			while(true)
			{
				if(_ribbonText.text.Contains("{percent}"))
				{
					_ribbonText.text = _ribbonText.text.Replace("{percent}", "-" + salePercent + "%");
					valuesInserted++;
				}

				if(_descriptionText.text.Contains("{percent}"))
				{
					// Wraps the percent in a rich-text color tag using the serialized color
					// string.
					_descriptionText.text = _descriptionText.text.Replace("{percent}", string.Format("<color={0}>-{1}%</color>",color, salePercent));
					valuesInserted++;
				}

				if(valuesInserted >= 2)
				{
					break;
				}

				yield return null;
			}
		} 
	}

}

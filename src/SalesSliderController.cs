/*
 * Fetches the sale slides config from the backend. SetupDependencies subscribes LoadSaleSlides to
 * offer updates, new-sale activation and albums being disabled, and each of these starts a fresh
 * request on the shared coroutine host. A successful response replaces saleSlidesConfig with its
 * template and sales. saleSlidesLoaded fires after every attempt, so after a failure listeners see
 * the previous config, or null after Reset.
 */
using Kiss.Config;
using Kiss.Network;
using Kiss.UI.Dialogs;
using Kiss.Utils;
using Mellemex.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Kiss
{
	public class SalesSliderController : SingletonMonoBehaviour<SalesSliderController>
	{
		public System.Action saleSlidesLoaded;

		private Game _game;

		public SaleSlidesConfig saleSlidesConfig {
			get;
			private set;
		}

		public void SetupDependencies(Game game)
		{
			_game = game;
			_game.offersController.onUpdateOffer += LoadSaleSlides;
			_game.salesController.onActivatedNewSales += LoadSaleSlides;
			_game.albumsController.onDisabled += LoadSaleSlides;
		}

		public void Reset()
		{
			saleSlidesConfig = null;
		}

		public void LoadSaleSlides()
		{
			// Each call starts its own coroutine with a new ProgressState; overlapping calls are
			// not merged.
			CoroutinesHost.StartCoroutine(LoadSaleSlidesList(new ProgressState()));
		}

		public IEnumerator LoadSaleSlidesList(ProgressState state)
		{
			// The request gets 0.9 of this state's progress range.
			var requestState = state.SeparateSubProgressWithResult<SaleSlidesGetResponse>(0.9f);
			yield return requestState.SafeContinue(_game.backendConnection
				.SendServerRequestAsync<SaleSlidesGetRequest, SaleSlidesGetResponse>(requestState, new SaleSlidesGetRequest()));

			// The sales count is read only on success, since result is used only then.
			Debug.Log("Sale slides loaded: " + requestState.isSuccess + " " + (requestState.isSuccess ? requestState.result.sales.Count.ToString() : string.Empty));

			if (requestState.isSuccess)
			{
				saleSlidesConfig = new SaleSlidesConfig(requestState.result.template, requestState.result.sales);
			}

			if(saleSlidesLoaded != null) saleSlidesLoaded();

			requestState.Complete();
		}
	}
}

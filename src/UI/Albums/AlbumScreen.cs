/*
 * Drives the album screen, whose view is kept alive between shows. While shown, it subscribes to
 * album controller and payment events, and it removes those handlers while hiding, so OnShowing
 * and OnHiding must run in pairs. It also starts a background reload of the player's album data
 * that redraws the view on success. Sticker exchanges and pack purchases run as tasks: a completed
 * exchange refreshes the view, and a completed purchase grants the sale's bonus products.
 */
using System;
using System.Collections;
using Kiss.Albums;
using Kiss.Artifacts;
using Kiss.Basic;
using Kiss.Config;
using Kiss.IAP;
using Kiss.Player;
using Kiss.Stats;
using Kiss.Statistics;
using Kiss.UI.CoinsStore;
using Kiss.UI.Dialogs;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using Mellemex.Utils.UI;
using PlayerPrefs = UnityEngine.PlayerPrefs;
using System.Collections.Generic;
using Mellemex.EventLog.Utils;
using Collection = Kiss.Albums.Collection;

namespace Kiss.UI.Albums
{
    [ScreenResource("AlbumScreen", typeof (AlbumScreenView))]
    public class AlbumScreen : AScreenViewModel<AlbumScreenView>
    {
        /// <summary>
        /// Place label sent with purchase statistics and passed to the payment call.
        /// </summary>
        private string _statisticPlace = "Album";
        private AsyncTask _loadingAlbumsTask;

        public override bool destroyingOnHide
        {
            get { return false; }
        }

        public override bool canGoBack
        {
            get { return true; }
        }

        private List<int> _newStickersToRemove;

        public override IEnumerator OnShowing(ProgressState state, object parameter)
        {
            // New sticker ids are handed to the view before the first redraw, so the lines built
            // by UpdateScreen can mark them.
            _view.SetNewStickers(_game.albumsController.newStickers);
            
            UpdateScreen();
            _loadingAlbumsTask = new FunctionalTask(LoadAlbums);
            _view.ShowLoadingAndStartTask(_loadingAlbumsTask);
            _game.albumsController.onStickerReceived += OnStickerReceived;
            _game.albumsController.onInitialized += UpdateScreen;
            // A string parameter names the place the screen was opened from and is logged as a
            // visit; any other parameter logs nothing.
            if (parameter is string)
            {
                var place = parameter as string;
                Statistic.Send(LogKeys.albumsScreenVisit, string.Empty, place);
            }

            MobilePayments.instance.packsUpdated += _view.UpdatePack;
            yield break;
        }

        public override IEnumerator OnHiding(ProgressState state)
        {
            // Only a load still in the Processing state is broken; finished or failed tasks are
            // left alone.
            if (_loadingAlbumsTask != null &&
                _loadingAlbumsTask.state == AsyncTask.State.Processing)
            {
                _loadingAlbumsTask.Break();
            }
            _game.albumsController.onStickerReceived -= OnStickerReceived;
            _game.albumsController.onInitialized -= UpdateScreen;
            MobilePayments.instance.packsUpdated -= _view.UpdatePack;
            _game.albumsController.ClearNewStickersList();
            
            yield break;
        }

        public void UpdateScreen()
        {
            if (_game.gameConfig.albums != null)
            {
                _game.gameConfig.albums.UpdateControlSum();
            }
            _view.Initialize();
        }

        public void Back()
        {
			var parameters = new FunctionalTask(UIManager.instance.ShowPreviousScreen);
			var shouldShowLoading = !UIManager.instance.IsPreviousScreenCached();
            LoadingScreen.instance.Show(parameters, shouldShowLoading);
        }

        public void ExchangeStickers(int collectionId, Action onCompleted, Action<string> onFailed)
        {
            // A missing or empty collections config, or an unknown id, only logs an error and
            // returns, and neither onCompleted nor onFailed is called.
            if (GameConfig.instance.albums == null ||
                GameConfig.instance.albums.collections == null ||
                GameConfig.instance.albums.collections.Count == 0)
            {
                Debug.LogError("GameConfig.instance.albums or GameConfig.instance.albums.collections is null");
                return;
            }
            var collection =
                GameConfig.instance.albums.collections.Find(
                    x => x.collectionId == collectionId);
            if (collection == null)
            {
                Debug.LogError("Can't exchange collection stickers: can not find collection with id" + collectionId);
                return;
            }
            // On success the caller's onCompleted runs first, then the view reloads its lines and
            // pack, in the order the handlers were added.
            var task = new FunctionalTaskWithParameter<Collection>(_game.albumsController.ExchangeStickersCollection, collection);
            task.onCompleted += onCompleted;
            task.onCompleted += _view.UpdateStickers;
            task.onFailed += onFailed;
            task.Start();
        }

        private IEnumerator LoadAlbums(ProgressState state)
        {
            // With no player album data there is nothing to load, so the task ends without a
            // redraw.
            if (_game.playerStats.albums == null)
            {
                yield break;
            }
            yield return state.SafeContinue(_game.playerStats.albums.Load(state));
            if (state.isSuccess)
            {
                UpdateScreen();
            }
        }

        private void OnStickerReceived(ulong userId, int stickerId)
        {
            _view.UpdateStickers();
        }

        public void PurchasePack(string skuId, SaleBonus bonuses = null, Action onSucceed = null, Action<string> onFailed = null)
        {
            Statistic.Send(LogKeys.purchasePopupBuyClick, skuId, _statisticPlace);
            // Bonuses are kept in a field so AddProductsOfSale can grant them when the purchase
            // completes. A second purchase started before the first one completes replaces them.
            _currentPackBonuses = bonuses;

            var task = new FunctionalTaskWith2Parameters<string, string>(
                MobilePayments.instance.PurchasePack,
                skuId,
                _statisticPlace
            );
            task.onCompleted += onSucceed;
            task.onCompleted += AddProductsOfSale;
            task.onFailed += onFailed;
            task.Start();
        }

        public void BonusButtonAction(string skuId)
        {
            Statistic.Send(LogKeys.purchasePopupBonusClick, skuId, _statisticPlace);
        }

		SaleBonus _currentPackBonuses;

		/// <summary>
		/// Adds each bonus product by id and count. Null bonuses or a null product list add
		/// nothing.
		/// </summary>
		void AddProductsOfSale()
		{
			if (_currentPackBonuses != null && _currentPackBonuses.products != null)
			{
				foreach (var product in _currentPackBonuses.products)
				{
					_game.playerStats.AddProduct(product.productId, (ulong)product.count);
				}
			}
		}
    }
}

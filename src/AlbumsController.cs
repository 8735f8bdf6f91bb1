/*
 * Runs a time-limited sticker album feature. A one-second countdown, seeded from the albums
 * config, decides whether the feature is enabled; when it drops below zero, the album config and
 * the player's album stats are reloaded. Backend push events for received stickers and completed
 * collections update the player's stats and raise this class's events. Exchanging a collection
 * grants its prizes and spends one of each sticker before the server call, and records an undo
 * step for each change so all of them can be reverted if the request fails. SetupDependencies must
 * run before Initialize, because Initialize and the handlers read the stored game.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Kiss.Albums;
using Kiss.Artifacts;
using Kiss.Config;
using Kiss.Network;
using Kiss.Stats;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using Collection = Kiss.Albums.Collection;

namespace Kiss {
    public class AlbumsController {

        /// <summary>
        /// True only while the albums config exists and the countdown is above zero. Once the
        /// countdown clamps to 0 this stays false until Initialize reseeds the time.
        /// </summary>
        public bool isEnabled {
            get {
                return 
                    GameConfig.instance.albums != null &&
                    _albumsRemainingTime > 0;
            }
        }

        public event Action<ulong, int> onStickerReceived;
        public event Action<ulong, int> onCollectionCompleted;
        public event Action onCollectedCollectionsUpdated;
        public event Action onDisabled;
        public event Action onAlbumsRemainingTimeIsZero;
        public event Action onInitialized;

        public List<int> newStickers {
            get { return _newStickers; }
        }

        public float albumsRemainingTime {
            get { return _albumsRemainingTime; }
        }

        private List<int> _newStickers = new List<int>();
        private Game _game;
        private Coroutine _disableCoroutine;
        private Coroutine _updateAlbumsRemainingCoroutine;
        private Coroutine _updateAlbumsDataCoroutine;
        /// <summary>
        /// Seeded from remainingTimeStamp in Initialize and lowered by 1 after each one-second wait
        /// in UpdateAlbumsRemainingTime; it never goes below 0.
        /// </summary>
        private float _albumsRemainingTime; 

        /// <summary>
        /// Stores the game and subscribes the two backend push handlers. Both handlers dereference
        /// the game's player stats, so this must precede any incoming event.
        /// </summary>
        public void SetupDependencies(Game game) {
            _game = game;
            BackendConnection.AddEventsListener<AlbumStickerReceived>(OnStickerReceived);
            BackendConnection.AddEventsListener<AlbumCollectionCompleted>(OnCollectionCompleted);

        }

        public void Initialize() {
            if (GameConfig.instance.albums != null) {
                // Removing before adding keeps a single subscription, so repeated calls, including
                // ones fired by this same config event, do not stack handlers.
                GameConfig.instance.albums.albumsConfigUpdated -= Initialize;
                GameConfig.instance.albums.albumsConfigUpdated += Initialize;
            }

            if (_disableCoroutine != null) {
                CoroutinesHost.StopCoroutine(_disableCoroutine);
            }

            if (GameConfig.instance.albums == null) {
                return;
            }
            
            // Stops the previous countdown before starting a new one. Two running loops would each
            // subtract 1 per second and halve the real duration.
            if (_updateAlbumsRemainingCoroutine != null) {
                CoroutinesHost.StopCoroutine(_updateAlbumsRemainingCoroutine);
            }

            if (GameConfig.instance.albums != null) {
                _albumsRemainingTime = (float)GameConfig.instance.albums.remainingTimeStamp;
            }
            

            Debug.Log("Remaining time: " + GameConfig.instance.albums.remainingTime);

            // The countdown starts even when the time is already zero or less. In that case the
            // first tick goes negative, clamps to 0 and raises the zero event.
            _updateAlbumsRemainingCoroutine = CoroutinesHost.StartCoroutine(UpdateAlbumsRemainingTime());

            // Checked only after the remaining time has been reseeded above, since isEnabled reads
            // that value.
            if (!isEnabled) {
                return;
            }

            if (_game.playerStats.albums != null) {
                _game.playerStats.albums.albumsLoaded -= UpdateCollectedCollections;
                _game.playerStats.albums.albumsLoaded += UpdateCollectedCollections;
            }

            // Makes sure that a countdown reaching zero triggers a reload of the config and the
            // player's album data.
            onAlbumsRemainingTimeIsZero -= UpdateAlbumsData;
            onAlbumsRemainingTimeIsZero += UpdateAlbumsData;

            if (onInitialized != null) {
                onInitialized();
            }
        }

        public void ClearNewStickersList() {
            _newStickers.Clear();
        }

        /// <summary>
        /// Applies the exchange optimistically. Each prize and each sticker decrement adds its undo
        /// to revert, and the whole set is undone only when the server request fails.
        /// </summary>
        public IEnumerator ExchangeStickersCollection(ProgressState state, Collection collection) {

            RevertAction revert = new RevertAction();

            if (collection.prizes != null) {

                if (collection.prizes.products != null) {
                    foreach (Products products in collection.prizes.products) {
                        revert += _game.playerStats.AddProduct(products.productId, products.count);
                    }
                }

                if (collection.prizes.goods != null) {
                    foreach (Good good in collection.prizes.goods) {
                        Inventory inventory = _game.playerStats.inventory;
                        // Picks the inventory bag by artifact type: Frames goes to framesBag, Hats
                        // to hatsBag, and every other type to iconsBag.
                        InventoryBag bag = good.artifactType == Artifact.Type.Frames ? inventory.framesBag : good.artifactType == Artifact.Type.Hats ? inventory.hatsBag : inventory.iconsBag;
                        string goodId = good.itemId;
                        // A removal is registered only when the good was not already in the bag,
                        // so a revert never takes away an item the player owned before the
                        // exchange.
                        if (bag.goods.TrueForAll(x => x.id != goodId)) {
                            revert += () => bag.RemoveGoodById(goodId);
                        }
                        _game.playerStats.inventory.AddExpiredGood(
                            new ExpiredGood {
                                type = good.artifactType,
                                id = good.itemId.ToString(),
                                level = (uint)good.level
                            }
                        );
                    }
                }
            }
            
            CollectionStickerCollected collectionStats = _game.playerStats.albums.collections.Find(x => x.collectionId == collection.collectionId);
            if (collectionStats == null) {
                state.error = "Player has no collection with id " + collection.collectionId;
                state.Complete();
                yield break;
            }

            // Consumes one full set by lowering every sticker of the collection by one. For
            // example, counts 3, 1 and 2 become 2, 0 and 1.
            foreach (CollectedStickers sticker in collectionStats.stickers) {
                sticker.count--;

                // The local copy makes each closure restore the sticker from its own iteration.
                CollectedStickers sticker_ = sticker; 
                revert += () => {
                    sticker_.count++;
                };
            }

            // Recomputes the completed-set count at once, so listeners see the spent set before
            // the server answers.
            UpdateCollectedCollections();
            
            ProgressWithResultState<ExchangeAlbumStickersResponse> requestState = new ProgressWithResultState<ExchangeAlbumStickersResponse>();
            yield return state.SafeContinue(_game.backendConnection.SendServerRequestAsync<ExchangeAlbumStickersRequest, ExchangeAlbumStickersResponse>(requestState, new ExchangeAlbumStickersRequest() {
                collectionId = collection.collectionId
            }));

            // On failure, every recorded product, good and sticker change is undone. On success,
            // any new collections the server returns are merged into the config.
            if (requestState.isFailed) {
                revert.ApplyRevert();
            } else {
                if (requestState.result.newCollections != null && requestState.result.newCollections.Count > 0) {
                    _game.gameConfig.albums.UpdateCollections(requestState.result.newCollections); 
                } 
            }
        }


        /// <summary>
        /// Finds the configured collection that contains the sticker, creates missing stats entries
        /// with count 0, then increments. A first receipt therefore ends at count 1, and the
        /// new-stickers list holds each id at most once.
        /// </summary>
        private void OnStickerReceived(AlbumStickerReceived data) {
            Collection collectionCfg = GameConfig.instance.albums.collections.Find(x => x.stickers.Find(y => y.id == data.stickerId) != null);
            if (collectionCfg == null) {
                Debug.LogError("Can't increment sticker count - can not find collection with sticker id " + data.stickerId);
                return;
            }

            CollectionStickerCollected collectionStats = _game.playerStats.albums.collections.Find(x => x.collectionId == collectionCfg.collectionId);
            if (collectionStats == null) {
                collectionStats = new CollectionStickerCollected {
                    collectionId = collectionCfg.collectionId
                };
                collectionStats.stickers = new List<CollectedStickers>();
                _game.playerStats.albums.collections.Add(collectionStats);
            }

            CollectedStickers stickerStats = collectionStats.stickers.Find(x => x.stickerId == data.stickerId);
            if (stickerStats == null) {
                stickerStats = new CollectedStickers {
                    stickerId = data.stickerId,
                    count = 0
                };
                collectionStats.stickers.Add(stickerStats);
            }
            
            stickerStats.count++;

            if (!_newStickers.Contains(data.stickerId)) {
                _newStickers.Add(data.stickerId);
            }
            
            if (onStickerReceived != null) {
                onStickerReceived(data.userId, data.stickerId);
            }
        }

        private void OnCollectionCompleted(AlbumCollectionCompleted data) {
            if (onCollectionCompleted != null) {
                onCollectionCompleted(data.userId, data.collectionId);
            }
            UpdateCollectedCollections();
        }

        /// <summary>
        /// Counts complete sets across collections. A collection is considered only when its
        /// stickers list has at least albums.actions.Count entries; its complete sets equal its
        /// lowest sticker count. For example, counts 2, 3 and 1 give one set. The event fires only
        /// when the total differs from the stored value.
        /// </summary>
        private void UpdateCollectedCollections() {
            int newCollectedCollections = 0;
            if (_game.playerStats.albums != null && _game.playerStats.albums.collections != null &&
                _game.playerStats.albums.collections.Count > 0) {
                foreach (CollectionStickerCollected collectionStatistic in _game.playerStats.albums.collections) {
                    if (collectionStatistic == null || collectionStatistic.stickers == null ||
                        collectionStatistic.stickers.Count < _game.playerStats.albums.actions.Count) {
                        continue;
                    }

                    int minStickerCount = int.MaxValue;
                    foreach (CollectedStickers stickerStatistic in collectionStatistic.stickers) {
                        if (stickerStatistic.count < minStickerCount) {
                            minStickerCount = stickerStatistic.count;
                        }
                    }
                    newCollectedCollections += minStickerCount;
                }
            }
            if (_game.playerStats.albums != null && newCollectedCollections != _game.playerStats.albums.collectedCollections) {
                _game.playerStats.albums.collectedCollections = newCollectedCollections;
                if (onCollectedCollectionsUpdated != null) {
                    onCollectedCollectionsUpdated();
                }
            }
        }


        /// <summary>
        /// Restarts the config load if one is already running. The player-stats load is started
        /// separately and its handle is not kept.
        /// </summary>
        private void UpdateAlbumsData() {
            if (_updateAlbumsDataCoroutine != null) {
                CoroutinesHost.StopCoroutine(_updateAlbumsDataCoroutine);
            }

            _updateAlbumsDataCoroutine = CoroutinesHost.StartCoroutine(LoadAlbumsConfig(new ProgressState()));
            CoroutinesHost.StartCoroutine(_game.playerStats.albums.Load(new ProgressState()));
        }


        private IEnumerator LoadAlbumsConfig(ProgressState state) {
            // Gives the request a 0.9 share of the given progress.
            ProgressWithResultState<AlbumsGetConfigResponse> requestState = state.SeparateSubProgressWithResult<AlbumsGetConfigResponse>(0.9f);
            yield return requestState.SafeContinue(_game.backendConnection.SendServerRequestAsync<AlbumsGetConfigRequest, AlbumsGetConfigResponse>(requestState, new AlbumsGetConfigRequest()));
            if (requestState.isSuccess) {
                // The config is populated only when the response and the local albums config both
                // exist. A failed request is only logged.
                if (requestState.result != null && requestState.result.albumsConfig != null && _game.gameConfig.albums != null) {
                    _game.gameConfig.albums.Populate(requestState.result.albumsConfig);
                }
            } else {
                Debug.LogError("Failed to load albums config : " + requestState.error);
            }
            // Completes the sub-progress on both the success and failure paths.
            requestState.Complete();
        }


        /// <summary>
        /// Waits one second, then subtracts 1, and fires only when the value goes strictly below
        /// zero. Starting at 2 gives 1, then 0, then -1, so the event fires after three seconds.
        /// Starting at 2.5 also fires after three seconds, at -0.5. The handle is cleared so
        /// Initialize does not stop a finished coroutine.
        /// </summary>
        private IEnumerator UpdateAlbumsRemainingTime() {
            float delay = 1;
            while (true) {
                yield return new WaitForSeconds(delay);
                _albumsRemainingTime -= delay;
                if (_albumsRemainingTime < 0) {
                    _albumsRemainingTime = 0;
                    if (onAlbumsRemainingTimeIsZero != null) {
                        onAlbumsRemainingTimeIsZero();
                    }
                    _updateAlbumsRemainingCoroutine = null;
                    yield break;
                }
            }
        }

        /// <summary>
        /// Waits for the seconds between the config's endTime and the local DateTime.Now, then
        /// raises onDisabled and clears its handle.
        /// </summary>
        private IEnumerator DisableCoroutine() {
            yield return new WaitForSeconds((float)(GameConfig.instance.albums.endTime - DateTime.Now).TotalSeconds);
            if (onDisabled != null) {
                onDisabled();
            }
            _disableCoroutine = null;
        }
    }
}

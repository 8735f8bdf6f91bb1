/*
 * Loads album sticker data from the backend and exposes it read-only. SetupDependencies must
 * supply the backend connection before the Load coroutine runs. Load sends one request, copies
 * actions, collections and offerPackSku from a successful non-null response, then fires
 * albumsLoaded and completes the progress state.
 */
namespace Kiss.Stats
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using Kiss.Albums;
    using Kiss.Network;
    using Kiss.Utils;
    using Mellemex.Utils;
    using UnityEngine;

    [Serializable]
    public class AlbumsStats : ReadOnlyProvider<AlbumsStatsReadOnly>
    {
        public Action albumsLoaded;

        public List<StickerAction> actions;
        public List<CollectionStickerCollected> collections;
        public string offerPackSku;
        /// <summary>
        /// Load does not set this value; it stays 0 unless other code assigns it.
        /// </summary>
        public int collectedCollections = 0;

        BackendConnection _backendConnection;
        
        public AlbumsStats()
        {
            
        }
        
        public void SetupDependencies(BackendConnection backendConnection)
        {
            this._backendConnection = backendConnection;
        }
        
        public IEnumerator Load(ProgressState state)
        {
            var requestState = new ProgressWithResultState<GetAlbumStikersResponse>(state);
            
            yield return state.SafeContinue(this._backendConnection.SendServerRequestAsync<GetAlbumStickersRequest, GetAlbumStikersResponse>(requestState, new GetAlbumStickersRequest()));
            // On failure or a null result the previous values stay as they were. albumsLoaded
            // still fires, so listeners cannot tell a failed load from a successful one by this
            // event alone.
            if (requestState.isSuccess)
            {
                if (requestState.result != null)
                {
                    this.actions = requestState.result.actions;
                    this.collections = requestState.result.collections;
                    this.offerPackSku = requestState.result.offerPackSku;
                }
            }

            if (this.albumsLoaded != null)
                this.albumsLoaded();

            // Completing after the callback means anything waiting on the state sees the data and
            // the listeners already updated.
            state.Complete();
        }
    }
    
    public class AlbumsStatsReadOnly : ReadOnlyBase
    <AlbumsStats>
    {
        public ReadOnlyCollection<StickerActionReadOnly> actions { get { return GetReadOnlyCollection<StickerAction, StickerActionReadOnly>(_object.actions); } }
        public ReadOnlyCollection<CollectionStickerCollectedReadOnly> collections { get { return GetReadOnlyCollection<CollectionStickerCollected, CollectionStickerCollectedReadOnly>(_object.collections); } }
        public int collectedCollections
        {
            get { return _object.collectedCollections; }
        }

        public string offerPackSku
        {
            get { return _object.offerPackSku; }
        }
    }
}

/*
 * Serializable record of one collection's id and the sticker counts collected in it, exposed
 * through CollectionStickerCollectedReadOnly.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using Kiss.Utils;


namespace Kiss.Albums
{
    [Serializable]
    [DataContract]
    public class CollectionStickerCollected : ReadOnlyProvider<CollectionStickerCollectedReadOnly>
    {
        [DataMember(Name = "collection_id")]
        public int collectionId;

        [DataMember]
        public List<CollectedStickers> stickers;
    }
}

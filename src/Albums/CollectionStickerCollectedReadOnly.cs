/*
 * Read-only view of a CollectionStickerCollected. The id is read straight from the wrapped object.
 * On each access the base helper turns the sticker list into a read-only collection of
 * CollectedStickersReadOnly views.
 */
using System.Collections.ObjectModel;

using Kiss.Utils;

namespace Kiss.Albums
{
    public class CollectionStickerCollectedReadOnly : ReadOnlyBase<CollectionStickerCollected>
    {
        public CollectionStickerCollectedReadOnly()
            : base()
        {

        }

        public int collectionId
        {
            get
            {
                return _object.collectionId;
            }
        }

        public ReadOnlyCollection<CollectedStickersReadOnly> stickers
        {
            get
            {
                return GetReadOnlyCollection<CollectedStickers, CollectedStickersReadOnly>(_object.stickers);
            }
        }
    }
}

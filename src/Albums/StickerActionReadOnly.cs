/*
 * Read-only view over a StickerAction that exposes actionId and count from the wrapped object;
 * description has no getter here.
 */
using Kiss.Utils;

namespace Kiss.Albums
{
    public class StickerActionReadOnly : ReadOnlyBase<StickerAction>
    {
        public StickerActionReadOnly()
            : base()
        {

        }

        public int actionId
        {
            get
            {
                return _object.actionId;
            }
        }

        public int count
        {
            get
            {
                return _object.count;
            }
        }
    }
}

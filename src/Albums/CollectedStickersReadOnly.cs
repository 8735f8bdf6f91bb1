/*
 * Read-only view over a CollectedStickers record. Each getter reads the wrapped _object on every
 * call rather than keeping a copy.
 */
using Kiss.Utils;

namespace Kiss.Albums
{
    public class CollectedStickersReadOnly : ReadOnlyBase<CollectedStickers>
    {
        public CollectedStickersReadOnly()
            : base()
        {

        }

        public int stickerId
        {
            get
            {
                return _object.stickerId;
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

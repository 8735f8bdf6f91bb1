/*
 * Read-only view over a StickerWithRarity that returns its rarity and id straight from the wrapped
 * object on every access.
 */
using Kiss.Utils;

namespace Kiss.Albums
{
    public class StickerWithRarityReadOnly : ReadOnlyBase<StickerWithRarity>
    {
        public StickerWithRarityReadOnly()
            : base()
        {

        }

        public UnknownStrickers.Rarity rarity
        {
            get
            {
                return _object.rarity;
            }
        }

        public int id
        {
            get
            {
                return _object.id;
            }
        }
    }
}

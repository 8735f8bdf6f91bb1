/*
 * Read-only view over UnknownStrickers that returns its rarity and a read-only wrapper around its
 * id list.
 */
using System.Collections.ObjectModel;

using Kiss.Utils;

namespace Kiss.Albums
{
    public class UnknownStrickersReadOnly : ReadOnlyBase<UnknownStrickers>
    {
        public UnknownStrickersReadOnly()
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

        public ReadOnlyCollection<int> stickers
        {
            get
            {
                // AsReadOnly wraps the live list without copying, so later changes to it show
                // through.
                return _object.stickers.AsReadOnly();
            }
        }
    }
}

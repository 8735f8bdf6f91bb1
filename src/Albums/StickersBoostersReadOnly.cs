/*
 * Read-only view over StickersBoosters. timeout is the DateTime the wrapped object already
 * converts, and coins passes straight through. On each access the base helper wraps the sticker
 * groups as UnknownStrickersReadOnly views.
 */
using System;
using System.Collections.ObjectModel;

using Kiss.Utils;

namespace Kiss.Albums
{
    public class StickersBoostersReadOnly : ReadOnlyBase<StickersBoosters>
    {
        public StickersBoostersReadOnly()
            : base()
        {

        }

        public DateTime timeout
        {
            get
            {
                return _object.timeout;
            }
        }

        public ReadOnlyCollection<UnknownStrickersReadOnly> stickers
        {
            get
            {
                return GetReadOnlyCollection<UnknownStrickers, UnknownStrickersReadOnly>(_object.stickers);
            }
        }

        public int coins
        {
            get
            {
                return _object.coins;
            }
        }
    }
}

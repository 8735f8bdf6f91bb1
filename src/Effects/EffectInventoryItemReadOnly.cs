/*
 * Read-only view over an EffectInventoryItem that exposes effectId, countUsages, endTime and type;
 * rarity and isNew have no getter. Each getter reads the wrapped object on every call.
 */
using Kiss.Utils;

namespace Kiss.Effects
{
    public class EffectInventoryItemReadOnly : ReadOnlyBase<EffectInventoryItem>
    {
        public EffectInventoryItemReadOnly(): base()
        {

        }

        public int effectId
        {
            get
            {
                return _object.effectId;
            }
        }

        public int countUsages
        {
            get
            {
                return _object.countUsages;
            }
        }

        public int endTime
        {
            get
            {
                return _object.endTime;
            }
        }

        public EffectType type
        {
            get
            {
                return _object.type;
            }
        }
    }
}

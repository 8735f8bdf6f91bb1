/*
 * Read-only view over an EffectsList held in the base's _object. Each collection property builds a
 * ReadOnlyCollection of EffectItemReadOnly wrappers from the matching list on every get. The three
 * lookup methods pass an EffectItem straight to the wrapped list for its name, image URL and
 * rarity.
 */
using System.Collections.ObjectModel;

using Kiss.Artifacts;
using Kiss.Utils;

namespace Kiss.Effects
{
    using Utils;

    public class EffectsListReadOnly : ReadOnlyBase<EffectsList>
    {
        public ReadOnlyCollection<EffectItemReadOnly> roomEnter
        {
            get { return GetReadOnlyCollection<EffectItem, EffectItemReadOnly>(_object.roomEnterEffects); }
        }

        public ReadOnlyCollection<EffectItemReadOnly> roomExit
        {
            get { return GetReadOnlyCollection<EffectItem, EffectItemReadOnly>(_object.roomExitEffects); }
        }

        public ReadOnlyCollection<EffectItemReadOnly> moveToCenter
        {
            get { return GetReadOnlyCollection<EffectItem, EffectItemReadOnly>(_object.moveToCenterEffects); }
        }

        public ReadOnlyCollection<EffectItemReadOnly> allEffects
        {
            get { return GetReadOnlyCollection<EffectItem, EffectItemReadOnly>(_object.allEffects); }
        }
        
        /// <summary>
        /// Takes the mutable EffectItem, not its read-only wrapper, and returns whatever the
        /// wrapped list returns.
        /// </summary>
        public string GetEffectName(EffectItem effect)
        {
            return _object.GetEffectName(effect);
        }

        public string GetEffectImgUrl(EffectItem effect)
        {
            return _object.GetEffectImgUrl(effect);
        }

        public uint GetEffectRarity(EffectItem effect)
        {
            return _object.GetEffectRarity(effect);
        }
    }
}

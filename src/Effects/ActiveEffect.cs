/*
 * Record of an effect in use, holding its id and type, with a read-only view in the same file. It
 * can be built from an EffectItemReadOnly, which copies only the id and type.
 */
using System;
using System.Runtime.Serialization;

using Kiss.Artifacts;
using Kiss.Utils;

namespace Kiss.Effects
{
    [Serializable]
    [DataContract]
    public class ActiveEffect : ReadOnlyProvider<ActiveEffectReadOnly>
    {
        [DataMember]
        public int effectId;
        [DataMember]
        public EffectType effectType;

        public ActiveEffect() : base()
        {
        }

        public ActiveEffect(EffectItemReadOnly item)
        {
            effectId = item.effectId;
            effectType = item.type;
        }
    }
	 
    /// <summary>
    /// Returns effectId and effectType straight from the wrapped ActiveEffect.
    /// </summary>
    public class ActiveEffectReadOnly : ReadOnlyBase<ActiveEffect>
    {
        public ActiveEffectReadOnly() : base()
        {

        }

        public int effectId
        {
            get
            {
                return _object.effectId;
            }
        }

        public EffectType effectType
        {
            get
            {
                return _object.effectType;
            }
        }
    }
}

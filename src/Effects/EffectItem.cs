/*
 * Effect template with id, display name, usage count, duration and rarity read from JSON. type is
 * not a DataMember; EffectsList.CheckTypes fills it from the list that holds the item.
 */
using System;
using System.Runtime.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using Kiss.Utils;

namespace Kiss.Effects
{
    [Serializable]
    [DataContract]
    public class EffectItem : ReadOnlyProvider<EffectItemReadOnly>
    {
        [DataMember]
        public int effectId;

        [DataMember]
        public string effectName;

        [DataMember]
        public int countUsages;

        [DataMember]
        public int duration;

        [DataMember]
        public uint rarity;

        public EffectType type;
    }
}

/*
 * Effect owned by the player: id, usage count, an int end timestamp and rarity. type and isNew
 * carry no DataMember attribute.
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
    public class EffectInventoryItem : ReadOnlyProvider<EffectInventoryItemReadOnly>
    {
        public EffectInventoryItem()
        {

        }

        public EffectInventoryItem(EffectItem item)
        {
            effectId = item.effectId;
            countUsages = item.countUsages;
            // The duration goes through DateUtils.ConvertToRemaringTime and then to a Unix
            // timestamp, truncated to int. rarity is not copied and stays 0.
            endTime = (int) DateUtils.ConvertToUnixTimestamp(DateUtils.ConvertToRemaringTime(item.duration));
            type = item.type;
            isNew = true;
        }

        [DataMember]
        public int effectId;

        [DataMember]
        public int countUsages;

        [DataMember]
        public int endTime;

        [DataMember]
        public uint rarity;

        public EffectType type;

        public bool isNew;
    }
}

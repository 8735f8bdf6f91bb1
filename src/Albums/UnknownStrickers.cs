/*
 * Group of sticker ids that all share one rarity; the nested Rarity enum is also used by
 * StickerWithRarity.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using Kiss.Utils;

namespace Kiss.Albums
{
    [DataContract]
    public class UnknownStrickers : ReadOnlyProvider<UnknownStrickersReadOnly>
    {
        /// <summary>
        /// StringEnumConverter, together with the EnumMember values, makes Json.NET read and write
        /// these as the strings common, rare and legendary.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum Rarity
        {
            [EnumMember(Value = "common")]
            Common,
            [EnumMember(Value = "rare")]
            Rare,
            [EnumMember(Value = "legendary")]
            Legendary
        }

        [DataMember]
        public Rarity rarity;

        [DataMember]
        public List<int> stickers;        
    }
}

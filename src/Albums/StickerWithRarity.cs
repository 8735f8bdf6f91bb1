/*
 * Data-contract pair of a sticker id and its rarity, using the Rarity enum nested in
 * UnknownStrickers.
 */
using System.Runtime.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using Kiss.Utils;

namespace Kiss.Albums
{
    [DataContract]
    public class StickerWithRarity : ReadOnlyProvider<StickerWithRarityReadOnly>
    {
        [DataMember]
        public UnknownStrickers.Rarity rarity;

        [DataMember]
        public int id;
    }
}

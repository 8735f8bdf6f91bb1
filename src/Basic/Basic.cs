/*
 * Gift payloads for Json.NET: a receiver id paired with a list of gift packs, where each pack
 * carries a count, gift id and novice flag, and the derived pack adds an expiring good.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

using Kiss.Artifacts;

namespace Kiss.Basic
{
    public class GiftReceiver
    {
        [JsonProperty]
        public ulong receiverId;
        [JsonProperty]
        public List<GiftGoodsPack> gifts = new List<GiftGoodsPack>();
    }

    public class GiftPack
    {
        [JsonProperty]
        public uint count;
        [JsonProperty]
        public uint giftId;
        [JsonProperty]
        public bool isNoviceFreeGift;
    }

    public class GiftGoodsPack : GiftPack
    {
        [JsonProperty]
        public ExpiredGood goods;
    }
}

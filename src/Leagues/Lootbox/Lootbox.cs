/*
 * Prize descriptions read by Json.NET. RangePrizes describes a loot box whose groups give products
 * and free gifts as ranges, while Prizes describes fixed rewards with counts; each has a default
 * and a rare group. Both isEmpty checks look only at the default group, so the rare group and coin
 * totals never change the result.
 */
using Newtonsoft.Json;
using Kiss.Artifacts;
using Kiss.Player;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Kiss.Leagues.Lootbox
{
    [Serializable]
    public class Good
    {
        [JsonProperty]
        public Artifact.Type type { get; private set; }

        [JsonProperty]
        public string id { get; private set; }

        [JsonProperty]
        public long time { get; private set; }
    }

    [Serializable]
    public class FreeGiftsRange
    {
        [JsonProperty]
        public uint id { get; private set; }

        /// <summary>
        /// Expected to hold a minimum at index 0 and a maximum at index 1.
        /// </summary>
        [JsonProperty]
        public int[] range { get; private set; }

        /// <summary>
        /// min and max index the array directly: a null range throws NullReferenceException and one
        /// with fewer than two entries throws IndexOutOfRangeException, for reads and the private
        /// writes alike.
        /// </summary>
        public int min { get { return range[0]; } private set { range[0] = value; } }

        public int max { get { return range[1]; } private set { range[1] = value; } }
    }

    [Serializable]
    public class FreeGifts
    {
        [JsonProperty]
        public uint id { get; private set; }

        [JsonProperty]
        public int count { get; private set; }
    }

    [Serializable]
    public class UniqueGifts
    {
        [JsonProperty]
        public uint id { get; private set; }
    }

    [Serializable]
    public class Products
    {
        [JsonProperty]
        public ProductType productId { get; private set; }

        [JsonProperty]
        public int count { get; private set; }
    }

    [Serializable]
    public class RangePrizes
    {
        [Serializable]
        public class Group
        {
            [JsonProperty]
            public List<ProductsRange> products { get; private set; }

            [JsonProperty]
            public List<Good> goods { get; private set; }

            [JsonProperty("free_gifts")]
            public List<FreeGiftsRange> freeGifts { get; private set; }

            [JsonProperty("unique_gifts")]
            public List<UniqueGifts> uniqueGifts { get; private set; }
        }

        /// <summary>
        /// Mapped from the default key, which is a C# keyword and so cannot serve as a plain member
        /// name.
        /// </summary>
        [JsonProperty("default")]
        public Group defaultGroup { get; private set; }

        [JsonProperty("reward_total_coins")]
        public int rewardTotalCoins { get; private set; }

        [JsonProperty("rare")]
        public Group rareGroup { get; private set; }

        /// <summary>
        /// A missing default group counts as empty; otherwise all four lists must be null or have
        /// zero entries. Example: products empty, goods null and freeGifts holding one range gives
        /// false.
        /// </summary>
        public bool isEmpty
        {
            get
            {
                return defaultGroup != null
                    ? (defaultGroup.products == null || defaultGroup.products.Count == 0)
                    && (defaultGroup.goods == null || defaultGroup.goods.Count == 0)
                    && (defaultGroup.freeGifts == null || defaultGroup.freeGifts.Count == 0)
                    && (defaultGroup.uniqueGifts == null || defaultGroup.uniqueGifts.Count == 0)
                    : true;
            }
        }
    }

    [Serializable]
    public class Prizes
    {
        [Serializable]
        public class Group
        {
            [JsonProperty]
            public List<Products> products { get; private set; }

            /// <summary>
            /// Uses ExpiredGood from Artifacts, while the loot-box group uses the Good type above.
            /// </summary>
            [JsonProperty]
            public List<Artifacts.ExpiredGood> goods { get; private set; }

            [JsonProperty("free_gifts")]
            public List<FreeGifts> freeGifts { get; private set; }

            [JsonProperty("unique_gifts")]
            public List<UniqueGifts> uniqueGifts { get; private set; }
        }

        /// <summary>
        /// Not read from JSON, so it stays 0 unless code assigns it.
        /// </summary>
        [JsonIgnore]
        public uint rewardTotalCoins;

        [JsonProperty("default")]
        public Group defaultGroup { get; private set; }

        [JsonProperty("rare")]
        public Group rareGroup { get; private set; }

        public bool isEmpty
        {
            get
            {
                return defaultGroup != null
                    ? (defaultGroup.products == null || defaultGroup.products.Count == 0)
                    && (defaultGroup.goods == null || defaultGroup.goods.Count == 0)
                    && (defaultGroup.freeGifts == null || defaultGroup.freeGifts.Count == 0)
                    && (defaultGroup.uniqueGifts == null || defaultGroup.uniqueGifts.Count == 0)
                    : true;
            }
        }
    }
}

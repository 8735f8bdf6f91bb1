/*
 * Defines data contracts for a reward and read-only views of them. PrizesBasic and ProductBasic
 * carry plain product and goods lists. Prizes adds frame, place, loot box type, stars, new gift
 * ids and effects, and can merge two rewards into one. The ReadOnly classes expose their wrapped
 * object's fields through getters and turn nested lists into read-only collections of read-only
 * wrappers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Mellemex.Utils;
using Kiss.Artifacts;
using Kiss.Config;
using Kiss.Effects;
using Kiss.Utils;

namespace Kiss.Basic {
    [Serializable]
    [DataContract]
    public class PrizesBasic
    {
        [DataMember]
        public List<ProductBasic> products = new List<ProductBasic>();
        [DataMember]
        public List<EstimatedGood> goods = new List<EstimatedGood>();
    }

    [Serializable]
    [DataContract]
    public class ProductBasic {
        [DataMember]
        public ulong count;
        [DataMember]
        public ProductType id;
    }

    [Serializable]
    [DataContract]
    public class Prizes: ReadOnlyProvider<PrizesReadOnly> {

        [DataMember]
        public int frame;

        [DataMember]
        public int place;

        /// <summary>
        /// Read from and written to the serialized key "loot_box", not the field name.
        /// </summary>
        [DataMember(Name="loot_box")]
        public int lootboxType;

        [DataMember]
        public RewardStars stars;

        [DataMember(Name="new_gifts")]
        public List<int> newGifts = new List<int>();
        [DataMember]
        public List<RewardProduct> products = new List<RewardProduct>();
        [DataMember]
        public List<EstimatedGood> goods = new List<EstimatedGood>();
        [DataMember]
        public EffectsList effects = new EffectsList();

        public Prizes() { }

        /// <summary>
        /// Merges two rewards, either of which may be null. Scalars come from a whenever a is
        /// non-null, even if a's value is zero: a.frame = 0 and b.frame = 5 give frame 0. Lists are
        /// appended a first, then b, and duplicates are kept: goods [g1] and [g2] give [g1, g2].
        /// Effects are not taken from either side, so the result keeps its own new empty
        /// EffectsList.
        /// </summary>
        public Prizes(Prizes a, Prizes b)
        {
            if (a != null)
                frame = a.frame;
            else if (b != null)
                frame = b.frame;

            if (a != null)
                lootboxType = a.lootboxType;
            else if (b != null)
                lootboxType = b.lootboxType;

            // Unlike frame, place and lootboxType, stars falls through to b when a exists but has
            // no stars.
            if (a != null && a.stars != null)
                stars = a.stars;
            else if (b != null && b.stars != null)
                stars = b.stars;

            if (a != null)
                place = a.place;
            else if (b != null)
                place = b.place;

            if (a != null && a.goods != null)
                goods.AddRange(a.goods);
            if (b != null && b.goods != null)
                goods.AddRange(b.goods);

            if (a != null && a.newGifts != null)
                newGifts.AddRange(a.newGifts);
            if (b != null && b.newGifts != null)
                newGifts.AddRange(b.newGifts);

            if (a != null && a.products != null)
                products.AddRange(a.products);
            if (b != null && b.products != null)
                products.AddRange(b.products);
        }

        /// <summary>
        /// Null lists count as empty. Stars, lootboxType and effects are not checked, so a reward
        /// with only lootboxType = 3 still reports empty.
        /// </summary>
        public bool isEmpty {
            get {
                return (newGifts == null || newGifts.Count == 0)
                    && (products == null || products.Count == 0)
                    && frame == 0
                    && place == 0
                    && (goods == null || goods.Count == 0);
            }
        }
    }

    [Serializable]
    [DataContract]
    public class RewardProduct : ReadOnlyProvider<RewardProductReadOnly>
    {
        [DataMember]
        public ulong count;
        [DataMember]
        public ProductType productId;
    }

    [Serializable]
    [DataContract]
    public class RewardStars : ReadOnlyProvider<RewardStarsReadOnly>
    {
        [DataMember]
        public int count;
        [DataMember]
        public int cost;
    }

    public class PrizesReadOnly : ReadOnlyBase<Prizes>
    {
        public PrizesReadOnly() { }

        public System.Collections.ObjectModel.ReadOnlyCollection<int> newGifts {
            // Wraps the live list without copying, so later changes to the Prizes list show
            // through; a null list makes this getter throw.
            get { return _object.newGifts.AsReadOnly(); }
        }
        public System.Collections.ObjectModel.ReadOnlyCollection<RewardProductReadOnly> products {
            // Built by the GetReadOnlyCollection helper, which maps each RewardProduct to its
            // read-only wrapper.
            get { return this.GetReadOnlyCollection<RewardProduct, RewardProductReadOnly>(_object.products); }
        }
        public int frame {
            get { return _object.frame; }
        }
        public int place {
            get { return _object.place; }
        }
        public int lootboxType {
            get { return _object.lootboxType; }
        }
        public System.Collections.ObjectModel.ReadOnlyCollection<EstimatedGoodReadOnly> goods {
            // Returns null when there is no goods list. Otherwise it builds a new list of wrappers
            // on each call, so the result is a snapshot of the list as it stood.
            get { 
                if (_object.goods == null) {
                    return null;
                }
                return _object.goods.Select(x => x.readOnly).ToList().AsReadOnly(); 
            }
        }
        public bool isEmpty {
            get { return _object.isEmpty; }
        }
    }

    public class RewardProductReadOnly : ReadOnlyBase<RewardProduct>
    {
        public RewardProductReadOnly() {}

        public ulong count {
            get {
                return _object.count;
            }
        }

        public ProductType productId {
            get { return _object.productId; }
        }
    }

    public class RewardStarsReadOnly : ReadOnlyBase<RewardStars>
    {
        public RewardStarsReadOnly() { }

        public int count {
            get {
                return _object.count;
            }
        }

        public int cost {
            get { return _object.cost; }
        }
    }
}

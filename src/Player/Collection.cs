/*
 * Gift collections: a Collection holds its id, count, completion value, the gifts gathered so far
 * and an estimated reward, and each CollectionGift holds a gift id and count. Both types can be
 * copied from a live instance or from their read-only view, and the views forward values and
 * lookups to the wrapped object.
 */
using Newtonsoft.Json;
using Kiss.Artifacts;
using Kiss.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Kiss.Player
{
    [Serializable]
	public class Collection : ReadOnlyProvider<CollectionReadOnly>
	{
        [JsonProperty("collectionId")]
        public uint id;
        public uint count;
        public int completed;
        public List<CollectionGift> gifts;

        public EstimatedGood reward;

		public Collection() {}

        public Collection(uint id)
        {
            this.id = id;
        }

        /// <summary>
        /// Builds a new gifts list but adds the same CollectionGift objects, so both collections
        /// share gift instances; the reward is always passed to the EstimatedGood copy constructor.
        /// </summary>
        public Collection(Collection other)
        {
            id = other.id;
            count = other.count;
            completed = other.completed;
            gifts = new List<CollectionGift>();
            if (other.gifts != null)
                gifts.AddRange(other.gifts);
            reward = new EstimatedGood(other.reward);
        }

        /// <summary>
        /// Unlike the other copy, each gift is rebuilt from its view so no gift object is shared,
        /// and reward stays null when the source has none.
        /// </summary>
        public Collection(CollectionReadOnly other)
        {
            id = other.id;
            count = other.count;
            completed = other.completed;

            gifts = new List<CollectionGift>();
            if (other.gifts != null)
                gifts.AddRange(other.gifts.Select(x => new CollectionGift(x)));

            if (other.reward != null)
                reward = new EstimatedGood(other.reward);
        }

        /// <summary>
        /// Returns the first gift with a matching id, or null when gifts is null or none match.
        /// </summary>
        public CollectionGift FindGift(uint id)
        {
            if (gifts == null)
                return null;

            return gifts.Find((gift) => gift.id == id);
        }
    }
    
    [Serializable]
    public class CollectionGift : ReadOnlyProvider<CollectionGiftReadOnly>
	{
        [JsonProperty("giftId")]
        public uint id;
        public int count;

        public CollectionGift() {}
        public CollectionGift(CollectionGift other)
        {
            id = other.id;
            count = other.count;
        }

        public CollectionGift(CollectionGiftReadOnly other)
        {
            id = other.id;
            count = other.count;
        }
	}

    public class CollectionReadOnly : ReadOnlyBase<Collection>
    {
        public uint id { get { return _object.id; } }
        public uint count { get { return _object.count; } }
        public int completed { get { return _object.completed; } }
        public ReadOnlyCollection<CollectionGiftReadOnly> gifts { get { return GetReadOnlyCollection<CollectionGift, CollectionGiftReadOnly>(_object.gifts);  } }
        /// <summary>
        /// Gives null rather than throwing when there is no wrapped collection or no reward.
        /// </summary>
        public Artifacts.EstimatedGoodReadOnly reward { get { return _object != null && _object.reward != null ? _object.reward.readOnly : null; } }

        public CollectionGiftReadOnly FindGift(uint id)
        {
            var gift = _object.FindGift(id);
            return gift != null ? gift.readOnly : null;
        }
    }

    public class CollectionGiftReadOnly : ReadOnlyBase<CollectionGift>
    {
        /// <summary>
        /// With no wrapped gift, id and count read as 0 and isValid is false.
        /// </summary>
        public bool isValid { get { return _object != null; } }
        public uint id { get { return _object != null ? _object.id : 0; } }
        public int count { get { return _object != null ? _object.count : 0; } }
    }
}

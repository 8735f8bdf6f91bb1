/*
 * Models gift collections split by gender. Collections holds one CollectionGroupsConfig per
 * gender, each wrapping a list of CollectionGroup, and each group holds Collection entries with
 * gifts, frames and a reward. The Collections constructor links prerequisites by calling
 * InitializeRequiredCollections on every group, and each collection then resolves its required ids
 * against the collections of its own group. Lookups go by gender first and then group by group,
 * returning the first match or null. GetGift compares a collection's gifts with a player profile
 * to pick the next gift.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Kiss.Artifacts;
using Kiss.Player;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.Config
{
    [Serializable]
    public class Collections
    {
        public List<CollectionGroupsConfig> groups { get; private set; }

        /// <summary>
        /// Expects index 0 to hold the female groups and index 1 the male groups. With fewer than
        /// two lists the indexer throws; any extra lists are not wrapped, but they still have their
        /// requirements resolved below.
        /// </summary>
        public Collections(List<List<CollectionGroup>> groups)
        {
            this.groups = new List<CollectionGroupsConfig>
            {
                new CollectionGroupsConfig(Gender.Female, groups[0]),
                new CollectionGroupsConfig(Gender.Male, groups[1])
            };
            
            // Until this runs, requiredCollections is null on every collection. Prerequisites are
            // matched only inside the same group, so a required id that belongs to another group
            // is logged as unresolved.
            groups.ForEach(group => group.ForEach(collectionGroup => collectionGroup.InitializeRequiredCollections()));
        }
        
        public CollectionGroupsConfig CollectionGroupsByGender(Gender gender)
        {
            return groups.Find(groups => groups.gender == gender);
        }

        /// <summary>
        /// Searches only the matching gender's groups, in list order; the first group that contains
        /// the id wins.
        /// </summary>
        public Collection CollectionWithIdAndGender(uint collectionId, Gender gender)
        {
            var collectionsConfig = groups.Find(groups => groups.gender == gender);

            foreach (var collectionGroup in collectionsConfig.groups)
            {
                var collection = collectionGroup.CollectionWithId(collectionId);
                if (collection != null)
                    return collection;
            }
                
            return null;
        }

        /// <summary>
        /// Returns the first collection, in group order and then list order, that lists a gift with
        /// this id; a gift id shared by two collections resolves to the earlier one.
        /// </summary>
        public Collection FindCollectionByGiftId(uint giftId, Gender gender)
        {
            var collectionGroupsConfig = CollectionGroupsByGender(gender);
            
            foreach (var collectionGroup in collectionGroupsConfig.groups)
            {
                var collection = collectionGroup.collections.Find(x => x.gifts.Find(y => y.giftId == giftId) != null);
                if (collection != null)
                    return collection;
            }
            
            return null;
        }
        
        public Collection FindCollectionByCollectionId(uint collectionId, Gender gender)
        {
            var collectionGroupsConfig = CollectionGroupsByGender(gender);
            
            foreach (var collectionGroup in collectionGroupsConfig.groups)
            {
                var collection = collectionGroup.collections.Find(x => x.collectionId == collectionId);
                if (collection != null)
                    return collection;
            }
            
            return null;
        }

    }
    
    [Serializable]
    public class CollectionGroupsConfig : IShopGroupConfig<CollectionGroup>
    {
        public Gender gender { get; private set; }

        public List<CollectionGroup> groups { get; private set; }
        
        private string name;

        public CollectionGroupsConfig(Gender gender, List<CollectionGroup> groups)
        {
            name = gender.ToString();
            this.gender = gender;
            this.groups = groups;
        }
    }
    

    [Serializable]
    [DataContract]
    public class CollectionGroup : IShopGroup
    {
        [DataMember(Name = "group_id")] public uint groupId { get; private set; }

        [DataMember] public string name { get; private set; }
        
        [DataMember] public List<Collection> collections { get; private set; }

        public void InitializeRequiredCollections()
        {
            // Passes the group's own list, so each collection can depend only on collections in
            // this group.
            collections.ForEach(x => x.ResolveRequiredCollections(collections));
        }

        public Collection CollectionWithId(uint collectionId)
        {
            return collections.Find(collection => collection.collectionId == collectionId);
        }
    }

	[Serializable]
    [DataContract]
	public class Collection
	{
		[DataMember(Name = "collection_id")] public uint collectionId { get; private set; } 
        
		[DataMember] public string name { get; private set; }

		[DataMember] public bool enable { get; private set; } = true;

        [DataMember] public bool blocked { get; private set; }

        /// <summary>
        /// Raw prerequisite ids; ResolveRequiredCollections turns them into object references.
        /// </summary>
        [DataMember(Name = "require_ids")] public List<int> requiredCollectionsIds { get; private set; }
        
              
        /// <summary>
        /// Filled by ResolveRequiredCollections; excluded from serialization and hidden from the
        /// Unity inspector.
        /// </summary>
        [NonSerialized] [HideInInspector] private List<Collection> _requiredCollections;
        
        public List<Collection> requiredCollections => _requiredCollections;
        
        [DataMember(Name = "max_level")] public int maxLevel { get; private set; } = 15;

        [DataMember] public List<CollectionFrame> frames { get; private set; }
 
        [DataMember] public EstimatedGood reward { get; private set; }

        [DataMember] public List<CollectionGift> gifts { get; private set; }


        /// <summary>
        /// Picks the first gift, in list order, that the player has not collected enough of. If the
        /// profile has no entry for this collection or the entry has no gift list, the first gift
        /// is returned, and the first gift is also the fallback when every gift is complete.
        /// Example: gifts A needing 3 and B needing 2, with the profile holding 3 of A and 1 of B,
        /// returns B.
        /// </summary>
        public CollectionGift GetGift(ProfileReadOnly profile)
        {
            var profileCollection = profile.collections.FirstOrDefault(x => x.id == this.collectionId);
            if (profileCollection ==  null)
            {
                return this.gifts[0];
            }
            foreach (var gift in this.gifts) {
                // Checked inside the loop, so a null gift list returns the first gift on the first
                // pass.
                if (profileCollection.gifts == null) {
                    return gift;
                }
                var profileCollectionGift = profileCollection.gifts.FirstOrDefault(x => x.id == gift.giftId);
                if (profileCollectionGift == null || profileCollectionGift.count < gift.count)
                {
                    return gift;
                }
            }
                
            return this.gifts[0];
        }
        
        /// <summary>
        /// Creates a new list on every call, so calling it again does not duplicate entries. Ids
        /// that match no collection are logged and skipped, so the resolved list can be shorter
        /// than requiredCollectionsIds. A null id list yields an empty list.
        /// </summary>
        public void ResolveRequiredCollections(List<Collection> allCollections)
        {
            _requiredCollections = new List<Collection>();

            if (requiredCollectionsIds != null)
            {
                foreach (var id in requiredCollectionsIds)
                {
                    var collection = allCollections.Find(x => x.collectionId == id);
                    if (collection != null)
                    {
                        _requiredCollections.Add(collection);
                    }
                    else
                    {
                        Debug.LogError("Failed to resolve required collection with id:" + id);
                    }
                }
            }
        }
        
	}

    [Serializable]
    [DataContract]
    public class CollectionGift
    {
        [DataMember(Name = "gift_id")] public uint giftId { get; private set; }

        [DataMember] public int count { get; private set; }

        /// <summary>
        /// cost and points start at 10 from their initializers.
        /// </summary>
        [DataMember] public int cost { get; private set; } = 10;

        [DataMember] public int points { get; private set; } = 10;
    }
    
    [Serializable]
    [DataContract]
    public class CollectionFrame
    {
        [DataMember] public uint id { get; private set; }

        [DataMember] public uint level { get; private set; }
    }
}

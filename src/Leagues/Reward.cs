/*
 * League reward data from a data-contract serializer: Reward ties the previous league and last
 * place to prizes, group tables and user entries, and each type has a read-only view. The views
 * read through the wrapped object held by ReadOnlyBase, turning lists into read-only collections
 * of wrapper views and nested profiles into their readOnly view, while Prizes objects are handed
 * out as they are.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Kiss.Leagues
{
    using Basic;
    using Player;
    using Utils;

    [Serializable, DataContract]
    public class Reward : ReadOnlyProvider<RewardReadOnly>
    {
        [DataMember]
        public int prevLeagueId { get; private set; }

        [DataMember]
        public int lastPlace { get; private set; }
        
        [DataMember]
        public Prizes prizes { get; private set; }

        [DataMember]
        public List<RewardGroup> groups { get; private set; }

        [DataMember]
        public List<RewardUser> users { get; private set; }

        /// <summary>
        /// True only when prizes exist and their lootboxType is above zero; a null prizes gives
        /// false instead of throwing. Example: lootboxType 2 gives true, 0 gives false.
        /// </summary>
        public bool isLootBoxReward
        {
            get
            {
                return prizes != null
                    ? prizes.lootboxType > 0
                    : false;
            }
        }
    }

    /// <summary>
    /// One user's score and stars with a profile; profile is a public field, unlike the private-set
    /// properties, so code can replace it.
    /// </summary>
    [Serializable, DataContract]
    public class RewardUser : ReadOnlyProvider<RewardUserReadOnly>
    {
        [DataMember]
        public int score { get; private set; }

        [DataMember]
        public int stars { get; private set; }

        [DataMember]
        public ShortProfile profile;
    }

    [Serializable, DataContract]
    public class RewardGroup : ReadOnlyProvider<RewardGroupReadOnly>
    {
        [DataMember(Name = "prizes_for_place")]
        public List<Prizes> prizesForPlace { get; private set; }

        [DataMember]
        public List<RewardGroupPlayer> players { get; private set; }
    }

    /// <summary>
    /// One row of a reward group table: place, display name and photo, three move flags and two
    /// point counts.
    /// </summary>
    [Serializable, DataContract]
    public class RewardGroupPlayer : ReadOnlyProvider<RewardGroupPlayerReadOnly>
    {
        [DataMember]
        public int place { get; private set; }

        [DataMember]
        public string name { get; private set; }

        [DataMember]
        public string photo { get; private set; }

        /// <summary>
        /// These three flags are read separately; nothing here stops more than one of them from
        /// being true.
        /// </summary>
        [DataMember(Name = "is_going_up")]
        public bool isGoingUp { get; private set; }

        [DataMember(Name = "is_going_down")]
        public bool isGoingDown { get; private set; }

        [DataMember(Name = "is_staying_here")]
        public bool isStayingHere { get; private set; }

        [DataMember]
        public int currentLeaguePoints { get; private set; }

        [DataMember]
        public int nextLeaguePoints { get; private set; }
    }

    /// <summary>
    /// Prizes as string-keyed count maps; goods adds a second string key before the count, and
    /// unique_gifts is a plain id list.
    /// </summary>
    [Serializable, DataContract]
    public class RewardGroupPrizes
    {
        [DataMember]
        public Dictionary<string, int> products { get; private set; }

        [DataMember]
        public Dictionary<string, int> keys { get; private set; }

        [DataMember]
        public Dictionary<string, int> icon { get; private set; }

        [DataMember]
        public Dictionary<string, Dictionary<string, int>> goods { get; private set; }

        [DataMember(Name = "unique_gifts")]
        public List<uint> uniqueGifts { get; private set; }
    }

    public class RewardReadOnly : ReadOnlyBase<Reward>
    {
        public int prevLeagueId { get { return _object.prevLeagueId; } }

        public int lastPlace { get { return _object.lastPlace; } }

        /// <summary>
        /// Returns the mutable Prizes itself, so callers of the read-only view can still change it.
        /// </summary>
        public Prizes prizes { get { return _object.prizes; } }

        /// <summary>
        /// Each get passes the list the Reward holds at that moment, so a later get sees later
        /// changes to the wrapped object.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<RewardGroupReadOnly> groups
        {
            get { return GetReadOnlyCollection<RewardGroup, RewardGroupReadOnly>(_object.groups); }
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<RewardUserReadOnly> users
        {
            get { return GetReadOnlyCollection<RewardUser, RewardUserReadOnly>(_object.users); }
        }

        /// <summary>
        /// Forwards to Reward.isLootBoxReward, keeping its null check on prizes.
        /// </summary>
        public bool isLootBoxReward { get { return _object.isLootBoxReward; } }
    }

    public class RewardGroupReadOnly : ReadOnlyBase<RewardGroup>
    {
        /// <summary>
        /// Wraps each entry of prizesForPlace as a PrizesReadOnly view.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<PrizesReadOnly> prizesForPlace
        {
            get { return GetReadOnlyCollection<Prizes, PrizesReadOnly>(_object.prizesForPlace); }
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<RewardGroupPlayerReadOnly> players
        {
            get { return GetReadOnlyCollection<RewardGroupPlayer, RewardGroupPlayerReadOnly>(_object.players); }
        }
    }

    public class RewardUserReadOnly : ReadOnlyBase<RewardUser>
    {
        /// <summary>
        /// Reads profile.readOnly, so a RewardUser without a profile throws NullReferenceException
        /// here.
        /// </summary>
        public ShortProfileReadOnly profile { get { return _object.profile.readOnly; } }

        public int score { get { return _object.score; } }

        public int stars { get { return _object.stars; } }
    }

    public class RewardGroupPlayerReadOnly : ReadOnlyBase<RewardGroupPlayer>
    {
        public int place { get { return _object.place; } }

        public string name { get { return _object.name; } }

        public string photo { get { return _object.photo; } }

        public bool isGoingUp { get { return _object.isGoingUp; } }

        public bool isGoingDown { get { return _object.isGoingDown; } }

        public bool isStayingHere { get { return _object.isStayingHere; } }

        public int currentLeaguePoints { get { return _object.currentLeaguePoints; } }

        public int nextLeaguePoints { get { return _object.nextLeaguePoints; } }
    }
}

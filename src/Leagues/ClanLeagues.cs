/*
 * Data contracts for clan leagues: the league list with a template, one clan's current league
 * state, each league's prizes and limit, and reward records tied to a place, league and subgroup.
 * The reward types also expose read-only views whose getters read through the wrapped object held
 * by ReadOnlyBase, returning nested levels as their own read-only views.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;

namespace Kiss.Leagues
{
    using Basic;
    using Utils;

    [Serializable, DataContract]
    public class ClanLeagueConfig
    {
        [DataMember]
        public List<ClanLeague> leagues { get; private set; }

        [DataMember]
        public string template { get; private set; }
    }

    [Serializable, DataContract]
    public class ClanLeagueState
    {
        /// <summary>
        /// DataMember names map the snake_case keys league_id and time_left onto these fields.
        /// </summary>
        [DataMember(Name = "league_id")]
        public uint leagueId;

        [DataMember(Name = "time_left")]
        public ulong timeLeft;

        [DataMember]
        public ClanLeagueStatus status;

        [DataMember]
        public float score;
    }

    [Serializable, DataContract]
    public class ClanLeague {

        [DataMember(Name = "league_id")]
        public uint leagueId { get; private set; }

        [DataMember]
        public List<Prizes> prizes { get; private set; }

        [DataMember]
        public string name { get; private set; }

        [DataMember]
        public int limit { get; private set; }
    }

    [Serializable, DataContract]
    public class ClanLeagueRewards : ReadOnlyProvider<ClanLeagueRewardsReadOnly>
    {
        [DataMember(Name = "level")]
        public ClanLeagueRewardsLevel LeagueRewardsLevel { get; private set; }

        [DataMember]
        public Prizes prizes;
    }

    [Serializable, DataContract]
    public class ClanLeagueRewardsLevel : ReadOnlyProvider<ClanLeagueRewardsLevelReadOnly>
    {
        [DataMember]
        public uint place { get; private set; }

        [DataMember]
        public uint leagueId { get; private set; }

        /// <summary>
        /// Filled from the leagueLevel key, so the member name and the wire name differ.
        /// </summary>
        [DataMember(Name ="leagueLevel")]
        public uint subgroupId { get; private set; }
    }

    public class ClanLeagueRewardsReadOnly : ReadOnlyBase<ClanLeagueRewards>
    {
        /// <summary>
        /// Reads readOnly on the wrapped level, so a reward without a level throws
        /// NullReferenceException here.
        /// </summary>
        public ClanLeagueRewardsLevelReadOnly LeagueRewardsLevel { get { return _object.LeagueRewardsLevel.readOnly; } }
        /// <summary>
        /// Returns the mutable Prizes object itself, not a read-only copy.
        /// </summary>
        public Prizes prizes { get { return _object.prizes; } }
    }

    public class ClanLeagueRewardsLevelReadOnly : ReadOnlyBase<ClanLeagueRewardsLevel>
    {
        public uint place { get { return _object.place; } }
        public uint leagueId { get { return _object.leagueId; } }
        public uint subgroupId { get { return _object.subgroupId; } }
    }
}

/*
 * League data read by Json.NET. LeagueSubgroup holds one subgroup's prize tables, an optional loot
 * range, its users and visibility; LeagueUser holds one member's points, extra points, stars,
 * profile and move flags; LeagueConfig holds a league's names, point threshold and prizes. The
 * private setters are filled by the serializer through JsonProperty or by the LeagueSubgroup
 * constructor.
 */
using Kiss.Basic;
using Kiss.Player;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;

namespace Kiss.Leagues
{
    [Serializable]
    public class LeagueSubgroup
    {

        /// <summary>
        /// Left for the serializer; list stays null until JSON or the other constructor sets it.
        /// </summary>
        public LeagueSubgroup() { }

        public LeagueSubgroup(List<Prizes> prizesForPlace, int levelPlaceId, Prizes prizes, List<LeagueUser> list, bool visible)
        {
            this.prizesForPlace = prizesForPlace;
            this.levelPlaceId = levelPlaceId;
            this.prizes = prizes;
            this.list = list;
            this.visible = visible;
        }

        [JsonProperty("prizes_for_place")]
        public List<Prizes> prizesForPlace { get; private set; }

        [JsonProperty("loot_prizes")]
        public Lootbox.RangePrizes lootPrizes { get; private set; }


        [JsonProperty]
        public int levelPlaceId { get; private set; }

        [JsonProperty]
        public Prizes prizes { get; private set; }

        [JsonProperty]
        public List<LeagueUser> list { get; private set; }

        [JsonProperty]
        public bool visible { get; private set; }

        
        /// <summary>
        /// True only when loot prizes exist and their default group has at least one entry; a null
        /// lootPrizes, or one with only a rare group, reads as disabled.
        /// </summary>
        public bool isLootBoxEnabled { get { return lootPrizes != null && !lootPrizes.isEmpty; } }

        /// <summary>
        /// Appends to list in place; after the parameterless constructor with no list in the JSON,
        /// list is null and this throws NullReferenceException.
        /// </summary>
        public void AddUser(LeagueUser user)
        {
            list.Add(user);
        }
    }

    [Serializable]
    public class LeagueUser
    {
        [JsonProperty("show_extra_points")]
        public bool showExtraPoints { get; private set; }

        [JsonProperty("extra_points")]
        public int extraPoints { get; private set; }

        [JsonProperty]
        public int placeId { get; private set; }

        [JsonProperty]
        public int points { get; private set; }

        [JsonProperty]
        public int stars { get; private set; }

        [JsonProperty("user")]
        public Profile profile { get; private set; }

        [JsonProperty("is_going_up")]
        public bool isGoingUp { get; private set; }

        [JsonProperty("is_staying_here")]
        public bool isStayingHere { get; private set; }
    }

    [Serializable, DataContract]
    public class LeagueConfig
    {
        [DataMember]
        public uint leagueId { get; private set; }

        [DataMember]
        public string name { get; private set; }

        /// <summary>
        /// Mapped from the name_gCase key.
        /// </summary>
        [DataMember(Name = "name_gCase")]
        public string nameGenitiveCase { get; private set; }

        [DataMember(Name = "name_short")]
        public string nameShort { get; private set; }

        [DataMember(Name = "min_points")]
        public int minPoints { get; private set; }
        
        [DataMember]
        public Prizes prizes {get; private set; }
    }
}

/*
 * Deserialized settings holding an enabled flag, minimum scores, a profit percent and an
 * uncollected reward; the last three are read from snake_case keys.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

namespace Kiss.Config
{
    [Serializable, DataContract]
    public class KingOfTherRoomConfig
    {
        [DataMember(Name = "min_scores")]
        public int minScores { get; private set; }

        [DataMember(Name = "profit_percent")]
        public int profitPercent { get; private set; }
        
        [DataMember]
        public bool enabled { get; private set; }

        [DataMember(Name = "uncollected_reward")]
        public int uncollectedReward { get; private set; }
    }
}

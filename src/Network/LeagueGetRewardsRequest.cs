/*
 * Asks api/league/getRewards by POST for the rewards of one league, sent as league_id, and reads
 * back a Result with league, level, prizes and total reward coins.
 */
using System;
using Kiss.Utils;
using Newtonsoft.Json;

namespace Kiss.Network
{
    public class LeagueGetRewardsRequest : ServerRequestBase
    {
        [JsonProperty("league_id")]
        public int leagueId;

        [JsonIgnore]
        public override string requestName
        {
            get { return "api/league/getRewards"; }
        }

        [JsonIgnore]
        public override HTTPMethod httpMethod
        {
            get { return HTTPMethod.Post; }
        }
    }

    public class LeagueGetRewardsResponse
    { 
        [JsonProperty]
        public Result result;

        /// <summary>
        /// Its properties have private setters, so outside code can read but not set them;
        /// Newtonsoft fills them through JsonProperty.
        /// </summary>
        [Serializable]
        public class Result
        {
            [JsonProperty]
            public int league { get; private set; }

            [JsonProperty]
            public int level { get; private set; }

            [JsonProperty]
            public Leagues.Lootbox.Prizes rewards { get; private set; }

            [JsonProperty("reward_total_coins")]
            public uint rewardTotalCoins { get; private set; }
        }
    }
}

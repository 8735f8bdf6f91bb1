/*
 * Pairs the league getInfo request with its response: the League data plus a list of LeagueConfig
 * entries.
 */
using System.Collections.Generic;
using Kiss;
using Kiss.Leagues;
using Kiss.Network;
using Kiss.Stats;
using Newtonsoft.Json;

namespace Kiss.Network
{
    public class LeagueGetInfoRequest : ServerRequestBase
    {
        public override string requestName
        {
            get { return "api/league/getInfo"; }
        }
    }

    public class LeagueGetInfoResponse
    {
        public League              leagueData;
        /// <summary>
        /// Stays null when the response has no leagueConfig key.
        /// </summary>
        public List<LeagueConfig>  leagueConfig=null;
    }
}

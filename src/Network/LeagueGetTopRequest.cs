/*
 * Pairs the request for the league top with its response, a LeagueUser list that stays null if the
 * key is absent.
 */
using System.Collections.Generic;
using Kiss;
using Kiss.Leagues;
using Kiss.Network;
using Newtonsoft.Json;

namespace Kiss.Network
{
    public class LeagueGetTopRequest : ServerRequestBase
    {
        public override string requestName
        {
            get { return "api/league/getTop"; }
        }
    }

    public class LeagueGetTopResponse
    {
        public List<LeagueUser> leagueUsers=null;
    }
}

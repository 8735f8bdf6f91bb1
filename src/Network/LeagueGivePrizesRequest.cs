/*
 * Builds a POST to api/league/givePrizes for one league; leagueId goes out as leagueId, unlike
 * league_id in the rewards request.
 */
using Kiss.Utils;
using Newtonsoft.Json;

namespace Kiss.Network
{
    public class LeagueGivePrizesRequest : ServerRequestBase
    {
        public int leagueId;

        [JsonIgnore]
        public override string requestName
        {
            get { return "api/league/givePrizes"; }
        }

        [JsonIgnore]
        public override HTTPMethod httpMethod
        {
            get { return HTTPMethod.Post; }
        }
    }
}

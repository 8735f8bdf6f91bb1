/*
 * Builds a POST with no fields to api/league/seen_stars_group, marking the stars group as seen.
 */
using Kiss.Utils;
using Newtonsoft.Json;

namespace Kiss.Network
{
    public class SeenLeagueStarsGroupRequest : ServerRequestBase
    {
        public override string requestName
        {
            get { return "api/league/seen_stars_group"; }
        }
        
        public override HTTPMethod httpMethod
        {
            get { return HTTPMethod.Post; }
        }
    }
}

/*
 * Pairs the request for the league stars group with its response, the group as a list of
 * GroupProfile entries.
 */
using System.Collections.Generic;
using Kiss.Leagues;
using Newtonsoft.Json;

namespace Kiss.Network
{
    public class GetLeagueStarsGroupRequest : ServerRequestBase
    {
        public override string requestName
        {
            get { return "api/league/get_stars_group"; }
        }
    }
    
	public class GetLeagueStarsGroupResponse
	{
		public List<GroupProfile> group;
	}
}

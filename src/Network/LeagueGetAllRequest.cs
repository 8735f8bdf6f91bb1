/*
 * Pairs the league getAll request with its response, which holds the subgroup list in group and a
 * LeagueUser list in top.
 */
using System.Collections.Generic;
using Kiss.Leagues;
using Newtonsoft.Json;

namespace Kiss.Network
{
    public class LeagueGetAllRequest : ServerRequestBase
    {
        public override string requestName
        {
            get { return "api/league/getAll"; }
        }
    }
    
	public class LeagueGetAllResponse
	{
		public List<LeagueSubgroup> group;
		public List<LeagueUser> top;
	}
}

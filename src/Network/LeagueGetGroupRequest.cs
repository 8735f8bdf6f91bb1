/*
 * Pairs the request for the league group with its response, whose leagueUsers list is matched by
 * that field name.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Kiss.Leagues;
using Kiss.Network;

namespace Kiss.Network
{
	public class LeagueGetGroupRequest : ServerRequestBase
	{
		public override string requestName
	    {
	        get { return "api/league/getGroup"; }
	    }
	}

	public class LeagueGetGroupResponse
	{
		public List<LeagueUser> leagueUsers;
	}
}

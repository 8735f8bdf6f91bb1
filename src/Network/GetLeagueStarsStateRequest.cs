/*
 * Pairs the request for the league stars state with its response, which holds a single StarsState.
 */
using Kiss.Leagues;
using Newtonsoft.Json;

namespace Kiss.Network
{
    public class GetLeagueStarsStateRequest : ServerRequestBase
    {
        public override string requestName
        {
            get { return "api/league/get_stars_state"; }
        }
    }
    
	public class GetLeagueStarsStateResponse
	{
		public StarsState state;
	}
}

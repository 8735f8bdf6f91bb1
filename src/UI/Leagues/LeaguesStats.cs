/*
 * Serializable pair holding league subgroups and the overall top users.
 */
namespace Kiss.UI.Leagues
{
    using System.Collections.Generic;
    using UnityEngine;
    using Kiss.Leagues;
    using Kiss.Player;

    [System.Serializable]
	public class LeaguesStats
	{
        public List<LeagueSubgroup> leagueGroup;
        public List<LeagueUser> leagueTop;
	}
}

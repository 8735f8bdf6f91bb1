/*
 * Clan league status, including having no clan or no league.
 */
namespace Kiss.Leagues
{
	public enum ClanLeagueStatus
	{
		active,
		waitingResults,
		haventClan,
		haventLeague
	}
}

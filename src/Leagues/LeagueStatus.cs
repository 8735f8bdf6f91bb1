/*
 * League status codes 0 to 6, with three distinct unavailability reasons.
 */
namespace Kiss.Leagues
{
	public enum LeagueStatus
	{
		none = 0,
		active = 1,
		waitingResults = 2,
		unavailableBan = 3,
		unavailableNewbie = 4,
		unavailableInternal = 5,
		unknown = 6
	}
}

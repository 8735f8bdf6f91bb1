/*
 * League tiers numbered from Gold as 1 to Bronze as 3.
 */
namespace Kiss.Leagues
{
	public enum LeagueType
	{
		Gold = 1,
		Silver = 2,
		Bronze = 3
	}
}

/*
 * Action league role values, explicitly numbered from 1 through 4.
 */
namespace Kiss.ActionLeague
{
	public enum ActionLeagueRoles
	{
		man = 1,
		woman = 2,
		both = 3,
		nah = 4
	}
}

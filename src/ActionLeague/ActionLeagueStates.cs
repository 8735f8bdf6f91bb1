/*
 * Action league states: None, preparing without or with a role, then Main.
 */
namespace Kiss.ActionLeague
{
	public enum ActionLeagueStates
	{
		None,
		PrepareWithoutRole,
		PrepareWithRole,
		Main
	}
}

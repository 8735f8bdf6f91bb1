/*
 * Clan sorting option; None is its only value.
 */
namespace Kiss.Clans
{
	public enum Sorting
	{
		None
	}
}

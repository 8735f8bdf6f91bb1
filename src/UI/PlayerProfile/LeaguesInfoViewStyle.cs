/*
 * League info layouts: Single is 0 and Multiple is 1; the profile leagues widget uses Single.
 */
namespace Kiss.UI.PlayerProfile
{
	public enum LeaguesInfoViewStyle
	{
		Single,
		Multiple
	}
}

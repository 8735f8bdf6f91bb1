/*
 * Statistics genders numbered from 0, unlike Mellemex.Utils.Gender, where Male is 1.
 */
namespace Kiss.Statistics
{
	public enum Genders
	{
		Male,
		Female
	}
}

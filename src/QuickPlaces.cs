/*
 * Quick navigation targets: profile is 0 and room is 1.
 */
namespace Kiss
{
	public enum QuickPlaces
	{
		profile,
		room
	}
}

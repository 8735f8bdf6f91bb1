/*
 * Round answers. Like is an alias of No, so both equal 2.
 */
namespace Kiss.Room
{
	public enum PlayerAnswer
	{
		Nothing = 0,
		Yes = 1,
		No = 2,
		Like = No
	}
}

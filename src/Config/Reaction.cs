/*
 * Reaction config class with no members.
 */
namespace Kiss.Config
{
	public class Reaction
	{
	}
}

/*
 * Static utility class that declares no members.
 */
namespace Mellemex.Utils
{
	public static class Logger
	{
	}
}

/*
 * Extension that concatenates two strings; C# concatenation treats a null side as empty.
 */
namespace Mellemex.Utils
{
	public static class StringExtensions
	{
		public static string Plus(this string value, string other)
		{
			return value + other;
		}
	}
}

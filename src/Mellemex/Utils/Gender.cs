/*
 * Gender codes from 0 to 3, with Both = 3 following Male and Female.
 */
namespace Mellemex.Utils
{
	public enum Gender
	{
		Unknown = 0,
		Male = 1,
		Female = 2,
		Both = 3
	}
}

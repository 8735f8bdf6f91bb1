/*
 * Exposes Unity's Application.version as the game's current version.
 */
namespace Kiss
{
	public static class Version
	{
		public static string current
		{
			get { return UnityEngine.Application.version; }
		}
	}
}

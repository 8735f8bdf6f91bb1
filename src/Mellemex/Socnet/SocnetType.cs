/*
 * Social network kinds. Empty, Disconnected and Unknown share the value 0, so VKontakte is 1 and
 * MobileDevice is 5.
 */
namespace Mellemex.Socnet
{
	public enum SocnetType
	{
		Empty,
		Disconnected = Empty,
		Unknown = Empty,
		VKontakte,
		Odnoklassninki,
		Facebook,
		Google,
		MobileDevice
	}
}

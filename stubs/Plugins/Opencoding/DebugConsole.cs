// Stands in for the Opencoding debug console's window: there is none to show.
namespace Opencoding.Console
{
	public static class DebugConsole
	{
		public static bool IsVisible { get; set; }
	}
}

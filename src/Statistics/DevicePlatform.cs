/*
 * Device platforms: Android is 0 and Ios is 1.
 */
namespace Kiss.Statistics
{
	public enum DevicePlatform
	{
		Android,
		Ios
	}
}

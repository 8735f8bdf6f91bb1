/*
 * Icon size options: small, large and header.
 */
namespace Kiss
{
	public enum IconSize
	{
		Small,
		Large,
		Header
	}
}

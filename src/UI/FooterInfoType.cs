/*
 * Footer message kinds: positive is 0 and negative is 1.
 */
namespace Kiss.UI
{
	public enum FooterInfoType
	{
		positive,
		negative
	}
}

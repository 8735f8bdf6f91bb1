/*
 * Product sizes: small is 0 and middle is 1.
 */
namespace Kiss
{
	public enum ProductSize
	{
		small,
		middle
	}
}

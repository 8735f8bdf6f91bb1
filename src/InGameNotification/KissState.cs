/*
 * Kiss answer states: waiting as the default, then agree or refuse.
 */
namespace Kiss
{
	public enum KissState
	{
		waiting,
		agree,
		refuse
	}
}

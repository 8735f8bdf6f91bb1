/*
 * Contract for a response that reports an error string.
 */
namespace Kiss.Utils
{
	public interface IErrorResponse
	{
		string error { get; }
	}
}

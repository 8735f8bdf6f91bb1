/*
 * Request method choices: GET or POST.
 */
namespace Kiss.Utils
{
	public enum HTTPMethod
	{
		Get,
		Post
	}
}

// Stands in for BestHTTP's HTTPCacheService: responses are not cached here, so there is nothing to clear.
namespace BestHTTP.Caching
{
	public static class HTTPCacheService
	{
		public static void BeginClear()
		{
		}
	}
}

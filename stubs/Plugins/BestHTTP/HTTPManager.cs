// Stands in for BestHTTP's HTTPManager: the settings the game makes, applied to the one HttpClient behind every request.
using System;
using System.Net;
using System.Net.Http;

namespace BestHTTP
{
	public static class HTTPManager
	{
		private static HttpClient _client;

		public static TimeSpan MaxConnectionIdleTime { get; set; } = TimeSpan.FromSeconds(20);
		public static bool KeepAliveDefaultValue { get; set; } = true;
		public static bool UseAlternateSSLDefaultValue { get; set; }

		internal static HttpClient client
		{
			get
			{
				if (_client == null)
				{
					var handler = new SocketsHttpHandler
					{
						PooledConnectionIdleTimeout = MaxConnectionIdleTime,
						ConnectTimeout = TimeSpan.FromSeconds(20),
						AutomaticDecompression = DecompressionMethods.All
					};
					_client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(60) };
				}
				return _client;
			}
		}
	}
}

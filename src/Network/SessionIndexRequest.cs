/*
 * GET request to the session index endpoint that carries the social id and access token.
 */
using Newtonsoft.Json;

namespace Kiss.Network
{
	public class SessionIndexRequest : ServerRequestBase
	{
		public override string requestName
		{
			get
			{
				return "api/session/index";
			}
		}

		public string socialId;
		public string accessToken;
	}
}

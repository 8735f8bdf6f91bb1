/*
 * GET request that opens a session with credentials, locale, platform, client version, tags and
 * timezone; the fields go out under their own names.
 */
using Newtonsoft.Json;

namespace Kiss.Network
{
	public class SessionStartRequest : ServerRequestBase
	{
		public override string requestName
		{
			get
			{
				return "api/session";
			}
		}

		public string socialId;
		public string accessToken;

		public string locale;

		public string platformId;
		public string platform;

		public string clientVersionName;
		public string clientEngine;

		public string tags;

		public string timezone;
	}
}

/*
 * POST request to the pre-login endpoint that carries the device id (sent as device_id) and the
 * client version name and engine.
 */
using Kiss.Utils;
using Newtonsoft.Json;

namespace Kiss.Network
{
	public class PreloginDataRequest : ServerRequestBase
	{
		public override string requestName
		{
			get
			{
				return "pre_login/get";
			}
		}

		[JsonProperty("device_id")]
		public string deviceId;

		/// <summary>
		/// These two fields have no JsonProperty, so Newtonsoft writes them under their field
		/// names.
		/// </summary>
		public string clientVersionName;
		public string clientEngine;

		public override HTTPMethod httpMethod
		{
			get
			{
				return HTTPMethod.Post;
			}
		}
	}

}
